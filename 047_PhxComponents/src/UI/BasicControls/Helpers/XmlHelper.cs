using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.UI.BasicControls.Helpers
{
    /// <summary>
    /// Parsing of XML text kept in settings and option strings.
    /// </summary>
    public static class XmlHelper {

        /// <summary>
        /// Parses the text as one XML element. Empty text or text that is no well-formed XML gives
        /// false and a null element, without an exception.
        /// </summary>
        public static bool TryParseXElement(string text, out XElement element, LoadOptions options = LoadOptions.None) {
            element = null;
            if (string.IsNullOrEmpty(text))
                return false;

            try {
                element = XElement.Parse(text, options);
                return true;
            }
            catch (XmlException) {
                return false;
            }
        }
    }
}
