// Stand-in for the BrasaBex analytics server (the real one can't be had here): prints each valid posted event, answers "ok".
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
		{
			Console.Error.WriteLine("usage: AnalyticsServer PORT");
			return 2;
		}
		string prefix = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("analytics server listening on " + prefix);
		Console.Out.Flush();
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try { Handle(context); }
			catch (Exception ex) { Console.Error.WriteLine("error: " + ex.Message); }
			finally { try { context.Response.Close(); } catch (Exception) { } }
		}
	}

	private static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string error;
		string line = null;
		if (request.HttpMethod != "POST")
			error = "method " + request.HttpMethod + " not allowed, POST an event";
		else
		{
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			error = Check(body, out line);
		}
		if (error == null)
		{
			Console.WriteLine(line);
			Console.Out.Flush();
			Reply(context.Response, 200, "ok");
		}
		else
		{
			Console.Error.WriteLine("rejected " + request.HttpMethod + " " + request.Url.AbsolutePath + ": " + error);
			Reply(context.Response, error.StartsWith("method") ? 405 : 400, "error: " + error);
		}
	}

	private static void Reply(HttpListenerResponse response, int status, string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		response.StatusCode = status;
		response.ContentType = "text/plain; charset=utf-8";
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
	}

	// Returns null and the printed line for a valid event, else what is wrong with it.
	private static string Check(string body, out string line)
	{
		line = null;
		JObject ev;
		try
		{
			JsonTextReader reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None };
			ev = JObject.Load(reader);
			if (reader.Read()) return "trailing data after the event";
		}
		catch (JsonException ex) { return "not a JSON object: " + ex.Message; }

		foreach (JProperty prop in ev.Properties())
			if (Array.IndexOf(new[] { "t", "u", "a", "e", "s", "d", "p" }, prop.Name) < 0) return "unknown key " + prop.Name;
		JToken t = ev["t"];
		if (t == null || (t.Type != JTokenType.Integer && t.Type != JTokenType.Float)) return "t must be a number";
		foreach (string key in new[] { "u", "a", "e" })
			if (ev[key] == null || ev[key].Type != JTokenType.String) return key + " must be a string";
		string e = (string)ev["e"];
		if (e != "c" && e != "i" && e != "l" && e != "r") return "e must be one of c, i, l, r";
		string problem = CheckMap(ev["s"], "s", false) ?? CheckMap(ev["d"], "d", false) ?? CheckMap(ev["p"], "p", true);
		if (problem != null) return problem;

		line = "event " + e + " t=" + t.ToString(Formatting.None) + " u=" + (string)ev["u"] + " a=" + (string)ev["a"]
			+ " s=" + ev["s"].ToString(Formatting.None) + " d=" + ev["d"].ToString(Formatting.None)
			+ " p=" + (ev["p"] == null ? "null" : ev["p"].ToString(Formatting.None));
		return null;
	}

	// An object whose values are strings (or null, as Json.NET writes a null string of the dictionary).
	private static string CheckMap(JToken token, string key, bool mayBeNull)
	{
		if (token == null || token.Type == JTokenType.Null)
			return mayBeNull ? null : key + " must be an object of strings";
		if (token.Type != JTokenType.Object) return key + " must be an object of strings";
		foreach (JProperty prop in ((JObject)token).Properties())
			if (prop.Value.Type != JTokenType.String && prop.Value.Type != JTokenType.Null)
				return key + "." + prop.Name + " must be a string";
		return null;
	}
}
