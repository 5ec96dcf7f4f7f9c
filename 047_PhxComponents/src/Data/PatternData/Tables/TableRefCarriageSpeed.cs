/*
 * Carriage speed table. It creates TableItemRefCarriageSpeed items, reports the CarriageSpeed
 * kind, finds the lowest unused MSEC index, and exposes the two items typed MSEC0 and MSEC1, which
 * it caches once found.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using ELoadResultType = Phx.Components.Data.PatternData.FileReport.ErrorType;
namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefCarriageSpeed : TableRefParameterBase<ITableItemRefCarriageSpeed>,ITableRefCarriageSpeed
    {
        #region Fields

        /// <summary>
        /// Filled on the first read of MSEC0 or MSEC1 and kept from then on; nothing in this class
        /// clears them.
        /// </summary>
        private TableItemRefCarriageSpeed msec0;
        private TableItemRefCarriageSpeed msec1;

        #endregion

        #region Constructors

        public TableRefCarriageSpeed([NotNull] PatternProjectData patternProject) : base(patternProject)
        {
        }

        #endregion

        #region Factory

        public override ITableItemRefCarriageSpeed CreateItem()
        {
            return new TableItemRefCarriageSpeed(null);
        }

        #endregion

        #region IData

        public override TableKind Kind => TableKind.CarriageSpeed;

        #endregion

        #region ITableRefCarriageSpeed

        /// <summary>
        /// Tries 2 through 20 in order and returns the first value no item uses as MsecIndex. With
        /// 2 and 3 taken it returns 4; with all nineteen taken it returns null. An empty table
        /// gives 2 without a scan.
        /// </summary>
        public ushort? GetNextFreeMSECIndex()
        {
            if (items.Count == 0)
            {
                return 2;
            }
            for (ushort index = 2; index <= 20; index++)
            {
                if (Items.All(_item => _item.MsecIndex != index))
                {
                    return index;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first item of type MSEC0; First throws InvalidOperationException when there is
        /// none.
        /// </summary>
        public ITableItemRefCarriageSpeed MSEC0
        {
            get
            {
                if (msec0 == null)
                {
                    msec0 = items.Values.Cast<TableItemRefCarriageSpeed>().First(_item => _item.ItemType == TableItemCarriageSpeedType.MSEC0);
                }
                return msec0;
            }
        }

        public ITableItemRefCarriageSpeed MSEC1
        {
            get
            {
                if (msec1 == null)
                {
                    msec1 = items.Values.Cast<TableItemRefCarriageSpeed>().First(_item => _item.ItemType == TableItemCarriageSpeedType.MSEC1);
                }
                return msec1;
            }
        }
        #endregion
    }
}
