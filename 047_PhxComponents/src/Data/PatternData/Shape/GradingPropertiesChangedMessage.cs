/*
 * Message reporting that a grading property such as the input unit, hand knitting method or
 * stepping logic changed, carrying the properties object and a Value payload; only this assembly
 * can create it.
 */
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
	public sealed class GradingPropertiesChangedMessage : IEventAggregatorMessage
	{
		internal GradingPropertiesChangedMessage(IGradingPropertiesData gradingShapeProperties, ChangeKind kind, object value)
		{
			Value = value;
			Kind = kind;
			GradingShapeProperties = gradingShapeProperties;
		}

		public IGradingPropertiesData GradingShapeProperties { get; private set; }

		public ChangeKind Kind { get; private set; }

		public object Value { get; private set; }

		public enum ChangeKind
		{
			UserInputUnitChanged,
			HandKnittingMethodChanged,
			SteppingLogicChanged
		}
	}
}
