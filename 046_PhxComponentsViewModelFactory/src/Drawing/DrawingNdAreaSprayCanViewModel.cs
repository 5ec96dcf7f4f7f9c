/*
 * Wraps a spray-can drawing as a bindable view model. Densities, gradient mode, selection handling
 * and thickness are read and written straight through the IDrawing2SprayCan. Each setter changes
 * the drawing only on a new value, then calls OnAutoPropertyChanged. Changes reported by the
 * drawing reach OnDrawingPropertyChanged, which re-announces each affected property, including
 * IsSolid and the GradientModeItemViewModel looked up in the shared gradient mode list. Save
 * writes a version 1 element with one attribute per setting, and Load reads them back in the same
 * order through the setters, stopping at the first missing or bad value. KwLayerMode is included
 * only while the global project kind is PatternKw.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;
namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// This class holds no fields. The drawing passed to the base class is the single source of
    /// every value shown here.
    /// </summary>
    public class DrawingNdAreaSprayCanViewModel : DrawingNdAreaBaseViewModel<IDrawing2SprayCan>,
                                              IDrawingNdAreaSprayCanViewModel
    {
        public DrawingNdAreaSprayCanViewModel(IDrawing2SprayCan drawing)
            : base(drawing)
        {
        }
        /// <summary>
        /// The text is looked up in Translation on each read, so it follows the current language
        /// without a cached copy.
        /// </summary>
        public override string TextDescription
        {
            get
            {
                return Translation["SprayCanCommandTooltip"].ToString();
            }
        }
        /// <summary>
        /// Passes straight through to Drawing.GradientMode. IsSolid and GradientModeItemViewModel
        /// depend on it.
        /// </summary>
        public GradientModeKind GradientMode
        {
            get
            {
                return Drawing.GradientMode;
            }
            set
            {
                // The comparison goes through the getter, so it checks against the drawing's
                // current mode.
                if (GradientMode != value)
                {
                    Drawing.GradientMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Passes straight through to the drawing. It is saved under the shorter attribute name
        /// ConsiderSelectionKind, not under this property's name.
        /// </summary>
        public SprayCanConsiderSelectionKind ConsiderSelectionKindForCalculation
        {
            get { return Drawing.ConsiderSelectionKindForCalculation; }
            set
            {
                if (Drawing.ConsiderSelectionKindForCalculation != value)
                {
                    Drawing.ConsiderSelectionKindForCalculation = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsConsiderSelectionForUi
        {
            get { return Drawing.IsConsiderSelectionForUi; }
            set
            {
                if (Drawing.IsConsiderSelectionForUi != value)
                {
                    Drawing.IsConsiderSelectionForUi = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True only for SolidRectangle and SolidRadial, and false for every other gradient kind.
        /// It is recomputed on each read.
        /// </summary>
        public bool IsSolid
        {
            get
            {
                return GradientMode == GradientModeKind.SolidRectangle ||
                       GradientMode == GradientModeKind.SolidRadial;
            }
        }

        /// <summary>
        /// Spray thickness as an int. It is saved and loaded as a plain integer attribute.
        /// </summary>
        public int Thickness
        {
            get { return Drawing.Thickness; }
            set
            {
                if (Drawing.Thickness != value)
                {
                    Drawing.Thickness = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Nothing is subscribed or allocated in this class, so there is nothing of its own to
        /// release.
        /// </summary>
        public override void Cleanup()
        {
        }
        /// <summary>
        /// Maps each spray-can property kind reported by the drawing to the view-model properties
        /// that must be re-read. Kinds not listed go to the base class.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.SprayCan_Density1:
                    OnPropertyChanged(() => Density1);
                    break;
                case Drawing2PropertyKind.SprayCan_Density2:
                    OnPropertyChanged(() => Density2);
                    break;
                // A new gradient mode changes three bindable values: the raw mode, the selected
                // list item, and the solid flag.
                case Drawing2PropertyKind.SprayCan_GradientMode:
                    OnPropertyChanged(() => GradientMode);
                    OnPropertyChanged(() => GradientModeItemViewModel);
                    OnPropertyChanged(() => IsSolid);
                    break;
                case Drawing2PropertyKind.SprayCan_IsConsiderSelectionForUi:
                    OnPropertyChanged(() => IsConsiderSelectionForUi);
                    break;
                case Drawing2PropertyKind.SprayCan_Thickness:
                    OnPropertyChanged(() => Thickness);
                    break;
                case Drawing2PropertyKind.SprayCan_ConsiderSelectionKindForCalculation:
                    break;
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }

        /// <summary>
        /// Restores the settings from an element made by Save. Wrong element name, absent v, or
        /// non-integer v all return false. For version 1, the order is Density1, Density2,
        /// GradientMode, ConsiderSelectionKind, IsConsiderSelectionForUi, Thickness, then
        /// KwLayerMode. The first missing or unparsable attribute returns AddError's result,
        /// leaving earlier settings already applied. Other versions return true without reading
        /// anything.
        /// </summary>
        protected override bool Load(XElement node)
        {
            const String Layer = "DrawingSprayCanViewModel";
            if (node.Name != Layer)
                return false;

            var versionNode = node.Attribute(XAttributeNames.v.ToString());
            if (versionNode == null)
                return false;

            int versionValue;
            if (!(Int32.TryParse(versionNode.Value, out versionValue)))
                return false;

            if (versionValue == 1)
            {
                var typeAttribute = XAttributeNames.Density1;
                var currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    ushort n;
                    // UInt16.TryParse rejects negative numbers and anything above 65535. For
                    // example, "70000" is reported as InvalidValue.
                    if (!UInt16.TryParse(currentAttribute.Value, out n))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Density1 = n;
               }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                typeAttribute = XAttributeNames.Density2;
                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                   node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    ushort n;
                    if (!UInt16.TryParse(currentAttribute.Value, out n))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Density2 = n;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                typeAttribute = XAttributeNames.GradientMode;
                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                   node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    GradientModeKind p;
                    // Enum.TryParse accepts the member name written by Save, matched
                    // case-sensitively, and also numeric strings.
                    if (!Enum.TryParse(currentAttribute.Value, out p))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    GradientMode = p;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                // This attribute maps to ConsiderSelectionKindForCalculation. Save writes it under
                // the same short name.
                typeAttribute = XAttributeNames.ConsiderSelectionKind;
                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    SprayCanConsiderSelectionKind p;
                    if (!Enum.TryParse(currentAttribute.Value, out p))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    ConsiderSelectionKindForCalculation = p;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                typeAttribute = XAttributeNames.IsConsiderSelectionForUi;

                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    bool b;
                    if (!Boolean.TryParse(currentAttribute.Value, out b))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    IsConsiderSelectionForUi = b;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }


                typeAttribute = XAttributeNames.Thickness;
                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    int n;
                    if (!Int32.TryParse(currentAttribute.Value, out n))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Thickness = n;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                // The global project kind is checked at load time and must agree with the kind
                // used when saving. Otherwise KwLayerMode is demanded but absent, or present and
                // skipped.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().
                    PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                {
                    typeAttribute = XAttributeNames.KwLayerMode;

                    currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                    if (currentAttribute != null)
                    {
                        KwLayer p;
                        if (!Enum.TryParse(currentAttribute.Value, out p))
                        {
                            return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                        }
                        KwLayerMode = p;
                    }
                    else
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Writes version 1 with one attribute per setting, using the names Load expects.
        /// KwLayerMode is added only for PatternKw projects.
        /// </summary>
        protected override XElement Save(IStorageSchema schema)
        {
            const Int32 version = 1;
            var output = new XElement("DrawingSprayCanViewModel");

            // Only the version is formatted with the invariant culture. The other numbers use
            // ToString() with the current culture, matching their parsing in Load.
            output.SetAttributeValue("v", version.ToString(CultureInfo.InvariantCulture));
            output.SetAttributeValue(XAttributeNames.Density1.ToString(),
                                     Density1.ToString()); ;
            output.SetAttributeValue(XAttributeNames.Density2.ToString(),
                                   Density2.ToString());
            output.SetAttributeValue(XAttributeNames.GradientMode.ToString(),
                                    GradientMode.ToString());
            output.SetAttributeValue(XAttributeNames.ConsiderSelectionKind.ToString(),
                                    ConsiderSelectionKindForCalculation.ToString());

            output.SetAttributeValue(XAttributeNames.IsConsiderSelectionForUi.ToString(),
                                  IsConsiderSelectionForUi.ToString()); 
            
            output.SetAttributeValue(XAttributeNames.Thickness.ToString(),
                                   Thickness.ToString());
            
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                output.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(),
                    KwLayerMode.ToString());
            }
            
            return output;
        }
        #region overrides

       
        /// <summary>
        /// Load and Save turn these members into attribute names with ToString(). Renaming one
        /// changes the XML format and stops older elements from loading.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingSprayCanViewModel,
            v,
            Density1,
            Density2,
            GradientMode,
            ConsiderSelectionKind,
            IsConsiderSelectionForUi,
            Thickness,
            KwLayerMode
        }
        /// <summary>
        /// Option XML is not stored here. Each access reads or writes it in InterProcessData
        /// through the spray-can V2 accessors.
        /// </summary>
        protected override XElement OptionSerialize
        {
            get { return InterProcessData.GetDrawingSprayCanOptionV2(); }
            set { InterProcessData.SetDrawingSprayCanOptionV2(value); }
        }
        #endregion
        #region IDrawingNdAreaSprayCanViewModel

        /// <summary>
        /// Stored as ushort, so its range is 0 to 65535. It is written as decimal text and read
        /// back with UInt16.TryParse.
        /// </summary>
        public ushort Density1
        {
            get { return Drawing.Density1; }
            set
            {
                if (Drawing.Density1 != value)
                {
                    Drawing.Density1 = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same range and storage as Density1. It is re-announced when the drawing reports
        /// SprayCan_Density2.
        /// </summary>
        public ushort Density2
        {
            get { return Drawing.Density2; }
            set
            {
                if (Drawing.Density2 != value)
                {
                    Drawing.Density2 = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The getter returns the first item in the shared gradient mode list whose Value equals
        /// the drawing's mode, or null if none matches. The setter writes the chosen item's Value
        /// to the drawing.
        /// </summary>
        public IGradientModeKindItemViewModel GradientModeItemViewModel
        {
            get
            {
                return GradientModeViewModel.Items.FirstOrDefault(m => m.Value == Drawing.GradientMode);
            }
            set
            {
                // The != operator on an interface type compares references, so the drawing is
                // written only when a different item instance is chosen.
                if (GradientModeItemViewModel != value)
                {
                    Drawing.GradientMode = value.Value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fetched from ViewModel.Factory on every read. GradientModeItemViewModel searches its
        /// Items each time it is read.
        /// </summary>
        public IGradientModeKindViewModel GradientModeViewModel
        {
            get { return ViewModel.Factory.GetGradientModeKindViewModel(); }
        }

        #endregion
    }
}
