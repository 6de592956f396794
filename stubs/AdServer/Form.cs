// Part of the ad server stand-in (a stand-in for the publisher's ad servers): reads the fields of a request.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace AdServer
{
	/// <summary>
	/// The fields of a request: "key=value" pairs of the query string, then those of the body
	/// (application/x-www-form-urlencoded or multipart/form-data), in the order sent.
	/// </summary>
	public static class Form
	{
		public static List<KeyValuePair<string, string>> Read(HttpListenerRequest request)
		{
			var fields = new List<KeyValuePair<string, string>>();
			AddEncoded(fields, request.Url.Query.TrimStart('?'));
			if (!request.HasEntityBody) { return fields; }

			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}
			string type = request.ContentType ?? string.Empty;
			if (type.StartsWith("multipart/form-data"))
			{
				AddMultipart(fields, Encoding.Latin1.GetString(body), type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
			}
			else
			{
				AddEncoded(fields, Encoding.UTF8.GetString(body));
			}
			return fields;
		}

		/// <summary>The first value of a field, or null when it was not sent.</summary>
		public static string Get(List<KeyValuePair<string, string>> fields, string key)
		{
			return fields.Where(f => f.Key == key).Select(f => f.Value).FirstOrDefault();
		}

		/// <summary>The fields form-encoded again, for printing: "a=1&b=x+y".</summary>
		public static string Join(List<KeyValuePair<string, string>> fields)
		{
			return string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
		}

		static void AddEncoded(List<KeyValuePair<string, string>> fields, string text)
		{
			foreach (string pair in text.Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
				{
					fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(pair.Substring(0, equals)), WebUtility.UrlDecode(pair.Substring(equals + 1))));
				}
			}
		}

		/// <summary>Each part is headers, a blank line, then the value; the name is in its Content-Disposition.</summary>
		static void AddMultipart(List<KeyValuePair<string, string>> fields, string body, string boundary)
		{
			foreach (string part in body.Split("--" + boundary))
			{
				int blank = part.IndexOf("\r\n\r\n");
				int nameAt = part.IndexOf("name=\"");
				if (blank < 0 || nameAt < 0 || nameAt > blank) { continue; }
				string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
				string value = part.Substring(blank + 4);
				if (value.EndsWith("\r\n")) { value = value.Substring(0, value.Length - 2); }
				fields.Add(new KeyValuePair<string, string>(name, Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value))));
			}
		}
	}
}
