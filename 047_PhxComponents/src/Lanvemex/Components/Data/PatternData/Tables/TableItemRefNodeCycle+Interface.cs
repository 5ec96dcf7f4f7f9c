using System;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Table item reference node
    /// </summary>
    /// <remarks>
    /// Single responsibility: Store/Update attributes of 'Encodingtype2' without node itself
    /// (wrapping in order to use the node i.e. as key for a dictionary)
    /// </remarks>
    internal partial class TableItemRefNodeCycle : TableItemRefNodeBase, ITableItemRefNodeCycle
    {

        #region Fields

        /// <summary>
        /// Table reference element <see cref="ITableRef{T}"/>, component for performing commands
        /// </summary>
        TableItemRefCycle? tableItemCycle = null;

        /// <summary>
        /// Value (e.g. 1)
        /// </summary>
        ushort? value = null;

        /// <summary>
        /// Description (e.g. Ringzahlwort)
        /// </summary>
        string? description = null;

        /// <summary>
        /// Event to fire when a property of this table item was changed
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new();

        #endregion


        #region Constructors

        /// <summary>
        /// Constructor for new single pattern
        /// </summary>
        /// <param name="tableItemCycle">Parent (connection to pattern project)</param>
        /// <param name="singlePatternKey">Key to the single pattern (relation to the single patterns)</param>
        public TableItemRefNodeCycle(TableItemRefCycle tableItemCycle, Key16 singlePatternKey)
        {
            // Only the parent and key are set here; value and description start as null, so the
            // setters' rule that one of value or key must exist is not checked for this instance.
            this.tableItemCycle = tableItemCycle;
            this.singlePatternKey = singlePatternKey;
        }


        /// <summary>
        ///  Constructor for new language table for undefined patterns
        /// </summary>
        /// <param name="tableItemCycle">Parent (connection to pattern project)</param>
        /// <param name="value"></param>
        /// <param name="description"></param>
        public TableItemRefNodeCycle([NotNull] TableItemRefCycle tableItemCycle, ushort value, string? description)
        {
            this.tableItemCycle = tableItemCycle;
            // An empty key marks the node as not tied to any single pattern, so from here on the
            // value and the description cannot be set to null through their setters.
            singlePatternKey = Key16.Empty;
            this.value = value;
            this.description = description;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Event to fire when a property of this table item was changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeCycleProperties>>? NodeChanged
        {
            // Handlers are held through the weak event, so subscribing does not by itself keep a
            // listener alive as long as this node.
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }


        /// <summary>
        /// Get reference to table item cycle (access to full infrastructure) 
        /// </summary>
        [CanBeNull]
        internal TableItemRefCycle TableItemCycle { get { return tableItemCycle; } }


        /// <summary>
        /// Value (e.g. 1)
        /// (manual assigned values ?)
        /// </summary>
        public ushort? Value
        {
            get
            {
                return value;
            }
            set
            {
                // Assigning an equal value returns early: no undo entry, no modified flag and no
                // events.
                if (this.value != value)
                {
                    // Mandatory/ at least one of both is necessary
                    if (value == null && singlePatternKey.Key == 0)
                        throw new ArgumentNullException(nameof(Value));

                    // The undo entry is recorded before the field changes so it captures the old
                    // value; Process later writes back through this same setter.
                    AddTransactionTask(this.value, value, TableItemRefNodeCycleProperties.Value);

                    this.value = value;

                    // Windows Explorer: Set Document as modified
                    tableItemCycle?.SetModified();

                    // Local listeners are told before the project-wide message is published, so
                    // they already see the new value.
                    FireChangedEvent(TableItemRefNodeCycleProperties.Value);

                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }


        /// <summary>
        /// Description (e.g. Ringzahlwort)
        /// </summary>
        public string? Description
        {
            get
            {
                return description;
            }
            set
            {
                // The comparison is by string content, so assigning an equal string is also a
                // no-op.
                if (description != value)
                {
                    // Mandatory/ at least one of both is necessary
                    if (value == null && singlePatternKey.Key == 0)
                        throw new ArgumentNullException(nameof(Description));

                    // Same order as Value: record undo, store, mark modified, then notify.
                    AddTransactionTask(description, value, TableItemRefNodeCycleProperties.Description);

                    description = value;

                    // Windows Explorer: Set Document as modified
                    tableItemCycle?.SetModified();

                    FireChangedEvent(TableItemRefNodeCycleProperties.Description);

                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }


        public ISinglePatternData? FindSinglePattern()
        {
            var patternProject = tableItemCycle?.Table?.PatternProject;

            var patternCollection = patternProject?.PatternCollection;

            if (patternCollection == null)
                return null;

            // Matches on the raw key number; with no project or pattern collection reachable the
            // result is null, and with no match FirstOrDefault gives null.
            return patternCollection.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Null whenever the parent, its table or the table's project is not set.
        /// </summary>
        public override PatternProjectData? PatternProject { get { return tableItemCycle?.Table?.PatternProject; } }


        /// <summary>
        /// Copy this to other table item (including single pattern key that is not necessarily the same as on the current instance)
        /// </summary>
        /// <param name="target">Target table</param>
        /// <param name="withEmptyDescription">Even copy these with empty description</param>
        public void CopyTo(ITableItemRefNodeCycle target, bool withEmptyDescription)
        {
            // An empty description is only copied when asked for, so the target keeps its own text
            // otherwise; the value is always copied, null included.
            if (!String.IsNullOrEmpty(description) || withEmptyDescription)
                target.Description = description;

            // Goes through the target's setter, so the copy records undo, marks modified and may
            // throw when the target has no key and the value is null.
            target.Value = value;
        }


        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            // The direct cast throws InvalidCastException if the main node is not a
            // TableItemRefNodeCycle.
            var mainNode = (TableItemRefNodeCycle)mainNodeBase;

            // A null description on this node counts as inherited and is not compared; otherwise
            // both are resolved through TranslationManager and compared ordinally.
            if (description != null && String.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.description)) != 0)
                return true;

            // A null value likewise counts as not overridden, so only a set value that differs
            // reports a difference.
            if (value != null && value != mainNode.value)
                return true;

            return false;
        }


        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment)
        {
            var mainNode = (TableItemRefNodeCycle)mainNodeBase;

            // When withComment is false, descriptions are ignored completely and only the value
            // decides.
            if (withComment && !TableItemCompareExtension.CompareDescriptions(Description, mainNode.Description))
                return true;

            if (value != null && value != mainNode.value)
                return true;

            return false;
        }


        /// <summary>
        ///  Compare full (used for format codes l and r)
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            if (other is not TableItemRefNodeCycle otherNode)
                return false;

            // The difference check skips a null value on this side, so equality here is one-sided
            // until the null-description check below.
            if (IsDifferentToMainNode(otherNode, true))
                return false;

            // A missing description is only equal to another missing one.
            if (description == null && otherNode.description != null)
                return false;

            return true;
        }


        /// <summary>
        /// Compare without comment (used for format code p)
        /// </summary>
        /// <param name="other">Other node to compare</param>
        /// <returns></returns>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            if (other is not TableItemRefNodeCycle otherNode)
                return false;

            if (IsDifferentToMainNode(otherNode, false))
                return false;

            return true;
        }


        /// <summary>
        /// Update parent/ reference 'TableItemCycle' of this table item (used after save operation)
        /// </summary>
        /// <param name="modifyEnqueue"></param>
        internal void Relocate(TableItemRefCycle modifyEnqueue)
        {
            // Only the parent reference changes; key, value, description and subscribers are kept.
            tableItemCycle = modifyEnqueue;
        }


        private void FireChangedEvent(TableItemRefNodeCycleProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeCycleProperties>(property));
        }


        #endregion

    }
}
