/*
 * Wraps one form-border-colour table item view model for display in a parent table view model. The
 * parent supplies the sibling list, the maximum sort index, global-status handling and the two
 * knitting-element selector helpers. Selecting in a helper writes the chosen key back into the
 * item and closes the matching selector popup.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.FormBorderColor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Collections.Generic;
    using Phx.Collections.Generic.Extensions;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
    using Phx.Extensions;

    public class TableItemFormBorderColorWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefFormBorderColor, ITableItemFormBorderColorViewModel>
    {
        private bool isFadeoutKnittingElementSelectorOpen;
        private bool isFadeoutJacquardElementSelectorOpen;
        private bool isVisible = true;
        public TableItemFormBorderColorWrapperViewModel(TableFormBorderColorControlViewModel parentViewModel, ITableItemFormBorderColorViewModel itemViewModel) : base(itemViewModel, true)
        {
            this.ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// ParentViewModel stays null with this constructor until SetParent is called, and every
        /// member that reaches the parent throws before then.
        /// </summary>
        public TableItemFormBorderColorWrapperViewModel()
        {
        }

        public override bool IsInGlobalStatus
        {
            get
            {
                return base.IsInGlobalStatus;
            }

            set
            {
                // ItemWasAddedInGlobalStatus is set to true on any change, including a change to
                // false, and the parent is notified with this wrapper afterwards.
                if (this.IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    this.ItemWasAddedInGlobalStatus = true;
                    this.ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public bool ItemWasAddedInGlobalStatus
        {
            get; set;
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                if (this.IsVisible != value)
                {
                    this.isVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        public void SetParent(TableFormBorderColorControlViewModel tableFormBorderColorControlView)
        {
            this.ParentViewModel = tableFormBorderColorControlView;
        }
        public TableFormBorderColorControlViewModel ParentViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads and writes pass straight through to the item view model, and this wrapper raises
        /// no change notification of its own for the colour.
        /// </summary>
        public override DataColor ItemColor
        {
            get
            {
                return this.ItemViewModel.ItemColor;
            }

            set
            {
                if (this.ItemColor != value)
                {
                    this.ItemViewModel.ItemColor = value;
                }
            }
        }

        public bool IsFadeoutKnittingElementSelectorOpen
        {
            get
            {
                return this.isFadeoutKnittingElementSelectorOpen;
            }

            set
            {
                if (this.IsFadeoutKnittingElementSelectorOpen != value)
                {
                    this.isFadeoutKnittingElementSelectorOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFadeoutJacquardElementSelectorOpen
        {
            get
            {
                return this.isFadeoutJacquardElementSelectorOpen;
            }

            set
            {
                if (this.IsFadeoutJacquardElementSelectorOpen != value)
                {
                    this.isFadeoutJacquardElementSelectorOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Each read fetches a helper from the parent, seeds it with the stored knitting-element
        /// key or, if that key is empty, with the converted pattern-element key. The flag passed
        /// along tells the helper which of the two was used. Each read also subscribes the change
        /// handler again.
        /// </summary>
        public KnittingActionSelectorHelper FadeOutKeSelectorHelper
        {
            get
            {
                var helper = this.ParentViewModel.GetKnittingElementSelector();
                UnionKeKeyOrId keyOrId = this.ItemViewModel.FadeoutKnittingElementKeyOrId;
                bool usedPatternElementKeyOrId = false;
                if (keyOrId.IsEmpty)
                {
                    keyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.ItemViewModel.FadeoutPatternElementKeyOrId);
                    usedPatternElementKeyOrId = true;
                }

                helper.SetKeyOrId(keyOrId, usedPatternElementKeyOrId, false);
                helper.SelectedKnittingElementChanged += this.OnFillingKnittingElementComboBoxChanged;
                return helper;
            }
        }

        public KnittingActionSelectorHelper FadeOutJacquardSelectorHelper
        {
            get
            {
                var helper = this.ParentViewModel.GetJacquardKnittingElementSelector();
                // When the jacquard key is empty, the fallback is the same pattern-element key
                // used by the knitting selector.
                UnionKeKeyOrId keyOrId = this.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId;
                bool usedPatternElementKeyOrId = false;
                if (keyOrId.IsEmpty)
                {
                    keyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.ItemViewModel.FadeoutPatternElementKeyOrId);
                    usedPatternElementKeyOrId = true;
                }

                helper.SetKeyOrId(keyOrId, usedPatternElementKeyOrId, false);
                helper.SelectedKnittingElementChanged += this.OnJacquardKnittingElementComboBoxChanged;
                return helper;
            }
        }

        public override ushort SortIndex { get; set; }

        /// <summary>
        /// The ItemChanged subscription made here is removed in Cleanup, so the two calls should
        /// stay paired.
        /// </summary>
        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            this.ItemViewModel.ItemChanged += this.OnItemChanged;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            this.ItemViewModel.ItemChanged -= this.OnItemChanged;
        }

        /// <summary>
        /// Both overrides hand back the parent's data, so the base class sees all sibling items and
        /// not only this one.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefFormBorderColor, ITableItemFormBorderColorViewModel>> GetInternalItems()
        {
            return this.ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            return this.ParentViewModel.GetMaxSortIndex();
        }
        private void OnItemChanged(object sender, EventArgs<TableItemRefFormBorderColorProperties> e)
        {
            var argument = e.Argument;
        }

        /// <summary>
        /// The two stored keys are kept mutually exclusive: a pattern-element choice is stored as a
        /// converted pattern-element key with the knitting key emptied. Any other choice stores the
        /// knitting key and empties the pattern key. This matches the empty-key fallback in
        /// FadeOutKeSelectorHelper.
        /// </summary>
        private void OnFillingKnittingElementComboBoxChanged(object sender, System.EventArgs e)
        {
            KnittingActionSelectorHelper helper = (KnittingActionSelectorHelper)sender;
            UnionKeKeyOrId? keyOrId = helper.KeyOrId;
            if (keyOrId != null)
            {
                if (helper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
                {
                    UnionKeyOrId peKeyOrId = (UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keyOrId.Value));
                    this.ItemViewModel.FadeoutKnittingElementKeyOrId = new UnionKeKeyOrId();
                    this.ItemViewModel.FadeoutPatternElementKeyOrId = peKeyOrId;
                }
                else
                {
                    this.ItemViewModel.FadeoutKnittingElementKeyOrId = keyOrId.Value;
                    this.ItemViewModel.FadeoutPatternElementKeyOrId = new UnionKeyOrId();
                }
            }

            // The popup is closed even when the helper has no key, in which case the item is left
            // unchanged.
            this.IsFadeoutKnittingElementSelectorOpen = false;
        }

        /// <summary>
        /// Only the jacquard key is written here, and the pattern-element key is left as it was, so
        /// it can still serve as the fallback for an empty jacquard key.
        /// </summary>
        private void OnJacquardKnittingElementComboBoxChanged(object sender, System.EventArgs e)
        {
            UnionKeKeyOrId? keyOrId = ((KnittingActionSelectorHelper)sender).KeyOrId;
            if (keyOrId != null)
            {
                this.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId = keyOrId.Value;
            }

            this.IsFadeoutJacquardElementSelectorOpen = false;
        }
    }
}
