/*
 * One check-area offset entry: a kind, an OffsetNeedles byte with get-only minimum and maximum
 * bounds, and a display text that includes the value, with change notification through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

#nullable enable

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset
{
	public interface ICheckAreaYcOffsetDataViewModel : IIndicatorWithIconResourceAndValueAndDisplayTextViewModel, INotifyPropertyChanged
	{
		IControlDataEnums.CheckAreaYcOffsetKind CheckAreaYcOffsetKind { get; set; }

		byte OffsetNeedles { get; set; }

		byte MinOffsetNeedles { get; }

		byte MaxOffsetNeedles { get; }

		string DisplayTextWithValue { get; }
	}
}
