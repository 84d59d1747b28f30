/*
 * Base for services that send bodiless DELETE requests to an app-prefixed URL. The jsonResponse
 * flag changes only the Accept header.
 */
using UnityEngine;

public abstract class VSDeleteService : VSBaseService {
	protected VSDeleteService() {
	}
	
	protected void ExecuteServiceCall(string subpath) {
		ExecuteServiceCall(subpath, true);
	}

	protected void ExecuteServiceCall(string subpath, bool jsonResponse) {
		HTTP.Request request = new HTTP.Request("DELETE", GetRequestURL(subpath));	
		SetDefaultHeaders(request, false, jsonResponse);
		Execute(request);
	}
}
