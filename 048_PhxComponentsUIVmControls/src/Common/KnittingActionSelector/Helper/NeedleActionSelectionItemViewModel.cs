namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

    /// <summary>
    /// Auswahl eines Elementes aus der Liste eines Repositories.
    /// </summary>
    public class NeedleActionSelectionItemViewModel : KnittingActionSelectionItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NeedleActionSelectionItemViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">Das Parent View Model.</param>
        /// <param name="needleActionRepositoryViewModel">Das Needle Action Repository View Model.</param>
        public NeedleActionSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel, INeedleActionRepositoryViewModel needleActionRepositoryViewModel)
            : base(parentViewModel)
        {
            // The key is copied once here, so later changes to the repository view model's key do
            // not reach this item.
            this.NeedleActionRepositoryViewModel = needleActionRepositoryViewModel;
            this.KeyOrId = this.NeedleActionRepositoryViewModel.KeyOrId;
            // The type tag lets consumers tell item kinds apart without type checks.
            this.Type = KnittingActionSelectionItemType.NeedleAction;
        }

        /// <summary>
        /// Gets das View Model, welches ein Element repräsentiert.
        /// </summary>
        public INeedleActionRepositoryViewModel NeedleActionRepositoryViewModel { get; }

        /// <inheritdoc/>
        public sealed override UnionKeKeyOrId? KeyOrId { get; set; }

        /// <inheritdoc/>
        public override bool IsLocalElement => false;

        /// <inheritdoc/>
        public override void UpdateVisibility()
        {
            // Needle actions carry no module type, so the item is shown only when the parent
            // allows ModuleTypes.Undefined; an empty allowed set always hides it.
            this.IsVisible = this.ParentViewModel.AllowedKnittingElementTypes.Contains(ModuleTypes.Undefined); // Keine weitere Filtrerung, da keine weiteren Infos vorliegen
        }
    }
}
