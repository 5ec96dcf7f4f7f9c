/*
 * Fills a repository with one item for each KnittingElementTypes member, built in the constructor
 * through CreateNewItem, so at construction the item list matches the enum.
 */
using System;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementTypes
{
    public class KnittingElementTypesViewModel : StaticRepository<IKnittingElementTypesItemViewModel, Data.PatternData.KnittingElements.KnittingElementTypes>, IKnittingElementTypesViewModel
    {
        #region Construction

        public KnittingElementTypesViewModel()
        {
            InternalItems = new AsyncObservableCollection<IKnittingElementTypesItemViewModel>();

            // Each enum member gets an item, in the underlying-value order that Enum.GetValues
            // returns, so reordering the enum's values reorders this list.
            foreach (Data.PatternData.KnittingElements.KnittingElementTypes elementType in Enum.GetValues(typeof(Data.PatternData.KnittingElements.KnittingElementTypes)))
            {
                InternalItems.Add(CreateNewItem(elementType));
            }
        }

        #endregion

        #region Internal Methods

        internal sealed override IKnittingElementTypesItemViewModel CreateNewItem(Data.PatternData.KnittingElements.KnittingElementTypes value) => new KnittingElementTypesItemViewModel(value);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Empty: this repository sets no DisplayName of its own.
        /// </summary>
        protected override void SetBaseInformation()
        { }

        #endregion
    }
}
