/// <summary>
/// Describes a service failure as a category, an optional numeric code, and a message. The code
/// stays 0 when the two-argument constructor is used. Message returns an empty string for a null
/// message, while ToString prints the raw fields.
/// </summary>
public class VSError {
	public enum ErrorType { Connection, Application, Unknown }
	private VSError.ErrorType _errorType;
	private int _errorCode;
	private string _message;
	
	public VSError.ErrorType Type { get { return _errorType; } }
	public int ErrorCode { get { return _errorCode; } }
	public string Message { get { return _message == null ? string.Empty : _message; } }
	
	private VSError() {
	}

	public VSError(VSError.ErrorType errorType, string message) {
		this._errorType = errorType;
		this._message = message;
	}

	public VSError(VSError.ErrorType errorType, int errorCode, string message) {
		this._errorType = errorType;
		this._errorCode = errorCode;
		this._message = message;
	}
	
	public override string ToString() {
		return string.Format ("[VSError: {0} (Type: {1}, Code: {2})", _message, _errorType, _errorCode);
	}
}
