using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Single element (reference) inside the parent element <see cref="TableItemRefCycle"/>
    /// </summary>
    internal partial class TableItemRefNodeCycle
    {

        #region Methods

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Without a transaction manager or an open transaction nothing is recorded, and the
            // change cannot be undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
        }


        /// <summary>
        /// Process (undo or redo) the transaction task (<see cref="ITransactionManager.Do()"/> or <see cref="ITransactionManager.Undo()"/>) 
        /// </summary>
        /// <param name="dataTaskRef">Data task</param>
        /// <param name="processType">Process type (redo = <see cref="ProcessType.Redo"/> or undo = <see cref="ProcessType.Undo"/>)</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks for a different property enum are ignored silently; an unknown member of this
            // enum throws.
            if (dataTaskRef.Property is TableItemRefNodeCycleProperties property)
            {
                switch (property)
                {
                    // Redo and any other process type use NewValue; the setter records a new
                    // transaction task if one is open and raises the usual events.
                    case TableItemRefNodeCycleProperties.Description: Description = processType switch { ProcessType.Undo => ((IDataTaskRef<string?>)dataTaskRef).OldValue, _ => ((IDataTaskRef<string?>)dataTaskRef).NewValue }; break;
                    case TableItemRefNodeCycleProperties.Value: Value = processType switch { ProcessType.Undo => ((IDataTaskRef<ushort?>)dataTaskRef).OldValue, _ => ((IDataTaskRef<ushort?>)dataTaskRef).NewValue }; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

    }
}
