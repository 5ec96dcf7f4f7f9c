/*
 * Defines the event-aggregator message for a knitting element being added to or removed from a
 * pattern element. Its constructor is internal, its properties have private setters, and Value
 * carries an optional payload that defaults to null.
 */
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    public sealed class PatternElementDataChangedMessage : IEventAggregatorMessage
    {
        public enum ChangeKind
        {
            KnittingElementAdded,
            KnittingElementRemoved,
        }

        internal PatternElementDataChangedMessage(IPatternElementData patternElement, ChangeKind changeKind, object value = null)
        {
            Kind = changeKind;
            PatternElement = patternElement;
            Value = value;
        }

        public ChangeKind Kind { get; private set; }
        public IPatternElementData PatternElement { get; private set; }
        public object Value { get; private set; }
    }
}
