// Stand-in for ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer:
// writes a dock site's layout (its tool windows, their states and whether they are open) as XML and
// applies a layout read back to a dock site.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public class DockSiteLayoutSerializer
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(XmlDockSiteLayout));

        public XmlDockSiteLayout RootNode { get; set; }

        public DockSiteSerializationBehavior SerializationBehavior { get; set; }

        public DockingWindowDeserializationBehavior DocumentWindowDeserializationBehavior { get; set; }

        public DockingWindowDeserializationBehavior ToolWindowDeserializationBehavior { get; set; }

        public bool CanSerializeUnusedLazyLoadData { get; set; }

        /// <summary>Whether ApplyTo leaves open document windows open (the stand-in's layouts hold no documents, so it always does).</summary>
        public bool CanKeepExistingDocumentWindowsOpen { get; set; }

        /// <summary>The layout of the dock site's tool windows.</summary>
        public XmlDockSiteLayout CreateRootNodeFor(DockSite dockSite)
        {
            var layout = new XmlDockSiteLayout { SerializationFormat = SerializationBehavior };
            foreach (var window in dockSite.ToolWindows)
            {
                layout.ToolWindows.Add(new XmlToolWindow
                {
                    UniqueId = window.UniqueId,
                    SerializationId = window.SerializationId,
                    IsOpen = window.IsOpen,
                    State = (XmlDockingWindowState)window.State,
                    ContainerDockedSize = new System.Windows.Size(window.ActualWidth, window.ActualHeight),
                });
            }
            return layout;
        }

        /// <summary>Opens, closes and places the dock site's tool windows as the layout says; unknown windows are left as they are.</summary>
        public void ApplyTo(DockSite dockSite)
        {
            if (RootNode == null) return;
            foreach (var node in RootNode.ToolWindows)
            {
                var window = dockSite.ToolWindows.FirstOrDefault(w => w.UniqueId == node.UniqueId)
                             ?? dockSite.ToolWindows.FirstOrDefault(w => node.SerializationId != null && w.SerializationId == node.SerializationId);
                if (window == null) continue;
                if (!node.IsOpen)
                {
                    window.Close();
                    continue;
                }
                switch (node.State)
                {
                    case XmlDockingWindowState.Floating: window.Float(); break;
                    case XmlDockingWindowState.AutoHide: window.AutoHide(); break;
                    default: window.Open(); break;
                }
            }
        }

        public string SaveToString()
        {
            using var writer = new StringWriter();
            serializer.Serialize(writer, RootNode);
            return writer.ToString();
        }

        public string SaveToString(DockSite dockSite)
        {
            RootNode = CreateRootNodeFor(dockSite);
            return SaveToString();
        }

        public void SaveToXmlWriter(XmlWriter writer) => serializer.Serialize(writer, RootNode);

        public void LoadFromString(string layout)
        {
            using var reader = new StringReader(layout);
            RootNode = (XmlDockSiteLayout)serializer.Deserialize(reader);
        }

        public void LoadFromXmlReader(XmlReader reader) => RootNode = (XmlDockSiteLayout)serializer.Deserialize(reader);
    }
}
