using System;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Is thrown if an item type of a new table item parameter does not match the excepted.
    /// </summary>
    public sealed class TableItemParameterItemTypeException : Exception
    {
        #region constructors and destructor

        /// <summary>
        /// Carries only the table kind. No message text is passed to the base exception.
        /// </summary>
        public TableItemParameterItemTypeException(TableKind kind)
        {
            Kind = kind;
        }

        #endregion

        #region properties

        public TableKind Kind { get; private set; }

        #endregion
    }
}
