/*
 * Wraps an IDrawing2FillingManual for binding. It adds no properties of its own, so its XML
 * element carries only a version attribute. Load accepts any element with the right name and an
 * integer version.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Xml.Linq;
using static Phx.DependencyInjectionFactory;

namespace Phx.Components.ViewModelFactory.Drawing
{
    public class DrawingNdAreaFillingManualViewModel : DrawingNdAreaBaseViewModel<IDrawing2FillingManual>,IDrawingNdAreaFillingManualViewModel, IDrawingOptionKwLayerViewModel
    {
        public DrawingNdAreaFillingManualViewModel(IDrawing2FillingManual drawing) : base(drawing)
        {
        }

        public override void Cleanup()
        {
        }

        public override void ChangeLanguage()
        {
        }

        /// <summary>
        /// There are no properties specific to this class to map, so every change kind is passed to
        /// the base handler.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            base.OnDrawingPropertyChanged(e);
        }

        private enum XAttributeNames
        {
            DrawingFillingManualViewModel,
            v
        }

        #region Serialize

        #region V1

        protected override bool Load(XElement node)
        {
            const string nameTag = "DrawingFillingManualViewModel";
            if (node.Name != nameTag) { return false; }

            var serializeVersion = node.Attribute(XAttributeNames.v.ToString());
            if (serializeVersion == null) { return false; }
            // The parsed version is only checked to be an integer and is not used otherwise, so
            // any integer returns true.
            if (int.TryParse(serializeVersion.Value, out int v) == false) { return false; }

            return true;
        }

        protected override XElement Save(IStorageSchema schema)
        {
            // The element holds only the version, so Load has nothing else to restore.
            const int VERSION = 1;
            var element = new XElement(XAttributeNames.DrawingFillingManualViewModel.ToString());
            element.SetAttributeValue(XAttributeNames.v.ToString(), VERSION.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return element;
        }
        #endregion

        #endregion

        protected override XElement OptionSerialize { get => InterProcessData.GetDrawingFillingManualOptionV2(); set => InterProcessData.SetDrawingFillingManualOptionV2(value); }
    }
}
