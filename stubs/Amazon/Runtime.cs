// Stand-in for the AWS Mobile SDK for Unity's core pieces (Unity flavour not available here):
// callback results, UnityInitializer, Cognito credentials. AWSSDK.Core supplies the rest.
using System;
using System.Linq;
using UnityEngine;

namespace Amazon.Runtime
{
	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
		where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse;

	public class AmazonServiceResult<TRequest, TResponse> where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
	{
		public TRequest Request { get; }
		public TResponse Response { get; }
		public Exception Exception { get; }
		public object state { get; }
		public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
		{
			Request = request; Response = response; Exception = exception; this.state = state;
		}
	}

	public class AsyncOptions
	{
		public object State { get; set; }
	}

	// Runs a service call on the main thread at the start of the next frame, as the SDK hands results back.
	internal static class Later
	{
		internal static void Call<TReq, TResp>(TReq request, AmazonServiceCallback<TReq, TResp> callback, AsyncOptions options, Func<TResp> work)
			where TReq : AmazonWebServiceRequest where TResp : AmazonWebServiceResponse
		{
			Engine.Post(() =>
			{
				TResp response = null; Exception error = null;
				try { response = work(); } catch (Exception ex) { error = ex as AmazonServiceException ?? new AmazonServiceException(ex.Message, ex); }
				callback?.Invoke(new AmazonServiceResult<TReq, TResp>(request, response, error, options?.State));
			});
		}
	}
}

namespace Amazon
{
	public class UnityInitializer : MonoBehaviour
	{
		public static void AttachToGameObject(GameObject gameObject)
		{
			if (gameObject.GetComponent<UnityInitializer>() == null) gameObject.AddComponent<UnityInitializer>();
		}
	}
}

namespace Amazon.CognitoIdentity
{
	using Amazon.Runtime;

	public class CognitoAWSCredentials : AWSCredentials
	{
		ImmutableCredentials credentials;
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }

		// Temporary keys minted once per credentials object, as Cognito hands out for an identity.
		public override ImmutableCredentials GetCredentials()
		{
			string Random(int n) => Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray()).Substring(0, n);
			return credentials ??= new ImmutableCredentials("ASIA" + Random(16).ToUpperInvariant(), Random(40), Random(40));
		}
	}
}

namespace Amazon.CognitoSync.SyncManager
{
	// The project only imports this namespace (its data goes through GridDataSet).
	public class CognitoSyncManager { }
}
