/// <summary>
/// Maps a VSError to user-facing text. Connection and Unknown errors get fixed retry messages in
/// any context. Application errors get the generic message only for None, and an empty string for
/// Login, Register or any other value.
/// </summary>
public static class VSErrorMessages {
	public enum Context { None, Login, Register }
	
	public static string GetErrorMessage(VSError error, Context context) {
		string title = string.Empty;
		
		switch (error.Type) {
			case VSError.ErrorType.Connection:
				return "Error connecting to server, please try again in a few minutes.";
			
			case VSError.ErrorType.Unknown:
				return "An unknown error has occurred, please try again in a few minutes.";
		}

		
		switch (context) {
			case VSErrorMessages.Context.Login:
				break;
			case VSErrorMessages.Context.Register:
				break;
			case VSErrorMessages.Context.None:
				return "An unknown error has occurred, please try again in a few minutes.";
		}

		return title;
	}
}
