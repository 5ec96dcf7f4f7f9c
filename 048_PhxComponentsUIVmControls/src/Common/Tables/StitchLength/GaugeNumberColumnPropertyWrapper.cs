/*
 * Adds two settable values, a GaugeElement and an IsNpValue flag, to the numeric column wrapper.
 * Nothing here reads them, so whoever builds the column must set them after construction.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Exceptions;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength
{
    public class GaugeNumberColumnPropertyWrapper : NumberColumnPropertyWrapper
    {
        #region Constructors

        /// <summary>
        /// Any enum value can identify the column; it is passed unchanged to
        /// NumberColumnPropertyWrapper.
        /// </summary>
        public GaugeNumberColumnPropertyWrapper
            (Enum columnIdentification) : base(columnIdentification) { }

        #endregion

        #region Properties

        public GaugeElement GaugeElement { get; set; }

        public bool IsNpValue { get; set; }
        
        #endregion
    }
}
