/*
 * Wraps a pencil drawing for the view. It exposes Thickness as a change-notifying property and
 * turns the drawing's Pencil_Thickness change into a notification, passing other change kinds to
 * the base. Save writes a version-1 XML element with the thickness. It adds KwLayerMode only when
 * the current project kind, read from the global status, is PatternKw. Load reads the same
 * attributes back and applies the same project-kind condition at the moment it runs.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing
{
    public class DrawingNdAreaPencilViewModel : DrawingNdAreaBaseViewModel<IDrawing2Pencil>, IDrawingNdAreaPencilViewModel
    {
        public DrawingNdAreaPencilViewModel(IDrawing2Pencil drawing) : base(drawing)
        {

        }

        /// <summary>
        /// Passes through to the drawing with no range check. The equality test avoids a
        /// notification when the value is unchanged.
        /// </summary>
        public int Thickness
        {
            get => Drawing.Thickness;
            set
            {
                if (Drawing.Thickness == value) return;

                Drawing.Thickness = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Does nothing for this drawing kind.
        /// </summary>
        public override void Cleanup()
        {
        }

        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.Pencil_Thickness:
                    OnPropertyChanged(() => Thickness);
                    return;
                default:
                    base.OnDrawingPropertyChanged(e);
                    return;
            }
        }

        /// <summary>
        /// Returns false on a wrong element name or a missing or non-integer v. For v = 1, a
        /// missing or unparsable attribute ends loading with AddError's result, and Thickness stays
        /// applied if it was read first. Any other version returns true with nothing applied.
        /// </summary>
        protected override bool Load(XElement node)
        {
            var expectedNodeName = "DrawingPencilViewModel";

            if (node.Name != (XName)expectedNodeName)
            {
                return false;
            }

            var vAttribute = node.Attribute("v");

            if (vAttribute is null)
            {
                return false;
            }

            if (!int.TryParse(vAttribute.Value, out var v))
            {
                return false;
            }

            if (v == 1)
            {
                {
                    var name = XAttributeNames.Thickness;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var val))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        Thickness = val;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }

                // The project kind is read when Load runs, not when the file was saved. A file
                // saved under another project kind has no KwLayerMode, so loading it into a
                // PatternKw project yields the ValueMissing result.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind ==
                    Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
                {
                    var name = XAttributeNames.KwLayerMode;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        // This Enum.TryParse overload is case-sensitive and also accepts numeric
                        // strings. Save writes the member name, which parses back.
                        if (!Enum.TryParse(attr.Value, out KwLayer value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        KwLayerMode = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
            }

            return true;
        }

        protected override XElement Save(IStorageSchema schema)
        {
            var profile = new XElement("DrawingPencilViewModel");

            profile.SetAttributeValue("v", 1.ToString(CultureInfo.InvariantCulture));

            profile.SetAttributeValue("Thickness", Thickness.ToString());

            // Same condition as in Load, evaluated at save time, so the attribute is present only
            // for PatternKw projects.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
            {
                profile.SetAttributeValue("KwLayerMode", KwLayerMode.ToString());
            }

            return profile;
        }

        /// <summary>
        /// Reads and writes the pencil option element through InterProcessData's V2 accessors.
        /// </summary>
        protected override XElement OptionSerialize
        {
            get => InterProcessData.GetDrawingPencilOptionV2();
            set => InterProcessData.SetDrawingPencilOptionV2(value);
        }

        /// <summary>
        /// Member names are used as attribute names in Load, so they must stay equal to the
        /// literals written by Save.
        /// </summary>
        enum XAttributeNames
        {
            DrawingPencilViewModel,

            v,

            Thickness,

            KwLayerMode,
        }
    }
}
