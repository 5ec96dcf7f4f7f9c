/*
 * Wraps an IDrawing2FillingLine so its filling-line search options can be bound in the UI, and
 * stores those options as XML. The properties read from and write to the wrapped Drawing directly.
 * User changes reach bindings through the setters; changes from the drawing side reach them
 * through OnDrawingPropertyChanged. Save and Load use one element format, version 1, whose element
 * and attribute names come from XAttributeNames. The KwLayerMode attribute is written and read
 * only while the global project kind is PatternKw, so a file round-trips only under the same
 * project kind.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Xml.Linq;
using static Phx.DependencyInjectionFactory;

namespace Phx.Components.ViewModelFactory.Drawing
{
    public class DrawingNdAreaFillingLineViewModel : DrawingNdAreaBaseViewModel<IDrawing2FillingLine>,IDrawingNdAreaFillingLineViewModel, IDrawingOptionKwLayerViewModel, IDrawingOptionCommonSearchViewModel
    {
        public DrawingNdAreaFillingLineViewModel(IDrawing2FillingLine drawing) : base(drawing)
        {
        }

        /// <summary>
        /// Every property here holds no state of its own. The getter reads Drawing live. The setter
        /// writes only when the value differs and then calls OnAutoPropertyChanged, so assigning
        /// the current value does nothing and raises no notification.
        /// </summary>
        public DisplayBackgroundType BackgroundMode
        {
            get { return Drawing.BackgroundMode; }
            set
            {
                if (Drawing.BackgroundMode != value)
                {
                    Drawing.BackgroundMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public SearchDirectionType SearchDirection
        {
            get { return Drawing.SearchDirection; }
            set
            {
                if (Drawing.SearchDirection != value)
                {
                    Drawing.SearchDirection = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// HorizontalStateOffset, IsRackingMode and BackgroundMode are not written by Save or read
        /// by Load, so the XML element does not carry them.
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
        /// <summary>
        /// IsRackingMode has no case in OnDrawingPropertyChanged, so a change to it reported by the
        /// drawing goes to the base handler.
        /// </summary>
        public bool IsRackingMode
        {
            get { return Drawing.IsRackingMode; }
            set
            {
                if (Drawing.IsRackingMode != value)
                {
                    Drawing.IsRackingMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsRegardRegionBorder
        {
            get { return Drawing.IsRegardRegionBorder; }
            set
            {
                if (Drawing.IsRegardRegionBorder != value)
                {
                    Drawing.IsRegardRegionBorder = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsSearchBackgroundColor
        {
            get { return Drawing.IsSearchBackgroundColor; }
            set
            {
                if (Drawing.IsSearchBackgroundColor != value)
                {
                    Drawing.IsSearchBackgroundColor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSearchInOutShape
        {
            get { return Drawing.IsSearchInOutShape; }
            set
            {
                if (Drawing.IsSearchInOutShape != value)
                {
                    Drawing.IsSearchInOutShape = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSearchNeedleactionKe
        {
            get { return Drawing.IsSearchNeedleactionKe; }
            set
            {
                if (Drawing.IsSearchNeedleactionKe != value)
                {
                    Drawing.IsSearchNeedleactionKe = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsSearchSelection
        {
            get { return Drawing.IsSearchSelection; }
            set
            {
                if (Drawing.IsSearchSelection != value)
                {
                    Drawing.IsSearchSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public override void Cleanup()
        {
        }

        public override void ChangeLanguage()
        {
        }

        /// <summary>
        /// Maps a drawing-side change kind to the matching view-model property. For example,
        /// FillingLine_SearchDirection raises a change for SearchDirection even when Drawing was
        /// altered without going through this class's setter. Any kind not listed here, including
        /// those of other drawing types, falls through to the base class.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.FillingLine_BackgroundMode:
                    OnPropertyChanged(() => BackgroundMode);
                    break;
                case Drawing2PropertyKind.FillingLine_IsRegardRegionBorder:
                    OnPropertyChanged(() => IsRegardRegionBorder);
                    break;
                case Drawing2PropertyKind.FillingLine_IsSearchBackgroundColor:
                    OnPropertyChanged(() => IsSearchBackgroundColor);
                    break;
                case Drawing2PropertyKind.FillingLine_IsSearchInOutShape:
                    OnPropertyChanged(() => IsSearchInOutShape);
                    break;
                case Drawing2PropertyKind.FillingLine_IsSearchNeedleactionKe:
                    OnPropertyChanged(() => IsSearchNeedleactionKe);
                    break;
                case Drawing2PropertyKind.FillingLine_IsSearchSelection:
                    OnPropertyChanged(() => IsSearchSelection);
                    break;
                case Drawing2PropertyKind.FillingLine_SearchDirection:
                    OnPropertyChanged(() => SearchDirection);
                    break;
                case Drawing2PropertyKind.FillingLine_HorizontalStateOffset:
                    OnPropertyChanged(() => HorizontalStateOffset);
                    break;
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }

        /// <summary>
        /// Member names are used through ToString as the XML element and attribute names. Renaming
        /// a member changes the file format, and files written with the old name would no longer
        /// load.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingFillingLineViewModel,
            v,
            IsSearchBackgroundColor,
            IsRegardRegionBorder,
            IsSearchInOutShape,
            IsSearchNeedleactionKe,
            IsSearchSelection,
            SearchDirection,
            KwLayerMode
        }

        #region Serialize V1関連

        /// <summary>
        /// Returns false when the element name or the version attribute does not match, without
        /// calling AddError. For version 1 it reads the attributes in a fixed order and stops at
        /// the first missing or unparsable one, returning whatever AddError returns. Values applied
        /// before that point stay applied.
        /// </summary>
        protected override bool Load(XElement node)
        {
            const string nameTag = "DrawingFillingLineViewModel";
            if (node.Name != nameTag) { return false; }

            var serializeVersion = node.Attribute(XAttributeNames.v.ToString());
            if (serializeVersion == null) { return false; }
            // A missing or non-integer version rejects the whole node. Any other integer version
            // skips the block below and returns true, leaving every property unchanged.
            if (int.TryParse(serializeVersion.Value, out int v) == false) { return false; }

            if (v == 1)
            {
                {
                    const XAttributeNames NAME = XAttributeNames.IsSearchBackgroundColor;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        // bool.TryParse ignores case, so it accepts the "True"/"False" text that
                        // Save writes. Any other text is reported as InvalidValue.
                        if (bool.TryParse(xmlAttribute.Value, out bool value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        // Assigning through the property setter pushes the value into Drawing and
                        // raises a change notification if the value differs.
                        IsSearchBackgroundColor = value;
                    }
                    else
                    {
                        // A missing attribute ends loading here, so the attributes after it in
                        // this sequence are never read.
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
                {
                    const XAttributeNames NAME = XAttributeNames.IsRegardRegionBorder;
                    var xmlAttribute2 = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute2 != null)
                    {
                        if (bool.TryParse(xmlAttribute2.Value, out bool value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        IsRegardRegionBorder = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
                {
                    const XAttributeNames NAME = XAttributeNames.IsSearchInOutShape;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        if (bool.TryParse(xmlAttribute.Value, out bool value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        IsSearchInOutShape = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
                {
                    const XAttributeNames NAME = XAttributeNames.IsSearchNeedleactionKe;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        if (bool.TryParse(xmlAttribute.Value, out bool value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        IsSearchNeedleactionKe = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
                {
                    const XAttributeNames NAME = XAttributeNames.IsSearchSelection;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        if (bool.TryParse(xmlAttribute.Value, out bool value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        IsSearchSelection = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }
                {
                    const XAttributeNames NAME = XAttributeNames.SearchDirection;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
                        // Enum.TryParse accepts the member name that Save writes. It also accepts
                        // numeric strings, including numbers that have no defined
                        // SearchDirectionType member.
                        if (Enum.TryParse(xmlAttribute.Value, out SearchDirectionType value) == false) { return AddError(NAME.ToString(), ErrorType.InvalidValue); }

                        SearchDirection = value;
                    }
                    else
                    {
                        return AddError(NAME.ToString(), ErrorType.AttributeMissing);
                    }
                }

                // This condition must match the one in Save. A file saved under another project
                // kind has no KwLayerMode attribute, so loading it while the project is PatternKw
                // reports AttributeMissing.
                if (GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                {
                    const XAttributeNames NAME = XAttributeNames.KwLayerMode;
                    var xmlAttribute = node.Attribute(NAME.ToString()) ?? node.Attribute(NAME.ToString());
                    if (xmlAttribute != null)
                    {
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
            // VERSION must stay equal to the version handled in Load. InvariantCulture keeps the
            // "1" text the same in every locale, which int.TryParse then reads back.
            const int VERSION = 1;
            var element = new XElement(XAttributeNames.DrawingFillingLineViewModel.ToString());
            element.SetAttributeValue(XAttributeNames.v.ToString(), VERSION.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // bool.ToString and enum ToString write "True"/"False" and member names, which are the
            // exact forms the TryParse calls in Load accept.
            element.SetAttributeValue(XAttributeNames.IsSearchBackgroundColor.ToString(), IsSearchBackgroundColor.ToString());
            element.SetAttributeValue(XAttributeNames.IsRegardRegionBorder.ToString(), IsRegardRegionBorder.ToString());
            element.SetAttributeValue(XAttributeNames.IsSearchInOutShape.ToString(), IsSearchInOutShape.ToString());
            element.SetAttributeValue(XAttributeNames.IsSearchNeedleactionKe.ToString(), IsSearchNeedleactionKe.ToString());
            element.SetAttributeValue(XAttributeNames.IsSearchSelection.ToString(), IsSearchSelection.ToString());
            element.SetAttributeValue(XAttributeNames.SearchDirection.ToString(), SearchDirection.ToString());
            if (GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                element.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(), KwLayerMode.ToString());
            }
            return element;
        }
        #endregion

        /// <summary>
        /// The option XML is passed straight to and from InterProcessData. This class keeps no copy
        /// of it.
        /// </summary>
        protected override XElement OptionSerialize { get => InterProcessData.GetDrawingFillingLineOptionV2(); set => InterProcessData.SetDrawingFillingLineOptionV2(value); }
    }
}
