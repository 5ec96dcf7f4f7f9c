/*
 * Turns one presser foot system side into an item with a one-character indicator and a translated
 * label, both chosen by a switch. The constructor sets Value before the setup methods run.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind
{
    public class PresserFootSystemSideKindItemViewModel : StaticRepositoryItem<PresserFootSystemSide>, IPresserFootSystemSideKindItemViewModel
    {
        #region Constructors and Destructor

        public PresserFootSystemSideKindItemViewModel(PresserFootSystemSide presserFootSystemSideKind)
        {
            Value = presserFootSystemSideKind;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Implementation of abstract Methods

        protected sealed override void SetFixedProperties()
        {
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // The switch only chooses the translation key, and the single lookup runs after it, so
            // adding a side means adding a case that sets both the indicator and its key.
            string tempString = string.Empty;

            switch (Value)
            {
                case PresserFootSystemSide.Automatic:
                    IndicatorText = "";
                    tempString = "PresserFootSystemSideVM_Automatic";
                    break;
                case PresserFootSystemSide.Front:
                    IndicatorText = "v";
                    tempString = "PresserFootSystemSideVM_Front";
                    break;
                case PresserFootSystemSide.Rear:
                    IndicatorText = "^";
                    tempString = "PresserFootSystemSideVM_Rear";
                    break;
            }

            // For a value outside the three cases, IndicatorText keeps its earlier value and the
            // lookup runs with the empty key.
            DisplayText = Translation[tempString].ToString();
        }

        #endregion
    }
}
