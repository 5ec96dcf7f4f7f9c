/*
 * Wraps an IDrawing2FillingSelection for binding. It exposes HorizontalStateOffset and a
 * translated tooltip text, and stores a version-1 XML element. In PatternKw projects that element
 * also carries KwLayerMode. Save and Load test the same global project kind, so an element
 * round-trips only while that kind is unchanged.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Xml.Linq;
using static Phx.DependencyInjectionFactory;

namespace Phx.Components.ViewModelFactory.Drawing
{
    public class DrawingNdAreaFillingSelectionViewModel : DrawingNdAreaBaseViewModel<IDrawing2FillingSelection>, IDrawingNdAreaFillingSelectionViewModel, IDrawingOptionKwLayerViewModel
    {
        public DrawingNdAreaFillingSelectionViewModel(IDrawing2FillingSelection drawing) : base(drawing)
        {
        }

        /// <summary>
        /// The text is looked up from Translation on every read, so a language switch is picked up
        /// without caching.
        /// </summary>
        public override string TextDescription => Translation["FillingSelectionCommandTooltip"].ToString();

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Only FillingSelection_HorizontalStateOffset is mapped to a property here. Every other
        /// kind goes to the base handler.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            if (e == Drawing2PropertyKind.FillingSelection_HorizontalStateOffset)
            {
                OnPropertyChanged(() => HorizontalStateOffset);
            }
            else
            {
                base.OnDrawingPropertyChanged(e);
            }
        }
        private enum XAttributeNames
        {
            DrawingFillingSelectionViewModel,
            v,
            KwLayerMode
        }

        #region Serialize V1関連

        protected override bool Load(XElement node)
        {
            const string nameTag = "DrawingFillingSelectionViewModel";
            if (node.Name != nameTag) { return false; }

            var serializeVersion = node.Attribute(XAttributeNames.v.ToString());
            if (serializeVersion == null) { return false; }
            // A missing or non-integer version rejects the node with false, without calling
            // AddError. An integer other than 1 returns true without reading anything.
            if (int.TryParse(serializeVersion.Value, out int v) == false) { return false; }

            if (v == 1)
            {
                // This condition must match the one in Save. Loading a file saved under another
                // project kind while the project is PatternKw reports AttributeMissing.
                if (GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
                {
                    const XAttributeNames NAME = XAttributeNames.KwLayerMode;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        // Enum.TryParse accepts the name that Save writes, and also numeric text.
                        if (Enum.TryParse(xmlAttribute.Value, out KwLayer value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        KwLayerMode = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
            }
            return true;
        }

        protected override XElement Save(IStorageSchema schema)
        {
            const int VERSION = 1;
            var element = new XElement(XAttributeNames.DrawingFillingSelectionViewModel.ToString());
            element.SetAttributeValue(XAttributeNames.v.ToString(), VERSION.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
            {
                element.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(), KwLayerMode.ToString());
            }
            return element;
        }
        #endregion

        /// <summary>
        /// Reads Drawing directly and raises a notification only when the value changes. It is not
        /// included in Save or Load.
        /// </summary>
        public int HorizontalStateOffset
        {
            get { return Drawing.HorizontalStateOffset; }
            set
            {
                if (Drawing.HorizontalStateOffset != value)
                {
                    Drawing.HorizontalStateOffset = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
