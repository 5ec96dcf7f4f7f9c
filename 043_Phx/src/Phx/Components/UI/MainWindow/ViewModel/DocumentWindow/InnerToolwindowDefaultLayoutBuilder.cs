/*
 * Builds and extends docking layouts in Actipro's serialized XML form from a list of
 * per-tool-window settings. CreateNewLayout and ExtendLayout both go through CreateLayoutIntern.
 * It first prunes auto-hide and floating entries whose tool window is no longer marked open. It
 * then puts each configured window into the auto-hide tab strip for its side, rebuilds the docked
 * content around the workspace, adds a floating host per floating window, and finally registers
 * every configured window in ToolWindows. RemoveToolWindow only clears a window's IsOpen flag, so
 * its auto-hide and floating entries are pruned on the next ExtendLayout pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.ApplicationService.Services;
using Side = ActiproSoftware.Windows.Controls.Side;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
public static class InnerToolwindowDefaultLayoutBuilder
{
    /// <summary>
    /// Settings for one tool window. FloatingSize is used as the size in every placement: the
    /// floating host size, the docked size of open containers, and the ContainerDockedSize of
    /// tracks and XmlToolWindow entries.
    /// </summary>
    public struct ToolWindowLayoutConfig
    {
        public ToolWindowLayoutConfig(Guid uniqueId, Guid serializationId, ToolItemDockSide defaultDockSide,
            bool isOpenInitially, bool openFloating, Size floatingSize, Point floatingPoint)
        {
            UniqueId = uniqueId;
            SerializationId = serializationId;
            DefaultDockSide = defaultDockSide;
            IsOpenInitially = isOpenInitially;
            OpenFloating = openFloating;
            FloatingSize = floatingSize;
            FloatingPoint = floatingPoint;
        }
        public Guid UniqueId { get; set; }
        /// <summary>
        /// Stored in the layout as its ToString() form, so RemoveToolWindow must be given that same
        /// string to find the window.
        /// </summary>
        public Guid SerializationId { get; set; }
        public bool IsOpenInitially { get; set; }
        public ToolItemDockSide DefaultDockSide { get; set; }
        /// <summary>
        /// OpenFloating keeps the window out of the docked content and gives it its own floating
        /// host at FloatingPoint. Combined with IsOpenInitially, it also keeps the window out of
        /// the auto-hide strips.
        /// </summary>
        public bool OpenFloating { get; set; }
        public Size FloatingSize { get; set; }
        public Point FloatingPoint { get; set; }
    }
    /// <summary>
    /// Starts from a fresh layout serialized with all behaviors, so there is no earlier auto-hide
    /// host or tool window list to prune against.
    /// </summary>
    public static XmlDockSiteLayout CreateNewLayout(IList<ToolWindowLayoutConfig> toolWindowConfigs)
    {
        return CreateLayoutIntern(new XmlDockSiteLayout { SerializationFormat = DockSiteSerializationBehavior.All }, toolWindowConfigs);
    }
    /// <summary>
    /// Modifies rootLayout in place and returns the same instance. Its docked Content and
    /// AutoHideHost object are replaced, while auto-hide entries and floating hosts of still-open
    /// windows are carried over.
    /// </summary>
    public static XmlDockSiteLayout ExtendLayout(XmlDockSiteLayout rootLayout, IList<ToolWindowLayoutConfig> toolWindowConfigs)
    {
        return CreateLayoutIntern(rootLayout, toolWindowConfigs);
    }
    /// <summary>
    /// Flags only the first tool window whose SerializationId matches as closed. A null layout or
    /// no match leaves everything unchanged.
    /// </summary>
    public static void RemoveToolWindow(XmlDockSiteLayout? rootDockSiteLayout, string SerializationString)
    {
        var xmlToolWindow = rootDockSiteLayout?.ToolWindows.FirstOrDefault(itm => itm.SerializationId == SerializationString);
        if(xmlToolWindow != null) 
        xmlToolWindow.IsOpen = false;
    }
    /// <summary>
    /// Mutates rootLayout step by step. Auto-hide entries of closed windows are pruned, then new
    /// auto-hide entries are added, then the docked content is rebuilt, then floating hosts are
    /// pruned and added, and finally ToolWindows entries are added. ToolWindows is appended last,
    /// so every pruning step consults only the entries the layout already had.
    /// </summary>
    static XmlDockSiteLayout CreateLayoutIntern(XmlDockSiteLayout rootLayout, IList<ToolWindowLayoutConfig> toolWindowConfigs)
    {
        // Each helper starts with a fresh strip holding one 600x600 container. An existing strip
        // of the same side replaces it below, so only sides missing from the old host keep the
        // fresh one.
        var bottomLayout = new AutoHideHelper(ToolItemDockSide.Bottom);
        var leftLayout = new AutoHideHelper(ToolItemDockSide.Left);
        var rightLayout = new AutoHideHelper(ToolItemDockSide.Right);
        var topLayout = new AutoHideHelper(ToolItemDockSide.Top);
        if (rootLayout.AutoHideHost != null)
        {
            foreach (var autoHideTabStrip in rootLayout.AutoHideHost.Children)
            {
                foreach (var toolWindowContainer in autoHideTabStrip.Children)
                {
                    // Removal is deferred until after the loop, so the children collection is not
                    // modified while it is being enumerated.
                    var removedChildren = new XmlDockingObjectCollection();
                    foreach (var xmlDockingObject in toolWindowContainer.Children)
                    {
                        switch (xmlDockingObject)
                        {
                            // Entries whose tool window is still open are kept and closed ones are
                            // removed. The lookup result is dereferenced directly, so every entry
                            // is expected to have an XmlToolWindow with the same UniqueId.
                            case XmlTrack xmlTrack when
                            rootLayout.ToolWindows.FirstOrDefault(itm => itm.UniqueId == xmlTrack.UniqueId)!.IsOpen:
                                continue;
                            case XmlTrack xmlTrack:
                                removedChildren.Add(xmlDockingObject);
                                break;
                            case XmlToolWindowRef xmlToolWindowRef when
                            rootLayout.ToolWindows.FirstOrDefault(itm => itm.UniqueId == xmlToolWindowRef.UniqueId)!.IsOpen:
                                continue;
                            case XmlToolWindowRef xmlToolWindowRef:
                                removedChildren.Add(xmlDockingObject);
                                break;
                        }
                    }

                    foreach (var ro in removedChildren)
                    {
                        toolWindowContainer.Children.Remove(ro);
                    }
                }
            }

            // merge into global autohiding tabstrips
            foreach (var xmlAutoHideTabStrip in rootLayout.AutoHideHost.Children)
            {
                // If the old host has two strips for one side, the later one wins and the earlier
                // one is dropped when the host is rebuilt.
                switch (xmlAutoHideTabStrip.Side)
                {
                    case Side.Bottom:
                        bottomLayout.AutoHideTabStrip = xmlAutoHideTabStrip;
                        break;
                    case Side.Left:
                        leftLayout.AutoHideTabStrip = xmlAutoHideTabStrip;
                        break;
                    case Side.Right:
                        rightLayout.AutoHideTabStrip = xmlAutoHideTabStrip;
                        break;
                    case Side.Top:
                        topLayout.AutoHideTabStrip = xmlAutoHideTabStrip;
                        break;
                }    
            }
        }
        // Open floating windows get no auto-hide entry; every other window gets one. Open windows
        // are recorded as an XmlTrack carrying their size and closed ones as an XmlToolWindowRef,
        // the reverse of the docked content built below.
        foreach (var toolWindowConfig in toolWindowConfigs)
        {
            if (toolWindowConfig.OpenFloating && toolWindowConfig.IsOpenInitially) continue;
            XmlDockingObject dockingObject;
            if (toolWindowConfig.IsOpenInitially)
            {
                dockingObject = new XmlTrack
                { UniqueId = toolWindowConfig.UniqueId, ContainerDockedSize = toolWindowConfig.FloatingSize };
            }
            else
            {
                dockingObject = new XmlToolWindowRef
                { UniqueId = toolWindowConfig.UniqueId };
            }

            AutoHideHelper? ahh = null;
            // Any other DockSide value leaves ahh null, and the window gets no auto-hide entry.
            switch (toolWindowConfig.DefaultDockSide)
            {  
                case ToolItemDockSide.Top: ahh = topLayout; break;
                case ToolItemDockSide.Left: ahh = leftLayout; break;
                case ToolItemDockSide.Right: ahh = rightLayout; break;
                case ToolItemDockSide.Bottom: ahh = bottomLayout; break;
            }

            if (ahh != null)
            {
                ahh.ToolWindowContainer.Children.Add(dockingObject);
                // Each added window becomes the selected one, so the last config per side decides
                // the selection. For example, Left configs A then B leave B selected.
                ahh.ToolWindowContainer.SelectedWindowUniqueId = toolWindowConfig.UniqueId;
            }
        }



        {
            // create new AutoHideHost
            var autoHideHost = new XmlAutoHideHost();
            // Strips are added in left, top, right, bottom order, and the new host replaces the
            // old one wholesale.
            autoHideHost.Children.Add(leftLayout.AutoHideTabStrip);
            autoHideHost.Children.Add(topLayout.AutoHideTabStrip);
            autoHideHost.Children.Add(rightLayout.AutoHideTabStrip);
            autoHideHost.Children.Add(bottomLayout.AutoHideTabStrip);
            rootLayout.AutoHideHost = autoHideHost;
        }
        {
            // create new content, use root list or nested list depending on whether we have stacked layout occurrence (top, bottom)
            var hasTopOrBottomConfig = toolWindowConfigs.Any(itm => itm.DefaultDockSide == ToolItemDockSide.Top ||
                                                                   itm.DefaultDockSide == ToolItemDockSide.Bottom);
            var topChildren = new XmlDockingObjectCollection();
            var leftChildren = new XmlDockingObjectCollection();
            var rightChildren = new XmlDockingObjectCollection();
            var bottomChildren = new XmlDockingObjectCollection();
            foreach (var toolWindowConfig in toolWindowConfigs)
            {
                // Only non-floating windows are docked, each in its own container. An open window
                // is placed by XmlToolWindowRef in a container sized FloatingSize. A closed one
                // gets a zero-sized container holding only an XmlTrack.
                if (!toolWindowConfig.OpenFloating)
                {
                    var container = new XmlToolWindowContainer() { DockedSize = new Size(0, 0) };
                    XmlDockingObject dockingObject;
                    if (toolWindowConfig.IsOpenInitially)
                    {
                        container.DockedSize = toolWindowConfig.FloatingSize;
                        dockingObject = new XmlToolWindowRef
                        { UniqueId = toolWindowConfig.UniqueId };
                    }
                    else
                    {
                        dockingObject = new XmlTrack
                        { UniqueId = toolWindowConfig.UniqueId, ContainerDockedSize = toolWindowConfig.FloatingSize };
                    }
                    container.Children.Add(dockingObject);
                    switch (toolWindowConfig.DefaultDockSide)
                    {
                        case ToolItemDockSide.Top: topChildren.Add(container); break;
                        case ToolItemDockSide.Left: leftChildren.Add(container); break;
                        case ToolItemDockSide.Right: rightChildren.Add(container); break;
                        case ToolItemDockSide.Bottom: bottomChildren.Add(container); break;
                    }
                }
            }

            // Example: configs Left A, Bottom B and Right C produce horizontal [A, vertical
            // [workspace, B], C]. Whatever Content the layout had before is discarded.
            var horizontalChildren = new XmlSplitContainer { Orientation = Orientation.Horizontal, DockedSize = new Size(200, 200) };
            horizontalChildren.Children.AddRange(leftChildren);
            // hasTopOrBottomConfig also counts floating configs, so a single floating Top window
            // still produces the vertical split, with the workspace as its only child.
            if (hasTopOrBottomConfig)
            {
                var verticalChildren = new XmlSplitContainer { Orientation = Orientation.Vertical, DockedSize = new Size(200,200) };
                verticalChildren.Children.AddRange(topChildren);
                verticalChildren.Children.Add(new XmlWorkspace());
                verticalChildren.Children.AddRange(bottomChildren);
                horizontalChildren.Children.Add(verticalChildren);
            }
            else
            {
                horizontalChildren.Children.Add(new XmlWorkspace());    
            }
            horizontalChildren.Children.AddRange(rightChildren);
            rootLayout.Content = horizontalChildren;
        }

        {
            // remove raftinghosts if they got containers, which are "empty" (don't contain open toolwindows)
            if (rootLayout.RaftingHosts.Any())
            {
                // Hosts are collected first and removed after the loop, for the same enumeration
                // reason as the auto-hide pruning.
                var rhToRemove = new XmlRaftingHostCollection();
                foreach (var xmlRaftingHost in rootLayout.RaftingHosts)
                {
                    // Only hosts whose Content is a single XmlToolWindowContainer are pruned;
                    // hosts with other content are left alone. A host is dropped once pruning
                    // empties its container.
                    if (xmlRaftingHost.Content is XmlToolWindowContainer tcToRemove)
                    {
                        var removedChildren = new XmlDockingObjectCollection();
                        foreach (var xmlDockingObject in tcToRemove.Children)
                        {
                            switch (xmlDockingObject)
                            {
                                case XmlTrack xmlTrack when rootLayout.ToolWindows.FirstOrDefault(itm => itm.UniqueId == xmlTrack.UniqueId)!.IsOpen:
                                    continue;
                                case XmlTrack xmlTrack:
                                    removedChildren.Add(xmlDockingObject);
                                    break;
                                case XmlToolWindowRef xmlToolWindowRef when rootLayout.ToolWindows.FirstOrDefault(itm => itm.UniqueId == xmlToolWindowRef.UniqueId)!.IsOpen:
                                    continue;
                                case XmlToolWindowRef xmlToolWindowRef:
                                    removedChildren.Add(xmlDockingObject);
                                    break;
                            }
                        }
                        foreach (var ro in removedChildren)
                        {
                            tcToRemove.Children.Remove(ro);
                        }
                        if (!tcToRemove.Children.Any())
                        {
                            rhToRemove.Add(xmlRaftingHost);
                        }
                    }
                }

                foreach (var xmlRaftingHost in rhToRemove)
                {
                    rootLayout.RaftingHosts.Remove(xmlRaftingHost);
                }
            }

            // add new raftinghosts for toolwindows which should appear floating initially
            foreach (var toolWindowConfig in toolWindowConfigs)
            {
                // Each floating config gets a new host with a fresh UniqueId. Hosts are added
                // after pruning, so none is removed in this pass. Passing the same config to
                // ExtendLayout again adds a second host, because the first one's window is still
                // flagged open.
                if (toolWindowConfig.OpenFloating)
                {
                    var raftingHost = new XmlRaftingHost
                    {
                        Location = toolWindowConfig.FloatingPoint,
                        Size = toolWindowConfig.FloatingSize,
                        WindowState = WindowState.Normal,
                        UniqueId = Guid.NewGuid()
                    };
                    var container = new XmlToolWindowContainer();
                    // Mirrors the docked content. An open window gets a ref in a container sized
                    // FloatingSize, and a closed one gets a track in a zero-sized container.
                    if (toolWindowConfig.IsOpenInitially)
                    {
                        container.DockedSize = toolWindowConfig.FloatingSize;
                        container.Children.Add(new XmlToolWindowRef { UniqueId = toolWindowConfig.UniqueId });
                    }
                    else
                    {
                        container.DockedSize = new Size(0,0);
                        container.Children.Add(new XmlTrack
                        { UniqueId = toolWindowConfig.UniqueId, ContainerDockedSize = toolWindowConfig.FloatingSize });
                    }
                    raftingHost.Content = container;
                    rootLayout.RaftingHosts.Add(raftingHost);
                }
            }
        }
        // Every configured window is appended with IsOpen true, even when IsOpenInitially is
        // false. State is Floating for floating windows and the enum default otherwise.
        foreach (var toolWindowConfig in toolWindowConfigs)
        {
            // add flag if toolwindow is open at all
            XmlDockingWindowState state = default;
            if (toolWindowConfig.OpenFloating) state = XmlDockingWindowState.Floating;
            rootLayout.ToolWindows.Add(new XmlToolWindow
            {
                UniqueId = toolWindowConfig.UniqueId,
                SerializationId = toolWindowConfig.SerializationId.ToString(),
                ContainerDockedSize = toolWindowConfig.FloatingSize,
                IsOpen = true,
                State = state
            });
        }

        return rootLayout;

    }

    class AutoHideHelper
    {
        public XmlAutoHideTabStrip AutoHideTabStrip { get; set; }
        /// <summary>
        /// Always the first child of the strip. An adopted strip with no containers makes this
        /// throw, and any extra containers in an adopted strip receive no new windows.
        /// </summary>
        public XmlToolWindowContainer ToolWindowContainer => AutoHideTabStrip.Children[0];
        public AutoHideHelper(ToolItemDockSide side)
        {
            // (Side)side converts by numeric value, so Top, Left, Right and Bottom in
            // ToolItemDockSide must have the same numbers as in Side.
            AutoHideTabStrip = new XmlAutoHideTabStrip { Side = (Side)side };
            AutoHideTabStrip.Children.Add(new XmlToolWindowContainer { DockedSize = new Size(600, 600) });
        }
    }
}
