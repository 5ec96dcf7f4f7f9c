using System;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Exceptions
{
    /// <summary>
    /// This exception is thrown when we are trying to get 
    /// default control data for specific control kind that isn't defined for current schema version
    /// </summary>
    public class UndefinedDefaultControlDataException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UndefinedDefaultControlDataException"/> class.
        /// </summary>
        /// <param name="kind">The kind.</param>
        public UndefinedDefaultControlDataException(ControlDataKind kind) : base($"Undefined default controldata for kind {kind}")
        {
            // Lets handlers tell which control kind had no default without parsing the message.
            Kind = kind;
        }

        /// <summary>
        /// Gets the kind of the control.
        /// </summary>
        /// <value>The kind.</value>
        public ControlDataKind Kind { get; }
    }
}
