// Stand-in for the suite's product-update web service (SOAP 1.1 over HTTP), which is outside code.
// It answers the operations that the update programs call (CheckInitial, CheckConnect, getProducts,
// getLatest, getLatestQuarter, getAvailable, getTextFile, getFileList, getReadme, ValidatePath) and
// serves the build archives, computing every answer from a data folder:
//   <data>/products.xml                 the product catalog (returned zlib-compressed, base64)
//   <data>/<prefix>/<version>/...       one folder per build of a product: the files of its archive;
//                                        a marker "<name>.assembly" stands for an assembly <name>
//                                        (.dll or .exe) that is made stamped with the build's version
// Build archives are made at start into a folder of their own and downloaded from
// http://127.0.0.1:<port>/builds/<prefix>/<prefix>_<version>.zip, or from the drop address that
// ElveRa's restore asks for, /DotNet/<prefix>/<yyyy-Tq>/<prefix>_<version>.zip (quarter of the version).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Xml;

namespace UpdateServiceStandIn
{
    public class UpdateServiceHost : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        private readonly string _data;
        private readonly string _builds;
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        /// <param name="dataFolder">the product data folder</param>
        /// <param name="port">the port on 127.0.0.1; 0 takes a free one</param>
        public UpdateServiceHost(string dataFolder, int port)
        {
            _data = Path.GetFullPath(dataFolder);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _builds = Path.Combine(Path.GetTempPath(), "UpdateServiceStandIn-" + Guid.NewGuid().ToString("N"));
            _listener.Prefixes.Add(BaseUrl);
        }

        public int Port { get; private set; }
        public string BaseUrl { get { return string.Format("http://127.0.0.1:{0}/", Port); } }
        public string ServiceUrl { get { return BaseUrl + "UpdateService.asmx"; } }

        /// <summary>
        /// Makes the build archives from the data folder and starts answering requests.
        /// </summary>
        public void Start()
        {
            MakeArchives();
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            try
            {
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                Directory.Delete(_builds, true);
            }
            catch (IOException)
            {
            }
        }

        #region build archives
        private void MakeArchives()
        {
            foreach (string productDir in Directory.GetDirectories(_data))
            {
                string prefix = Path.GetFileName(productDir);
                foreach (string buildDir in Directory.GetDirectories(productDir))
                {
                    string version = Path.GetFileName(buildDir);
                    string staging = Path.Combine(_builds, "staging", prefix, version);
                    foreach (string file in Directory.GetFiles(buildDir, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(staging, file.Substring(buildDir.Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (target.EndsWith(".assembly", StringComparison.OrdinalIgnoreCase))
                            MakeAssembly(target.Substring(0, target.Length - ".assembly".Length), version);
                        else
                            File.Copy(file, target);
                    }
                    string zip = ArchivePath(prefix, version);
                    Directory.CreateDirectory(Path.GetDirectoryName(zip));
                    ZipFile.CreateFromDirectory(staging, zip);
                }
            }
        }

        // an empty assembly whose version and file version are the build's (an .exe gets an empty Main)
        private static void MakeAssembly(string path, string version)
        {
            AssemblyName name = new AssemblyName(Path.GetFileNameWithoutExtension(path)) { Version = new Version(version) };
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
            ab.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(AssemblyFileVersionAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { version }));
            ModuleBuilder mb = ab.DefineDynamicModule(name.Name, Path.GetFileName(path));
            if (path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                TypeBuilder tb = mb.DefineType("Program", TypeAttributes.Class | TypeAttributes.Public);
                MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                main.GetILGenerator().Emit(OpCodes.Ret);
                tb.CreateType();
                ab.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            }
            ab.DefineVersionInfoResource();
            ab.Save(Path.GetFileName(path));
        }

        private string ArchivePath(string prefix, string version)
        {
            return Path.Combine(_builds, "builds", prefix, prefix + "_" + version + ".zip");
        }

        // the builds of a product, oldest first
        private List<Version> GetBuilds(string prefix)
        {
            List<Version> builds = new List<Version>();
            string dir = Path.Combine(_data, prefix ?? string.Empty);
            if (!string.IsNullOrEmpty(prefix) && prefix.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && Directory.Exists(dir))
            {
                foreach (string buildDir in Directory.GetDirectories(dir))
                {
                    Version v;
                    if (Version.TryParse(Path.GetFileName(buildDir), out v))
                        builds.Add(v);
                }
            }
            builds.Sort();
            return builds;
        }

        // the latest build, or the latest whose year and release (third part, e.g. 20131) is not
        // after the given one; null when there is none
        private Version FindBuild(string prefix, string yearV)
        {
            int limit = int.MaxValue;
            if (!string.IsNullOrEmpty(yearV) && !int.TryParse(yearV, NumberStyles.None, CultureInfo.InvariantCulture, out limit))
                return null;
            return GetBuilds(prefix).LastOrDefault(v => v.Build <= limit);
        }

        private string BuildUrl(string baseUrl, string prefix, Version v)
        {
            return v == null ? null : string.Format("{0}builds/{1}/{1}_{2}.zip", baseUrl, prefix, v);
        }
        #endregion

        #region operations
        private string Answer(string operation, IList<string> args, string baseUrl)
        {
            Func<int, string> arg = i => i < args.Count ? args[i] : null;
            switch (operation)
            {
                case "CheckInitial":
                case "CheckConnect":
                    return "true";
                case "getProducts":
                    return Compress(File.ReadAllBytes(Path.Combine(_data, "products.xml")));
                case "getLatest":
                    return BuildUrl(baseUrl, arg(0), FindBuild(arg(0), null));
                case "getLatestQuarter":
                    return BuildUrl(baseUrl, arg(0), FindBuild(arg(0), arg(1) ?? string.Empty));
                case "getAvailable":
                    List<Version> builds = GetBuilds(arg(0));
                    return builds.Count == 0 ? null : string.Concat(builds.Select(v => "|" + BuildUrl(baseUrl, arg(0), v)));
                case "getFileList":
                    List<string> names = ReadArchive(arg(0), arg(1), null);
                    return names == null ? null : string.Concat(names.Select(n => "|" + n));
                case "getTextFile":
                    return ReadText(arg(0), arg(1), arg(2));
                case "getReadme":
                    return ReadText(arg(0), null, "readme.txt");
                case "ValidatePath":
                    string path = arg(0) == null ? null : MapBuildPath(new Uri(arg(0)).AbsolutePath);
                    return path != null && File.Exists(path) ? "true" : "false";
            }
            throw new NotSupportedException("Unknown operation: " + operation);
        }

        private string ReadText(string prefix, string yearV, string fileName)
        {
            List<string> text = ReadArchive(prefix, yearV, fileName);
            return text == null || text.Count == 0 ? null : text[0];
        }

        // the entry names of a build's archive, or (with a file name) the text of the first entry of that name
        private List<string> ReadArchive(string prefix, string yearV, string fileName)
        {
            Version v = FindBuild(prefix, yearV);
            if (v == null)
                return null;
            List<string> result = new List<string>();
            using (ZipArchive zip = ZipFile.OpenRead(ArchivePath(prefix, v.ToString())))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (fileName == null)
                    {
                        result.Add(e.FullName);
                    }
                    else if (string.Equals(e.Name, fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        using (StreamReader sr = new StreamReader(e.Open()))
                            result.Add(sr.ReadToEnd());
                        break;
                    }
                }
            }
            return result;
        }

        // zlib format (header, deflate data, Adler-32), base64
        private static string Compress(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.WriteByte(0x78);
                ms.WriteByte(0x9C);
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true))
                    ds.Write(data, 0, data.Length);
                uint a = 1, b = 0;
                foreach (byte d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }
                uint adler = (b << 16) | a;
                for (int shift = 24; shift >= 0; shift -= 8)
                    ms.WriteByte((byte)(adler >> shift));
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        #endregion

