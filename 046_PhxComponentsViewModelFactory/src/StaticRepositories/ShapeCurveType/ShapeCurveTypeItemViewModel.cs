/*
 * Offers the shape curve types as selectable list items, each with a translated caption and a
 * normal and white icon resource name. The repository constructor enumerates every ShapeCurveType
 * member and builds one item per member through CreateNewItem. Each item constructor stores Value
 * first, then picks a translation key and looks it up, then picks the icon names, since both steps
 * switch on Value. Unlike the raster foreground items, the translation keys here are listed one by
 * one, not built from the member name, so adding a curve type means adding both a key case and an
 * icon case.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType
{
    public class ShapeCurveTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeCurveType>, IShapeCurveTypeItemViewModel
    {
        #region Constructors

        public ShapeCurveTypeItemViewModel(Data.PatternData.Shape.ShapeCurveType shapeCurveType)
        {
            Value = shapeCurveType;

            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion Constructors

        #region Protected Methods

        protected override sealed void SetLanguageDependentProperties()
        {
            // Starts assigned so that the single lookup after the switch compiles even when no
            // case matches.
            string translationKey = string.Empty;

            switch (Value)
            {
                // case Data.PatternData.Shape.ShapeCurveType.EvenWithRestCurve: (other version)
                //     translationKey = "EvenWithRestCurveTypeListItem";
                //     break;
                case Data.PatternData.Shape.ShapeCurveType.Line:
                    // Line maps to the key "StraightLineListItem", which does not follow its
                    // member name; keys come only from this table.
                    translationKey = "StraightLineListItem";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.JCurve:
                    translationKey = "JCurveListItem";
                    break;
                // case Data.PatternData.Shape.ShapeCurveType.LittleRCurve: (other version)
                //     translationKey = "LittleRCurveListItem";
                //     break;
                case Data.PatternData.Shape.ShapeCurveType.SCurve:
                    translationKey = "SCurveListItem";
                    break;
                // The last four curve types use keys with the "ShapeLineCommands_" prefix, while
                // Line, JCurve and SCurve use "…ListItem" keys; for example FairIsle looks up
                // "ShapeLineCommands_FairIsleCurve".
                case Data.PatternData.Shape.ShapeCurveType.FairIsle:
                    translationKey = "ShapeLineCommands_FairIsleCurve";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.AngularInsideForm:
                    translationKey = "ShapeLineCommands_AngularInsideFormCurve";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.AngularOutsideForm:
                    translationKey = "ShapeLineCommands_AngularOutsideFormCurve";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.PresetStepping:
                    translationKey = "ShapeLineCommands_PresetSteppingCurve";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.UserDefined:
                    translationKey = "ShapeLineCommands_UserdefinedCurve";
                    break;

            }

            // The one Translation lookup serves every case, so each case only has to choose the
            // key.
            DisplayText = Translation[translationKey].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
            // No default case: a member not listed here keeps its icon properties unassigned.
            switch (Value)
            {
                // case Data.PatternData.Shape.ShapeCurveType.EvenWithRestCurve: (other version)
                //     // EvenWithRestCurve uses a differently named icon resource,
                //     // SteadyRestCurveType16.
                //     IndicatorIconResource = "SteadyRestCurveType16";
                //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                //     break;
                case Data.PatternData.Shape.ShapeCurveType.Line:
                    // For example Line gets "StraightLineAttrib16" and
                    // "StraightLineAttrib16_White".
                    IndicatorIconResource = "StraightLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.JCurve:
                    IndicatorIconResource = "JCurveLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // case Data.PatternData.Shape.ShapeCurveType.LittleRCurve: (other version)
                //     IndicatorIconResource = "LittleRCurveLineAttrib16";
                //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                //     break;
                case Data.PatternData.Shape.ShapeCurveType.SCurve:
                    IndicatorIconResource = "SCurveLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.FairIsle:
                    IndicatorIconResource = "FairIsleLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.AngularInsideForm:
                    IndicatorIconResource = "AngularInsideLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.AngularOutsideForm:
                    IndicatorIconResource = "AngularOutsideLineAttrib16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.PresetStepping:
                    // PresetStepping and UserDefined break the "…LineAttrib16" naming pattern;
                    // UserDefined uses the "ManualMode16" icon.
                    IndicatorIconResource = "PresetStepping16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.Shape.ShapeCurveType.UserDefined:
                    IndicatorIconResource = "ManualMode16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
            }

        }

        #endregion Protected Methods

    }

    public class ShapeCurveTypeViewModel : StaticRepository<IShapeCurveTypeItemViewModel, Data.PatternData.Shape.ShapeCurveType>, IShapeCurveTypeViewModel
    {
        #region Constructors

        public ShapeCurveTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IShapeCurveTypeItemViewModel>();

            // Items are added in ascending underlying value, one per member, including members
            // that have no case in either switch.
            foreach (var val in Enum.GetValues(typeof(Data.PatternData.Shape.ShapeCurveType)))
            {
                InternalItems.Add(CreateNewItem((Data.PatternData.Shape.ShapeCurveType)val));
            }
        }

        #endregion

        #region Methods

        internal sealed override IShapeCurveTypeItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeCurveType value)
        {
            return new ShapeCurveTypeItemViewModel(value);
        }

        protected override void SetBaseInformation()
        {
        }

        #endregion Methods
    }
}
