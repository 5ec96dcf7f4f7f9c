using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

/// <summary>
/// One entry of the fixed list that TakeDownAuxiliaryOpenInstructionViewModel holds.
/// </summary>
public interface ITakeDownAuxiliaryOpenInstructionItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.TakeDownAuxiliaryOpenInstruction?>
{
}
