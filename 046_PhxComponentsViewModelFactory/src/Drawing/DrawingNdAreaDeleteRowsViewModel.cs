using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System.Linq.Expressions;
using Phx.Components.Native;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Business;
using System.Globalization;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// Defines the <see cref="DrawingNdAreaDeleteRowsViewModel" />
    /// </summary>
    public class DrawingNdAreaDeleteRowsViewModel : DrawingNdAreaBaseViewModel<IDrawing2DeleteRows>, IDrawingNdAreaDeleteRowsViewModel
    {
        /// <summary>
        /// Defines the <see cref="XAttributeNames"/>
        /// </summary>
        enum XAttributeNames
        {
            /// <summary>
            /// Defines the DrawingDeleteRowsViewModel
            /// </summary>
            DrawingDeleteRowsViewModel,

            /// <summary>
            /// Defines the Version
            /// </summary>
            v,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingNdAreaDeleteRowsViewModel"/> class.
        /// </summary>
        public DrawingNdAreaDeleteRowsViewModel(IDrawing2DeleteRows drawing) : base(drawing)
        {
        }

        /// <summary>
        /// Display the current option description.
        /// it could be the latest one in the toolbar or in the ribbon UI.
        /// </summary>
        public override string TextDescription { get => Translation["DeleteRow_StartRibbonCommandTooltip"].ToString(); }

        /// <summary>
        /// The Cleanup
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// The OnDrawingPropertyChanged
        /// </summary>
        /// <param name="e">The e<see cref="Drawing2PropertyKind"/></param>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            // Nothing is handled here, so every drawing change goes to the base class.
            switch (e)
            {
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }

        /// <summary>
        /// json/xml node type name must not change with class name
        /// </summary>
        /// <param name="node">The node<see cref="XElement"/></param>
        /// <returns>The <see cref="bool"/></returns>
        protected override bool Load(XElement node)
        {
            // This literal must keep matching the element name written by Save, even if the class
            // is renamed.
            string nodeTypeName = "DrawingDeleteRowsViewModel";
            if (node.Name != nodeTypeName)
            {
                //It's OK, backward compatible!
                return false;
            }

            // Only the presence and numeric form of the version are checked; this tool has no
            // options to restore, so any numeric version is accepted.
            XAttribute vAttribute = node.Attribute(XAttributeNames.v.ToString());
            if (vAttribute == null)
            {
                return false;
            }

            int tmpInt;
            if (!int.TryParse(vAttribute.Value, out tmpInt))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Save
        /// </summary>
        /// <param name="schema">The schema<see cref="IStorageSchema"/></param>
        /// <returns>The <see cref="XElement"/></returns>
        protected override XElement Save(IStorageSchema schema)
        {
            int version = 1;
            // Only the element name and version are written; Load depends on both.
            XElement node = new XElement(XAttributeNames.DrawingDeleteRowsViewModel.ToString());
            // The version is written with the invariant culture so it parses the same on any
            // locale.
            node.SetAttributeValue(XAttributeNames.v.ToString(), version.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return node;
        }

        /// <summary>
        /// Gets or sets the OptionSerialize
        /// </summary>
        protected override XElement OptionSerialize
        {
            get
            {
                // The options element is kept in InterProcessData instead of on this instance.
                return InterProcessData.GetDrawingDeleteRowOptionV2();
            }
            set
            {
                InterProcessData.SetDrawingDeleteRowOptionV2(value);
            }
        }
    }
}
