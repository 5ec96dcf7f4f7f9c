using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.TableViews.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.TableViews.Jacquard;
using Phx.Components.UI.BasicControls.DataEditViews.NumICEdit.NumICEdit;
using Phx.Components.Data.PatternData.ReferenceHints;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormGroomingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// Base view model for view that show module content.
/// </summary>
public class PatternElementViewViewModelBase : PatternElementViewViewModelBasest
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="patternElementStateDataViewModel"> ModelView handling the module data object. </param>
    /// <param name="vmfRasterViewBaseOptionsViewModel"> Module view options. </param>
    public PatternElementViewViewModelBase(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        : base(patternElementStateDataViewModel, vmfRasterViewBaseOptionsViewModel)
    {
        // The getter has already applied this setup when it created the command, so this second
        // call runs it on the same instance again.
        ActionRibbonCommandHelper.InitOpenJacquardTableCommand(this.OpenJacquardTableCommand);
    }

    // ----------------------------------------------------------------------------------------------------

    #region command handling ---

    /// <summary>
    /// Command for opening the jacquard table and selecting the jacquard at the current position.
    /// </summary>
    private ActionRibbonCommand openJacquardTableCommand;

    /// <summary>
    /// Command for opening the jacquard table and selecting the jacquard at the current position.
    /// </summary>
    public ActionRibbonCommand OpenJacquardTableCommand
    {
        get
        {
            // Created once and cached, so the ribbon and the context menu bind to the same
            // instance.
            if (this.openJacquardTableCommand == null)
            {
                // Lazy creation
                this.openJacquardTableCommand = new(this.OnOpenJacquardTableCommandExecute);
                ActionRibbonCommandHelper.InitOpenJacquardTableCommand(this.openJacquardTableCommand);
            }

            return this.openJacquardTableCommand;
        }
    }

    /// <summary>
    /// SetTransparentCommand
    /// </summary>
    public ActionRibbonCommand SetTransparentCommand
    {
        get
        {
            // A new command object is returned on every read, so bindings that read the property
            // twice hold separate instances.
            return new(() => { this.OnSetTransparentExecute(); }, (object param) => { return this.OnSetTransparentCanExecute(param); } /* , isAction: true - other version: no such command kind here */)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_SetTransparent"
            };
        }
    }

    /// <summary>
    /// Handle open jacquard table command execution.
    /// </summary>
    private void OnOpenJacquardTableCommandExecute()
    {
        // Uses the position where the action was triggered, which can differ from the current
        // mouse position.
        ITableItemJacquardViewModel jacquardToSelect = this.GetJacquardToSelect(this.CurrentActionedMousePositionInStateRowColumIndex_Validated);

        JacquardHelper.OpenJacquardTableAndSelectItem(this, jacquardToSelect);
    }

    private bool OnSetTransparentCanExecute(object obj)
    {
        // A null StateData counts as nothing selected, which disables the command.
        return this.StateData?.IsSelected ?? false;
    }

    private void OnSetTransparentExecute()
    {
        // All row changes below are grouped in one transaction, so a single undo reverts the whole
        // operation.
        using var _ = new TransactionUnit(TransactionId.RasterViewSetTransparent, true, this.TransactionGroupId);

        foreach (IRowData rowData in this.VisibleRowsInExecutionArea)
        {
            // not do anything with no needle selected rows
            if (rowData.IsRowSelected || !rowData.IsDefault(NeedleDataKind.Selection))
            {
                // With racking shown, the needle index is shifted by the rear racking value before
                // it is written; a missing racking value counts as 0. Example: racking 2 makes
                // needle 5 write transparency slot 7.
                int rackingOffset = this.IsShowRacking ? rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault() : 0;

                INeedleDataTransparencyRw transparencyData = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                // select complete row
                if (rowData.IsRowSelected)
                {
                    // Every slot of the row becomes transparent, so the racking offset does not
                    // apply here.
                    for (ushort i = 0; i < transparencyData.Length; i++)
                    {
                        transparencyData[i] = NeedleTransparency.Transparent;
                        // Other needle data at the unshifted index is reset together with the
                        // transparency write.
                        rowData.ResetNeedleDataAt(i, false);
                    }
                }
                else
                {
                    INeedleDataSelection selectionData = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    // select only selected needles
                    for (ushort i = 0; i < transparencyData.Length; i++)
                    {
                        // Tests the Selected flag with a mask, so other flags set in the same
                        // value do not affect the result.
                        if ((selectionData[i] & SelectionKind.Selection) == SelectionKind.Selection)
                        {
                            // A slot that the racking offset moves past either end of the row is
                            // skipped.
                            if (i + rackingOffset >= 0 && i + rackingOffset < transparencyData.Length)
                                transparencyData[i + rackingOffset] = NeedleTransparency.Transparent;
                            rowData.ResetNeedleDataAt(i, false);
                        }
                    }
                }
                // The writeable copy is stored back explicitly; the edits above take effect only
                // through this call.
                rowData.Set(NeedleDataKind.Transparency, transparencyData);
            }
        }
    }

    #endregion command handling

    // ----------------------------------------------------------------------------------------------------
}
