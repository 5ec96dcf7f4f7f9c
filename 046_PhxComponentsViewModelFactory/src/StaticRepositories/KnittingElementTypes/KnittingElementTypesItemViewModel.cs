using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementTypes
{
    /// <summary>
    /// One element type option; its display text key is the enum member name itself.
    /// </summary>
    public class KnittingElementTypesItemViewModel : StaticRepositoryItem<Data.PatternData.KnittingElements.KnittingElementTypes>, IKnittingElementTypesItemViewModel
    {
        #region Construction

        public KnittingElementTypesItemViewModel(Data.PatternData.KnittingElements.KnittingElementTypes moduleType)
        {
            Value = moduleType;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Renaming an enum member changes the translation key it looks up, e.g. Pattern looks up
        /// "Pattern".
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
            => DisplayText = Translation[Value.ToString()].ToString();

        protected sealed override void SetFixedProperties()
        {
            // Types not listed here get no indicator icons, although every type still gets a
            // display text.
            switch (Value)
            {
                // case Data.PatternData.KnittingElements.KnittingElementTypes.Dummy: (other version)
                //     IndicatorIconResource = "Dummy16";
                //     // The white icon name is the normal name plus "_White", e.g. "Dummy16_White".
                //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                //     break;
                case Data.PatternData.KnittingElements.KnittingElementTypes.PatternElement:
                    IndicatorIconResource = "PatternElement16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // case Data.PatternData.KnittingElements.KnittingElementTypes.ContextRowBarC: (other version)
                //     IndicatorIconResource = "CaCdSubContextRowBar16";
                //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                //     break;
                // case Data.PatternData.KnittingElements.KnittingElementTypes.ContextRowBarK: (other version)
                //     IndicatorIconResource = "KaCdSubContextRowBar16";
                //     IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                //     break;
                default:
                    break;
            }
        }

        #endregion
    }
}
