/*
 * Adds one rule to the partial context menu manager class: a predicate over a racking rear value
 * item view model that, as written, returns false for every input.
 */
using Phx.Components.Data;
using Phx.Components.Data.LogBooks.Filters.VisibleStates;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Loaders;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.DialogBoxes.YarnCarrierValues;
using Phx.Components.UI.RasterViews.OtherAreaBlockers.YarnCarrierValues;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.UI.RasterViews.OtherAreaBlockers;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Edit.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Interfaces;
using Phx.Components.ViewModelFactory.TwoLevelTables;
using Phx.Components.ViewModelFactory.PatternProject.Structure;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

public partial class CdAreaContextMenuManager : ICleanup
{
    #region Rules

    /// <summary>
    /// Both operands of the &amp;&amp; are the literal false, so evaluation stops at the first one
    /// and the result is false whatever item is passed. The parameter is never read, so a null
    /// argument cannot throw here. Making the rule return true needs both operands to become true,
    /// because &amp;&amp; yields true only when each side is true; replacing just one literal
    /// leaves the result false.
    /// </summary>
    private bool RackingRearValueCreationHandler(IControlDataItemRackingRearValueViewModel rackingRearValueItemViewModel) =>
        false /* rackingRearValueItemViewModel.RackingRelationInstruction == RackingRelation.RackingAndRow (other version) */
        && false /* rackingRearValueItemViewModel.RackingMaxInstruction == RackingMax.Racking (other version) */;
    #endregion
}
