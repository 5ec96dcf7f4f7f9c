/*
 * Offers the rib types as a fixed list of selectable items whose captions are the bare ratio text,
 * with no icons attached. The repository constructor enumerates every RibType member and builds
 * one item for each through CreateNewItem. Each item constructor stores Value before filling its
 * caption, because the caption switch reads Value.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RibType
{
    public class RibTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.RibType>, IRibTypeItemViewModel
    {
        #region Constructors

        public RibTypeItemViewModel(Data.PatternData.Shape.RibType ribType)
        {
            Value = ribType;

            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion Constructors

        #region Protected Methods

        protected override sealed void SetLanguageDependentProperties()
        {
            // Captions are literal strings rather than Translation lookups, so they read the same
            // in every language. A RibType member without a case here leaves DisplayText
            // unassigned.
            switch (Value)
            {
                case Data.PatternData.Shape.RibType.Rib2x1:
                    // The caption is the ratio from the member name, for example Rib2x1 shows
                    // "2x1".
                    DisplayText = "2x1";
                    break;
                case Data.PatternData.Shape.RibType.Rib1x2:
                    DisplayText = "1x2";
                    break;
                case Data.PatternData.Shape.RibType.Rib2x2:
                    DisplayText = "2x2";
                    break;
                case Data.PatternData.Shape.RibType.Rib3x1:
                    DisplayText = "3x1";
                    break;
                case Data.PatternData.Shape.RibType.Rib1x3:
                    DisplayText = "1x3";
                    break;
                case Data.PatternData.Shape.RibType.Rib3x2:
                    DisplayText = "3x2";
                    break;
                case Data.PatternData.Shape.RibType.Rib2x3:
                    DisplayText = "2x3";
                    break;
                case Data.PatternData.Shape.RibType.Rib3x3:
                    DisplayText = "3x3";
                    break;
            }
        }
        

        /// <summary>
        /// Empty, so rib items carry no indicator icon resources.
        /// </summary>
        protected override sealed void SetFixedProperties()
        {
        }

        #endregion Protected Methods

    }

    public class RibTypeViewModel : StaticRepository<IRibTypeItemViewModel, Data.PatternData.Shape.RibType>, IRibTypeViewModel
    {
        #region Constructors

        public RibTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IRibTypeItemViewModel>();

            // Every RibType member becomes an item, in ascending underlying value, including any
            // member that has no caption case above.
            foreach (var val in Enum.GetValues(typeof(Data.PatternData.Shape.RibType)))
            {
                InternalItems.Add(CreateNewItem((Data.PatternData.Shape.RibType)val));
            }
        }

        #endregion

        #region Methods

        internal sealed override IRibTypeItemViewModel CreateNewItem(Data.PatternData.Shape.RibType value)
        {
            return new RibTypeItemViewModel(value);
        }

        protected override void SetBaseInformation()
        {
        }

        #endregion Methods
    }
}
