using System.Collections.Generic;

namespace Phx.Components.Data
{
    /// <summary>
    ///     Stellt sowohl ein Ausgabe- als auch ein Eingabeinformationen zur Verfügung
    /// </summary>
    public interface ITaskItemDataObject : ITaskItemBase, ITaskItemDataBase
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        TransactionModification Type
        {
            get;
            // Writable, so the kind of modification can be changed after the item is created.
            set;
        }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        object Reference
        {
            get;
            // Typed as object, so readers must cast and check for the type they expect, including
            // null.
            set;
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        IList<object> Parameters
        {
            // Get-only, so the list cannot be replaced, but IList still lets callers add, remove
            // and change its contents in place.
            get;
        }
    }
}
