/*
 * Posts a user's feedback message as a one-field JSON body under that user's path. It sends the
 * secret and logs in again once on 401 or 403. The reply content is ignored; only success, or the
 * VSError, reaches the delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class VSFeedbackService : VSPostService {
	public delegate void FeedbackSuccess();
	public FeedbackSuccess OnFeedbackSuccess = delegate() {};
	
	public delegate void FeedbackFailure(VSError error);
	public FeedbackFailure OnFeedbackFailure = delegate(VSError error) {};

	protected override void Configure() {
		this.addSecret = true;
		this.reauthenticateOnSecretError = true;
	}

	public void PostFeedback(
	    VSUser user,
	    string message)
	{
		string urlPath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/feedback";
		
		Dictionary<string, object> jsonBody = new Dictionary<string, object>();
		
		jsonBody["Message"] = message;
		
		ExecuteServiceCall(urlPath, jsonBody, null);
	}
	
	protected override void OnData(byte[] data) {
		OnFeedbackSuccess();
		
		base.OnData(data);
	}

	protected override void OnFailed(VSError error) {
		OnFeedbackFailure(error);
	}
}
