/*
 * Links the selections in a PresserFootW context menu to the PresserFootW record held as
 * Repository. Both overridden setters push the chosen item's Value into that record and then hand
 * the item to the base class for storage and notification. Since the base constructor sets the
 * initial selections through these virtual properties, the record is updated during construction
 * as well.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

    /// <summary>
    /// Kontext-Menü für PresserfootW-Datensätze
    /// </summary>
    public class ContextMenuPresserFootWItemViewModel : ContextMenuPresserFootEWItemViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuPresserFootWItemViewModel"/> class.
        /// </summary>
        /// <param name="controlDataItemPresserFootWViewModel">ControlData-PresserfootW-Datensatz</param>
        public ContextMenuPresserFootWItemViewModel(IControlDataItemPresserFootWViewModel controlDataItemPresserFootWViewModel)
            : base(Phx.Components.Data.PatternData.State.ControlDataKind.PresserFootW, controlDataItemPresserFootWViewModel)
        {
        }

        /// <summary>
        /// Gets den aktuell selektierten Datensatz.
        /// </summary>
        public IControlDataItemPresserFootWViewModel ControlDataItemPresserFootWViewModel => (IControlDataItemPresserFootWViewModel)this.Repository;

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserFootSystemSide
        /// Matching zu <see cref="ControlDataItemPresserFootWViewModel.PresserFootSystemSide"/>.
        /// </summary>
        public override IPresserFootSystemSideKindItemViewModel SelectedPresserFootSystemSideKindItemViewModel
        {
            get
            {
                return base.SelectedPresserFootSystemSideKindItemViewModel;
            }

            set
            {
                // When the item is unchanged, neither the record nor the stored selection is
                // touched. A null value that matches an empty selection also returns here.
                if (SelectedPresserFootSystemSideKindItemViewModel == value)
                {
                    return;
                }

                // The record is written first, so by the time the base setter stores the item and
                // notifies, the PresserFootW data already holds the matching system side.
                this.ControlDataItemPresserFootWViewModel.PresserFootSystemSide = value.Value;
                base.SelectedPresserFootSystemSideKindItemViewModel = value;
            }
        }

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserFootTypeKind
        /// Matching zu <see cref="ControlDataItemPresserFootWViewModel.PresserFootTypeKind"/>.
        /// </summary>
        public override IPresserFootTypeKindItemViewModel SelectedPresserFootTypeKindItemViewModel
        {
            get
            {
                return base.SelectedPresserFootTypeKindItemViewModel;
            }

            set
            {
                // Same guard as the system side: reference equality prevents a repeated write of
                // the same type kind.
                if (SelectedPresserFootTypeKindItemViewModel == value)
                {
                    return;
                }

                // A null item that differs from the current one fails at value.Value before
                // anything is stored or written.
                this.ControlDataItemPresserFootWViewModel.PresserFootTypeKind = value.Value;
                base.SelectedPresserFootTypeKindItemViewModel = value;
            }
        }
    }
}
