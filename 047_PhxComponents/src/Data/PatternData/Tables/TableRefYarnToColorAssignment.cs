using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml.Linq;

    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    using Phx.Components.Data.PatternData.PatternProject;

    /// <summary>
    /// Table: yarn to color assignment
    /// </summary>
    internal class TableRefYarnToColorAssignment : TableRefBase<ITableItemRefYarnToColorAssignment>, ITableRefYarnToColorAssignment
    {
        /// <summary>
        /// Sub numbers run from 1 to this value; sub number 0 marks the main key itself.
        /// </summary>
        private const ushort MaxSubNumber = 63;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYarnToColorAssignment"/> class.
        /// </summary>
        /// <param name="patternProject">Instance of <see cref="PatternProjectData"/></param>
        /// <exception cref="ArgumentException">Th argument is null</exception>
        public TableRefYarnToColorAssignment([NotNull] PatternProjectData patternProject)
            : base(patternProject)
        {
        }

        /// <summary>
        ///     Gets the pattern project instance.
        /// </summary>
        public IPatternProjectData PatternProject => (IPatternProjectData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefYarnToColorAssignment CreateItem()
        {
            return new TableItemRefYarnToColorAssignment(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.YarnToColorAssignment;

        /// <summary>
        ///     Gets next free sub key.
        /// </summary>
        /// <param name="mainKey">The requested main key</param>
        /// <returns>Next free sub key</returns>
        public Key16 GetNextFreeSubKey(Key16 mainKey)
        {
            var key = Key16.Empty;
            // Only the main number of the given key is kept; any sub number it holds is ignored.
            var mainNumber = mainKey.GetYarnToColorAssignmentMainNumber();
            for (ushort subNumber = 1; subNumber <= TableRefYarnToColorAssignment.MaxSubNumber; subNumber++)
            {
                if (!this.ContainsKey(key = key.CreateYarnToColorAssignmentKey(mainNumber, subNumber)))
                {
                    return key;
                }
            }

            // Key16.Empty means all 63 sub numbers under this main number are taken.
            return Key16.Empty;
        }

        /// <summary>
        /// Adds a new powerTable data item
        /// </summary>
        /// <param name="item">The new <see cref="ITableItemRefYarnToColorAssignment"/> item</param>
        /// <returns>True if succeeded</returns>
        public override bool Add(ITableItemRefYarnToColorAssignment item)
        {
            // A yarn reference of 0 means no yarn, so no usage is recorded.
            if (item.YarnReferenceKey.Key.Key != 0)
            {
                // The yarn's usage is recorded before the add, even if the base add then fails.
                this.UpdateYarnElementUsed(YarnKey.Empty, item.YarnReferenceKey, item);
            }

            return base.Add(item);
        }

        /// <summary>
        ///     Removes a item from the powerTable
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="setModified">Indicates whether the modified flag should be setted by the operation</param>
        /// <returns>True if succeeded</returns>
        /// <exception cref="InvalidOperationException">if item is not exists</exception>
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Global", Justification = "no")]
        [SuppressMessage("ReSharper", "UnusedParameter.Global", Justification = "no")]
        public override bool Remove(Key16 key, bool setModified)
        {
            // The yarn usage is released only for an existing item; a missing key goes straight to
            // the base remove.
            if (this.ContainsKey(key))
            {
                ITableItemRefYarnToColorAssignment item = this[key];
                if (item.YarnReferenceKey.Key.Key != 0)
                {
                    this.UpdateYarnElementUsed(item.YarnReferenceKey, YarnKey.Empty, item);
                }
            }

            return base.Remove(key, setModified);
        }

        /// <summary>
        ///     Gets next free main key.
        /// </summary>
        /// <returns>Next free main key</returns>
        public Key16 GetNextFreeMainKey()
        {
            var key = Key16.Empty;
            // Main numbers run from 1 to 1039, each tried with sub number 0.
            for (ushort i = 1; i < 1040; i++)
            {
                if (!this.ContainsKey(key = key.CreateYarnToColorAssignmentKey(i, 0)))
                {
                    return key;
                }
            }

            // Key16.Empty signals that no main number is free.
            return Key16.Empty;
        }
    }
}
