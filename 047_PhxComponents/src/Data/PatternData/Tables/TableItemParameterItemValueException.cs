using System;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Is thrown if an item value of a new table item parameter has been set to an invalid value.
    /// </summary>
    public sealed class TableItemParameterItemValueException : Exception
    {
        #region constructors and destructor

        /// <summary>
        /// PropertyName names the property of the new parameter that holds the invalid value. No
        /// message text is passed to the base exception.
        /// </summary>
        public TableItemParameterItemValueException(TableKind kind, string propertyName)
        {
            Kind = kind;
            PropertyName = propertyName;
        }

        #endregion

        #region properties

        public TableKind Kind { get; private set; }

        public string PropertyName { get; private set; }

        #endregion
    }
}
