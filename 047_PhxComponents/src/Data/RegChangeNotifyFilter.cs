using System;

namespace Phx.Components.Data
{
    /// <summary>
    /// Flag values are powers of two so they can be combined; Key | Value is 5 and requests both
    /// kinds of notification.
    /// </summary>
    [Flags()]
    public enum RegChangeNotifyFilter
    {
        /// <summary>
        /// Notify the caller if a subkey is added or deleted.
        /// </summary>
        Key = 1,
        /// <summary>
        /// Value 2 is kept so that the later flags stay at 4 and 8.
        /// </summary>
        Attribute = 2,
        /// <summary>
        ///     Notify the caller of changes to the value's data.
        /// </summary>
        Value = 4,
        /// <summary>
        ///     Notify the caller of changes to the key's security descriptor.
        /// </summary>
        Security = 8,
    }
}
