/*
 * Sends POST requests for subclasses. An optional dictionary is serialized to JSON and UTF-8
 * encoded as the body, default headers are set, and caller headers are applied before Execute.
 */
using System.Collections.Generic;

/**
 * Base class for general Post type service calls.
 **/
public class VSPostService : VSBaseService
{
    protected void ExecuteServiceCall(string subpath, Dictionary<string, object> jsonData, Dictionary<string, string> headers = null)
    {
        byte[] bytes = null;

        // A null jsonData sends the POST with no body; the notify and password services call it
        // this way.
        if (jsonData != null)
        {
            string dataString = VSService.Json.Serialize(jsonData);
            bytes = System.Text.Encoding.UTF8.GetBytes(dataString);
        }

        HTTP.Request request = new HTTP.Request("POST", GetRequestURL(subpath));
        request.bytes = bytes;
        SetDefaultHeaders(request, bytes != null, true);

        if (headers != null)
        {
            foreach (KeyValuePair<string, string> headerPair in headers)
            {
                // Caller headers are set after the defaults, so a header with the same name is
                // written last.
                request.SetHeader(headerPair.Key, headerPair.Value);
            }
        }

        Execute(request);
    }
}
