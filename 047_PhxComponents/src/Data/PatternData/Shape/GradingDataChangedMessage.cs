/*
 * Message carrying a grading and the kind of change made to it, with an optional Value payload;
 * the internal constructor leaves creation to this assembly and private setters keep it fixed.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
	public sealed class GradingDataChangedMessage : IEventAggregatorMessage
	{
		internal GradingDataChangedMessage(IGradingData grading, ChangeKind changeKind, object value = null)
		{
			Kind = changeKind;
			Grading = grading;
			Value = value;
		}

		public ChangeKind Kind { get; private set; }

		public IGradingData Grading { get; private set; }

		public object Value { get; private set; }

		public enum ChangeKind
		{
			SelectedShapeSizeChanged
		}
	}
}
