using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

/// <summary>
/// Fixed list of TakeDownAuxiliaryOpenInstruction entries.
/// </summary>
public interface ITakeDownAuxiliaryOpenInstructionViewModel : IStaticRepository<ITakeDownAuxiliaryOpenInstructionItemViewModel>
{
}
