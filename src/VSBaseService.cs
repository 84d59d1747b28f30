/*
 * Base MonoBehaviour for every server call. A subclass sets its flags in Configure, builds an
 * HTTP.Request, and hands it to Execute. Execute adds headers, sends the request, and starts two
 * coroutines that race: one waits for completion and one for the timeout. The first to finish
 * reports through HandleOutcome, which may start reauthentication or a caller-approved network
 * retry before it finally calls OnData or OnFailed. The private running flag ties these steps
 * together: Execute refuses to start while it is set, and each coroutine checks it so that only
 * one outcome is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public abstract class VSBaseService : MonoBehaviour {
	/// <summary>
	/// Read again on every access, from an environment variable if it is set, otherwise from a
	/// fixed default host.
	/// </summary>
	public static string SERVICE_HOST { get { return Environment.GetEnvironmentVariable("RAINBOWBOTS_VS_HOST") ?? "peer.gameserver.example"; } }
	public const int SERVICE_PORT = 80;
	public const string SERVICE_SUBPATH = "";
	private const bool LOG_REQUESTS = false;
	
	public static string SERVICE_APPNAME() {
		return VSManager.Instance.appName;
	}
	
	/// <summary>
	/// Seconds of real time, unaffected by Time.timeScale because it is compared against
	/// realtimeSinceStartup.
	/// </summary>
	public float timeout = 20.0f;
	public bool destroyWhenFinished = false;

	protected bool addSecret = false;
	protected bool reauthenticateOnSecretError = false;
	protected bool expectingJSON = false;

	public delegate void NetworkFailureResponse(bool tryAgain);
	public delegate void NetworkFailureOccurred(VSBaseService service, VSError error, NetworkFailureResponse responseCallback);
	/// <summary>
	/// Optional global hook for connection failures. When it is set, the failing service waits
	/// until the hook's callback says whether to resend.
	/// </summary>
	public static NetworkFailureOccurred OnNetworkFailureOccurred = null;

	private bool running = false;
	private bool didTimeOut = false;
	private bool retriedOnce = false;
	
	protected HTTP.Request request;
	private VSRequestFactory requestFactory;
	
	protected VSBaseService() {
	}

	/// <summary>
	/// Configure must run before any Execute so the flags are set. DontDestroyOnLoad keeps the
	/// service alive across scene loads while a request is in flight.
	/// </summary>
	public void Awake() {
		Configure();
		DontDestroyOnLoad(this);
	}
	
	protected virtual void Configure() { }
	
	/// <summary>
	/// Fresh state for each call. retriedOnce is reset here, which is why the reauthentication path
	/// sets it only after calling Execute again.
	/// </summary>
	public void Execute(HTTP.Request request) {
		if (this.running) {
			Debug.LogError("Service is already running.");
			return;
		}
		
		this.running = true;
		this.didTimeOut = false;
		this.retriedOnce = false;
		this.request = request;
		
		this.DecorateRequest(this.request);
		this.request.Send();
		
		StartCoroutine(WaitForRequest());
		StartCoroutine(WaitForTimeout());
	}

	/// <summary>
	/// Clearing running makes both wait loops exit without reporting, so neither OnData nor
	/// OnFailed fires. The HTTP request itself is not touched.
	/// </summary>
	public void Cancel() {
		if (this.running) {
			this.running = false;
			
			if (destroyWhenFinished) {
				Destroy(this);
			}
		}
	}
	
	public bool IsRunning() {
		return this.running;
	}

	public float progress {
		get {
			return request.Progress;
		}
	}
	
	/// <summary>
	/// The deadline is fixed at start; for example, a start at 5.0 s with a timeout of 20 gives
	/// 25.0 s. A timeout error is a Connection error, so it can still trigger the network-retry
	/// hook.
	/// </summary>
	private IEnumerator WaitForTimeout() {
		float timeoutTime = Time.realtimeSinceStartup + this.timeout;

		while (this.running && !didTimeOut && !request.isDone) {
			this.didTimeOut = Time.realtimeSinceStartup >= timeoutTime;
			
			// No yield on the frame that detects the timeout, so the error is reported in that
			// same frame.
			if (!this.didTimeOut) {
				yield return null;
			}
		}
		
		if (this.didTimeOut) {
			this.running = false;
			VSError error = new VSError(VSError.ErrorType.Connection, "Request timed out");
			HandleOutcome(error);
		}
	}

	/// <summary>
	/// The running and didTimeOut checks ensure only one of the two coroutines calls HandleOutcome.
	/// running is cleared first so that a retry path or a callback can call Execute again.
	/// </summary>
	private IEnumerator WaitForRequest() {
		while (this.running && !didTimeOut && !request.isDone) {
			yield return null;
		}
		
		if (this.running && !this.didTimeOut) {
			this.running = false;
			VSError error = GetRequestError();
			HandleOutcome(error);
		}
	}

	/// <summary>
	/// Order matters: a reauthentication retry is tried first, then the network-retry hook. Only
	/// when neither takes over does the final callback run and the component get destroyed.
	/// </summary>
	private void HandleOutcome(VSError error) {
		if (error != null && AttemptRetry(error)) {
			return;
		}
		
		if (error != null && AttemptNetworkRetry(error)) {
			return;
		}
		
		if (error != null) {
			OnFailed(error);
		} else {
			OnData(request.response.Bytes);
		}
		
		if (destroyWhenFinished) {
			Destroy(this);
		}
	}
	
	protected virtual void OnData(byte[] data) { }
	protected virtual void OnFailed(VSError error) { }

	/// <summary>
	/// Only for services that enable it, at most once per original call, and only for 401 or 403.
	/// </summary>
	private bool AttemptRetry(VSError error) {
		if (!this.reauthenticateOnSecretError) {
			return false;
		}
		
		if (retriedOnce) {
			return false;
		}
		
		if (ErrorIsLoggedInError(error)) {
			StartCoroutine(DoReauthentication(error));
			return true;
		} else {
			return false;
		}
	}
	
	private bool ErrorIsLoggedInError(VSError error) {
		return error.ErrorCode == 401 || error.ErrorCode == 403; // NOTE: 403 is returned when the user gets merged.
	}

	/// <summary>
	/// running is set again so Execute from outside is rejected while the login is pending. The
	/// wait below has no time limit, because the request timeout does not apply to it.
	/// </summary>
	private IEnumerator DoReauthentication(VSError originalError) {
		running = true;
		// To avoid infinite recursion
		// If we do not do this then this code will run during the events
		// still.
		yield return null;
		bool receivedResponse = false;
		bool wasSuccessful = false;
		VSUserManager.CurrentUserUpdated delegateMethod = delegate(bool loggedIn, VSUser user, bool isRefresh) {
			receivedResponse = true;
			wasSuccessful = loggedIn == true;
		};
		// The handler is attached before DoCachedLogin so that an update raised during that call
		// is not missed.
		VSUserManager.OnCurrentUserUpdated += delegateMethod;
		VSUserManager.Instance.DoCachedLogin(true);
		
		while (!receivedResponse) {
			yield return null;
		}
		VSUserManager.OnCurrentUserUpdated -= delegateMethod;
		
		if (wasSuccessful) {
			yield return null;
			// Must be cleared just before the resend, because Execute refuses to run while running
			// is set.
			running = false;
			// retry the service one more time
			Execute(request);
			// Set after Execute, which resets it to false. A second 401 or 403 therefore goes to
			// OnFailed instead of another login.
			retriedOnce = true;
		} else {
			OnFailed(originalError);
			if (destroyWhenFinished) {
				Destroy(this);
			}
		}
	}
	
	/// <summary>
	/// Only Connection errors qualify: an exception, a non-JSON reply when JSON was expected, or a
	/// timeout.
	/// </summary>
	private bool AttemptNetworkRetry(VSError error) {
		if (error.Type != VSError.ErrorType.Connection) {
			return false;
		}

		if (OnNetworkFailureOccurred == null) {
			return false;
		}

		StartCoroutine(DoNetworkRetryHandling(error));
		return true;
	}

	/// <summary>
	/// Unlike reauthentication, this path has no retry limit. Every new connection failure asks the
	/// hook again for as long as it answers true.
	/// </summary>
	private IEnumerator DoNetworkRetryHandling(VSError originalError) {
		running = true;
		// To avoid infinite recursion
		// If we do not do this then this code will run during the events
		// still.
		yield return null;
		bool receivedResponse = false;
		bool shouldRetry = false;
		OnNetworkFailureOccurred(this, originalError, delegate(bool retry) {
			receivedResponse = true;
			shouldRetry = retry;
		});
		
		while (!receivedResponse) {
			yield return null;
		}
		
		if (shouldRetry) {
			yield return null;
			running = false;
			// retry the service one more time
			Execute(request);
		} else {
			OnFailed(originalError);
			if (destroyWhenFinished) {
				Destroy(this);
			}
		}
	}

	/// <summary>
	/// Checks run in order: transport exception, then missing response, then the JSON shape, then
	/// status. A 500 page in HTML on a JSON service is thus reported as Connection, not Unknown.
	/// For example, 404 with an X-Error header gives Application, code 404, and the header text.
	/// Any status below 400 means success and returns null.
	/// </summary>
	private VSError GetRequestError() {
		if (request.exception != null) {
			Debug.LogError("GetRequestError(): request.exception != null, " + request.exception + ", requestUrl: " + request.uri);
			return new VSError(VSError.ErrorType.Connection, request.exception.Message);
		}
		
		if (request.response == null) {
			Debug.LogError("GetRequestError(): request.response == null, requestUrl: " + request.uri);
			return new VSError(VSError.ErrorType.Unknown, "An unknown error has occurred.");	
		}

		if (expectingJSON && !ResponseIsJSON(request.response)) {
			Debug.LogError("GetRequestError(): expecting json, didn't get json. requestUrl: " + request.uri);
			return new VSError(VSError.ErrorType.Connection, "Failed to connect to server");
		}
		
		int statusCode = request.response.status;
		string errorMessage = request.response.GetHeader("X-Error");
		string defaultMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : "An unknown error has occurred, requestUrl: " + request.uri;
		
		if (statusCode >= 400 && statusCode < 500) {
			Debug.LogError("GetReqestError(): " + statusCode + " status code: " + defaultMessage + ", requestUrl: " + request.uri);
			return new VSError(VSError.ErrorType.Application, statusCode, defaultMessage);
		} else if (statusCode >= 500) {
			Debug.LogError("GetReqestError(): " + statusCode + " status code: " + defaultMessage + ", requestUrl: " + request.uri);
			return new VSError(VSError.ErrorType.Unknown, statusCode, defaultMessage);
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// A shape check, not a parse. The media type before any ';' must be application/json, and the
	/// trimmed body must start with '{' or '[' and end with the matching bracket. So "  {}  "
	/// passes and "{]" fails.
	/// </summary>
	private bool ResponseIsJSON(HTTP.Response response) {
		string contentType = response.GetHeader("Content-Type");
		
		if (contentType.Split(';')[0].Trim() != "application/json") {
			return false;
		}
		
		if (response.Bytes == null) {
			return false;
		}
		
		string content = Encoding.UTF8.GetString(response.Bytes);

		if (string.IsNullOrEmpty(content)) {
			return false;
		}
		
		content = content.Trim();
		
		if (content.Length < 2) {
			return false;
		}
		
		if (content[0] != '{' && content[0] != '[') {
			return false;
		}
	
 		char lastChar = content[0] == '{' ? '}' : ']';
		
		if (content[content.Length - 1] != lastChar) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Created on first use with the host and port, then reused for every URL this instance builds.
	/// </summary>
	private void CheckRequestFactory() {
		if (requestFactory == null) {
			requestFactory = new VSRequestFactory(SERVICE_HOST, SERVICE_PORT);
		}
	}
	
	private void DecorateRequest(HTTP.Request request) {
		if (addSecret) {
			request.SetHeader("X-Secret", VSUserManager.Instance.CurrentUserSecret);
		}

		// Sent on every request; the secret header is added only when addSecret is true.
		request.SetHeader("X-Client-Version", "1.0");
	}
	
	protected string GetRequestURL(string subpath) {
		return GetRequestURL(subpath, null);
	}
	
	/// <summary>
	/// Every path is prefixed with the app name. For example, subpath "/user/u1/game" becomes "/" +
	/// appName + "/user/u1/game", with an empty parameter set when none is given.
	/// </summary>
	protected string GetRequestURL(string subpath, Dictionary<string, string> parameters) {
		CheckRequestFactory();

		if (parameters == null) {
			parameters = new Dictionary<string, string>();
		}
		
		return requestFactory.BuildRequest("/" + SERVICE_APPNAME() + subpath, parameters);
	}
	
	protected string EscapeURIPathComponent(string component) {
        return WWW.EscapeURL(component, Encoding.UTF8);
	}
	
	/// <summary>
	/// When hasBody is true, request.bytes must already be filled, because Content-Length is taken
	/// from its length.
	/// </summary>
	protected void SetDefaultHeaders(HTTP.Request request, bool hasBody, bool isJson) {
		request.useCache = false;
		request.SetHeader("Accept", isJson ? "application/json" : "*/*");

		if (hasBody) {
			if (isJson) {
				request.SetHeader("Content-Type", "application/json");
			}

			request.SetHeader("Content-Length", request.bytes.Length.ToString());
		}
	}
	
	/// <summary>
	/// Builds a log entry of the method, path, headers and body, showing "***" in place of the
	/// three secret-bearing headers.
	/// </summary>
	private void DumpRequest() {
		string str = string.Format("[VS Request]\n{0} {1}\n", request.method, request.uri.PathAndQuery);

		List<KeyValuePair<string, string>> headers = request.GetAllHeaders();
		
		foreach (var kvp in headers) {
			bool isSecret = kvp.Key == "X-Secret" || kvp.Key == "X-Password" || kvp.Key == "X-Referer-Secret";
			str += kvp.Key + ": " + (isSecret ? "***" : kvp.Value) + "\n";
		}

		str += "\n";

		if (request.bytes != null) {
			string body = Encoding.UTF8.GetString(request.bytes);
			str += body;
		}
		
		Debug.LogError(str);
	}
}
