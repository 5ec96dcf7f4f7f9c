namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.UsedFlags;

    /// <summary>
    /// Table: sintral print parameter
    /// </summary>
    internal class TableRefSintralPrint : TableRefBase<ITableItemRefSintralPrint>, ITableRefSintralPrint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefSintralPrint"/> class.
        /// </summary>
        /// <param name="patternProject">Instance of <see cref="PatternProjectData"/></param>
        /// <exception cref="ArgumentException">Th argument is null</exception>
        public TableRefSintralPrint([NotNull] PatternProjectData patternProject)
            : base(patternProject)
        {
        }

        /// <summary>
        ///     Gets the pattern project instance.
        /// </summary>
        IPatternProjectData ITableRefSintralPrint.PatternProject => this.Presenter as IPatternProjectData;

        /// <summary>
        ///     Gets the pattern project instance.
        /// </summary>
        [NotNull]
        internal PatternProjectData PatternProject => (PatternProjectData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefSintralPrint CreateItem()
        {
            return new TableItemRefSintralPrint(null);
        }

        /// <summary>
        ///     Gets table kind
        /// </summary>
        public override TableKind Kind => TableKind.SintralPrint;

        /// <summary>
        ///     Gets next free Sintral-Print user key.
        /// </summary>
        /// <returns>Next free Sintral-Print user key</returns>
        public Key16 GetNextFreeKey()
        {
            // User keys start at 33001, so keys below that are never handed out here; 65535 itself
            // is excluded by the strict bound.
            for (ushort i = 33001; i < 65535; i++)
            {
                if (!this.ContainsKey((Key16)i))
                {
                    return (Key16)i;
                }
            }

            // Reached only when every key from 33001 to 65534 is taken.
            throw new NotFiniteNumberException("no more free keys available");
        }

        /// <summary>
        /// Save this instance
        /// </summary>
        /// <param name="schema">Instance of <see cref="IStorageSchema"/></param>
        /// <param name="targetNode">Instance of the target <see cref="YElement"/></param>
        /// <returns>Instance of the <see cref="YElement"/> with the saved data</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Unused entries are dropped on save unless the project kind below says otherwise.
            bool clearUnusedEntries = true;
            int version = schema[StorageDataIdentifier.dataset011];
            // A version of -1 means the schema has no entry for this dataset, so the base save is
            // used instead.
            if (version != -1)
            {
                switch (this.PatternProject.ProjectKind)
                {
                    case PatternProjectKind.KnittingElement:
                        if (this.PatternProject.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.IsFirmware)
                            return null;
                        break;

                    case PatternProjectKind.ColorArrangement:
                        if (this.PatternProject.ColorArrangementCollection.ColorArrangements[0].MetaData.IsFirmware)
                            return null;
                        break;

                    case PatternProjectKind.ModuleArrangement :
                        if (this.PatternProject.ModuleArrangementCollection.ModuleArrangements[0].MetaData.IsFirmware)
                            return null;
                        break;

                    case PatternProjectKind.PatternElement:
                        if (this.PatternProject.PatternElementCollection.PatternElements[0].MetaData.IsFirmware)
                            return null;
                        break;

                    // Program and library editors keep every entry, used or not.
                    // case PatternProjectKind.ProgramEditor: (other version: PatternProjectKind holds no ProgramEditor, PatternElementLibEditor)
                    // case PatternProjectKind.PatternElementLibEditor:
                        // clearUnusedEntries = false;
                        // break;
                }

                // Version 1 is the only layout written here; any other version throws below.
                if (version == 1)
                {
                    UsedInformation usedInformation = this.PatternProject.UsedInformation;

                    // Holding the item lock keeps the dictionary from changing during the
                    // enumeration.
                    lock (this.items)
                    {
                        foreach (KeyValuePair<Key16, TableItemRefBase> item in this.items)
                        {
                            TableItemRefSintralPrint itemRef = (TableItemRefSintralPrint)item.Value;
                            // An entry is skipped only when all three hold: clearing is on, no one
                            // uses the key, and the item may be overwritten.
                            if (clearUnusedEntries && !usedInformation.IsTableKeyUsed(this.Kind, item.Key) && itemRef.IsOverwritable)
                            {
                                continue;
                            }

                            targetNode.Add(item.Value.Save(schema, new YElement("e")));
                        }
                    }

                    // The version attribute is set only when at least one entry was written.
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    // Returns null when no entry was written, so an empty table leaves no node,
                    // provided the caller passed a node without attributes.
                    return !targetNode.HasAttributes ? null : targetNode;
                }

                throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            return base.Save(schema, targetNode);
        }
    }
}
