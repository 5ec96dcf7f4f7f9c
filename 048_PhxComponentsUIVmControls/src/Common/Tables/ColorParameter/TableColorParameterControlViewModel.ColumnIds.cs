/*
 * Declares, inside the partial view model for the color parameter table, a private enumeration of
 * column identifiers that runs from a key column through a description column.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using BasicControls.Controls.DataGrid.ColumnDefinition;
using BasicControls.Helpers;


using Components.Data;
using Components.Data.PatternData.Tables;
using Components.Data.Tables;
using Components.ViewModelFactory;
using Components.ViewModelFactory.Base.Table.TableItem;
using Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;



using Tables.Base;

public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel,
                                                      TableItemColorParameterWrapperViewModel>
{
    #region constant fields

    /// <summary>
    /// No member sets an explicit value, so each one takes its position counted from zero. Key is
    /// 0, IsShownSubItems is 1, and Description, the fortieth and last member, is 39. Inserting or
    /// reordering members shifts the numeric value of every later member, which matters wherever
    /// these values are stored or cast to integers.
    /// </summary>
    private enum ColorParameterColumns
    {
        /// <summary>
        /// Key is the only member equal to default(ColorParameterColumns), so an uninitialized
        /// variable of this type reads as Key.
        /// </summary>
        Key,
        IsShownSubItems,
        Brush,
        MultiSystemColorUsage,
        PlatingColorUsage,
        YarnCarrierSwing,
        KnitInFirstKnittingDirection,
        KnitInCountMinColumns,
        KnitInKnittingElement,
        KnitInRepetitionWidth,
        KnitInMoveRowOffset,
        KnitInRowPlacement,
        /// <summary>
        /// Members sharing a prefix are kept adjacent; a new member placed inside a group still
        /// moves the value of everything after it.
        /// </summary>
        KnitInBindingOrKnotAtColorFieldBeginKnittingElement,
        KnitInKnotColumnOffset,
        KnitOutDirection,
        KnitOutCountRowsNotUsed,
        KnitOutKnittingElement,
        KnitOutRepetitionWidth,
        KnitOutMoveRowOffset,
        KnitOutRowPlacement,
        KnitOutBindingOrKnotAtColorFieldEndKnittingElement,
        KnitOutKnotColumnOffset,
        /// <summary>
        /// The IntarsiaBinding members pair left and right for each property: type, then direction,
        /// then knitting element.
        /// </summary>
        IntarsiaBindingLeftBindingType,
        IntarsiaBindingRightBindingType,
        IntarsiaBindingLeftBindingDirection,
        IntarsiaBindingRightBindingDirection,
        IntarsiaBindingLeftBindingKnittingElement,
        IntarsiaBindingRightBindingKnittingElement,
        BorderProcessingStepLeft,
        BorderProcessingStepRight,
        BorderProcessingLeftCorrectionKnittingElement,
        BorderProcessingRightCorrectionKnittingElement,
        BorderProcessingStepMultiGauge,
        BorderProcessingMultiGaugeKnittingElement,
        ClampKind,
        ClampRowKind,
        ClampOpen,
        AdditionalYcBorderPosInstruction,
        AdditionalYcInSystem,
        /// <summary>
        /// The trailing comma lets a member be appended after Description without editing this
        /// line.
        /// </summary>
        Description,
    }

    #endregion constant fields
}
