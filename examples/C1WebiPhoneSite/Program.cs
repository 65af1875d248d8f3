/*
 * Runs an ASP.NET site outside IIS: Main copies its own assemblies into the site's bin folder,
 * creates a Bridge inside a new ASP.NET application domain, and then answers HTTP requests one at
 * a time. For each request, Serve buffers the body and flattens the headers into name/value pairs,
 * then passes them to Bridge.Process across the domain boundary. Process wraps them in a
 * WorkerRequest, runs it through HttpRuntime and waits for EndOfRequest. The status, headers and
 * output that the WorkerRequest collected come back as a serializable Reply, which Serve writes to
 * the HttpListener response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace C1WebiPhoneSite
{
	/// <summary>
	/// Serves the example site (the folder "site" beside the program) on 127.0.0.1 through
	/// System.Web: an HttpListener takes the requests and hands each to an ASP.NET application
	/// domain. Usage: C1WebiPhoneSite.exe [port] (8089 by default).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			// int.Parse throws on an argument that is not a number, so the program stops before it
			// listens on any port.
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8089;
			string exeDir = AppDomain.CurrentDomain.BaseDirectory;
			string site = Path.Combine(exeDir, "site");
			// the application loads the controls and this host from the site's bin folder
			string bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
			// ApplicationHost.CreateApplicationHost loads the Bridge type from the site's bin
			// folder, so this copy must finish before the host is created; existing files are
			// overwritten.
			foreach (string file in Directory.GetFiles(exeDir))
			{
				if (file.EndsWith(".dll") || file.EndsWith(".exe"))
				{
					File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
				}
			}

			Bridge bridge = (Bridge)ApplicationHost.CreateApplicationHost(typeof(Bridge), "/", site);
			HttpListener listener = new HttpListener();
			string prefix = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("Serving " + site + " on " + prefix);
			// Requests are handled one after another on this thread, so a slow page holds up every
			// later request.
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Serve(bridge, context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				// The response is closed on success and on failure alike, so the client always
				// gets an answer.
				context.Response.Close();
			}
		}

		private static void Serve(Bridge bridge, HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			List<string> headers = new List<string>();
			foreach (string name in request.Headers.AllKeys)
			{
				headers.Add(name);
				headers.Add(request.Headers[name]);
			}
			string path = request.Url.AbsolutePath;
			string query = request.Url.Query.TrimStart('?');
			// The leading slash is removed because the page path is read relative to the
			// application root "/".
			Reply reply = bridge.Process(request.HttpMethod, path.TrimStart('/'), query, headers.ToArray(), body);
			context.Response.StatusCode = reply.Status;
			for (int i = 0; i < reply.Headers.Length; i += 2)
			{
				string name = reply.Headers[i];
				// The body below is already fully buffered and its length is set through
				// ContentLength64, so the length headers from ASP.NET are dropped.
				if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
				{
					context.Response.ContentType = reply.Headers[i + 1];
				}
				else
				{
					context.Response.Headers.Add(name, reply.Headers[i + 1]);
				}
			}
			context.Response.ContentLength64 = reply.Body.Length;
			context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
		}
	}

	/// <summary>
	/// A response handed back from the ASP.NET domain.
	/// </summary>
	[Serializable]
	public class Reply
	{
		public int Status = 200;
		public string[] Headers = new string[0];
		public byte[] Body = new byte[0];
	}

	/// <summary>
	/// Lives in the ASP.NET application domain and runs the requests.
	/// </summary>
	public class Bridge : MarshalByRefObject
	{
		/// <summary>
		/// A null lease means the proxy never expires while the listener loop keeps using it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public Reply Process(string verb, string page, string query, string[] headers, byte[] body)
		{
			Reply reply = new Reply();
			WorkerRequest wr = new WorkerRequest(verb, page, query, headers, body, reply);
			HttpRuntime.ProcessRequest(wr);
			// ProcessRequest may finish asynchronously, so this blocks until EndOfRequest signals
			// Done; only then is Output complete.
			wr.Done.WaitOne();
			reply.Body = wr.Output.ToArray();
			return reply;
		}
	}

	/// <summary>
	/// A SimpleWorkerRequest that also carries the verb, the request headers and the posted body,
	/// and hands the status and headers of the response back.
	/// </summary>
	internal class WorkerRequest : SimpleWorkerRequest
	{
		private readonly string _verb;
		private readonly string[] _headers;
		private readonly byte[] _body;
		private readonly Reply _reply;
		private readonly List<string> _responseHeaders = new List<string>();
		internal readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
		internal readonly MemoryStream Output = new MemoryStream();

		public WorkerRequest(string verb, string page, string query, string[] headers, byte[] body, Reply reply)
			: base(page, query, TextWriter.Null)
		{
			_verb = verb;
			_headers = headers;
			_body = body;
			_reply = reply;
		}

		public override string GetHttpVerbName() { return _verb; }
		public override string GetRemoteAddress() { return "127.0.0.1"; }
		public override string GetLocalAddress() { return "127.0.0.1"; }
		public override byte[] GetPreloadedEntityBody() { return _body; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		/// <summary>
		/// Returns 0 because the whole body was already handed over as preloaded.
		/// </summary>
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override string GetKnownRequestHeader(int index)
		{
			// Known headers are looked up by their standard name in the same case-insensitive
			// scan; a header that is missing gives null.
			return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
		}

		public override string GetUnknownRequestHeader(string name)
		{
			for (int i = 0; i < _headers.Length; i += 2)
			{
				if (string.Equals(_headers[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return _headers[i + 1];
				}
			}
			return null;
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> result = new List<string[]>();
			for (int i = 0; i < _headers.Length; i += 2)
			{
				// Only headers without a known index are listed here, because known ones are read
				// through GetKnownRequestHeader.
				if (GetKnownRequestHeaderIndex(_headers[i]) < 0)
				{
					result.Add(new string[] { _headers[i], _headers[i + 1] });
				}
			}
			return result.ToArray();
		}

		public override void SendStatus(int statusCode, string statusDescription)
		{
			_reply.Status = statusCode;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			_responseHeaders.Add(name);
			_responseHeaders.Add(value);
			// The array is rebuilt on every call, so the Reply always holds every header sent so
			// far, in pairs.
			_reply.Headers = _responseHeaders.ToArray();
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			Output.Write(data, 0, length);
		}

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
			{
				file.Seek(offset, SeekOrigin.Begin);
				// A negative length means reading to the end of the file, for example offset 100
				// in a 1,000-byte file reads 900 bytes; only the bytes one Read returns are
				// written.
				byte[] data = new byte[length < 0 ? file.Length - offset : length];
				int read = file.Read(data, 0, data.Length);
				Output.Write(data, 0, read);
			}
		}

		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			throw new NotSupportedException();
		}

		public override void EndOfRequest()
		{
			base.EndOfRequest();
			// Setting Done after the base call releases the Process call that is waiting.
			Done.Set();
		}
	}
}
