// Stand-in SOAP host: document/literal SOAP 1.1 over HttpListener, bound to 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace StandInServers
{
    public class SoapServer
    {
        public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener listener = new HttpListener();
        private readonly XNamespace ns;
        private readonly Dictionary<string, Func<XElement, IEnumerable<XElement>>> operations = new Dictionary<string, Func<XElement, IEnumerable<XElement>>>();

        /// <summary>Files under this folder are served as downloads at /downloads/name.</summary>
        public string DownloadFolder { get; set; }

        public SoapServer(int port, XNamespace ns)
        {
            this.ns = ns;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Adds an operation: it receives the request element and returns the response's children (local names).</summary>
        public void Add(string operation, Func<XElement, IEnumerable<XElement>> handler)
        {
            operations[operation] = handler;
        }

        public static string Value(XElement request, string name)
        {
            return (string)request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        /// <summary>Puts the element and all below it in the service's namespace.</summary>
        private XElement InNamespace(XElement element)
        {
            return new XElement(ns + element.Name.LocalName, element.Attributes(), element.Nodes().Select(n => n is XElement e ? InNamespace(e) : n));
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(result); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            try { Handle(context); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally { context.Response.Close(); }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && DownloadFolder != null && path.StartsWith("/downloads/"))
            {
                string file = Path.Combine(DownloadFolder, Path.GetFileName(path));
                if (!File.Exists(file)) { context.Response.StatusCode = 404; return; }
                byte[] data = File.ReadAllBytes(file);
                context.Response.OutputStream.Write(data, 0, data.Length);
                return;
            }
            XElement request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
                request = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            string operation = request.Name.LocalName;
            Console.WriteLine("{0} {1}", DateTime.Now.ToString("HH:mm:ss"), operation);
            XElement body;
            if (operations.TryGetValue(operation, out var handler))
            {
                try
                {
                    body = InNamespace(new XElement(operation + "Response", handler(request)));
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
                }
            }
            else
            {
                context.Response.StatusCode = 500;
                body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + operation));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body))).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
