/*
 * Converts Actipro dock site layouts between a layout string, an XmlDockSiteLayout object tree and
 * an XElement, all through one static DockSiteLayoutSerializer. Each method either loads its input
 * into the serializer and returns its RootNode, or assigns RootNode and saves it. The serializer's
 * RootNode is therefore shared state, left behind by whichever call ran last.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using System;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public static class DockSiteLayoutHelper
    {
        public static XmlDockSiteLayout? ConvertLayoutStringToXmlLayout(string layoutString)
        {
            XmlDockSiteLayout? xmlDockSiteLayout = null;
            // Any exception while parsing the string is printed to the console, and the method
            // returns null instead of throwing.
            try
            {
                dockSiteLayoutSerializer.LoadFromString(layoutString);
                xmlDockSiteLayout = dockSiteLayoutSerializer.RootNode;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return xmlDockSiteLayout;
        }

        public static XElement? XmlDockSiteLayoutToXElement(XmlDockSiteLayout? dockSiteLayout)
        {
            if (dockSiteLayout is null) return null;

            XDocument doc = new();

            XmlWriter writer = doc.CreateWriter();
            dockSiteLayoutSerializer.RootNode = dockSiteLayout;
            dockSiteLayoutSerializer.SaveToXmlWriter(writer);
            // Closing the writer flushes the serialized XML into doc, so Root is read only
            // afterwards.
            writer.Close();

            return doc.Root;
        }

        public static XmlDockSiteLayout? XElementToXmlDockSiteLayout(XElement sourceElement)
        {
            // Accepts either the DockSiteLayout element itself or a parent that holds it as a
            // direct child; if neither matches, null is returned.
            if (sourceElement.Name != DockSiteLayoutElementName)
                sourceElement = sourceElement.Element(DockSiteLayoutElementName);

            if (sourceElement is null) return null;

            using XmlReader reader = sourceElement.CreateReader();
            dockSiteLayoutSerializer.LoadFromXmlReader(reader);
            return dockSiteLayoutSerializer.RootNode;
        }

        private static readonly DockSiteLayoutSerializer dockSiteLayoutSerializer = new();
        private static readonly XName DockSiteLayoutElementName = "DockSiteLayout";
    }
}
