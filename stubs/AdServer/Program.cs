// A stand-in for the publisher's ad servers, serving blank placeholder images from the images
// folder. It is for local runs and tests only: it answers on 127.0.0.1 and knows no real ads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AdServer
{
	public static class Program
	{
		const string DefaultApp = "com.example.app";

		static string baseAddress;
		static string imageFolder;
		static readonly List<string> logged = new List<string>();

		/// <summary>
		/// Usage: AdServer [PORT]. A missing port or 0 takes a free one. The first line printed is
		/// "listening http://127.0.0.1:PORT/".
		/// </summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			baseAddress = "http://127.0.0.1:" + port + "/";
			imageFolder = Path.Combine(AppContext.BaseDirectory, "images");

			var listener = new HttpListener();
			listener.Prefixes.Add(baseAddress);
			listener.Start();
			Console.WriteLine("listening " + baseAddress);
			Console.Out.Flush();
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		static void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				string path = request.Url.AbsolutePath;
				string name = WebUtility.UrlDecode(path.Substring(path.LastIndexOf('/') + 1));
				string query = request.Url.Query.TrimStart('?');
				List<KeyValuePair<string, string>> fields = Form.Read(request);
				string line = request.HttpMethod + " " + request.Url.PathAndQuery + " " + Form.Join(fields);
				Console.WriteLine(line);

				switch (name)
				{
					case "pread.pl":
					case "postad.pl":
					case "pread_unity.pl":
						string app = Names("preads").FirstOrDefault(n => !n.EndsWith("_landscape")) ?? DefaultApp;
						string landscape = app + "_landscape";
						bool wide = Form.Get(fields, "r_adtype") == "l" && Names("preads").Contains(landscape);
						Text(response, Address((wide ? landscape : app) + ".jpg"));
						break;
					case "redirect.pl":
					case "interstitial_redirect.pl":
					case "interstitial_redirect_unity.pl":
						Text(response, Store(RedirectId(query, fields)));
						break;
					case "appspot_list.pl":
						List<string> icons = Names("icons");
						Text(response, icons.Count + "," + string.Join(",", icons));
						break;
					case "houseads.pl":
						SendFile(response, Files("banners").FirstOrDefault());
						break;
					case "interstitial.pl":
					case "interstitial_unity.pl":
						string ad = Names("interstitials").FirstOrDefault(n => !n.EndsWith("_landscape")) ?? DefaultApp;
						Text(response, ad + "§§" + Address(ad + ".jpg") + "§§" + Address(ad + "_landscape.jpg"));
						break;
					case "age_gate.pl":
					case "rating.pl":
					case "more_apps.pl":
						lock (logged) { logged.Add(line); }
						Text(response, Store(Form.Get(fields, "app_id") ?? DefaultApp));
						break;
					case "log":
						lock (logged) { Text(response, string.Join("\n", logged)); }
						break;
					default:
						SendFile(response, Files("").FirstOrDefault(f => Path.GetFileName(f) == name));
						break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error " + e.Message);
				response.StatusCode = 500;
			}
			finally
			{
				response.Close();
			}
		}

		/// <summary>
		/// The ad id a redirect asks for: redirect_id or qualatraadid, else the bare query
		/// ("redirect.pl?com.x.y"), else redirect_cache_id, without ".png", ".jpg" or "_landscape".
		/// </summary>
		static string RedirectId(string query, List<KeyValuePair<string, string>> fields)
		{
			string id = Form.Get(fields, "redirect_id") ?? Form.Get(fields, "qualatraadid");
			if (string.IsNullOrEmpty(id) && query != string.Empty && !query.Contains('=') && !query.Contains('&'))
			{
				id = WebUtility.UrlDecode(query);
			}
			if (string.IsNullOrEmpty(id)) { id = Form.Get(fields, "redirect_cache_id"); }
			if (string.IsNullOrEmpty(id)) { id = DefaultApp; }
			foreach (string extension in new[] { ".png", ".jpg" })
			{
				if (id.EndsWith(extension)) { id = id.Substring(0, id.Length - extension.Length); }
			}
			return id.Replace("_landscape", string.Empty);
		}

		static string Store(string id)
		{
			return "market://details?id=" + Uri.EscapeDataString(id);
		}

		static string Address(string fileName)
		{
			return baseAddress + "images/" + Uri.EscapeDataString(fileName);
		}

		static List<string> Files(string folder)
		{
			string dir = Path.Combine(imageFolder, folder);
			if (!Directory.Exists(dir)) { return new List<string>(); }
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
		}

		static List<string> Names(string folder)
		{
			return Files(folder).Select(Path.GetFileNameWithoutExtension).ToList();
		}

		static void Text(HttpListenerResponse response, string text)
		{
			Send(response, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		static void SendFile(HttpListenerResponse response, string file)
		{
			if (file == null)
			{
				response.StatusCode = 404;
				return;
			}
			string name = Path.GetFileName(file);
			string type = name.EndsWith(".png") ? "image/png" : name.EndsWith(".jpg") || name.EndsWith(".jpeg") ? "image/jpeg" : "application/octet-stream";
			response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
			Send(response, type, File.ReadAllBytes(file));
		}

		static void Send(HttpListenerResponse response, string type, byte[] body)
		{
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}
	}
}
