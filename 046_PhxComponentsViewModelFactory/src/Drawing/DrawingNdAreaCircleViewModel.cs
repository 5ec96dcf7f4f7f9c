/*
 * Exposes one circle drawing's options (fill, circle or star, start point, thickness, offset,
 * vertical scale, layer mode) as bindable properties that read and write straight through to the
 * wrapped drawing, keeping no copy of their own. Each setter writes only when the value differs
 * and then raises a notification. Changes reported by the drawing itself come back through
 * OnDrawingPropertyChanged, which maps each change kind to the properties built on it. Save writes
 * the options as a versioned XML element, and Load reads that element back through the same public
 * setters. OptionSerialize moves that element to and from InterProcessData.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// Defines the <see cref="DrawingNdAreaCircleViewModel" />
    /// </summary>
    public class DrawingNdAreaCircleViewModel : DrawingNdAreaBaseViewModel<IDrawing2Circle>, IDrawingNdAreaCircleViewModel
    {
        /// <summary>
        /// Defines the <see cref="XAttributeNames"/>
        /// </summary>
        enum XAttributeNames
        {
            /// <summary>
            /// Defines the DrawingCircleViewModel
            /// </summary>
            DrawingCircleViewModel,

            /// <summary>
            /// Defines the Version
            /// </summary>
            v,

            /// <summary>
            /// Defines the IsFilled
            /// </summary>
            IsFilled,

            /// <summary>
            /// Defines the IsCircle
            /// </summary>
            IsCircle,

            /// <summary>
            /// Defines the IsStartOnCenter
            /// </summary>
            IsStartOnCenter,

            /// <summary>
            /// Defines the Thickness
            /// </summary>
            Thickness,

            /// <summary>
            /// Defines the OffsetX
            /// </summary>
            OffsetX,

            /// <summary>
            /// Defines the OffsetY
            /// </summary>
            OffsetY,

            /// <summary>
            /// Defines the Drawing Kw mode to determine whether to set to all layers or only on the selected layer.
            /// </summary>
            KwLayerMode,
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingNdAreaCircleViewModel"/> class.
        /// </summary>
        public DrawingNdAreaCircleViewModel(IDrawing2Circle drawing) : base(drawing)
        {
        }

        /// <summary>
        /// Gets or sets the start on for the circle
        /// </summary>
        public StartpointType StartOn
        {
            get
            {
                // The drawing holds the state, so a change made to the drawing elsewhere shows up
                // here at once, without a copy to resynchronise.
                return Drawing.StartOn;
            }
            set
            {
                // The same pattern is used by every setter in this class: comparing first keeps
                // repeated assignments of an equal value from raising a notification.
                if (Drawing.StartOn != value)
                {
                    Drawing.StartOn = value;
                    OnAutoPropertyChanged(nameof(StartOn));
                }
            }
        }

        /// <summary>
        /// Display the current option description.
        /// it could be the latest one in the toolbar or in the ribbon UI.
        /// </summary>
        public override string TextDescription { get => Translation["DrawingOption_CircleDescription"].ToString(); }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a circle, or a star.
        /// </summary>
        public bool IsCircle
        {
            get
            {
                return Drawing.IsCircle;
            }
            set
            {
                if (Drawing.IsCircle != value)
                {
                    Drawing.IsCircle = value;
                    OnAutoPropertyChanged(nameof(IsCircle));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is filled or not.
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
                    OnAutoPropertyChanged(nameof(IsFilled));
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public Dimension<int> Offset
        {
            get
            {
                return Drawing.Offset;
            }
            set
            {
                if (Drawing.Offset != value)
                {
                    Drawing.Offset = value;
                    OnAutoPropertyChanged(nameof(Offset));
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset horizontal.
        /// </summary>
        public int OffsetX
        {
            get
            {
                return Drawing.Offset.Width;
            }
            set
            {
                if (Drawing.Offset.Width != value)
                {
                    // The width is replaced and the current height is kept. For example, an offset
                    // of (3,5) with OffsetX = 7 becomes (7,5). Only OffsetX is raised here, so
                    // Offset and OffsetY listeners depend on the drawing reporting Circle_Offset.
                    Drawing.Offset = new Dimension<int>(value, Drawing.Offset.Height);
                    OnAutoPropertyChanged(nameof(OffsetX));
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset vertical.
        /// </summary>
        public int OffsetY
        {
            get
            {
                return Drawing.Offset.Height;
            }
            set
            {
                if (Drawing.Offset.Height != value)
                {
                    // This mirrors OffsetX. An offset of (3,5) with OffsetY = -1 becomes (3,-1),
                    // and only OffsetY is raised here.
                    Drawing.Offset = new Dimension<int>(Drawing.Offset.Width, value);
                    OnAutoPropertyChanged(nameof(OffsetY));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is start on center.
        /// </summary>
        public bool IsStartOnCenter
        {
            get
            {
                // Every StartOn value other than Center reads as false, not only Corner.
                return Drawing.StartOn == StartpointType.Center;
            }
            set
            {
                // The check compares the derived bool, not StartOn. Setting false while StartOn is
                // a non-Center value other than Corner leaves StartOn untouched.
                if (IsStartOnCenter != value)
                {
                    // True maps to Center and false maps to Corner. StartOn listeners are not
                    // raised here; they depend on the Circle_StartOn case below.
                    Drawing.StartOn = value == true ? StartpointType.Center : StartpointType.Corner;
                    OnAutoPropertyChanged(nameof(IsStartOnCenter));
                }
            }
        }

        /// <summary>
        /// Gets the vertical scale factor.
        /// </summary>
        public double ScaleFactorY
        {
            get
            {
                return Drawing.ScaleFactorY;
            }
            // Only code in the same assembly can change the scale; outside callers can only read
            // it.
            internal set
            {
                // Equals is used rather than !=. For doubles this differs only for NaN: assigning
                // NaN while the value is already NaN raises no notification, whereas != would
                // treat the values as different.
                if (!Drawing.ScaleFactorY.Equals(value))
                {
                    Drawing.ScaleFactorY = value;
                    OnAutoPropertyChanged(nameof(ScaleFactorY));
                }
            }
        }

        /// <summary>
        /// Gets or sets the thickness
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
                    OnAutoPropertyChanged(nameof(Thickness));
                }
            }
        }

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
            // The drawing can change without going through these setters, so each circle-specific
            // change kind is turned into notifications for the view model properties derived from
            // it.
            switch (e)
            {
                case Drawing2PropertyKind.Circle_IsFilled:
                    OnPropertyChanged(() => IsFilled);
                    break;
                case Drawing2PropertyKind.Circle_IsCircle:
                    OnPropertyChanged(() => IsCircle);
                    break;
                case Drawing2PropertyKind.Circle_Thickness:
                    OnPropertyChanged(() => Thickness);
                    break;
                // The offset backs three properties, so all three are raised to keep the combined
                // value and both of its components in sync in bindings.
                case Drawing2PropertyKind.Circle_Offset:
                    OnPropertyChanged(() => Offset);
                    OnPropertyChanged(() => OffsetX);
                    OnPropertyChanged(() => OffsetY);
                    break;
                // StartOn also drives IsStartOnCenter, so both are refreshed.
                case Drawing2PropertyKind.Circle_StartOn:
                    OnPropertyChanged(() => StartOn);
                    OnPropertyChanged(() => IsStartOnCenter);
                    break;
                case Drawing2PropertyKind.Circle_ScaleFactorY:
                    OnPropertyChanged(() => ScaleFactorY);
                    break;
                // Kinds not handled here, such as shared drawing kinds, are passed to the base
                // class so its own properties still refresh.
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
            // The literal must stay equal to the name Save produces from
            // XAttributeNames.DrawingCircleViewModel. Otherwise saved elements stop matching and
            // Load returns false.
            string nodeTypeName = "DrawingCircleViewModel";
            if (node.Name != nodeTypeName)
            {
                //It's OK, backward compatible!
                return false;
            }

            // A missing or non-numeric version makes Load return false without calling AddError,
            // unlike the attribute failures further down.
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

            // Only version 1 is read. Any other integer matches no case, falls through to return
            // true, and leaves every property as it was.
            switch (tmpInt)
            {
                case (1):
                    {
                        // Attributes are applied one at a time in this fixed order, each through
                        // its public setter as soon as it parses. If one is missing or invalid,
                        // the earlier values stay applied to the drawing, the later ones are
                        // untouched, and the result is whatever AddError returns.
                        XAttributeNames xAttributeName = XAttributeNames.IsFilled;
                        XAttribute attributeIsFilled = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (attributeIsFilled != null)
                        {
                            bool tmpBool8;
                            // bool.TryParse ignores case and surrounding whitespace, so the "True"
                            // or "False" text that Save writes parses back.
                            if (!bool.TryParse(attributeIsFilled.Value, out tmpBool8))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            this.IsFilled = tmpBool8;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }

                        xAttributeName = XAttributeNames.IsCircle;
                        XAttribute attributeIsStar = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (attributeIsStar != null)
                        {
                            bool tmpBool8;
                            if (!bool.TryParse(attributeIsStar.Value, out tmpBool8))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            this.IsCircle = tmpBool8;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }

                        xAttributeName = XAttributeNames.IsStartOnCenter;
                        XAttribute isStartOnCenterAttribute = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (isStartOnCenterAttribute != null)
                        {
                            bool tmpBool8;
                            if (!bool.TryParse(isStartOnCenterAttribute.Value, out tmpBool8))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            // Assigning through IsStartOnCenter means a stored true sets Center. A
                            // stored false sets Corner only when StartOn is currently Center;
                            // otherwise StartOn keeps its value.
                            this.IsStartOnCenter = tmpBool8;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }


                        xAttributeName = XAttributeNames.Thickness;
                        XAttribute attributeThickness = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (attributeThickness != null)
                        {
                            int tmpInt32;
                            if (!int.TryParse(attributeThickness.Value, out tmpInt32))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            // Any integer that parses is accepted here, including zero and
                            // negative values; no range is checked at this level.
                            this.Thickness = tmpInt32;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }

                        xAttributeName = XAttributeNames.OffsetX;
                        XAttribute attributeOffsetX = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (attributeOffsetX != null)
                        {
                            int tmpInt32;
                            if (!int.TryParse(attributeOffsetX.Value, out tmpInt32))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            // The two offset components are applied separately, each rebuilding
                            // the dimension from the other's current value. For example, a stored
                            // (4,-2) over a current (0,0) passes through (4,0) before reaching
                            // (4,-2).
                            this.OffsetX = tmpInt32;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }

                        xAttributeName = XAttributeNames.OffsetY;
                        XAttribute attributeoffsetY = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                        if (attributeoffsetY != null)
                        {
                            int tmpInt32;
                            if (!int.TryParse(attributeoffsetY.Value, out tmpInt32))
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                            }
                            this.OffsetY = tmpInt32;
                        }
                        else
                        {
                            return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                        }

                        // Whether KwLayerMode is required depends on the project kind at load
                        // time, read from the global status, not on anything in the element. Save
                        // uses the same test to decide whether to write it.
                        if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                        {
                            xAttributeName = XAttributeNames.KwLayerMode;
                            XAttribute xKwModeAttribute = node.Attribute(xAttributeName.ToString()) ?? node.Attribute(xAttributeName.ToString());
                            if (xKwModeAttribute != null)
                            {
                                KwLayer kMode;
                                // Enum.TryParse here is case-sensitive and also accepts numeric
                                // text. A number such as "7" parses even when no named member has
                                // that value.
                                if (!Enum.TryParse(xKwModeAttribute.Value, out kMode))
                                {
                                    return AddError(xAttributeName.ToString(), ErrorType.InvalidValue);
                                }
                                this.KwLayerMode = kMode;
                            }
                            else
                            {
                                return AddError(xAttributeName.ToString(), ErrorType.AttributeMissing);
                            }
                        }
                        // On success, KwLayerMode is the last value applied, after all six common
                        // attributes.
                        break;
                    }
            }

            // This line is reached both after a complete version 1 load and for any version number
            // without a case.
            return true;
        }


        /// <summary>
        /// The Save
        /// </summary>
        /// <param name="schema">The schema<see cref="IStorageSchema"/></param>
        /// <returns>The <see cref="XElement"/></returns>
        protected override XElement Save(IStorageSchema schema)
        {
            // Load handles only version 1, so changing the number written here needs a matching
            // case there, or saved options will load as a silent no-op.
            int version = 1;
            XElement node = new XElement(XAttributeNames.DrawingCircleViewModel.ToString());
            // The version is written with the invariant culture so the digits stay plain for
            // int.TryParse in Load.
            node.SetAttributeValue(XAttributeNames.v.ToString(), version.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The attribute names come from nameof on the properties, which yields the same
            // strings as the XAttributeNames members Load looks up. Renaming a property without
            // renaming its enum member makes Load report AttributeMissing for it.
            node.SetAttributeValue(nameof(IsFilled), IsFilled.ToString());
            node.SetAttributeValue(nameof(IsCircle), IsCircle.ToString());
            node.SetAttributeValue(nameof(IsStartOnCenter), IsStartOnCenter.ToString());
            node.SetAttributeValue(nameof(Thickness), Thickness.ToString());
            node.SetAttributeValue(nameof(OffsetX), OffsetX.ToString());
            node.SetAttributeValue(nameof(OffsetY), OffsetY.ToString());
            // The layer mode is written only for PatternKw projects. An element saved under
            // another project kind and then loaded while the project is PatternKw fails with
            // AttributeMissing for KwLayerMode.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                node.SetAttributeValue(nameof(KwLayerMode), KwLayerMode.ToString());
            }
            // The returned element carries only this class's attributes; it has no child elements.
            return node;
        }

        /// <summary>
        /// Gets or sets the OptionSerialize
        /// </summary>
        protected override XElement OptionSerialize
        {
            get
            {
                // The circle option element is kept in InterProcessData, not on this instance, so
                // reading it returns what was last stored there.
                return InterProcessData.GetDrawingCircleOptionV2();
            }
            set
            {
                // The element replaces the stored circle option element in InterProcessData.
                InterProcessData.SetDrawingCircleOptionV2(value);
            }
        }
    }
}
