using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;

namespace Phx.Components.UI.Dialogs.Common.KnittingElementSelector
{
    /// <summary>
    /// The knitting element selector viewmodel
    /// </summary>
    public class KnittingElementSelectorDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Handles the ok command.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether [ok command can execute] [the specified parameter].
        /// </summary>
        /// <param name="obj">The parameter.</param>
        /// <returns>
        /// <c>true</c> if [ok command can execute] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        protected override bool OnOkCommandCanExecute(object obj)
        {
            // Direct cast: a Dialog of any other type throws InvalidCastException here.
            var knittingElementSelector = (KnittingElementSelectorDialog)Dialog;

            // OK is blocked only when the empty entry is hidden and the selected item has no key
            // or id. With no selection, OK stays enabled.
            if (!knittingElementSelector.KnittingActionSelector.ShowEmptyEntry && knittingElementSelector.KnittingActionSelector.SelectedKnittingActionItemViewModel != null)
            {
                if (!knittingElementSelector.KnittingActionSelector.SelectedKnittingActionItemViewModel.KeyOrId.HasValue)
                {
                    return false;
                }
            }

            return true;
        }

    }
}
