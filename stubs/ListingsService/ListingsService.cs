// Stand-in for the TV-listings web service that Zap2itDataDirect.xtvdWebService calls, which can't
// be had here: it answers that client's RPC SOAP requests on this machine's loopback. Accounts and
// programmes come from listings.xml beside it; download gives, as an XML string, the programmes
// that start within the window, to an account that activate has succeeded for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace ListingsService
{
    /// <summary>
    /// Binds a loopback port found by opening and closing a probe listener, then answers on a
    /// background thread. Each request body is parsed as XML before the Authorization header is
    /// checked, and a missing Basic header gets a 401 challenge. Answer matches the user and
    /// password against the file's account elements; activation is kept in memory only, so a new
    /// instance starts with no account activated. A programme is returned when its start is at or
    /// after startTime and before endTime. Any exception from Answer becomes a soap:Client fault
    /// with status 500.
    /// </summary>
    public class ListingsService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly XmlDocument listings = new XmlDocument();
        private readonly HashSet<string> activated = new HashSet<string>();

        public string Url { get; private set; }

        public ListingsService(string listingsFile)
        {
            listings.Load(listingsFile);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/tvlistings/xtvdService";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The whole request is read before any answer, the challenge for credentials too.
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                string authorization = context.Request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Basic "))
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"xtvd\"");
                    context.Response.Close();
                    continue;
                }
                string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
                string body;
                try
                {
                    body = "<soap:Body>" + Answer(request, credentials[0], credentials[1]) + "</soap:Body>";
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    body = "<soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring><detail /></soap:Fault></soap:Body>";
                }
                byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" + body + "</soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private string Answer(XmlDocument request, string user, string password)
        {
            XmlElement account = null;
            foreach (XmlElement candidate in listings.SelectNodes("/listings/account"))
            {
                if (candidate.GetAttribute("user") == user && candidate.GetAttribute("password") == password)
                {
                    account = candidate;
                }
            }
            if (account == null)
            {
                throw new Exception("Invalid user name or password");
            }
            XmlNode call = request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
            if (call.LocalName == "activate")
            {
                if (call.SelectSingleNode("activationKey").InnerText != account.GetAttribute("activationKey"))
                {
                    throw new Exception("Invalid activation key");
                }
                activated.Add(user);
                return "<activateResponse />";
            }
            if (!activated.Contains(user))
            {
                throw new Exception("Account is not activated");
            }
            DateTime startTime = Time(call.SelectSingleNode("startTime").InnerText);
            DateTime endTime = Time(call.SelectSingleNode("endTime").InnerText);
            StringBuilder xtvd = new StringBuilder("<xtvd>");
            foreach (XmlElement programme in listings.SelectNodes("/listings/programme"))
            {
                DateTime start = Time(programme.GetAttribute("start"));
                if (start >= startTime && start < endTime)
                {
                    xtvd.Append(programme.OuterXml);
                }
            }
            xtvd.Append("</xtvd>");
            return "<downloadResponse><xtvdResponse xsi:type=\"xsd:string\">" + SecurityElement.Escape(xtvd.ToString()) + "</xtvdResponse></downloadResponse>";
        }

        private static DateTime Time(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
