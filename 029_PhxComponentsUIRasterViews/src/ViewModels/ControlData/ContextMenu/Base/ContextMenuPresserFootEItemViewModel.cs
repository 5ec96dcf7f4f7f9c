/*
 * Links the selections in a PresserFootE context menu to the PresserFootE record. Each of the two
 * overridden selection setters first writes the chosen item's Value into the record held as
 * Repository. It then lets the base class store the item. The base constructor already calls these
 * setters for its first picks, so the record receives those values as well.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

    /// <summary>
    /// Kontext-Menü für PresserfootE-Datensätze
    /// </summary>
    public class ContextMenuPresserFootEItemViewModel : ContextMenuPresserFootEWItemViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuPresserFootEItemViewModel"/> class.
        /// </summary>
        /// <param name="controlDataItemPresserFootEViewModel">ControlData-PresserfootE-Datensatz</param>
        public ContextMenuPresserFootEItemViewModel(IControlDataItemPresserFootEViewModel controlDataItemPresserFootEViewModel)
            : base(Phx.Components.Data.PatternData.State.ControlDataKind.PresserFootE, controlDataItemPresserFootEViewModel)
        {
        }

        /// <summary>
        /// Gets den aktuell selektierten Datensatz.
        /// </summary>
        public IControlDataItemPresserFootEViewModel ControlDataItemPresserFootEViewModel => (IControlDataItemPresserFootEViewModel)this.Repository;

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserFootSystemSide
        /// Matching zu <see cref="ControlDataItemPresserFootEViewModel.PresserFootSystemSide"/>.
        /// </summary>
        public override IPresserFootSystemSideKindItemViewModel SelectedPresserFootSystemSideKindItemViewModel
        {
            get
            {
                return base.SelectedPresserFootSystemSideKindItemViewModel;
            }

            set
            {
                // This is a reference comparison of the item objects. Choosing the same item again
                // writes nothing to the record and sends no notification. While nothing is
                // selected, a null value also stops here.
                if (SelectedPresserFootSystemSideKindItemViewModel == value)
                {
                    return;
                }

                // Repository is cast to the PresserFootE interface on every access. The item's
                // Value goes into the record before the base stores the item, so anything the base
                // notifies already sees the updated record.
                this.ControlDataItemPresserFootEViewModel.PresserFootSystemSide = value.Value;
                base.SelectedPresserFootSystemSideKindItemViewModel = value;
            }
        }

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserFootTypeKind
        /// Matching zu <see cref="ControlDataItemPresserFootEViewModel.PresserFootTypeKind"/>.
        /// </summary>
        public override IPresserFootTypeKindItemViewModel SelectedPresserFootTypeKindItemViewModel
        {
            get
            {
                return base.SelectedPresserFootTypeKindItemViewModel;
            }

            set
            {
                if (SelectedPresserFootTypeKindItemViewModel == value)
                {
                    return;
                }

                // The order matches the system side: the record gets the type kind first, then the
                // base keeps the item. A null item fails at value.Value unless the current
                // selection is also null.
                this.ControlDataItemPresserFootEViewModel.PresserFootTypeKind = value.Value;
                base.SelectedPresserFootTypeKindItemViewModel = value;
            }
        }
    }
}
