/*
 * Sends PUT requests for subclasses. Unlike the POST base, it always serializes jsonData into a
 * body, and because GetBytes never returns null, the body flag passed to SetDefaultHeaders is
 * always true.
 */
using System.Collections.Generic;

/**
 * Base class for general Put type service calls.
 */
public class VSPutService : VSBaseService {

	public VSPutService() : base()
	{
	}

	protected void ExecuteServiceCall(string subpath, Dictionary<string, object> jsonData, Dictionary<string, string> headers = null)
	{
		string dataString = VSService.Json.Serialize(jsonData);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(dataString);

		HTTP.Request request = new HTTP.Request("PUT", GetRequestURL(subpath));
		request.bytes = bytes;
		SetDefaultHeaders( request, bytes != null, true);
		
		if ( headers != null)
		{
			foreach (KeyValuePair<string, string> headerPair in headers)
			{
				request.SetHeader(headerPair.Key, headerPair.Value);
			}
		}
		
		Execute(request);
	}
}
