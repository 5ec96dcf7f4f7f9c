/*
 * Exposes a spline drawing's settings as bindable properties and saves and loads them as XML. The
 * settings are thickness and its adjustment, the closed and filled flags, and the dot and space
 * counts. Each property reads and writes straight through to the wrapped IDrawing2Spline, and a
 * setter changes the drawing only on a new value, then calls OnAutoPropertyChanged. Changes
 * reported by the drawing come back through OnDrawingPropertyChanged, which re-announces each
 * dependent property, including derived ones such as IsAdjustmentEnabled and
 * IsDotsAndSpacesEnabled. Save writes version 1 attributes, and Load reads the same names back
 * through the setters in a fixed order. KwLayerMode takes part on both sides only while the global
 * project kind is PatternKw.
 */
using System;
using System.Globalization;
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
namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// This class keeps no fields of its own. All state lives in the drawing reached through the
    /// inherited Drawing property. KwLayerMode, AddError and the notification helpers used below
    /// also come from the base chain.
    /// </summary>
    public class DrawingNdAreaSplineViewModel : DrawingNdAreaBaseViewModel<IDrawing2Spline>,
                                            IDrawingNdAreaSplineViewModel
    {
        /// <summary>
        /// The drawing is only handed to the base class, which exposes it as Drawing for every
        /// property here.
        /// </summary>
        public DrawingNdAreaSplineViewModel(IDrawing2Spline drawing)
            : base(drawing)
        {
        }
        /// <summary>
        /// Sets how extra thickness is placed relative to the path. When the drawing reports
        /// Spline_ThicknessAdjustment, OnDrawingPropertyChanged re-announces this property and the
        /// three IsAdjustment flags derived from it.
        /// </summary>
        public Adjustment ThicknessAdjustment
        {
            get
            {
                return Drawing.ThicknessAdjustment;
            }
            set
            {
                // Comparing before writing means assigning the current value again, as Load may
                // do, neither touches the drawing nor raises a notification.
                if (Drawing.ThicknessAdjustment != value)
                {
                    Drawing.ThicknessAdjustment = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Line thickness as an int. IsAdjustmentEnabled is derived from it: 1 disables the
        /// adjustment and 2 enables it.
        /// </summary>
        public int Thickness
        {
            get
            {
                return Drawing.Thickness;
            }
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
        /// Passes straight through to Drawing.IsClosed. It is saved and loaded as a True/False
        /// attribute.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return Drawing.IsClosed;
            }
            set
            {
                if (Drawing.IsClosed != value)
                {
                    Drawing.IsClosed = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Passes straight through to Drawing.IsFilled. Like IsClosed, it must be present in a
        /// version 1 element or Load stops with ValueMissing.
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return Drawing.IsFilled;
            }
            set
            {
                if (Drawing.IsFilled != value)
                {
                    Drawing.IsFilled = value;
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
        /// No text in this class comes from translations, so a language switch needs no refresh
        /// here.
        /// </summary>
        public override void ChangeLanguage()
        {
        }
        /// <summary>
        /// Turns a change reported by the drawing into notifications for every view-model property
        /// whose value depends on it. Kinds not listed fall through to the base class, so the
        /// shared properties still update.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.Spline_Dots:
                    OnPropertyChanged(() => Dots);
                    break;
                case Drawing2PropertyKind.Spline_IsClosed:
                    OnPropertyChanged(() => IsClosed);
                    break;
                case Drawing2PropertyKind.Spline_IsFilled:
                    OnPropertyChanged(() => IsFilled);
                    break;
                case Drawing2PropertyKind.Spline_Spaces:
                    OnPropertyChanged(() => Spaces);
                    break;
                // Thickness also decides IsAdjustmentEnabled, so both are re-announced. Otherwise
                // a binding could show the adjustment enabled after thickness drops to 1.
                case Drawing2PropertyKind.Spline_Thickness:
                    OnPropertyChanged(() => Thickness);
                    OnPropertyChanged(() => IsAdjustmentEnabled);
                    break;
                // IsAdjustmentCenter, IsAdjustmentLeft and IsAdjustmentRight are computed from
                // ThicknessAdjustment, so their bindings must re-read them too.
                case Drawing2PropertyKind.Spline_ThicknessAdjustment:
                    OnPropertyChanged(() => ThicknessAdjustment);
                    OnPropertyChanged(() => IsAdjustmentCenter);
                    OnPropertyChanged(() => IsAdjustmentLeft);
                    OnPropertyChanged(() => IsAdjustmentRight);
                    break;
                // Element size decides IsDotsAndSpacesEnabled, so the flag and both counts are
                // re-announced together.
                case Drawing2PropertyKind.Drawing_SizeOfDrawingElement:
                    OnPropertyChanged(() => IsDotsAndSpacesEnabled);
                    OnPropertyChanged(() => Dots);
                    OnPropertyChanged(() => Spaces);
                    break;
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }
        #region IDrawingNdAreaSplineViewModel

        /// <summary>
        /// Reads and writes Drawing.Dots as an int. It is saved and loaded as a plain integer
        /// attribute.
        /// </summary>
        public int Dots
        {
            get { return Drawing.Dots; }
            set
            {
                if (Drawing.Dots != value)
                {
                    Drawing.Dots = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read-only and computed on each read. It is true only for a 1 by 1 drawing element, so a
        /// 2 by 1 or 1 by 3 element gives false. It is refreshed only when the drawing reports
        /// Drawing_SizeOfDrawingElement.
        /// </summary>
        public bool IsDotsAndSpacesEnabled
        {
            get
            {
                return Drawing.SizeOfDrawingElement.Height  == 1 &&
                   Drawing.SizeOfDrawingElement.Width == 1;
            }
        }

        /// <summary>
        /// Reads and writes Drawing.Spaces as an int. Its enabled state is shared with Dots through
        /// IsDotsAndSpacesEnabled.
        /// </summary>
        public int Spaces
        {
            get { return Drawing.Spaces; }
            set
            {
                if (Drawing.Spaces != value)
                {
                    Drawing.Spaces = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Acts like a radio button. Setting true selects Centered, while setting false is ignored,
        /// so the adjustment only changes when some option is set true.
        /// </summary>
        public bool IsAdjustmentCenter
        {
            get { return ThicknessAdjustment == Adjustment.Centered; }
            set
            {
                if (value) ThicknessAdjustment = Adjustment.Centered;
            }
        }
        /// <summary>
        /// Recomputed on each read from Thickness. Values up to 1 give false and 2 or more give
        /// true.
        /// </summary>
        public bool IsAdjustmentEnabled
        {
            get { return Thickness >1; }
        }
        /// <summary>
        /// Always reads false and ignores assignments. It is still re-announced whenever the
        /// thickness adjustment changes.
        /// </summary>
        public bool IsAdjustmentLeft
        {
            get { return false; } // ThicknessAdjustment == Adjustment.Left (other version: Adjustment holds no Left)
            set
            {
                // if (value) ThicknessAdjustment = Adjustment.Left; (other version)
            }
        }
        /// <summary>
        /// Always reads false and ignores assignments, the same as IsAdjustmentLeft.
        /// </summary>
        public bool IsAdjustmentRight
        {
            get { return false; } // ThicknessAdjustment == Adjustment.Right (other version: Adjustment holds no Right)
            set
            {
                // if (value) ThicknessAdjustment = Adjustment.Right; (other version)
            }
        }

        #endregion
        /// <summary>
        /// Load and Save turn these members into attribute names with ToString(). Renaming a member
        /// changes the XML format, and files written under the old name would fail to load.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingSplineViewModel,
            v,
            IsClosed,
            IsFilled,
            Thickness,
            ThicknessAdjustment,
            Dots,
            Spaces,
            KwLayerMode
        }
        #region overrides
        /// <summary>
        /// Restores the settings from an element made by Save. It returns false when the element
        /// name is wrong, v is absent, or v is not an integer. For version 1, each attribute is
        /// parsed and assigned through its setter in turn, and the first missing or unparsable one
        /// returns AddError's result. Settings assigned before that point stay applied to the
        /// drawing. Any other version number skips every attribute and returns true.
        /// </summary>
        protected override bool Load(XElement node)
        {
            const String Layer = "DrawingSplineViewModel";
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
                var typeAttribute = XAttributeNames.IsClosed;
                // An absent attribute is reported as ValueMissing, while one that is present but
                // cannot be parsed is reported as InvalidValue.
                var currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    bool b;
                    // Boolean.TryParse accepts True or False in any letter case, which covers what
                    // bool.ToString() writes in Save.
                    if (!Boolean.TryParse(currentAttribute.Value, out b))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    IsClosed = b;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                typeAttribute = XAttributeNames.IsFilled;

                currentAttribute = node.Attribute(typeAttribute.ToString()) ?? node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    bool outValue;
                    if (!Boolean.TryParse(currentAttribute.Value, out outValue))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    IsFilled = outValue;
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
                    int i;
                    // Int32.TryParse without a culture argument uses the current culture, the same
                    // one Thickness.ToString() uses in Save.
                    if (!Int32.TryParse(currentAttribute.Value, out i))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Thickness = i;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }


                typeAttribute = XAttributeNames.ThicknessAdjustment;

                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                   node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    Adjustment ap;
                    // Enum.TryParse accepts the member name Save writes and matches it
                    // case-sensitively. It also accepts a numeric string.
                    if (!Enum.TryParse(currentAttribute.Value, out ap))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    ThicknessAdjustment = ap;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }



                typeAttribute = XAttributeNames.Dots;

                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    int i;
                    if (!Int32.TryParse(currentAttribute.Value, out i))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Dots = i;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                typeAttribute = XAttributeNames.Spaces;

                currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                   node.Attribute(typeAttribute.ToString());

                if (currentAttribute != null)
                {
                    int i;
                    if (!Int32.TryParse(currentAttribute.Value, out i))
                    {
                        return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                    }
                    Spaces = i;
                }
                else
                {
                    return AddError(typeAttribute.ToString(), ErrorType.ValueMissing);
                }

                // The project kind is read from the global status at load time. If it differs from
                // the kind in effect when the element was saved, KwLayerMode is either demanded
                // but absent or present but ignored.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().
                    PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                {
                    typeAttribute = XAttributeNames.KwLayerMode;

                    currentAttribute = node.Attribute(typeAttribute.ToString()) ??
                                       node.Attribute(typeAttribute.ToString());

                    if (currentAttribute != null)
                    {
                        KwLayer s;
                        if (!Enum.TryParse(currentAttribute.Value, out s))
                        {
                            return AddError(typeAttribute.ToString(), ErrorType.InvalidValue);
                        }
                        KwLayerMode = s;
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
        /// Writes version 1 with every setting as an attribute. The element name and attribute
        /// names must stay equal to those Load checks.
        /// </summary>
        protected override XElement Save(IStorageSchema schema)
        {
            const Int32 version = 1;
            var output = new XElement("DrawingSplineViewModel");

            // The version is written with the invariant culture, while the other numbers use the
            // current culture, as their parsing in Load does.
            output.SetAttributeValue("v", version.ToString(CultureInfo.InvariantCulture));
            output.SetAttributeValue(XAttributeNames.IsClosed.ToString(),
                                     IsClosed.ToString());
            output.SetAttributeValue(XAttributeNames.IsFilled.ToString(),
                                     IsFilled.ToString());
            output.SetAttributeValue(XAttributeNames.Thickness.ToString(),
                                   Thickness.ToString());
            output.SetAttributeValue(XAttributeNames.ThicknessAdjustment.ToString(),
                                  ThicknessAdjustment.ToString());
            output.SetAttributeValue(XAttributeNames.Dots.ToString(),
                                  Dots.ToString());
            output.SetAttributeValue(XAttributeNames.Spaces.ToString(),
                                  Spaces.ToString());
            // This condition must match the one in Load, otherwise a saved PatternKw element would
            // be rejected or its layer mode lost.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                output.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(),
                    KwLayerMode.ToString());
            }
            return output;
        }
        /// <summary>
        /// Option XML is not kept in this object. It is read from and written to InterProcessData
        /// through the spline V2 option accessors on every access.
        /// </summary>
        protected override XElement OptionSerialize
        {
            get { return InterProcessData.GetDrawingSplineOptionV2(); }
            set { InterProcessData.SetDrawingSplineOptionV2(value); }
        }
        #endregion
    }
}
