/*
 * Extends the number column wrapper with one extra flag, IsHandKnittingFactor, which is stored as
 * a plain auto property and not read anywhere in this class. The constructor passes the column
 * identification enum straight to the base wrapper.
 */
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine.Settings;
using System;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    public class FactorColumnColumnPropertyWrapper : NumberColumnPropertyWrapper
    {
        #region public methods

        public bool IsHandKnittingFactor
        {
            get;
            set;
        }

        #endregion public methods

        #region constructors and destructors

        public FactorColumnColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
            
        }

        #endregion constructors and destructors
    }
}
