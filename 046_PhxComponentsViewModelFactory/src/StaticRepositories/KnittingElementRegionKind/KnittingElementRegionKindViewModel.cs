/*
 * Builds the list of region-kind items once, in the constructor, with one item for each member of
 * ModuleRegionKind, each made through CreateNewItem.
 */
using System;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind
{
    public class KnittingElementRegionKindViewModel : StaticRepository<IKnittingElementRegionKindItemViewModel, ModuleRegionKind>, IKnittingElementRegionKindViewModel
    {
        #region Construction

        public KnittingElementRegionKindViewModel()
        {
            InternalItems = new AsyncObservableCollection<IKnittingElementRegionKindItemViewModel>();

            // Enum.GetValues returns the members ordered by their underlying values, and that
            // becomes the order of the list. Adding a member to the enum adds an item without any
            // change here.
            foreach (ModuleRegionKind moduleRegion in Enum.GetValues(typeof(ModuleRegionKind)))
            {
                InternalItems.Add(CreateNewItem(moduleRegion));
            }
        }

        #endregion

        #region Internal Methods

        internal sealed override IKnittingElementRegionKindItemViewModel CreateNewItem(ModuleRegionKind value) => new KnittingElementRegionKindItemViewModel(value);

        #endregion

        #region Protected Methods

        protected override void SetBaseInformation()
        { }

        #endregion
    }
}
