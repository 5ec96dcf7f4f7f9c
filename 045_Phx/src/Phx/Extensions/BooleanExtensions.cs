using System;

namespace Phx.Extensions
{
    /// <summary>
    /// Extension methods for a <see cref="Boolean"/>
    /// </summary>
    public static class BooleanExtensions
    {
        /// <summary>
        /// Convert a nullable boolean to a boolean
        /// </summary>
        /// <param name="value">The instance</param>
        /// <returns>
        /// false or the bool value from the nullable boolean
        /// </returns>
        public static bool ToBool(this bool? value)
        {
            // A null value is treated as false.
            if (!value.HasValue)
            {
                return false;
            }

            return value.Value;
        }
    }
}
