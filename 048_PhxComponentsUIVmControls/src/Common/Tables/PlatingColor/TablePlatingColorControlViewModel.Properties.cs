/*
 * Shared state for the plating colour command handlers: the wrapper rows shown in the grid, the
 * row whose slot drop-downs close after a weft yarn assignment, the colour selection drop-down,
 * and the YPI and weft yarn support switches that machine changes toggle.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ModelParts;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.LengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using static Phx.Components.Data.PatternData.Tables.WeftYarnFlagsExtensions;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;

public partial class TablePlatingColorControlViewModel
{
    #region properties
    #region InternalItems
    /// <summary>
    /// Several wrappers may point to the same ItemViewModel, which is why the selection-based
    /// commands reduce the selection to distinct items before acting.
    /// </summary>
    public ObservableCollection<TableItemPlatingColorWrapperViewModel> InternalItems { get; }
    #endregion

    #region currentColorSelectionItem
    /// <summary>
    /// Read by the weft yarn assignment command to close all eight slot drop-downs, so it must be
    /// set before that command runs.
    /// </summary>
    private TableItemPlatingColorWrapperViewModel currentColorSelectionItem;
    #endregion
    
    #region SupportYpi
    /// <summary>
    /// Starts false with SupportWeftYarn true; OnMachineChanged sets the two as opposites for
    /// Interlock and Jacquard projects.
    /// </summary>
    public bool SupportYpi { get; set; } = false;
    #endregion

    #region SupportWeftYarn
    public bool SupportWeftYarn { get; set; } = true;
    #endregion
    
    #region ColorSelectionViewModel
    private ColorSelectionViewModel ColorSelectionViewModel { get; }
    #endregion

    #region ITablePlatingColorViewModel TablePlatingColorViewModel
    /// <summary>
    ///     ViewModel for <see cref="ITablePlatingColor"/>
    /// </summary>
    public ITablePlatingColorViewModel TablePlatingColorViewModel { get; }
    #endregion
    #endregion // properties
}
