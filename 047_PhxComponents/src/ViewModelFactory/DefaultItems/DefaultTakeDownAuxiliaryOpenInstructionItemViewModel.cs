/*
 * Static repository item that holds one optional TakeDownAuxiliaryOpenInstruction; null means no
 * instruction is set, and assigning it raises no notification.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class DefaultTakeDownAuxiliaryOpenInstructionItemViewModel : DefaultStaticRepositoryItemViewModel, ITakeDownAuxiliaryOpenInstructionItemViewModel
    {
        #region public properties

        public TakeDownAuxiliaryOpenInstruction? Value { get; set; }

        #endregion
    }
}