        #region http
        private string MapBuildPath(string urlPath)
        {
            string[] parts = urlPath.Trim('/').Split('/');
            if (parts.Length == 4 && parts[0] == "DotNet" && parts[2] == QuarterOf(parts[1], parts[3]))
                parts = new string[] { "builds", parts[1], parts[3] };
            if (parts.Length != 3 || parts[0] != "builds" || parts.Skip(1).Any(p => p.Length == 0 || p == ".." || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
                return null;
            return Path.Combine(_builds, "builds", parts[1], parts[2]);
        }

        // the quarter folder of a drop "<prefix>_<version>.zip": "2013-T1" for version a.b.20131.c ("-Q" before 2005)
        private static string QuarterOf(string prefix, string fileName)
        {
            Version v;
            if (!fileName.StartsWith(prefix + "_") || !fileName.EndsWith(".zip")
                || !Version.TryParse(fileName.Substring(prefix.Length + 1, Math.Max(0, fileName.Length - prefix.Length - 5)), out v) || v.Build < 0)
                return null;
            return string.Format("{0}-{1}{2}", v.Build / 10, v.Build / 10 >= 2005 ? "T" : "Q", v.Build % 10);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                if (ctx.Request.HttpMethod == "POST")
                {
                    HandleSoap(ctx);
                }
                else
                {
                    string path = MapBuildPath(ctx.Request.Url.AbsolutePath);
                    if (path == null || !File.Exists(path))
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] bytes = File.ReadAllBytes(path);
                        ctx.Response.ContentType = "application/zip";
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        private void HandleSoap(HttpListenerContext ctx)
        {
            XmlDocument request = new XmlDocument();
            request.Load(ctx.Request.InputStream);
            XmlElement body = request.GetElementsByTagName("Body", SoapNs).OfType<XmlElement>().FirstOrDefault();
            XmlElement op = body == null ? null : body.ChildNodes.OfType<XmlElement>().FirstOrDefault();

            string result = null, fault = null;
            if (op == null)
            {
                fault = "No operation in the request.";
            }
            else
            {
                List<string> args = op.ChildNodes.OfType<XmlElement>()
                    .Select(e => e.GetAttribute("nil", XsiNs) == "true" ? null : e.InnerText).ToList();
                try
                {
                    result = Answer(op.LocalName, args, ctx.Request.Url.GetLeftPart(UriPartial.Authority) + "/");
                }
                catch (Exception ex)
                {
                    fault = ex.Message;
                }
            }

            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                if (fault != null)
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:Client");
                    w.WriteElementString("faultstring", fault);
                    w.WriteEndElement();
                }
                else
                {
                    w.WriteStartElement(op.LocalName + "Response", op.NamespaceURI);
                    if (result != null)
                        w.WriteElementString(op.LocalName + "Result", op.NamespaceURI, result);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            ctx.Response.StatusCode = fault != null ? 500 : 200;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            byte[] bytes = ms.ToArray();
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        #endregion
    }
}
