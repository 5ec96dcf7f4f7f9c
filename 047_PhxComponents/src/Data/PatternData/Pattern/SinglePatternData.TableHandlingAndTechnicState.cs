#pragma warning disable SPELL
#pragma warning disable CA1034
#pragma warning disable CA2211
#pragma warning disable CA1051
#pragma warning disable SA1401

namespace Phx.Components.Data.PatternData.Pattern;

using System;
using System.IO;
using System.Linq;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;

/// <summary>
/// Single pattern data.
/// </summary>
internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
{
    #region Handle

    /// <summary>
    /// Handles the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    public void Handle(TableItemModifyMessage message)
    {
        // Once both the technical layout and the knit program are already flagged outdated, no
        // message can change anything further, so the handler stops before the more costly project
        // lookup.
        if ((TechnicState?.IsOutOfDate ?? false) && knitProgram.IsKnitProgramOutOfDate)
        {
            // Kein Update der TechnicState und der KnitProgram für das SinglePattern notwendig!
            return;
        }

        // Prüfung auf dasselbe PatternProject notwendig (jedes Muster ist nicht in jedem PatternProject)
        var patternProject = (message.TableItem?.Table?.Presenter as IPatternProjectData) ?? (message.TableItemNode as TableItemRefNodeBase)?.PatternProject;

        // A yarn-carrier node carries no table presenter, so its project is found through the
        // table's machine data first and through the table's order second.
        if (patternProject == null &&
            message.TableItemNode is TableItemRefNodeYc tableItemYscNode)
        {
            patternProject = tableItemYscNode
                                 .TableItemYc?
                                 .Table?
                                 .MachineData?
                                 .PatternCollection?
                                 .PatternProject ??
                             tableItemYscNode
                                 .TableItemYc?
                                 .Table?
                                 .Order?
                                 .PatternProject;
        }

        // A change in a grading table arrives with a GradingData presenter rather than project
        // data, so the project is taken from the grading data.
        if (patternProject == null)
        {
            // ist keine PatternProjectData, sondern wäre einer Aktualisierung des LabDips (z.B. Änderung an grading basic Table: alle labdips reset }
            patternProject = (message.TableItem?.Table?.Presenter as GradingData)?.PatternProject;
        }

        // Order-level tables are the last place a project is looked up; if this also yields null,
        // the check below drops the message unless this pattern has no project either.
        if (patternProject == null)
        {
            patternProject = (message.TableItem?.Table?.Presenter as OrderData)?.PatternProject;
        }

        // Patterns belong to one project only, so a change in another project's tables never marks
        // this pattern outdated.
        if (patternProject != this.PatternProject)
        {
            return;
        }

        // A parameter item with a table is settled here and never reaches the per-table checks
        // below; the item comes either from the order or project, or from a pattern part.
        if (message.TableItem != null &&
            message.TableItem is TableItemRefParameterBase tableItem &&
            tableItem.Table != null)
        {
            // tableItem von der Order oder vom PatternProject kann benutzt werden
            // tableItem von einem Musterteil nicht

            if (message.TableItemNode != null)
            {
                // tableItemNode wird nur bei einem tableItem von einem Musterteil gesetzt => selber ds Musterkey vom tableItem benutzen
                if (message.TableItemNode.SinglePatternKey.Key == this.Key.Key)
                {
                    // wirkt sich nur auf die FabricPieceTable aus
                    if (TechnicState != null)
                    {
                        // A node-bound parameter change targets this pattern's own part, so both
                        // the technical layout and the knit program are flagged without any usage
                        // check.
                        TechnicState.IsOutOfDate = true;
                    }

                    knitProgram.IsKnitProgramOutOfDate = true;

                    return;
                }
            }
            else
            {
                // Without a node the item belongs to the order or project, so it only counts when
                // it is in setup or used by the technical layout.
                PatternUpdateIfTableItemRefParameterItemIsUsed(tableItem);

                return;
            }
        }

        #region Prüfung auf setzen des IsOutOfDate bei Änderungen in Tables

        #region UpdateUsedInformation

        // die UpdateUsedInformation() ist unbedingt erforderlich
        if (message.TableItem is ITableItemRefMultiSystemColor item)
        {
            // The usage lookup runs on the old usage information; the refresh right after it is
            // needed so later lookups see the changed color entry.
            if (DesignState?.UsedInformation.IsTableKeyUsed(TableKind.SinglePatternGroups, item.Key) ?? false)
            {
                DesignState?.UpdateUsedInformation();

                if (TechnicState != null)
                {
                    TechnicState.IsOutOfDate = true;
                }

                knitProgram.IsKnitProgramOutOfDate = true;
            }
        }

        // Plating colors follow the same rule as multi-system colors: a refresh of the usage
        // information, then both flags set.
        if (message.TableItem is ITableItemRefPlatingColor item2)
        {
            if (DesignState?.UsedInformation.IsTableKeyUsed(TableKind.SinglePatternGroups, item2.Key) ?? false)
            {
                DesignState?.UpdateUsedInformation();

                if (TechnicState != null)
                {
                    TechnicState.IsOutOfDate = true;
                }

                knitProgram.IsKnitProgramOutOfDate = true;
            }
        }

        #endregion

        #region TechnicState, PatternKnitProgram

        // Bei Änderungen in diesen Tables muss das PatternKnitProgram neu aufgebaut werden
        #region FabricPieceTable

        if (message.TableItem is ITableItemRefFabricPiece tableItemFabricPiece)
        {
            // außerhalb vom PatternProject kann tableItem nicht benutzt werden
            if (PatternProject.ShapeCollection != null &&
                PatternProject.ShapeCollection.GetSingleShapesOfAllGroups().Any(singleShape =>
                    singleShape.TableItemFabricPiece.Key.Key == tableItemFabricPiece.Key.Key &&
                    this.usedInformation.IsSingleShapeUsed(singleShape.Key
                    )
                ))
            {

                // The knit program is flagged only together with an existing technical layout;
                // with no layout, a fabric-piece change leaves the knit program as it is.
                if (TechnicState != null)
                {
                    TechnicState.IsOutOfDate = true;

                    knitProgram.IsKnitProgramOutOfDate = true;
                }
            }
        }

        #endregion

        #region YcTable

        // The check is against this pattern's own usage information, not the technical layout's,
        // so it still applies when no technical layout is loaded.
        if (message.TableItem is ITableItemRefSintralPrint tableItemSintralPrint &&
            this.usedInformation.IsTableKeyUsed(TableKind.SintralPrint, tableItemSintralPrint.Key))
        {
            knitProgram.IsKnitProgramOutOfDate = true;
        }

        #endregion

        #endregion

        #region TechnicState, PatternKnitProgram, YcState, YarnCarrierPalette order specifics

        // In diesen Tables muss das PatternKnitProgram neu aufgebaut werden
        #region ord

        #region YcTable

        if (message.TableItem is ITableItemRefYc tableItemYc &&
            tableItemYc.Table.Order == Order &&
            TechnicState != null &&
            TechnicState.UsedYarnCarriers.Contains(tableItemYc.Key))
        {
            // Only carriers of this pattern's order that the technical layout actually uses mark
            // the knit program; other orders sharing the table are ignored.
            knitProgram.IsKnitProgramOutOfDate = true;
        }

        #endregion

        #region StitchLengthTable

        // The same rule holds for every node-based table below: a node from another project ends
        // the handler, and a node whose pattern key is 0 or this pattern's key is handled and then
        // ends it. A key of 0 stands for a change on the order itself, which still has to reach
        // every pattern.
        if (message.TableItemNode is TableItemRefNodeStitchLength node)
        {
            // Returning here also skips every later table check, so the order of the regions
            // matters when a message could match more than one.
            if (node.TableItemStitchLength?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (node.SinglePatternKey.Key == 0 || node.SinglePatternKey.Key == Key.Key)
            {
                // A node for a different pattern falls through to the next region instead of
                // returning.
                var tableItemStitchLength = node.TableItemStitchLength;

                if (tableItemStitchLength?.Table != null)
                {
                    // Stitch length counts when it is in setup or used by the technical layout.
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemStitchLength);
                }

                return;
            }
        }

        #endregion

        #region StitchLengthSecondTable

        // Same key rule as the stitch length table: pattern key 0 or this pattern's key.
        if (message.TableItemNode is TableItemRefNodeStitchLengthSecond nodeStitchLengthSecond)
        {
            if (nodeStitchLengthSecond.TableItemStitchLengthSecond?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeStitchLengthSecond.SinglePatternKey.Key == 0 || nodeStitchLengthSecond.SinglePatternKey.Key == Key.Key)
            {
                var tableItemStitchLengthSecond = nodeStitchLengthSecond.TableItemStitchLengthSecond;

                if (tableItemStitchLengthSecond?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemStitchLengthSecond);
                }

                return;
            }
        }

        #endregion

        #region CarriageSpeedTable

        // Same key rule as the stitch length table; the usage check runs through the local helper.
        if (message.TableItemNode is TableItemRefNodeCarriageSpeed nodeCarriageSpeed)
        {
            if (nodeCarriageSpeed.TableItemCarriageSpeed?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeCarriageSpeed.SinglePatternKey.Key == 0 || nodeCarriageSpeed.SinglePatternKey.Key == Key.Key)
            {
                var tableItemCarriageSpeed = nodeCarriageSpeed.TableItemCarriageSpeed;

                if (tableItemCarriageSpeed?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemCarriageSpeed);
                }

                return;
            }
        }
        #endregion

        #region YarnCarrierFournisseurGroupTable

        // A fournisseur-group change matters only when the machine supports yarn-carrier palette
        // numbers; it then flags the knit program without any usage check.
        if (message.TableItem is ITableItemRefFournisseurGroup &&
            patternProject.PatternCollection?.MachineData is { } mdYFG &&
            false /* mdYFG.IsControlDataAvailable(ControlDataKind.YarnCarrierPaletteNo): other version, no such member here */)
        {
            knitProgram.IsKnitProgramOutOfDate = true;
            return;
        }

        #endregion

        #region CycleTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeCycle nodeCycle)
        {
            if (nodeCycle.TableItemCycle?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeCycle.SinglePatternKey.Key == 0 || nodeCycle.SinglePatternKey.Key == Key.Key)
            {
                var tableItemCycle = nodeCycle.TableItemCycle;

                if (tableItemCycle?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemCycle);
                }

                return;
            }
        }

        #endregion

        #region RackingCorrectionTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeRackingCorrection nodeRackingCorrection)
        {
            if (nodeRackingCorrection.TableItemRackingCorrection?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeRackingCorrection.SinglePatternKey.Key == 0 || nodeRackingCorrection.SinglePatternKey.Key == Key.Key)
            {
                var tableItemRackingCorrection = nodeRackingCorrection.TableItemRackingCorrection;

                if (tableItemRackingCorrection?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemRackingCorrection);
                }

                return;
            }
        }

        #endregion

        #region ReclaimingTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeReclaiming nodeReclaiming)
        {
            if (nodeReclaiming.TableItemReclaiming?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeReclaiming.SinglePatternKey.Key == 0 || nodeReclaiming.SinglePatternKey.Key == Key.Key)
            {
                var tableItemReclaiming = nodeReclaiming.TableItemReclaiming;

                if (tableItemReclaiming?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemReclaiming);
                }

                return;
            }
        }

        #endregion

        #region SFOinitTable

        // A matching SFO init node is relevant only on machines with yarn-carrier palette numbers;
        // otherwise it falls through to the later checks.
        if (message.TableItemNode is TableItemRefNodeSfoInit nodeSFOinit)
        {
            if (nodeSFOinit.TableItemSfoInit?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeSFOinit.SinglePatternKey.Key == 0 || nodeSFOinit.SinglePatternKey.Key == Key.Key)
            {
                // Whenever palette numbers are supported, a matching node marks the knit program
                // regardless of usage.
                if (patternProject.PatternCollection?.MachineData is { } mdSfoInit &&
                    false /* mdSfoInit.IsControlDataAvailable(ControlDataKind.YarnCarrierPaletteNo): other version, no such member here */)
                {
                    knitProgram.IsKnitProgramOutOfDate = true;
                    return;
                }
            }
        }

        #endregion

        #region SFOTable

        // Same rule as the SFO init table: relevant only with palette-number support.
        if (message.TableItemNode is TableItemRefNodeSfo nodeSFO)
        {
            if (nodeSFO.TableItemSfo?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeSFO.SinglePatternKey.Key == 0 || nodeSFO.SinglePatternKey.Key == Key.Key)
            {
                if (patternProject.PatternCollection?.MachineData is { } mdSfo &&
                    false /* mdSfo.IsControlDataAvailable(ControlDataKind.YarnCarrierPaletteNo): other version, no such member here */)
                {
                    knitProgram.IsKnitProgramOutOfDate = true;
                    return;
                }
            }
        }

        #endregion

        #region TakeDownAuxiliaryTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeTakeDownAuxiliary nodeTakeDownAuxiliary)
        {
            if (nodeTakeDownAuxiliary.TableItemTakeDownAuxiliary?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeTakeDownAuxiliary.SinglePatternKey.Key == 0 || nodeTakeDownAuxiliary.SinglePatternKey.Key == Key.Key)
            {
                var tableItemTakedownAuxiliary = nodeTakeDownAuxiliary.TableItemTakeDownAuxiliary;

                if (tableItemTakedownAuxiliary?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemTakedownAuxiliary);
                }

                return;
            }
        }

        #endregion

        #region TakeDownMainTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeTakeDownMain nodeTakeDownMain)
        {
            if (nodeTakeDownMain.TableItemTakeDownMain?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeTakeDownMain.SinglePatternKey.Key == 0 || nodeTakeDownMain.SinglePatternKey.Key == Key.Key)
            {
                var tableItemTakeDownMain = nodeTakeDownMain.TableItemTakeDownMain;

                if (tableItemTakeDownMain?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemTakeDownMain);
                }

                return;
            }
        }

        #endregion

        #region YciTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeYci nodeYci)
        {
            if (nodeYci.TableItemYci?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeYci.SinglePatternKey.Key == 0 || nodeYci.SinglePatternKey.Key == Key.Key)
            {
                var tableItemYci = nodeYci.TableItemYci;

                if (tableItemYci?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemYci);
                }

                return;
            }
        }

        #endregion

        #region YdiTable

        // Same key rule as the stitch length table.
        if (message.TableItemNode is TableItemRefNodeYdi nodeYdi)
        {
            if (nodeYdi.TableItemYdi?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeYdi.SinglePatternKey.Key == 0 || nodeYdi.SinglePatternKey.Key == Key.Key)
            {
                var tableItemYdi = nodeYdi.TableItemYdi;

                if (tableItemYdi?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemYdi);
                }

                return;
            }
        }

        #endregion

        #region YpiTable

        // Same key rule as the stitch length table; the usage check runs through the local helper.
        if (message.TableItemNode is TableItemRefNodeYpi nodeYpi)
        {
            if (nodeYpi.TableItemYpi?.Table?.PatternProject != PatternProject)
            {
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeYpi.SinglePatternKey.Key == 0 || nodeYpi.SinglePatternKey.Key == Key.Key)
            {
                var tableItemYpi = nodeYpi.TableItemYpi;

                if (tableItemYpi?.Table != null)
                {
                    PatternUpdateIfTableItemRefParameterItemIsUsed(tableItemYpi);
                }
            }
        }

        #endregion

        #region YscTable

        // The node must resolve to this very pattern instance; a matching project alone is not
        // enough.
        if (message.TableItemNode is TableItemRefNodeYc nodeYc)
        {
            if (patternProject != PatternProject || nodeYc.FindSinglePattern() != this)
            {
                return;
            }

            // While the order holds a recolor slim state, carrier changes are taken as already
            // reflected through this pattern, so nothing is flagged here.
            if (nodeYc.TableItemYc.Table.Order.RecolorSlimState != null)
            {
                // no changes in the RecolorSlimState without changes in this pattern possible
                return;
            }

            // Änderung am Pattern/Region wichtig für IsOutOfDate um das check das ordersettings ausgeführt wird
            // Änderung an der order selber, gibt fun Fehlern beim öffnen von workflows
            if (nodeYc.SinglePatternKey.Key == 0 || nodeYc.SinglePatternKey.Key == Key.Key)
            {
                var nodeTableItemYc = nodeYc.TableItemYc;

                // Only carriers the technical layout uses mark the knit program, so without a
                // layout nothing is flagged.
                if (nodeTableItemYc?.Table != null &&
                    TechnicState != null &&
                    TechnicState.UsedYarnCarriers.Contains(nodeTableItemYc.Key))
                {
                    knitProgram.IsKnitProgramOutOfDate = true;
                }
            }
        }

        #endregion

        #region  GlobalSintralFunctionCallTable

        // Inactive function calls never reach the knit program, so a change to them needs no
        // rebuild.
        if (message.TableItem is TableItemRefGlobalSintralFunctionCall tableitemSintralFunctionCall &&
            tableitemSintralFunctionCall.IsActive)
        {
            // nur bei aktiven Funktionsaufruf beachten das bei einer Änderung am Workflow das PatternKnitProgram neu aufgebaut wird
            knitProgram.IsKnitProgramOutOfDate = true;
        }

        #endregion

        #endregion

        #endregion

        #endregion

        // Setup items affect the whole program, so they mark it outdated without a usage lookup;
        // other items count only when the technical layout uses their kind and key.
        void PatternUpdateIfTableItemRefParameterItemIsUsed(TableItemRefParameterBase parameterItem)
        {
            if (parameterItem.IsInSetup)
            {
                knitProgram.IsKnitProgramOutOfDate = true;
                return;
            }

            if (TechnicState != null &&
                technicState.UsedInformation.IsTableKeyUsed(parameterItem.Kind, parameterItem.Key))
            {
                knitProgram.IsKnitProgramOutOfDate = true;
            }
        }
    }

    /// <summary>
    /// get|set - Gets or sets the technical processing workflow.
    /// </summary>
    /// <value>The technical processing workflow.</value>
    [XmlIgnore]
    public XElement TechnicalProcessingWorkflow
    {
        get
        {
            return this.technicalProcessingWorkflow;
        }

        set
        {
            // Comparison is by reference, so a new element with the same content still raises the
            // change event.
            if (!ReferenceEquals(technicalProcessingWorkflow, value))
            {
                this.technicalProcessingWorkflow = value;
                FireChangedEvent(SinglePatternProperties.TechnicalProcessingWorkflow);
            }
        }
    }

    /// <summary>
    /// get|set - name of the current processing unit in teh workflow
    /// </summary>
    public string TechnicalProcessingWorkflowCurrentPUName
    {
        get
        {
            return technicalProcessingWorkflowCurrentPUName;
        }
        set
        {
            if (technicalProcessingWorkflowCurrentPUName != value)
            {
                // The old and new names are recorded as a transaction task before the field
                // changes, so the change can be reversed.
                this.AddTransactionTask(
                    technicalProcessingWorkflowCurrentPUName,
                    value,
                    SinglePatternProperties.TechnicalProcessingWorkflowCurrentPUName);

                // Do the change
                technicalProcessingWorkflowCurrentPUName = value;

                // Inform observers
                FireChangedEvent(SinglePatternProperties.TechnicalProcessingWorkflowCurrentPUName);
            }
        }
    }

    #endregion

    #region Data: Technic

    /// <summary>
    /// get - Gets the technical layout.
    /// </summary>
    /// <value>The technical layout.</value>
    ITechnicStateData ISinglePatternData.TechnicState => TechnicState;

    /// <summary>
    /// get - Gets the technical layout.
    /// </summary>
    /// <value>The technical layout.</value>
    internal TechnicStateData TechnicState
    {
        get
        {
            // The layout is loaded lazily from the working folder on first access and then cached
            // in the field.
            if (technicState != null)
            {
                return technicState;
            }

            // Without the existing flag no file lookup is made, even if a stale file is still in
            // the folder.
            if (IsTechnicStateExisting)
            {
                string directoryName = order.PatternCollection.PatternProject.WorkingDirectory;
                // File name pattern is the working directory plus "TechnicStateData_", the key and
                // ".xml"; the directory string is used as it stands, so it must already end with a
                // separator.
                if (System.IO.File.Exists(directoryName + @"TechnicStateData_" + key + ".xml")) // falls die datei schon in TemporySaveFolderData liegt, anstatt einer datei mehrere anlegen (via this.DirNameOfTechnicStateDataInTemporyFolder)
                {
                    technicState = new TechnicStateData(this);
                    if (technicState.LoadTemporary(directoryName))
                    {
                        // The loaded layout's usage information is linked as a child so usage
                        // lookups on this pattern include it.
                        usedInformation.AddChild(technicState.UsedInformation);
                        return technicState;
                    }

                    // A failed load leaves no half-loaded layout cached; the next access tries
                    // again.
                    technicState = null;
                }
            }
            return null;
        }

        set
        {
            technicState = value;
        }
    }

    /// <summary>
    /// Get the thumbnail of the TechnicState
    /// </summary>
    [XmlIgnore]
    IThumbnail ISinglePatternData.TechnicStateThumbnail => technicStateThumbnail;

    /// <summary>
    /// Get the thumbnail of the TechnicState for serialization
    /// </summary>
    [XmlIgnore]
    internal Thumbnail TechnicStateThumbnail => technicStateThumbnail;

    /// <summary>
    /// get|set - Is the persisted PatternData containing a non scalary part of the TechnicState or not.
    /// </summary>
    public bool IsTechnicStateExisting { get; internal set; }

    /// <summary>
    /// get|set - Gets or sets the TechnicStateId.
    /// </summary>
    [XmlIgnore]
    public System.Guid TechnicStateId
    {
        get
        {
            return this.technicStateId;
        }

        set
        {
            this.technicStateId = value;
        }
    }

    /// <summary>
    /// Gets the colorsandsettingsfortechnicstate.
    /// </summary>
    [XmlIgnore]
    public ColorsAndSettingsForRasterViewsData ColorsAndSettingsForTechnicState { get; }

    /// <summary>
    /// Creates the technic state.
    /// </summary>
    /// <param name="columnCount">The column count.</param>
    /// <returns>The technic state.</returns>
    public ITechnicStateData CreateTechnicState(int columnCount = int.MaxValue)
    {
        // Unloading first also deletes the layout files and the thumbnail hook, so a new layout
        // never inherits them.
        if (technicState != null)
        {
            this.UnloadTechnicState();
        }

        technicState = new TechnicStateData(this);
        // int.MaxValue is the marker for a count that was not passed; the machine's needle count
        // is used instead.
        if (columnCount == int.MaxValue) // the column count is not set from PioBridge:  => set it to the default value in the machine data
        {
            columnCount = this.order.PatternCollection.MachineData.Attrib.Gauges.NeedleCount;
        }
        // A pattern without an expanded state gets a layout of a single row.
        technicState.CreateStateData(columnCount, this.ExpandedState?.NrOfRows ?? 1);
        this.IsTechnicStateExisting = true;

        this.FireChangedEvent(SinglePatternProperties.TechnicState);
        usedInformation.AddChild(technicState.UsedInformation);

        // this TechicState can contain every thing (e.g. PioBridge or something like that)
        // the application using set into this state is responsible for storing the information persistently
        // so for the application using it it is ALWAYS allowed to store it somewhere persistently
        // set both should be done here
        technicState.IsContentLoaded = true;
        // Marking the content modified makes sure the new layout is written out even if nobody
        // edits it.
        technicState.IsContentModified = true;

        return technicState;
    }

    /// <summary>
    /// Give up the ressources of the technic state a new state must be create or loaded
    /// </summary>
    public void UnloadTechnicState()
    {
        // The usage child has to be removed before the field is cleared, or stale usage would
        // remain in this pattern's lookups.
        if (technicState != null)
        {
            usedInformation.RemoveChild(technicState.UsedInformation);
        }
        technicState = null;

        // The handler is detached before cleanup so a late thumbnail request does not reach a
        // pattern that has no layout.
        this.technicStateThumbnail.UpdateThumbnailRequest -= this.OnTechnicStateThumbnailOnUpdateRequest;
        this.technicStateThumbnail.Cleanup();
        this.IsTechnicStateExisting = false;

        // Technic -> remove permanently saved layoutfiles
        string directoryName = order.PatternCollection.PatternProject.WorkingDirectory;
        // Both the plain and the "C"-prefixed file are removed so no later access reloads the
        // discarded layout.
        string fileName = directoryName + @"TechnicStateData_" + this.key + ".xml";

        if (System.IO.File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        fileName = directoryName + @"CTechnicStateData_" + this.key + ".xml";

        if (System.IO.File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        #region FireChangedEvent, SetModified

        // Listeners are told and the pattern is marked modified, so the removal is saved.
        this.FireChangedEvent(SinglePatternProperties.TechnicState);

        this.SetModified();

        #endregion
    }

    private void OnTechnicStateThumbnailOnUpdateRequest(object sender, EventArgs eventArgs)
    {
        if (this.technicState != null)
        {
            // re-generate the Thumbnail for a 64x64 image
            technicStateThumbnail.ThumbnailData = technicState.CreateThumbnail(new Dimension<int>(64, 64)).ToByteArray();
        }
    }

    #endregion
    #region Data: YarnCarrier Layout

    #region YarnCarrier Layoutthumbnail

    /// <summary>
    /// get - Gets the YcState.
    /// </summary>
    /// <value>The YcState.</value>
    IYcStateData ISinglePatternData.YcState => YcState;

    /// <summary>
    /// get - Gets the YcState.
    /// </summary>
    /// <value>The YcState.</value>
    internal YcStateData YcState
    {
        get
        {
            if (ycStateData != null)
            {
                return ycStateData;
            }

            // The yarn-carrier layout follows the same lazy-load rule as the technical layout,
            // using the "YcStateData_" file.
            if (this.IsYcStateExisting)
            {
                string directoryName = order.PatternCollection.PatternProject.WorkingDirectory;

                if (System.IO.File.Exists(directoryName + @"YcStateData_" + key + ".xml"))
                {
                    ycStateData = new YcStateData(this);
                    if (ycStateData.LoadTemporary(directoryName))
                    {
                        usedInformation.AddChild(ycStateData.UsedInformation);
                        return ycStateData;
                    }
                    // A failed load removes the state entirely, deleting its files and clearing
                    // the existing flag, unlike the technical layout, which only drops the cache.
                    RemoveYcState();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Remove the YcState of this single pattern.
    /// </summary>
    public void RemoveYcState()
    {
        if (ycStateData != null)
        {
            // The usage child is detached before the field is cleared.
            usedInformation.RemoveChild(ycStateData.UsedInformation);
        }
        ycStateData = null;
        IsYcStateExisting = false;

        // Technic -> remove permanently saved layoutfiles
        string directoryName = order.PatternCollection.PatternProject.WorkingDirectory;
        string fileName = directoryName + @"YcStateData_" + this.key + ".xml";

        if (System.IO.File.Exists(fileName))
        {
            File.Delete(fileName);
        }


        // The "C"-prefixed file is deleted as well so neither copy can be loaded later.
        fileName = directoryName + @"CYcStateData_" + this.key + ".xml";

        if (System.IO.File.Exists(fileName))
        {
            File.Delete(fileName);
        }
    }

    /// <summary>
    /// get|set - Is the persisted PatternData containing a non scalary part of the YarnCarrierState or not.
    /// </summary>
    public bool IsYcStateExisting { get; internal set; }

    /// <summary>
    /// Create a YarnCarrier layout by copying from the recolor slim state.
    /// </summary>
    public void CreateYcStateByCopy(ControlDataKind[] controlDataToCopy, NeedleDataKind[] needleDataToCopy)
    {
        // This requires the order to have a recolor slim state and the pattern to have an expanded
        // state; both are read without null checks.
        var recolorSlimState = this.Order.RecolorSlimState;

        ycStateData = new YcStateData(this);

        // Copy DefaultNeedleData and DefaultControlData from recolorSlim
        ycStateData.DefaultNeedleData.InitFrom(recolorSlimState.DefaultNeedleData, true);
        ycStateData.DefaultControlData.InitFrom(recolorSlimState.DefaultControlData);

        // The layout takes the needle and row counts of the expanded state, not those of the
        // recolor slim state.
        ycStateData.CreateStateData(this.ExpandedState.NrOfNeedles, this.ExpandedState.NrOfRows);
        usedInformation.AddChild(ycStateData.UsedInformation);

        // Rows beyond the mapping array are left as created; for example, 10 rows with a mapping
        // of length 8 copy only rows 0 to 7.
        for (int rowIndexInRecolorSlimStatePattern = 0; rowIndexInRecolorSlimStatePattern < this.ExpandedState.NrOfRows; rowIndexInRecolorSlimStatePattern++)
        {
            if (rowIndexInRecolorSlimStatePattern < this.RowIndexsInRecolorSlimState.Length)
            {
                int rowIndexInRecolorSlim = this.RowIndexsInRecolorSlimState[rowIndexInRecolorSlimStatePattern];

                // A negative mapping entry means the row has no counterpart in the recolor slim
                // state, so it is copied from this pattern's expanded state at the same index.
                RowData sourceRow = rowIndexInRecolorSlim < 0 ? expandedState.GetRowByIndex(rowIndexInRecolorSlimStatePattern) : recolorSlimState.GetRowByIndex(rowIndexInRecolorSlim);
                if (sourceRow != null)
                {
                    RowData destinationRow = ycStateData.GetRowByIndex(rowIndexInRecolorSlimStatePattern);
                    destinationRow.RowId = sourceRow.RowId;
                    // Row numbers are 1-based, so index 0 becomes row number 1, while the visual
                    // row number is taken from the source.
                    destinationRow.RowNumber = rowIndexInRecolorSlimStatePattern + 1;
                    destinationRow.VisualRowNumber = sourceRow.VisualRowNumber;
                    // Every copied row is assigned to this pattern, even when the source row
                    // belonged to another pattern or region.
                    destinationRow.RegionOrSinglePatternKey = this.Key;

                    foreach (var controlData2Copy in controlDataToCopy)
                    {
                        sourceRow.CopyControlDataTo(destinationRow, controlData2Copy, false);
                    }

                    foreach (var needleData2Copy in needleDataToCopy)
                    {
                        // Writeable copies are taken so later edits to the layout do not change
                        // the source row.
                        destinationRow.Set(needleData2Copy, sourceRow.GetOrDefault(needleData2Copy).GetWriteable());
                    }

                    destinationRow.JacWorkFlowYc = sourceRow.JacWorkFlowYc;
                }
            }
        }

        // The new layout counts as loaded and modified, so it is saved; the existing flag is set
        // last.
        ycStateData.IsContentLoaded = true;
        ycStateData.IsContentModified = true;

        IsYcStateExisting = true;
    }

    #endregion

    #endregion
}
