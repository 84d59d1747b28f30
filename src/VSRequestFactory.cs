/*
 * Builds absolute request URLs from a host, port and scheme flag, and appends each parameter as an
 * escaped query pair.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class VSRequestFactory {

	public string host;
	public int port;
	public bool useSSL;
	
	public VSRequestFactory ( string host )
	{
		this.host = host;
		this.port = 80;
	}
	
	public VSRequestFactory ( string host, int port )
	{
		this.host = host;
		this.port = port;
	}
	
	public string BuildRequest(string path, Dictionary<string, string> parameters)
	{
		StringBuilder request = new StringBuilder();
		
		if ( useSSL )
		{
			request.Append ( "https://");
		}
		else
		{
			request.Append ( "http://");
		}
		request.Append(host);
		if (port != 80)
		{
			request.Append ( ":" + port.ToString() );
		}
		
		request.Append(path);
		bool first = true;
		
		// The first pair gets "?" and later ones get "&", so {a:1, b:2} gives path?a=1&b=2; a null
		// dictionary throws here.
		foreach (KeyValuePair<string, string> item in parameters)
		{
			string separator = "&";
			if ( first )
			{
				separator = "?";
				first = false;
			}
			request.Append ( separator + WWW.EscapeURL ( item.Key ) + "=" + WWW.EscapeURL ( item.Value ) );
		}
		
		return request.ToString();
	}
}
