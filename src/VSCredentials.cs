/*
 * Base for credential kinds. Subclasses supply the headers to send, plus flags for an external
 * source and for whether a user id or user uniq is required. ToString prints every header value
 * unchanged.
 */
using System.Collections.Generic;

public abstract class VSCredentials {
	public abstract Dictionary<string, string> GetHeaders();
	public abstract bool ExternalSource { get; }
	public abstract bool RequiresUserId { get; }
	public abstract bool RequiresUserUniq { get; }
	
	protected VSCredentials() {
	}
	
	public override string ToString() {
		Dictionary<string, string> headers = GetHeaders();
		string str = "[" + this.GetType().ToString() + " ";
		foreach (var kvp in headers) {
			str += string.Format("\"{0}: {1}\"  ", kvp.Key, kvp.Value);
		}
		str += "]";
		return str;
	}
}
