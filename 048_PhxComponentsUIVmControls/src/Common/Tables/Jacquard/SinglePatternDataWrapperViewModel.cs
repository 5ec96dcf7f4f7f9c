/*
 * Pairs one single-pattern view model with one Jacquard table item. At construction it records
 * whether that item's key is used in the pattern's design state and in its technic state. These
 * flags are set only in the constructor and decide which thumbnail is exposed.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard
{
    public class SinglePatternDataWrapperViewModel : ViewModelBase
    {
        #region PUBLIC
        public SinglePatternDataWrapperViewModel(ISinglePatternDataViewModel vm, TableItemJacquardWrapperViewModel jacquardItemWrapperViewModel)
        {
            this.SinglePatternDataViewModel = vm;
            this.JacquardItemWrapperViewModel = jacquardItemWrapperViewModel;
            // DesignState is dereferenced without a null check, so the passed view model must have
            // one.
            this.IsJacquardInDesignState = vm.DesignState.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardItemWrapperViewModel.ItemViewModel.Key);
            // A missing technic state counts as not using the key, so the flag is then false.
            this.IsJacquardInTechnicState = vm.TechnicState?.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardItemWrapperViewModel.ItemViewModel.Key) ?? false;
        }
        #endregion
        #region Properties
        /// <summary>
        /// When both flags are true the design thumbnail wins; when neither is true the result is
        /// null.
        /// </summary>
        public IThumbnailViewModel Thumbnail => this.IsJacquardInDesignState ? this.SinglePatternDataViewModel.DesignThumbnail : this.IsJacquardInTechnicState ? this.SinglePatternDataViewModel.TechnicThumbnail : null;
        public TableItemJacquardWrapperViewModel JacquardItemWrapperViewModel { get; private set; }
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; private set; }
        public bool IsJacquardInDesignState { get; private set; }
        public bool IsJacquardInTechnicState { get; private set; }
        #endregion
    }
}
