/*
 * Wraps an optional pattern element so a form can hold either one element or none.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.KnittingElements;


namespace Phx.Components.Business
{
    internal class FormPatternElement
    {
        public FormPatternElement()
        {
            this.PatternElement = null;
        }

        public FormPatternElement([NotNull] IPatternElementData data)
        {
            this.PatternElement = data;
        }

        /// <summary>
        /// The parameterless constructor leaves this null, so callers must check before use.
        /// </summary>
        [CanBeNull]
        public IPatternElementData PatternElement { get; }
    }
}
