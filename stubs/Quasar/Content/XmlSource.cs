// Stand-in for the engine's XML content asset: the text of one XML data file, loaded from disk.
using System.IO;
using System.Xml.Linq;

namespace Quasar.ContentPipeline
{
    public partial class XmlSource
    {
        private string xmlCode;

        /// <summary>
        /// The XML text of the asset, as the game passes it to XDocument.Parse.
        /// </summary>
        public string XmlCode
        {
            get { return xmlCode; }
        }

        private XmlSource(string xmlCode)
        {
            this.xmlCode = xmlCode;
        }

        /// <summary>
        /// Reads the XML file at the given path. The file is parsed once here so a malformed
        /// or missing file fails at load time, with the path in the exception.
        /// </summary>
        public static XmlSource FromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("XML content file not found: " + path, path);
            }
            XDocument doc = XDocument.Load(path, LoadOptions.None);
            return new XmlSource(doc.ToString(SaveOptions.None));
        }
    }
}
