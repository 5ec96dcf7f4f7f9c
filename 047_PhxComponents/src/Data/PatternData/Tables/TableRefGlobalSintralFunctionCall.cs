/*
 * Keeps global function-call entries whose keys combine a main number and a sub number, built with
 * CreateGlobalSintralFunctionCallKey. A main entry uses sub number 0. The table finds the lowest
 * unused main key, finds the lowest unused sub key under a given main number, and lists sub items
 * by group.
 */
using Phx.Components.Data.PatternData.PatternProject;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using System.Data;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefGlobalSintralFunctionCall : TableRefBase<ITableItemRefGlobalSintralFunctionCall>, ITableRefGlobalSintralFunctionCall
    {
        /// <summary>
        /// Upper bound for main numbers; the search tries 1 through 100.
        /// </summary>
        private const ushort MaxMainNumber = 100;
        /// <summary>
        /// Upper bound for sub numbers. Sub keys are searched only from 50 to 99.
        /// </summary>
        private const ushort MaxSubNumber = 99;

        public TableRefGlobalSintralFunctionCall([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        public IPatternProjectData PatternProject => (IPatternProjectData)Presenter;

        public override ITableItemRefGlobalSintralFunctionCall CreateItem()
        {
            return new TableItemRefGlobalSintralFunctionCall(null);
        }

        public override TableKind Kind => TableKind.GlobalSintralFunctionCall;

        /// <summary>
        /// Scans main numbers upward with sub number 0 and returns the first key not in the table.
        /// If (1,0) and (2,0) exist, it returns (3,0). It returns Key16.Empty when all 100 are
        /// taken.
        /// </summary>
        public Key16 GetNextFreeMainKey()
        {
            Key16 key = Key16.Empty;
            for (ushort i = 1; i <= MaxMainNumber; i++)
            {
                key = key.CreateGlobalSintralFunctionCallKey(i, 0);
                if (ContainsKey(key))
                    continue;
                return key;
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Reads the main number from mainKey and tries sub numbers 50 to 99, so sub numbers 1 to
        /// 49 are never handed out here. It returns Key16.Empty when all fifty are used.
        /// </summary>
        public Key16 GetNextFreeSubKey(Key16 mainKey)
        {
            Key16 key = Key16.Empty;
            ushort mainIndex = mainKey.GetGlobalSintralFunctionCallMainNumber();
            for (ushort i = 50; i <= MaxSubNumber; i++)
            {
                key = key.CreateGlobalSintralFunctionCallKey(mainIndex, i);
                if (ContainsKey(key))
                    continue;
                return key;
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Lazy filter: it is evaluated on enumeration and keeps only sub items whose GroupIndex
        /// equals groupIndex.
        /// </summary>
        public IEnumerable<ITableItemRefGlobalSintralFunctionCall> GetItemsByGroup(GlobalSintralGroupMainIndex groupIndex)
        {
            return this.Where(a => a.IsSubItem
                                             && groupIndex == a.GroupIndex);
        }
    }
}
