using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef
{

	/// <summary>
	/// A model for a single item of the control edit cycle values grid.
	/// </summary>
	public interface ITableItemSinglePatternValueCycleViewModel : ITableItemSinglePatternValuesViewModelBase, INotifyPropertyChanged, Infrastructure.ICleanup
	{
		/// <summary>
		/// The cycle value of the item.
		/// </summary>
		new ushort Value
		{
			// Hides the Value of the base interface with a non-nullable ushort for the cycle grid.
			get;
		}

	}
}
