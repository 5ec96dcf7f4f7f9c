namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    /// <summary>
    /// This interface provides a method to get and set the properties of the Sintral Print table item.
    /// </summary>
    public interface ITableItemRefSintralPrint : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefSintralPrintProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Sintral Print table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Sintral Print table item.</returns>
        [NotNull]
        ITableItemRefSintralPrint PhxClone();

        /// <summary>
        /// Marks a print instruction that belongs to the firmware.
        /// </summary>
        bool IsFirmware { get; set; }
        /// <summary>
        /// Never null.
        /// </summary>
        [NotNull]
        DataColor ItemColor { get; set; }
        /// <summary>
        /// Marks the instruction as a favourite.
        /// </summary>
        bool IsFavorite { get; set; }
        /// <summary>
        /// Whether the user may overwrite this entry.
        /// </summary>
        bool IsOverwritable { get; set; }
        /// <summary>
        /// Never null, like every other string on this item.
        /// </summary>
        [NotNull]
        string Description { get; set; }
        /// <summary>
        /// Name used to match this entry. It must not be null.
        /// </summary>
        [NotNull]
        string MatchingName { get; set; }
        /// <summary>
        /// Sort position within the Sintral Print table.
        /// </summary>
        ushort SortIndex { get; set; }
        /// <summary>
        /// Instruction text. It must not be null.
        /// </summary>
        [NotNull]
        string Instruction { get; set; }
        /// <summary>
        /// Command text sent with the instruction. It must not be null.
        /// </summary>
        [NotNull]
        string Command { get; set; }
        /// <summary>
        /// Sets when the instruction is executed.
        /// </summary>
        SintralExecutionDefinitionType ExecutionDefinition { get; set; }
    }
}
