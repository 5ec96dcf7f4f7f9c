/*
 * Message naming which part of a single shape changed through ChangeKind, with an optional Value
 * whose meaning depends on the kind; only this assembly can construct it, and its properties
 * cannot be reset from outside.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
	public sealed class SingleShapeChangedMessage : IEventAggregatorMessage
	{
		internal SingleShapeChangedMessage(ISingleShapeData shape, ChangeKind changeKind, object value = null)
		{
			Kind = changeKind;
			SingleShape = shape;
			Value = value;
		}

		public ChangeKind Kind { get; private set; }

		public ISingleShapeData SingleShape { get; private set; }

		public object Value { get; private set; }

		public enum ChangeKind
		{
			BaseElementChanged,
			AdditionalElementAdded,
			AdditionalElementRemoved,
			MetaDataChanged,
			UsedFlagChanged,
			DistanceLeftRight,
			StartChanged,
			ProtectionRowsChanged,
			Dimension,
			InputType,
			InputUnit,
			UseStart

		}
	}
}
