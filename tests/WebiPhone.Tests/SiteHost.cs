/*
 * Starts the example site as a child process under mono on a free loopback port, then makes HTTP
 * GETs and form postbacks to it. The constructor picks the port, starts the process and waits for
 * its first output line. Get and PostBack both go through Request, and Dispose stops the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace WebiPhone.Tests
{
	/// <summary>
	/// Starts the example site's host on a free port of 127.0.0.1 and requests its pages.
	/// </summary>
	public sealed class SiteHost : IDisposable
	{
		private readonly Process _process;
		private readonly string _root;

		public SiteHost()
		{
			// Port 0 lets the OS pick a free port. The listener is stopped right away so the site
			// process can bind to the same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_root = "http://127.0.0.1:" + port + "/";

			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C1WebiPhoneSite.exe");
			_process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			});
			// ReadLine blocks until the host writes its first line. A null result means stdout
			// closed without any output, and the error output is then appended to the exception.
			string line = _process.StandardOutput.ReadLine();
			if (line == null || !line.StartsWith("Serving"))
			{
				throw new InvalidOperationException("The host did not start: " + line + _process.StandardError.ReadToEnd());
			}
		}

		public string Get(string page)
		{
			return Request(page, null);
		}

		/// <summary>
		/// Posts the page's form back with its hidden fields, one of them changed or added.
		/// </summary>
		public string PostBack(string page, string html, string field, string value)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// Collects only hidden inputs that have a name attribute. A repeated name keeps its
			// last value, and values are HTML-decoded so they are posted as the browser would send
			// them.
			foreach (Match m in Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*>"))
			{
				string name = Attribute(m.Value, "name");
				if (name != null)
				{
					fields[name] = WebUtility.HtmlDecode(Attribute(m.Value, "value") ?? "");
				}
			}
			// Replaces the field if the page had it, or adds it if not.
			fields[field] = value;
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> f in fields)
			{
				// Builds an application/x-www-form-urlencoded body, escaping keys and values with
				// Uri.EscapeDataString and joining pairs with &.
				body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
			}
			return Request(page, body.ToString());
		}

		public static string Attribute(string tag, string name)
		{
			// The attribute must be preceded by whitespace and written with double quotes. An
			// absent attribute gives null, not an empty string.
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? m.Groups[1].Value : null;
		}

		private string Request(string page, string form)
		{
			// URLs taken from HTML keep &amp; for their query separators, so these are turned back
			// into & before the request is made.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_root + page.Replace("&amp;", "&"));
			// 300000 ms gives each request and each read up to five minutes.
			request.Timeout = 300000;
			request.ReadWriteTimeout = 300000;
			if (form != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] data = Encoding.UTF8.GetBytes(form);
				using (Stream s = request.GetRequestStream())
				{
					s.Write(data, 0, data.Length);
				}
			}
			try
			{
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException e) when (e.Response != null)
			{
				using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
				{
					throw new InvalidOperationException(page + " failed: " + reader.ReadToEnd());
				}
			}
		}

		public void Dispose()
		{
			// Kill is only called on a running process, since the host may already have exited.
			if (!_process.HasExited)
			{
				_process.Kill();
			}
			_process.Dispose();
		}
	}
}
