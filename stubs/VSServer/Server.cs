// Stand-in for the game's VS server: the HTTP side. One request a connection on 127.0.0.1,
// answered with Content-Length and Connection: close, then the socket is closed (what the client's UnityHTTP expects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VSServer
{
	public sealed class Server : IDisposable
	{
		private readonly TcpListener listener;
		private readonly Api api;
		private volatile bool stopped;

		public int Port { get; private set; }

		/// <summary>Where each call is logged (method, target, status), or null.</summary>
		public TextWriter Log { get; set; }

		private Server(TcpListener listener)
		{
			this.listener = listener;
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			api = new Api(Port, line => Log?.WriteLine(line));
		}

		/// <summary>Starts the server on 127.0.0.1; port 0 picks a free port (see Port). Dispose stops it.</summary>
		public static Server Start(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Server server = new Server(listener);
			new Thread(server.AcceptLoop) { IsBackground = true, Name = "VSServer" }.Start();
			return server;
		}

		public void Dispose()
		{
			stopped = true;
			listener.Stop();
		}

		private void AcceptLoop()
		{
			while (!stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(client));
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = 10000;
					client.SendTimeout = 10000;
					Stream stream = new BufferedStream(client.GetStream());
					Request request = Read(stream);
					Response response = request == null ? Api.Error(400, "Malformed request") : api.Handle(request);
					Log?.WriteLine((request == null ? "?" : request.Method + " " + request.Target) + " -> " + response.Status
						+ (response.Headers.TryGetValue("X-Error", out string error) ? " " + error : ""));
					Write(stream, response);
					client.Client.Shutdown(SocketShutdown.Send);
				}
				catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
				{
					// The client went away; nothing to answer.
				}
			}
		}

		private static Request Read(Stream stream)
		{
			string[] first = (ReadLine(stream) ?? "").Split(' ');
			if (first.Length < 3)
			{
				return null;
			}
			Request request = new Request { Method = first[0].ToUpperInvariant(), Target = first[1] };
			for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
			int length = 0;
			if (request.Headers.TryGetValue("Content-Length", out string value) && (!int.TryParse(value, out length) || length < 0))
			{
				return null;
			}
			byte[] body = new byte[length];
			for (int read = 0, n; read < length; read += n)
			{
				if ((n = stream.Read(body, read, length - read)) <= 0)
				{
					return null;
				}
			}
			request.Body = Encoding.UTF8.GetString(body);

			string target = request.Target;
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				target = new Uri(target).PathAndQuery;
			}
			int question = target.IndexOf('?');
			if (question >= 0)
			{
				foreach (string pair in target.Substring(question + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int equals = pair.IndexOf('=');
					request.Query[Decode(equals < 0 ? pair : pair.Substring(0, equals))] = equals < 0 ? "" : Decode(pair.Substring(equals + 1));
				}
				target = target.Substring(0, question);
			}
			// "/<appName>/user/<uuid>/..." : the first segment is the app, any name is taken.
			List<string> segments = new List<string>(target.Split('/'));
			segments.RemoveAt(0);
			foreach (string segment in segments)
			{
				request.Path.Add(Decode(segment));
			}
			request.App = request.Path.Count > 0 ? request.Path[0] : "";
			if (request.Path.Count > 0)
			{
				request.Path.RemoveAt(0);
			}
			return request;
		}

		// The client escapes with WWW.EscapeURL: form style, a space is '+'.
		private static string Decode(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		private static string ReadLine(Stream stream)
		{
			List<byte> bytes = new List<byte>();
			for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
			{
				if (b < 0)
				{
					return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
				}
				if (bytes.Count > 65536)
				{
					throw new IOException("Header line too long");
				}
				bytes.Add((byte)b);
			}
			return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
		}

		private static void Write(Stream stream, Response response)
		{
			byte[] body = Encoding.UTF8.GetBytes(response.Body);
			StringBuilder head = new StringBuilder();
			head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
			head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
			head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
			head.Append("Connection: close\r\n");
			foreach (KeyValuePair<string, string> header in response.Headers)
			{
				head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
			}
			head.Append("\r\n");
			byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
			stream.Write(headBytes, 0, headBytes.Length);
			stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		private static string Reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 400: return "Bad Request";
				case 401: return "Unauthorized";
				case 404: return "Not Found";
				case 409: return "Conflict";
				default: return "Internal Server Error";
			}
		}
	}

	internal sealed class Request
	{
		public string Method;
		public string Target;
		public string App;
		public List<string> Path = new List<string>();
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Body = "";

		public string Header(string name)
		{
			return Headers.TryGetValue(name, out string value) && value.Length > 0 ? value : null;
		}
	}

	internal sealed class Response
	{
		public int Status = 200;
		public string ContentType = "application/json";
		public string Body = "{}";
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
	}
}
