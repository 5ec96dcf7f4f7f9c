/*
 * Holds both the presser foot type item and its repository. The repository enumerates every member
 * of PresserFootTypeKind and wraps each one in an item. The item maps its value to a short
 * indicator code and a translated label. Value is nullable, and both null and any member without a
 * case give empty texts instead of stale ones. The constructor stores Value before
 * SetLanguageDependentProperties, which reads it.
 */
using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind
{
    public class PresserFootTypeKindItemViewModel : StaticRepositoryItem<Data.PatternData.State.PresserFootTypeKind?>, IPresserFootTypeKindItemViewModel
    {
        #region Constructors and Destructor

        public PresserFootTypeKindItemViewModel(Data.PatternData.State.PresserFootTypeKind? presserFootTypeKind)
        {
            Value = presserFootTypeKind;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Implementation of abstract Methods

        /// <summary>
        /// There are no fixed properties; the indicator and the label both come from the
        /// language-dependent method.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            // Null and the default case end the same way, with both texts set to empty.
            if (Value != null)
            {
                switch (Value)
                {
                    // Undefined still gets a translated label; only its indicator is a question
                    // mark.
                    case Data.PatternData.State.PresserFootTypeKind.Undefined:
                        IndicatorText = "?";
                        DisplayText = Translation["PresserFootTypeKindVM_Undefined"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type1:
                        IndicatorText = "1";
                        DisplayText = Translation["PresserFootTypeKindVM_Type1"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type2:
                        IndicatorText = "2";
                        DisplayText = Translation["PresserFootTypeKindVM_Type2"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type3A:
                        IndicatorText = "3A";
                        DisplayText = Translation["PresserFootTypeKindVM_Type3A"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type3B:
                        IndicatorText = "3B";
                        DisplayText = Translation["PresserFootTypeKindVM_Type3B"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type3AB:
                        // Type3AB (the other version's Type3Reserved) shows "3AB".
                        IndicatorText = "3AB";
                        DisplayText = Translation["PresserFootTypeKindVM_Type3AB"].ToString();
                        break;
                    case Data.PatternData.State.PresserFootTypeKind.Type10:
                        // Type10 (the other version's Type10A) shows "10"; its text keeps the Type10A key.
                        IndicatorText = "10";
                        DisplayText = Translation["PresserFootTypeKindVM_Type10A"].ToString();
                        break;
                    // Reached by any member without its own case or by an integer cast to the
                    // enum. Both texts are cleared so that no earlier label remains.
                    default:
                        IndicatorText = string.Empty;
                        DisplayText = string.Empty;
                        break;
                }
            }
            else
            {
                IndicatorText = string.Empty;
                DisplayText = string.Empty;
            }
        }

        #endregion
    }

    /// <summary>
    /// The items follow ascending underlying enum values.
    /// </summary>
    public class PresserFootTypeKindViewModel : StaticRepository<IPresserFootTypeKindItemViewModel, Data.PatternData.State.PresserFootTypeKind?>, IPresserFootTypeKindViewModel
    {
        #region Constructors and Destructor

        public PresserFootTypeKindViewModel()
        {
            InternalItems = new AsyncObservableCollection<IPresserFootTypeKindItemViewModel>();

            // Enum.GetValues yields only non-null members, which are converted to the nullable
            // type for CreateNewItem, so the repository holds no null item even though the item
            // type accepts one.
            foreach (Data.PatternData.State.PresserFootTypeKind i in Enum.GetValues(typeof(Data.PatternData.State.PresserFootTypeKind)))
            {
                InternalItems.Add(CreateNewItem(i));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes the value through unchanged, so a null reaching this method yields an item with
        /// empty texts.
        /// </summary>
        internal sealed override IPresserFootTypeKindItemViewModel CreateNewItem(Data.PatternData.State.PresserFootTypeKind? value) => new PresserFootTypeKindItemViewModel(value);

        protected override void SetBaseInformation()
        {
        }

        #endregion
    }
}
