/*
 * Builds GET requests for subclasses. The two shorter overloads fill in null parameters and a JSON
 * response, then the full form builds the URL, sets default headers and calls Execute.
 */
using System.Collections.Generic;

/**
 * Base class for General Get type service calls.
 */
abstract public class VSGetService : VSBaseService {

	protected VSGetService() : base()
	{
	}

	protected void ExecuteServiceCall(string subpath)
	{
		ExecuteServiceCall(subpath, null);
	}

	protected void ExecuteServiceCall(string subpath, Dictionary<string, string> parameters)
	{
		ExecuteServiceCall(subpath, parameters, true);
	}

	protected void ExecuteServiceCall(string subpath, Dictionary<string, string> parameters, bool jsonResponse)
	{
		HTTP.Request request = new HTTP.Request("GET", GetRequestURL(subpath, parameters));
		// Passes false for the flag that the POST base sets from whether a body exists, since a
		// GET carries no body.
		SetDefaultHeaders(request, false, jsonResponse);

		Execute(request);
	}
}
