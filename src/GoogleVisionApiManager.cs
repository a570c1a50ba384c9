/*
 * Sends a camera photo to the Google Cloud Vision API and returns what it found as one string. The
 * nested serializable classes mirror the request and reply JSON, so JsonUtility can build the
 * request body and read the reply. A caller first gets an image through OpenCamera, assigns
 * texture2D, and then starts AnalyzePhoto as a coroutine. That coroutine encodes texture2D, posts
 * one request with the feature chosen by featureType, and waits for the reply. It then passes
 * either the joined labels, the joined text or the raw JSON to successAction. Progress markers and
 * errors are written to captionText along the way.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.MediaLibrary;
using UnityEngine.Events;

//INSTRUCTIONS... once the google cloud project and google cloud api are setup.
//		take an image, call this function on the image
//		we will get back a response corresponding to the type of vision requested.

public class GoogleVisionApiManager : MonoBehaviour
{
	/// <summary>
	/// JsonUtility names JSON keys after the public fields, so requests, image, content, features,
	/// type and maxResults become the keys of the request body, and renaming a field changes the
	/// payload.
	/// </summary>
	[Serializable]
	public class AnnotateImageRequests
	{
		public List<AnnotateImageRequest> requests;
	}

	[Serializable]
	public class AnnotateImageRequest
	{
		public Image image;
		public List<Feature> features;
	}

	[Serializable]
	public class Image
	{
		public string content;   // Base64 (4/3)
	}

	[Serializable]
	public class Feature
	{
		public string type;
		/// <summary>
		/// Filled from the component's maxResults field for each request.
		/// </summary>
		public int maxResults;
	}

	[Serializable]
	public class ImageContext
	{
		public LatLongRect latLongRect;
		public List<string> languageHints;
	}

	[Serializable]
	public class LatLongRect
	{
		public LatLng minLatLng; // The lower left corner Of a bounding box.
		public LatLng maxLatLng; // The upper right corner Of a bounding box.
	}

	/// <summary>
	/// JsonUtility.FromJson fills only the fields whose names match keys in the reply and ignores
	/// other keys, so these field names must keep the reply's camelCase spelling.
	/// </summary>
	[Serializable]
	public class AnnotateImageResponses
	{
		public List<AnnotateImageResponse> responses;
	}

	[Serializable]
	public class AnnotateImageResponse
	{
		public System.Collections.Generic.List<FaceAnnotation> faceAnnotations;
		public System.Collections.Generic.List<EntityAnnotation> landmarkAnnotations;
		public System.Collections.Generic.List<EntityAnnotation> logoAnnotations;
		public System.Collections.Generic.List<EntityAnnotation> labelAnnotations;
		public System.Collections.Generic.List<EntityAnnotation> textAnnotations;
	}

	[Serializable]
	public class FaceAnnotation
	{
		public BoundingPoly boundingPoly; // Required. The bounding polygon around the eyes, eyebrows, nose, mouth. 
		public BoundingPoly fdBoundingPoly; // Optional. The 'fdBoundingPoly' bounding polygon is tighter than the 'boundingPoly', and encloses only the skin part of the face. Typically, it is used to eliminate the face from any image analysis that detects the "amount" of skin visible in an image. It is not based on the landmarker results, only on the initial face detection, hence the <code>fd</code> (face detection) prefix.
		public System.Collections.Generic.List<Landmark> landmarks; // landmarks Detected face landmarks.
		public float rollAngle; // roll_angle Roll angle, which indicates the amount of clockwise/anti-clockwise rotation of the face relative to the image vertical about the axis perpendicular to the face. Range [-180,180].
		public float panAngle; // pan_angle Yaw angle, which indicates the leftward/rightward angle that the face is pointing relative to the vertical plane perpendicular to the image. Range [-180,180].
		public float tiltAngle; // Required. tilt_angle Pitch angle, which indicates the upwards/downwards angle that the face is pointing relative to the image's horizontal plane. Range [-180,180].
		public float detectionConfidence; // Required. detection_confidence Detection confidence. Range [0, 1].
		public float landmarkingConfidence; // Required. landmarking_confidence Face landmarking confidence. Range [0, 1].
		/// <summary>
		/// The likelihood values are kept as raw strings, and nothing here converts them to the
		/// Likelihood enum.
		/// </summary>
		public string joyLikelihood; // Required. joy_likelihood Joy likelihood.
		public string sorrowLikelihood; // Required. sorrow_likelihoodSorrow likelihood.
		public string angerLikelihood; // Required. anger_likelihood Anger likelihood.
		public string surpriseLikelihood; // Required. surprise_likelihood Surprise likelihood.
		public string underExposedLikelihood; // Required. under_exposed_likelihood Under-exposed likelihood.
		public string blurredLikelihood; // Required. blurred_likelihood Blurred likelihood.
		public string headwearLikelihood; // Required. headwear_likelihood Headwear likelihood.
	}

	[Serializable]
	public class EntityAnnotation
	{
		public string mid; // Opaque entity ID. Some IDs might be available in Knowledge Graph(KG) --- http://www.google.com/intl/es-419/insidesearch/features/search/knowledge.html.
		public string locale; // The language code for the locale in which the entity textual description (next field) is expressed.
		public string description; // Entity textual description, expressed in its locale language.
		public float score; // Overall score of the result. Range [0, 1].
		public float confidence; // The accuracy of the entity detection in an image. (algorithm) Range [0, 1], 1 being the most confident.
		public float topicality; // Topicality of the label to the image's content. Range [0, 1].
		public BoundingPoly boundingPoly; // Image region to which this entity belongs. Not filled currently for label_annotations.
		public System.Collections.Generic.List<LocationInfo> locations; // The location information for the detected entity. Multiple LocationInfo elements can be present because one location may indicate the location of the scene in the image, and another location may indicate the location of the place where the image was taken. Location information is usually present for landmarks.
		public System.Collections.Generic.List<Property> properties; // Some entities may have optional user - supplied Property (name / value) fields, such a score or string that qualifies the entity.

	}

	[Serializable]
	public class BoundingPoly
	{
		public System.Collections.Generic.List<Vertex> vertices; // vertices The coordinates of the bounding box. The vertices are in the following order: top - left, top - right, bottom - right, bottom - left.
	}

	[Serializable]
	public class Landmark
	{
		public string type; // Face landmark type.
		public Position position; // Required. Face landmark position.
	}

	[Serializable]
	public class Position
	{
		public float x; // Required. X coordinate.
		public float y; // Required. Y coordinate.
		public float z; // Required. Z coordinate (or depth).
	}

	[Serializable]
	public class Vertex
	{
		public float x; // X coordinate. For normalized_vertices[i], it must be a ratio between 0 and 1.
		public float y; // Y coordinate. See x.
	}

	[Serializable]
	public class LocationInfo
	{
		LatLng latLng;
	}

	// A latitude/longitude pair in both degrees and its decimal equivalents.
	[Serializable]
	public class LatLng
	{
		float latitude; // The latitude in degrees.It must be in the range[-90.0, +90.0].
		float longitude; // The longitude in degrees.It must be in the range[-180.0, +180.0].
	}

	[Serializable]
	public class Property
	{
		string name; // Name of the user-supplied property
		string value; // Value of the user-supplied property
	}

	/// <summary>
	/// AnalyzePhoto sends the member name through ToString as the feature type, so each name must
	/// match the service's type string exactly. TYPE_UNSPECIFIED is value 0, which is what
	/// featureType holds if it is never set.
	/// </summary>
	public enum FeatureType
	{
		TYPE_UNSPECIFIED,

		//Run face detection.
		FACE_DETECTION,

		//Run landmark detection.
		LANDMARK_DETECTION,

		//Run logo detection.
		LOGO_DETECTION,

		//Run label detection.
		LABEL_DETECTION,

		//Run OCR.
		TEXT_DETECTION,

		//Run computer vision models to compute image safe - search properties.
		SAFE_SEARCH_DETECTION,

		//Compute a set of image properties, such as the image's dominant colors.
		IMAGE_PROPERTIES,
	}
	public enum Likelihood
	{
		UNKNOWN, //Unknown likelihood.
		VERY_UNLIKELY, //It is very unlikely that the image belongs to the specified vertical.
		UNLIKELY, //It is unlikely that the image belongs to the specified vertical.
		POSSIBLE, //It is possible that the image belongs to the specified vertical.
		LIKELY, //It is likely that the image belongs to the specified vertical.
		VERY_LIKELY, //It is very likely that the image belongs to the specified vertical.
	}
	public enum LandmarkType
	{
		UNKNOWN_LANDMARK,
		LEFT_EYE,
		RIGHT_EYE,
		LEFT_OF_LEFT_EYEBROW,
		RIGHT_OF_LEFT_EYEBROW,
		LEFT_OF_RIGHT_EYEBROW,
		RIGHT_OF_RIGHT_EYEBROW,
		MIDPOINT_BETWEEN_EYES,
		NOSE_TIP,
		UPPER_LIP,
		LOWER_LIP,
		MOUTH_LEFT,
		MOUTH_RIGHT,
		MOUTH_CENTER,
		NOSE_BOTTOM_RIGHT,
		NOSE_BOTTOM_LEFT,
		NOSE_BOTTOM_CENTER,
		LEFT_EYE_TOP_BOUNDARY,
		LEFT_EYE_RIGHT_CORNER,
		LEFT_EYE_BOTTOM_BOUNDARY,
		LEFT_EYE_LEFT_CORNER,
		RIGHT_EYE_TOP_BOUNDARY,
		RIGHT_EYE_RIGHT_CORNER,
		RIGHT_EYE_BOTTOM_BOUNDARY,
		RIGHT_EYE_LEFT_CORNER,
		LEFT_EYEBROW_UPPER_MIDPOINT,
		RIGHT_EYEBROW_UPPER_MIDPOINT,
		LEFT_EAR_TRAGION,
		RIGHT_EAR_TRAGION,
		LEFT_EYE_PUPIL,
		RIGHT_EYE_PUPIL,
		FOREHEAD_GLABELLA,
		CHIN_GNATHION,
		CHIN_LEFT_GONION,
		CHIN_RIGHT_GONION,
	}

	/// <summary>
	/// Chooses both the feature that is requested and how AnalyzePhoto formats a successful reply:
	/// joined labels, joined text, or the raw JSON.
	/// </summary>
	public FeatureType featureType;
	/// <summary>
	/// OpenCamera and AnalyzePhoto both write to this, so it must be assigned before either one
	/// runs.
	/// </summary>
	public Text captionText;
	/// <summary>
	/// The image that AnalyzePhoto encodes. It must be assigned, for example from the OpenCamera
	/// callback, before the coroutine starts.
	/// </summary>
	public Texture2D texture2D;

	/// <summary>
	/// Built in Start and sent with every POST, so Start must have run before AnalyzePhoto is
	/// started.
	/// </summary>
	private Dictionary<string, string> headers;
	/// <summary>
	/// AnalyzePhoto appends apiKey directly to the end of this string to form the request address.
	/// </summary>
	public string url = "https://vision.googleapis.com/v1/images:annotate?key=";
	public string apiKey = string.Empty;
	/// <summary>
	/// The upper limit on annotations per feature; it is copied into every Feature that
	/// AnalyzePhoto builds.
	/// </summary>
	public int maxResults = 10;

	/// <summary>
	/// Builds the header dictionary before any request can be made. When the key is missing it only
	/// logs an error; the component stays active.
	/// </summary>
	void Start()
	{
		headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json; charset=UTF-8");

		if (apiKey == null || apiKey == string.Empty)
		{
			Debug.LogError("No API key. Please set your API key into the \"Web Cam Texture To Cloud Vision(Script)\" component.");
			return;
		}
	}

	//Try to open camera subroutine
	public void OpenCamera(PickImageCompletion callbackOnCompletion)
	{
		// When a camera exists, PickImage asks for one image from the camera, and the result is
		// delivered only to callbackOnCompletion. Nothing here stores it in texture2D.
		if (NPBinding.MediaLibrary.IsCameraSupported())
		{
			NPBinding.MediaLibrary.PickImage(eImageSource.CAMERA, 1, callbackOnCompletion);
		}
		else
		{
			// Without a camera, the caption shows the outcome and callbackOnCompletion gets a failed pick.
			captionText.text = "Camera Not Supported";
			callbackOnCompletion(ePickImageFinishReason.FAILED, null);
		}
	}

	//Analyze the detected pic
	public IEnumerator AnalyzePhoto(UnityAction<string> successAction, UnityAction<string> errorAction)
	{
		// Must be run with StartCoroutine, because it yields while the request is in flight.
		// successAction or errorAction is called once from inside the coroutine when it finishes.
		if (apiKey == null)
		{
			captionText.text += " API Key is null";
			errorAction("API Key is null");
			yield break;
		}

		// The markers trace progress on screen: here1 before encoding, here2 once the request
		// object is built, here3 once the POST is created, here4 after the reply arrives.
		captionText.text += " here1";

		//convert the image to jpg
		byte[] jpg = texture2D.EncodeToJPG();

		//encode the jpeg as a base 64 string
		string base64 = System.Convert.ToBase64String(jpg);

		//build the request json object
		AnnotateImageRequests requests = new AnnotateImageRequests();
		// Always exactly one request with one feature. For example, LABEL_DETECTION with
		// maxResults 10 produces a single feature with type LABEL_DETECTION and maxResults 10.
		requests.requests = new List<AnnotateImageRequest>();

		AnnotateImageRequest request = new AnnotateImageRequest();
		request.image = new Image();
		request.image.content = base64;
		request.features = new List<Feature>();

		Feature feature = new Feature();
		feature.type = featureType.ToString();
		feature.maxResults = maxResults;
		request.features.Add(feature);

		requests.requests.Add(request);

		captionText.text += " here2";

		//convert the request into json and post the json request to google vision api
		string jsonData = JsonUtility.ToJson(requests, false);
		// Passing false gives compact JSON. The Base64 image is inside the body, so the body grows
		// with the JPEG size.
		if (jsonData != string.Empty)
		{
			// This local url hides the url field; this.url plus the key forms the full address.
			string url = this.url + apiKey;
			Encoding encoding = Encoding.Default;
			byte[] postData = encoding.GetBytes(jsonData);
			// Supplying post data makes WWW send a POST, and the using block disposes the request
			// once the reply has been handled.
			using (WWW www = new WWW(url, postData, headers))
			{
				captionText.text += " here3";
				// Suspends the coroutine until the request completes, so the code below runs in a
				// later frame.
				yield return www;
				captionText.text += " here4";
				// A null error means the request succeeded, and only then is the reply parsed.
				if (www.error == null)
				{
					Debug.Log(www.text.Replace("\n", string.Empty).Replace(" ", string.Empty));

					//convert the json response back into object
					AnnotateImageResponses responses = JsonUtility.FromJson<AnnotateImageResponses>(www.text);

					// LABEL_DETECTION and TEXT_DETECTION are reduced to one lowercase string.
					// Every other feature returns the unparsed JSON text.
					if (featureType == FeatureType.LABEL_DETECTION)
						successAction(ConcatAllLabels(responses));
					else if (featureType == FeatureType.TEXT_DETECTION)
						successAction(ConcatAllText(responses));
					else
						successAction(www.text);
				}
				else
				{
					// On failure the caption is replaced rather than appended to, and errorAction
					// receives the WWW error text.
					Debug.Log("Error: " + www.error);
					captionText.text = "Error: " + www.error;
					errorAction(www.error);
				}
			}
		}
		else
		{
			errorAction("JSON Data is null");
		}
	}
		
	/// <summary>
	/// Shows the description of the first label in the first response. It falls back to the
	/// response object's ToString when there are no labels, and to a fixed message when the
	/// responses list is empty.
	/// </summary>
	void OnAnnotateImageResponses(AnnotateImageResponses responses)
	{
		if (responses.responses.Count > 0)
		{
			if (responses.responses[0].labelAnnotations != null && responses.responses[0].labelAnnotations.Count > 0)
			{
				captionText.text = responses.responses[0].labelAnnotations[0].description;
			}
			else
			{
				captionText.text = responses.responses[0].ToString();
			}
		}
		else
		{
			captionText.text = "Nothing returned 1!" + responses.ToString();
		}
	}

	/// <summary>
	/// Reads only the first response. It removes newlines and spaces from each label description,
	/// joins the descriptions with no separator, and lowercases the result. For example, "Coffee
	/// Cup" and "Mug" become "coffeecupmug". An empty list, or no labels, gives an empty string.
	/// </summary>
	private string ConcatAllLabels(AnnotateImageResponses responses)
	{
		string ret = string.Empty;
		if (responses.responses.Count > 0)
		{
			if (responses.responses[0].labelAnnotations != null && responses.responses[0].labelAnnotations.Count > 0)
			{
				foreach (var labelAnnotation in responses.responses[0].labelAnnotations)
				{
					ret+=labelAnnotation.description.Replace("\n", string.Empty).Replace(" ", string.Empty);
				}
			}
		}
		return ret.ToLower();
	}

	/// <summary>
	/// Works the same way on textAnnotations. Descriptions "Hello World" and "Bye\nNow" become
	/// "helloworldbyenow", and with no text it returns an empty string.
	/// </summary>
	private string ConcatAllText(AnnotateImageResponses responses)
	{
		string ret = string.Empty;
		if (responses.responses.Count > 0)
		{
			if (responses.responses[0].textAnnotations != null && responses.responses[0].textAnnotations.Count > 0)
			{
				foreach (var labelAnnotation in responses.responses[0].textAnnotations)
				{
					ret+=labelAnnotation.description.Replace("\n", string.Empty).Replace(" ", string.Empty);
				}
			}
		}
		return ret.ToLower();
	}
}
