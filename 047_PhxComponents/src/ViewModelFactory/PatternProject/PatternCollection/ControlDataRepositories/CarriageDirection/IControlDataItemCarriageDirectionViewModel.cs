#nullable enable

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;

/// <summary>
/// Carriage direction control data for a row.
/// </summary>
public interface IControlDataItemCarriageDirectionViewModel: IControlDataRepositoryItem<IControlDataCarriageDirectionRw>
{
	/// <summary>
	/// Gets or sets the carriage direction instruction.
	/// </summary>
	/// <value>
	/// The new carriage direction instruction, or <c>null</c> if the original carriage direction
	/// should not be changed.
	/// </value>
	Phx.Components.Data.PatternData.State.CarriageDirection? CarriageDirectionInstruction { get; set; }

}
