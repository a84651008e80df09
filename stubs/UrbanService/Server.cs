// Stand-in for the dictionary's SOAP web service, which can't be had here. It serves the
// document/literal calls that UBClient's proxy makes (verify_key, lookup, get_daily_definition,
// get_random_definition) from definitions.xml beside it, for the keys given on its command line:
//   mono UrbanService.exe ADDRESS PORT KEY [KEY ...]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace UrbanService
{
    public class Server
    {
        private static readonly XNamespace _soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace _ns = "urn:UrbanSearch";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string[] _keys;
        private readonly XElement[] _definitions;
        private readonly Random _random = new Random();

        public Server(string address, int port, string[] keys)
        {
            _listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            _keys = keys;
            _definitions = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "definitions.xml")).Root.Elements().ToArray();
        }

        public static void Main(string[] args)
        {
            new Server(args[0], int.Parse(args[1]), args.Skip(2).ToArray()).Start();
            Console.WriteLine("Serving on {0}:{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            Answer(context);
                        }
                        catch (Exception)
                        {
                            context.Response.Abort(); // not a SOAP call
                        }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext context)
        {
            XElement call = XDocument.Load(context.Request.InputStream).Root.Element(_soap + "Body").Elements().First();
            string method = call.Name.LocalName;
            object result;
            if (method == "verify_key")
            {
                result = _keys.Contains((string)call.Element(_ns + "key")) ? "true" : "false";
            }
            else if (!_keys.Contains((string)call.Element(_ns + "key")))
            {
                result = null;
            }
            else if (method == "lookup")
            {
                string term = (string)call.Element(_ns + "term");
                result = _definitions.Where(d => string.Equals((string)d.Element(_ns + "word"), term, StringComparison.OrdinalIgnoreCase));
            }
            else if (method == "get_daily_definition")
            {
                result = _definitions[DateTime.Today.Ticks / TimeSpan.TicksPerDay % _definitions.Length].Elements();
            }
            else
            {
                lock (_random) result = _definitions[_random.Next(_definitions.Length)].Elements();
            }
            XElement body = result == null
                ? new XElement(_soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Invalid key"))
                : new XElement(_ns + (method + "Response"), new XElement(_ns + (method + "Result"), result));
            context.Response.StatusCode = result == null ? 500 : 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (Stream output = context.Response.OutputStream)
            {
                new XDocument(new XElement(_soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", _soap), new XElement(_soap + "Body", body))).Save(output);
            }
        }
    }
}
