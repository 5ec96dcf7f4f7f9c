/*
 * Keeps a pattern-type shape control's settings: a stitch density sub-view-model and a filling
 * needle-action selection made in a knitting-action combo box. The constructor limits the combo
 * box to pattern elements in the filling element folder and preselects the default needle action.
 * Save writes one child element whose value is the template item's guid, holding the stitch
 * density data and a KeFillingItemId attribute. Load reads only an element carrying this control's
 * guid, restores the stitch density, then applies the saved needle action or falls back to the
 * default.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Shape.NewGradingShape.SubControls;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// View model of an item with specific functional categories on Pattern Shape.
    /// </summary>
    public class GksControlTypePattern : GksControlTypeBase
    {
        private GksStitchDensityViewModel gksStitchDensityViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GksControlTypePattern"/> class.
        /// </summary>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        public GksControlTypePattern(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The selector is set to list pattern elements, with no database folder,
            // change-directory or empty entries.
            KnittingActionComboBoxViewModelFilling = new KnittingActionComboBoxViewModel(patternProjectDataViewModel)
                                                     {
                                                         KnittingActionSelectorHelper = { ShowDataBaseFolder = false, ShowChangeDirectoryEntry = false, ShowEmptyEntry = false, ShowPatternElements = true }
                                                     };
            if (true /* patternProjectDataViewModel.ProjectKind != PatternProjectKind.KwAutomats (other version) */ && true /* patternProjectDataViewModel.ProjectKind != PatternProjectKind.KnitWeave (other version) */)
            {
                // Browsing is rooted in the filling element folder, and the default needle action
                // is selected so a fresh control always has a filling value to save.
                KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementFolderId;
                KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.SetKeyOrId(new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId), false, false);
            }
            else
            {
                KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementKwFolderId;
                KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.SetKeyOrId(new UnionKeKeyOrId(ConstantId.DefaultKwNeedleActionId), false, false);
            }
        }

        /// <summary>
        /// Gets or sets the gks stitch density view model.
        /// </summary>
        /// <value>
        /// The gks stitch density view model.
        /// </value>
        public GksStitchDensityViewModel GksStitchDensityViewModel
        {
            // Created on first read, so Load and Save can use this property without a prior
            // assignment.
            get => this.gksStitchDensityViewModel ?? (this.gksStitchDensityViewModel = new GksStitchDensityViewModel());
            set
            {
                if (gksStitchDensityViewModel == null)
                {
                    return;
                }

                this.gksStitchDensityViewModel = value;
                this.OnAutoPropertyChanged(nameof(GksStitchDensityViewModel));
            }
        }

        /// <summary>
        /// Gets or sets the extended search view model for the needle action combo box in filling controls.
        /// </summary>
        public KnittingActionComboBoxViewModel KnittingActionComboBoxViewModelFilling { get; set; }

        /// <inheritdoc />
        public override void Cleanup()
        {
            this.KnittingActionComboBoxViewModelFilling.Cleanup();
        }

        /// <inheritdoc />
        public override void Load(XElement fromElement)
        {
            if (!this.IsMyElement(fromElement))
            {
                return;
            }

            // Stitch density is read from the same element that Save passed to the stitch density
            // view model.
            this.GksStitchDensityViewModel.Load(fromElement);

            // Starts from the default needle action, so an element without a KeFillingItemId
            // attribute resets the selection to the default rather than keeping the current one.
            UnionKeKeyOrId desiredKeyOrId;
            if (true /* this.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.KwAutomats (other version) */ &&
                true /* this.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.KnitWeave (other version) */)
            {
                desiredKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId);
            }
            else
            {
                desiredKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultKwNeedleActionId);
            }

            if (fromElement.Attribute("KeFillingItemId") != null)
            {
                var id = fromElement.Attribute("KeFillingItemId");
                if (id != null)
                {
                    // A stored value replaces the default; it is the string Save wrote from
                    // KeyOrId.ToString().
                    desiredKeyOrId = UnionKeKeyOrId.Parse(id.Value);
                }
            }

            // Applied with the same two flags the constructor uses for its initial selection.
            this.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.SetKeyOrId(desiredKeyOrId, false, false);
        }

        /// <summary>
        /// Actions after a change of language.
        /// </summary>
        public override void ChangeLanguage()
        {
            // The selector helper refreshes its own entries first, then the base raises the
            // Translation change for bound labels.
            this.KnittingActionComboBoxViewModelFilling?.KnittingActionSelectorHelper?.OnLanguageChanged();
            base.ChangeLanguage();
        }

        /// <inheritdoc />
        public override void Save(XElement toElement)
        {
            var xElement = this.GetXElement();
            // Stitch density data goes into the new child element, not into toElement itself.
            this.GksStitchDensityViewModel.Save(xElement);
            xElement.SetAttributeValue("KeFillingItemId", this.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.KeyOrId.ToString());
            // Appended as a child of toElement; on Load, IsMyElement matches this element by the
            // guid stored as its value.
            toElement.Add(xElement);
        }
    }
}
