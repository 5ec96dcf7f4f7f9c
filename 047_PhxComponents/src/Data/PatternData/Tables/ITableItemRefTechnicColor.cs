namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    /// <summary>
    /// This interface provides a method to get and set the properties of a TechnicColor table item.
    /// </summary>
    public interface ITableItemRefTechnicColor : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefTechnicColorProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Technic Color table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the TechnicColor table item.</returns>
        [NotNull]
        ITableItemRefTechnicColor PhxClone();

        /// <summary>
        /// resets the assigned yarn carrier
        /// </summary>
        void Reset();


        /// <summary>
        /// Key of the yarn carrier assigned to this colour. Reset clears this assignment.
        /// </summary>
        Key16 AssignedYarnCarrierKey { get; set; }

        /// <summary>
        /// Marks a colour that comes from a Sintral function.
        /// </summary>
        bool IsFromSintralFunction { get; set; }

        /// <summary>
        /// Settable flag. It is separate from IsUsed below, which is read-only.
        /// </summary>
        bool IsUsedByTechnicalColor { get; set; }

        /// <summary>
        /// Read-only. It cannot be set directly, unlike IsUsedByTechnicalColor.
        /// </summary>
        bool IsUsed { get; }

        /// <summary>
        /// Yarn type letter, or null when no type is set.
        /// </summary>
        char? YarnType { get; set; }

        /// <summary>
        /// Fixed state of the technic colour.
        /// </summary>
        FixedType TechnicColorStateFixed { get; set; }
    }
}
