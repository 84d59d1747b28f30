/*
 * Password credentials sent as one header holding an already hashed password. They are not from an
 * external source, need a user uniq, and need no user id.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class VSPasswordCredentials : VSCredentials {
	/// <summary>
	/// Hashes the UTF-8 bytes with MD5 and writes each of the 16 result bytes as two lowercase hex
	/// digits, giving 32 characters. For example, byte 0x0A becomes "0a".
	/// </summary>
	public static VSPasswordCredentials CreateFromRawPassword(string rawPassword)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] data = (new UTF8Encoding()).GetBytes(rawPassword);
		data = md5.ComputeHash(data);
		
	    StringBuilder builder = new StringBuilder();
		foreach (byte b in data)
		{
			builder.Append(b.ToString("x2").ToLower());
		}	

		string str = builder.ToString();
		
		return new VSPasswordCredentials(str);
	}

	private const string HEADER_NAME = "X-Password";
	private string hashedPassword;
	public string HashedPassword { get { return hashedPassword; } }
	
	/// <summary>
	/// Expects the hashed form; raw passwords go through CreateFromRawPassword instead.
	/// </summary>
	public VSPasswordCredentials(string hashedPassword) {
		this.hashedPassword = hashedPassword;
	}
	
	public override bool ExternalSource {
		get {
			return false;
		}
	}

	public override bool RequiresUserId {
		get {
			return false;
		}
	}

	public override bool RequiresUserUniq {
		get {
			return true;
		}
	}
	
	public override Dictionary<string, string> GetHeaders() {
		return new Dictionary<string, string>() {{ HEADER_NAME, hashedPassword }};
	}
}
