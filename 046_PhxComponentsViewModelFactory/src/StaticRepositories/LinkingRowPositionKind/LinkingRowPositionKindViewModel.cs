/*
 * Fills the repository with one item for each LinkingRowPositionKind member when it is
 * constructed, each made through CreateNewItem.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind
{
    public class LinkingRowPositionKindViewModel : StaticRepository<ILinkingRowPositionKindItemViewModel, Data.PatternData.Tables.LinkingRowPositionKind>, ILinkingRowPositionKindViewModel
    {
        #region Construction

        public LinkingRowPositionKindViewModel()
        {
            InternalItems = new AsyncObservableCollection<ILinkingRowPositionKindItemViewModel>();

            // Every member, None included, becomes a choice. The list follows the underlying-value
            // order that Enum.GetValues returns, so reordering the enum's values reorders the
            // list.
            foreach (Data.PatternData.Tables.LinkingRowPositionKind linkingRowPositionKind in Enum.GetValues(typeof(Data.PatternData.Tables.LinkingRowPositionKind)))
            {
                InternalItems.Add(CreateNewItem(linkingRowPositionKind));
            }
        }

        #endregion

        #region Internal Methods

        internal sealed override ILinkingRowPositionKindItemViewModel CreateNewItem(Data.PatternData.Tables.LinkingRowPositionKind value) => new LinkingRowPositionKindItemViewModel(value);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Empty: no caption is set for this repository.
        /// </summary>
        protected override void SetBaseInformation()
        { }

        #endregion
    }
}
