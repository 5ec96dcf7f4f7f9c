// Stand-in for ActiproSoftware.Windows.Controls.Docking.Serialization: the layout of a dock site as
// plain objects (tool windows, their containers, split containers, the workspace, auto-hide strips
// and floating hosts), written to and read from XML by DockSiteLayoutSerializer.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public enum DockSiteSerializationBehavior
    {
        All,
        ToolWindowsOnly,
    }

    public enum DockingWindowDeserializationBehavior
    {
        Discard,
        LazyLoad,
        AutoCreate,
    }

    public enum XmlDockingWindowState
    {
        Docked,
        Floating,
        AutoHide,
        Document,
        MaximizedDocument,
    }

    [XmlInclude(typeof(XmlToolWindowRef))]
    [XmlInclude(typeof(XmlTrack))]
    [XmlInclude(typeof(XmlToolWindowContainer))]
    [XmlInclude(typeof(XmlSplitContainer))]
    [XmlInclude(typeof(XmlWorkspace))]
    public abstract class XmlDockingObject
    {
    }

    public class XmlDockingObjectCollection : List<XmlDockingObject>
    {
    }

    /// <summary>A tool window shown in a container.</summary>
    public class XmlToolWindowRef : XmlDockingObject
    {
        public Guid UniqueId { get; set; }
    }

    /// <summary>A place a closed tool window returns to when opened again.</summary>
    public class XmlTrack : XmlDockingObject
    {
        public Guid UniqueId { get; set; }

        public Size ContainerDockedSize { get; set; }
    }

    public class XmlToolWindowContainer : XmlDockingObject
    {
        public XmlDockingObjectCollection Children { get; set; } = new XmlDockingObjectCollection();

        public Size DockedSize { get; set; }

        public Guid? SelectedWindowUniqueId { get; set; }
    }

    public class XmlSplitContainer : XmlDockingObject
    {
        public Orientation Orientation { get; set; }

        public Size DockedSize { get; set; }

        public XmlDockingObjectCollection Children { get; set; } = new XmlDockingObjectCollection();
    }

    /// <summary>The place of the documents.</summary>
    public class XmlWorkspace : XmlDockingObject
    {
    }

    public class XmlAutoHideTabStrip
    {
        public Side Side { get; set; }

        public List<XmlToolWindowContainer> Children { get; set; } = new List<XmlToolWindowContainer>();
    }

    public class XmlAutoHideHost
    {
        public List<XmlAutoHideTabStrip> Children { get; set; } = new List<XmlAutoHideTabStrip>();
    }

    /// <summary>A floating window holding docking windows.</summary>
    public class XmlRaftingHost
    {
        public Guid UniqueId { get; set; }

        public Point Location { get; set; }

        public Size Size { get; set; }

        public WindowState WindowState { get; set; }

        public XmlDockingObject Content { get; set; }
    }

    public class XmlRaftingHostCollection : List<XmlRaftingHost>
    {
    }

    public class XmlToolWindow
    {
        public Guid UniqueId { get; set; }

        public string SerializationId { get; set; }

        public Size ContainerDockedSize { get; set; }

        public bool IsOpen { get; set; }

        public XmlDockingWindowState State { get; set; }
    }

    [XmlRoot("DockSiteLayout")]
    public class XmlDockSiteLayout
    {
        public DockSiteSerializationBehavior SerializationFormat { get; set; }

        public List<XmlToolWindow> ToolWindows { get; set; } = new List<XmlToolWindow>();

        public XmlAutoHideHost AutoHideHost { get; set; }

        public XmlDockingObject Content { get; set; }

        public XmlRaftingHostCollection RaftingHosts { get; set; } = new XmlRaftingHostCollection();
    }
}
