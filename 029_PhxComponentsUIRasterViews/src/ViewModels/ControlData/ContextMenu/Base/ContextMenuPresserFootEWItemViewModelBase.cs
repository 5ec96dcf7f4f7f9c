/*
 * Shared base for the PresserFootE and PresserFootW context menus. It holds the selected system
 * side and the selected type kind, and it offers a type-kind list built from the factory's list
 * without that list's first entry. The constructor fills the list and then picks initial
 * selections through the virtual properties. Because those properties are virtual, the subclass
 * overrides run during construction and copy the picks into the record passed as repository. The
 * plain setters here only store the item and notify; writing to the record is left to the
 * overrides.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
    using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;

    /// <summary>
    /// Kontext-Menü für PresserfootE oder PresserfootW Datensätze
    /// </summary>
    public abstract class ContextMenuPresserFootEWItemViewModelBase : ContextMenuRepositoryItemViewModel
    {
        /// <summary>
        /// These backing fields for the two selections are null until the constructor assigns them.
        /// The derived setters rely on that null start to skip an empty initial pick.
        /// </summary>
        private IPresserFootSystemSideKindItemViewModel selectedPresserFootSystemSideKindItemViewModel;
        private IPresserFootTypeKindItemViewModel selectedPresserFootTypeKindItemViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuPresserFootEWItemViewModelBase"/> class.
        /// </summary>
        /// <param name="controlDataKind">ControlData Datensatz Art</param>
        /// <param name="repository">ControlData Datensatz, der bearbeitet wird</param>
        protected ContextMenuPresserFootEWItemViewModelBase(ControlDataKind controlDataKind, IControlDataRepositoryItem<IControlDataBaseRw> repository)
            : base(controlDataKind, (IRepositoryBindingBase)repository)
        {
            // The factory items are copied into a private collection that only the read-only
            // wrapper exposes. Items later added to or removed from the factory list do not appear
            // in this copy.
            var presserFootTypeItems = new ObservableCollection<IPresserFootTypeKindItemViewModel>();
            for (var i = 0; i < this.PresserFootTypeKindViewModel.Items.Count; i++)
            {
                // Index 0 is skipped, so a factory list of 4 items yields 3 entries, which are the
                // factory's items 1 to 3 in order. With one item or none, the result is empty.
                if (i == 0)
                {
                    continue;
                }

                var statelessSymbolItem = this.PresserFootTypeKindViewModel.Items[i];
                presserFootTypeItems.Add(statelessSymbolItem);
            }

            this.PresserFootTypeKindViewModelItemsWoFirstItem = new ReadOnlyObservableCollection<IPresserFootTypeKindItemViewModel>(presserFootTypeItems);

            // This runs after the ContextMenuRepositoryItemViewModel constructor has stored
            // Repository. The subclass overrides cast Repository and write to it when this setter
            // dispatches to them.
            this.SelectedPresserFootTypeKindItemViewModel = this.PresserFootTypeKindViewModelItemsWoFirstItem.FirstOrDefault(
                it => it.Value.HasValue && false /* it.Value.Value == PresserFootTypeKind.AdditionalPresserFoot (other version) */);
            // When the lookup finds nothing, the first entry of the trimmed list is selected. If
            // that list is empty, the selection stays null, and the derived setter returns early
            // because null equals the current null.
            if (this.SelectedPresserFootTypeKindItemViewModel == null)
            {
                this.SelectedPresserFootTypeKindItemViewModel = this.PresserFootTypeKindViewModelItemsWoFirstItem.FirstOrDefault();
            }

            // The system side uses the full factory list and starts on its first item. This again
            // goes through the virtual setter, so the record receives the value.
            this.SelectedPresserFootSystemSideKindItemViewModel = this.PresserFootSystemSideKindViewModel.Items.FirstOrDefault();
        }

        /// <summary>
        /// Gets den PresserFootSystemSide ViewModel
        /// </summary>
        public IPresserFootSystemSideKindViewModel PresserFootSystemSideKindViewModel => Phx.Components.ViewModelFactory.ViewModel.Factory.GetPresserFootSystemSideKindViewModel();

        /// <summary>
        /// Gets den PresserFootTypeKind ViewModel
        /// </summary>
        public IPresserFootTypeKindViewModel PresserFootTypeKindViewModel => Phx.Components.ViewModelFactory.ViewModel.Factory.GetPresserFootTypeKindViewModel();

        /// <summary>
        /// Gets oder setzt die PresserFootTypeKind Items ohne den ersten Eintrag
        /// </summary>
        public ReadOnlyObservableCollection<IPresserFootTypeKindItemViewModel> PresserFootTypeKindViewModelItemsWoFirstItem { get; set; }

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserfootSystemSide
        /// Matching zu <see cref="ControlDataItemPresserFootE.PresserFootSystemSide"/>.
        /// </summary>
        public virtual IPresserFootSystemSideKindItemViewModel SelectedPresserFootSystemSideKindItemViewModel
        {
            get => this.selectedPresserFootSystemSideKindItemViewModel;

            set
            {
                // This is a reference comparison, so setting the same item again does not call
                // OnAutoPropertyChanged.
                if (this.selectedPresserFootSystemSideKindItemViewModel == value)
                {
                    return;
                }

                // The field is updated before OnAutoPropertyChanged runs, so a listener that reads
                // the getter gets the new item.
                this.selectedPresserFootSystemSideKindItemViewModel = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets oder Akzeptiert den neu eingestellten PresserfootTypeKind
        /// Matching zu <see cref="ControlDataItemPresserFootE.PresserFootTypeKind"/>.
        /// </summary>
        public virtual IPresserFootTypeKindItemViewModel SelectedPresserFootTypeKindItemViewModel
        {
            get => this.selectedPresserFootTypeKindItemViewModel;

            set
            {
                // Like the system side, the type kind notifies only on a real change of the item
                // reference.
                if (this.selectedPresserFootTypeKindItemViewModel == value)
                {
                    return;
                }

                this.selectedPresserFootTypeKindItemViewModel = value;
                this.OnAutoPropertyChanged();
            }
        }
    }
}
