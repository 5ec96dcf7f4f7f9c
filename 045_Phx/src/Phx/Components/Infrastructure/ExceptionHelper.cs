using System;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Builds the exceptions that argument checks throw.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Gets the exception for an argument that must not be null.
        /// </summary>
        /// <param name="parameterName">The name of the argument.</param>
        public static ArgumentNullException GetArgumentNullException(string parameterName)
        {
            return new ArgumentNullException(parameterName);
        }
    }
}
