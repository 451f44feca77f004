// Stand-in for the update service that ActUpdateHost.UpdateService calls: answers CheckForNewUpdate
// from a data file of products and serves the downloads that lie beside that file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace StandInServers
{
    /// <summary>Data file: &lt;Updates&gt;&lt;Product Id="" LatestVersion="" DownloadFile="" MarketingUrl=""
    /// UpdateMessage="" HotfixMessage="" /&gt;&lt;/Updates&gt;.</summary>
    public static class UpdateServer
    {
        public static SoapServer Create(int port, string dataFile)
        {
            XElement products = XDocument.Load(dataFile).Root;
            SoapServer server = new SoapServer(port, "urn:ActUpdateHost") { DownloadFolder = Path.GetDirectoryName(Path.GetFullPath(dataFile)) };
            server.Add("CheckForNewUpdate", request =>
            {
                XElement product = products.Elements("Product").FirstOrDefault(p => (string)p.Attribute("Id") == SoapServer.Value(request, "productID"));
                Version current = Version.TryParse(SoapServer.Value(request, "currentVersion"), out var v) ? v : new Version(1, 0, 0, 0);
                bool hasUpdate = product != null && new Version((string)product.Attribute("LatestVersion")) > current;
                string hotfix = hasUpdate ? null : (string)product?.Attribute("HotfixMessage");
                return new[]
                {
                    new XElement("CheckForNewUpdateResult", hasUpdate),
                    new XElement("updateUrl", hasUpdate ? "http://127.0.0.1:" + port + "/downloads/" + (string)product.Attribute("DownloadFile") : ""),
                    new XElement("updateMessage", hasUpdate ? (string)product.Attribute("UpdateMessage") : ""),
                    new XElement("updateVersion", (string)product?.Attribute("LatestVersion") ?? ""),
                    new XElement("marketingUrl", (string)product?.Attribute("MarketingUrl") ?? ""),
                    new XElement("throttled", false),
                    new XElement("bHotfixMessage", !string.IsNullOrEmpty(hotfix)),
                    new XElement("serverBalloonMessage", hotfix ?? ""),
                };
            });
            return server;
        }
    }
}
