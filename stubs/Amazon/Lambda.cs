// Stand-in for the AWS Mobile SDK for Unity's Lambda client (SDK not available here).
// Invocations go to the game's back-end stand-in (GameServer.Backend); the callback runs on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ThirdParty.Json.LitJson;
using Amazon.Runtime;
using Amazon.Lambda.Model;

namespace Amazon.Lambda
{
	public interface IAmazonLambda
	{
		void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null);
	}

	public class AmazonLambdaClient : IAmazonLambda
	{
		public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region) { }

		public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null)
		{
			Later.Call(request, callback, options, () =>
			{
				// As Lambda does, a function that fails answers with an error payload and FunctionError, not an SDK exception.
				string reply, functionError = null;
				try { reply = GameServer.Backend.Invoke(request.FunctionName, request.Payload); }
				catch (Exception ex) when (!(ex is KeyNotFoundException))
				{
					JsonData error = JsonMapper.ToObject("{}");
					error["errorMessage"] = ex.Message;
					error["errorType"] = ex.GetType().Name;
					reply = error.ToJson();
					functionError = "Unhandled";
				}
				return new InvokeResponse
				{
					Payload = new MemoryStream(Encoding.UTF8.GetBytes(reply)),
					StatusCode = 200,
					FunctionError = functionError,
					HttpStatusCode = System.Net.HttpStatusCode.OK
				};
			});
		}
	}
}

namespace Amazon.Lambda.Model
{
	public class InvokeRequest : AmazonWebServiceRequest
	{
		public string FunctionName { get; set; }
		public string Payload { get; set; }
		public string Qualifier { get; set; }
	}

	public class InvokeResponse : AmazonWebServiceResponse
	{
		public MemoryStream Payload { get; set; }
		public int StatusCode { get; set; }
		public string FunctionError { get; set; }
	}
}
