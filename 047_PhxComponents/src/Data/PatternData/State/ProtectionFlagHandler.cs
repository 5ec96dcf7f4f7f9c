/*
 * Sets, clears and queries per-needle protection flags on the rows of a state: each row holds a
 * flag array indexed by needle position, and a value of 1 marks a protected needle. Each changing
 * method gets a transaction manager from the dependency injection factory, starts a transaction
 * and a task, edits the rows, then closes the transaction. The two selection-based methods read
 * the selection from three places: whole rows, needles in a row's Selection data, and selected
 * columns. They then clear the state's selection before closing. HasProtectedRanges only reads the
 * rows and opens no transaction.
 */
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ProtectionFlagHandler : IProtectionFlagHandler
    {
        #region IProtectionFlagHandler Members

        /// <inheritdoc/>
        public void ProtectSelection(IStateDataBase state)
        {
            // Built lazily from the first fully selected row, with every flag set to 1. The same
            // writeable flag data is then passed to Set for each later fully selected row.
            INeedleDataProtectionFlagRw protection = null;
            ITransactionManager manager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            manager.StartTransaction(TransactionId.StateData_ProtectSelection);
            manager.StartTask();
            // ColumnNumber is 1-based and flag arrays are 0-based, so columns 1 and 3 being
            // selected gives {0, 2}. A set keeps the per-needle lookups cheap.
            var columnsSelected = state.Columns.Where(a => a.IsColumnSelected).Select(a => a.ColumnNumber - 1).ToHashSet();
            foreach (var row in state.Rows)
            {
                if (row.IsRowSelected)
                {
                    if (protection == null)
                    {
                        // Takes the row's flag data, or its default, in writeable form and fills
                        // it from index 0 over its whole length with 1.
                        protection = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
                        protection.Fill(0, protection.Length, 1);
                    }
                    row.Set(NeedleDataKind.ProtectionFlag, protection);
                }
                else
                {
                    // For a partly selected row, a needle becomes protected if its selection entry
                    // has the Selection flag or its column is selected. Existing 1s are kept
                    // because this loop only sets flags and never clears them.
                    if (!row.IsDefault(NeedleDataKind.Selection))
                    {
                        var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                        var protectionFlag = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
                        for (var i = 0; i < selection.Length; i++)
                        {
                            if (selection[i].HasFlag(SelectionKind.Selection) || columnsSelected.Contains(i))
                            {
                                protectionFlag[i] = 1;
                            }
                        }
                        row.Set(NeedleDataKind.ProtectionFlag, protectionFlag);
                    }
                    else if (columnsSelected.Any())
                    {
                        // Rows with no Selection data only get their selected columns protected. A
                        // row with neither kind of selection is left untouched.
                        var protectionFlag = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
                        for (int i = 0; i < protectionFlag.Length; i++)
                        {
                            if (columnsSelected.Contains(i))
                            {
                                protectionFlag[i] = 1;
                            }
                        }
                        row.Set(NeedleDataKind.ProtectionFlag, protectionFlag);
                    }
                }
            }
            // The selection is cleared only after the loop, because the loop reads it to decide
            // which flags to set.
            state.ClearSelection();
            manager.CloseTransaction();
        }

        /// <inheritdoc/>
        public void UnprotectAll(IStateDataBase state)
        {
            // Rows whose flag data is already default are skipped, so only rows with stored flags
            // get a write. The selection is not cleared here.
            ITransactionManager manager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            manager.StartTransaction(TransactionId.StateData_UnprotectAll);
            manager.StartTask();
            foreach (var row in state.Rows)
            {
                if (!row.IsDefault(NeedleDataKind.ProtectionFlag))
                {
                    row.Set(NeedleDataKind.ProtectionFlag, (INeedleDataBaseRw)null);
                }
            }
            manager.CloseTransaction();
        }

        /// <inheritdoc/>
        public void UnprotectSelection(IStateDataBase state)
        {
            ITransactionManager manager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            manager.StartTransaction(TransactionId.StateData_UnprotectSelection);
            manager.StartTask();
            // Fully selected rows lose their flag data entirely, while partly selected rows get 0
            // at their selected needles. Unlike ProtectSelection, selected columns are not
            // consulted here.
            foreach (var row in state.Rows)
            {
                if (row.IsRowSelected)
                {
                    row.Set(NeedleDataKind.ProtectionFlag, (INeedleDataBaseRw)null);
                }
                else if (!row.IsDefault(NeedleDataKind.Selection))
                {
                    var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    var protection = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
                    for (var i = 0; i < selection.Length; i++)
                    {
                        if (selection[i].HasFlag(SelectionKind.Selection))
                        {
                            protection[i] = 0;
                        }
                    }
                    row.Set(NeedleDataKind.ProtectionFlag, protection);
                }
            }
            state.ClearSelection();
            manager.CloseTransaction();
        }

        /// <inheritdoc/>
        public bool HasProtectedRanges(IStateDataBase state)
        {
            // Rows with default flag data are skipped. The method returns true at the first row
            // whose flag Occurrences contain 1, and false when no row does, including when there
            // are no rows.
            var rows = state.Rows.ToArray();
            foreach (var row in rows)
            {
                if (row.IsDefault(NeedleDataKind.ProtectionFlag))
                    continue;

                var protection = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag);

                if (protection.Occurrences.Contains((byte)1))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
