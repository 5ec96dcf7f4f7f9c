using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    /// <summary>
    /// The user's control column layouts (written from its callers: the control data header and its
    /// context menu): per layout kind the control data columns shown, in header order, kept in the
    /// interprocess settings (ControlColumnUserLayoutV2) as XML. The element and attribute names
    /// and the comma separated column names are chosen here (no file gives the format).
    /// </summary>
    internal class CdHeaderItemsLayout
    {
        private readonly Dictionary<CdHeaderItemsLayoutKind, List<RasterImageControlDataKind>> layouts = new();

        /// <summary>
        /// Reads a stored layout text; null when there is none or it does not parse. Column names
        /// this version does not hold are skipped.
        /// </summary>
        public static CdHeaderItemsLayout Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                return Parse(XElement.Parse(text));
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a stored layout element; null when there is none.
        /// </summary>
        public static CdHeaderItemsLayout Parse(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var result = new CdHeaderItemsLayout();
            foreach (XElement layout in element.Elements("Layout"))
            {
                if (Enum.TryParse((string)layout.Attribute("Kind"), out CdHeaderItemsLayoutKind kind))
                {
                    result.layouts[kind] = layout.Value
                        .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                        .Select(name => Enum.TryParse(name, out RasterImageControlDataKind column) ? (RasterImageControlDataKind?)column : null)
                        .Where(column => column.HasValue)
                        .Select(column => column.Value)
                        .ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// The layout kind of a state: each state keeps its own layout (the design filter and
        /// recolour design states share the design state's, the partial expanded the expanded one's).
        /// </summary>
        public static CdHeaderItemsLayoutKind GetHeaderItemsLayoutKind(IStateDataBase state)
        {
            switch (state?.StateKind)
            {
                case StateKind.Design:
                case StateKind.DesignFilter:
                case StateKind.RecolorDesign:
                    return CdHeaderItemsLayoutKind.DesignState;
                case StateKind.Expanded:
                case StateKind.PartialExpanded:
                    return CdHeaderItemsLayoutKind.ExpandedState;
                case StateKind.Technic:
                    return CdHeaderItemsLayoutKind.TechnicState;
                case StateKind.ColorArrangement:
                    return CdHeaderItemsLayoutKind.ColorArrangement;
                case StateKind.ModuleArrangement:
                    return CdHeaderItemsLayoutKind.ModuleArrangement;
                case StateKind.KnittingElement:
                    return CdHeaderItemsLayoutKind.KnittingElement;
                case StateKind.PatternElement:
                    return CdHeaderItemsLayoutKind.PatternElement;
                default:
                    return CdHeaderItemsLayoutKind.Unknown;
            }
        }

        public bool HasLayout(CdHeaderItemsLayoutKind kind) => layouts.ContainsKey(kind);

        public IEnumerable<RasterImageControlDataKind> GetLayout(CdHeaderItemsLayoutKind kind) =>
            layouts.TryGetValue(kind, out List<RasterImageControlDataKind> columns) ? columns : Enumerable.Empty<RasterImageControlDataKind>();

        public void SetLayout(CdHeaderItemsLayoutKind kind, IEnumerable<RasterImageControlDataKind> columns) => layouts[kind] = columns.ToList();

        public void ResetLayout(CdHeaderItemsLayoutKind kind) => layouts.Remove(kind);

        /// <summary>
        /// The layouts as XML text; empty when none is stored.
        /// </summary>
        public override string ToString()
        {
            if (layouts.Count == 0)
            {
                return string.Empty;
            }

            return new XElement("ControlColumnUserLayout",
                layouts.Select(layout => new XElement("Layout", new XAttribute("Kind", layout.Key), string.Join(",", layout.Value)))).ToString();
        }
    }
}
