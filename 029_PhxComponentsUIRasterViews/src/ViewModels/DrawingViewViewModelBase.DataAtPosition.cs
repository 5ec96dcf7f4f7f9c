/*
 * Answers questions about a single cell (X = needle, Y = row) of a drawing view's pattern state,
 * and supports the view's editing commands. The position readers check the position against the
 * state's needle and row counts, fetch the row and read per-needle data. The jacquard and
 * knitting-element readers first pass X through GetRearPositionAccordingRackingAndNeedleAction, so
 * that when racking is shown, a cell with no front action resolves to the racked rear needle.
 * GetModuleArrangementNeedleDataAtPosition builds on the knitting-element reader to place that
 * element inside its module arrangement. The other helpers set ErrorMessage, size the crosshair
 * cell, set the status visualizer flag, apply a color arrangement to rows and create knitting
 * elements from the selection after a naming dialog.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using system=System;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// Abstract base class
    /// </summary>
    public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
    {
        #region public methods
        #region global helper

        /// <summary>
        /// Returns the form module key, form flags, border color key, mark key and transparency of
        /// one cell. It reads them at the raw X, with no racking correction, unlike the jacquard
        /// and knitting-element readers below.
        /// </summary>
        internal (KeKey16 KeKey, FormFlags FormFlags, Key16 FormBorderColorKey, Key16 FormMarkKey, NeedleTransparency NeedleTransparency) GetFormDataAtPosition([NotNull] IStateDataBase state, Position<int> pos)
        {
            // These defaults are returned unchanged when the position lies outside the state, for
            // example X = -1 or Y equal to NrOfRows.
            var keKey = KeKey16.Empty;
            var formFlags = FormFlags.None;
            var formBorderColorKey = Key16.Empty;
            var formMarkKey = Key16.Empty;
            var needleTransparency = NeedleTransparency.NoTransparency;

            if (pos.X >= 0 && pos.X < state.NrOfNeedles && pos.Y >= 0 && pos.Y < state.NrOfRows)
            {
                var row = state.GetRowByIndex(pos.Y);

                // Each value comes from its own needle-data kind of the row and is indexed by
                // needle, so all five describe the same needle.
                keKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetAt(pos.X);
                formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetAt(pos.X);
                formBorderColorKey = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetAt(pos.X);
                formMarkKey = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetAt(pos.X);
                needleTransparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetAt(pos.X);
            }

            return (keKey, formFlags, formBorderColorKey, formMarkKey, needleTransparency);
        }

        /// <summary>
        /// Looks up the jacquard table entry for the cell's jacquard key. It returns null when the
        /// position is out of range or when the key is not in the project's jacquard table.
        /// </summary>
        internal ITableItemRefJacquard GetJacquardItemAtPosition(IStateDataBase state, Position<int> pos)
        {
            ITableItemRefJacquard jacquardItem = null;

            if (pos.X >= 0 && pos.X < state.NrOfNeedles && pos.Y >= 0 && pos.Y < state.NrOfRows)
            {
                var row = state.GetRowByIndex(pos.Y);
                // Redirects X to the rear needle when racking is shown and the front needle has no
                // action, so the key is read where the stitch really is.
                pos.X = GetRearPositionAccordingRackingAndNeedleAction(pos.X, row);
                var jacquardKey = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetAt(pos.X);
                var jacquardTableArrangement = state.PatternProject.TableJacquard;
                // The lookup uses the unflagged key, so flag bits stored with the needle's key do
                // not prevent a match.
                if (jacquardTableArrangement.ContainsKey(jacquardKey.UnFlaggedKey))
                {
                    jacquardItem = jacquardTableArrangement[jacquardKey.UnFlaggedKey];
                }
            }

            return jacquardItem;
        }

        /// <summary>
        /// Returns the knitting element key at the cell and the cell's X/Y offset inside that
        /// element. It returns an empty key and offsets 0/0 when the position is out of range.
        /// </summary>
        internal (KeKey16 KeKey, ushort PosX, ushort PosY) GetKnittingElementNeedleDataAtPosition(IStateDataBase state, Position<int> pos)
        {
            var keKey = KeKey16.Empty;
            ushort posX = 0;
            ushort posY = 0;

            if (pos.X >= 0 && pos.X < state.NrOfNeedles && pos.Y >= 0 && pos.Y < state.NrOfRows)
            {
                var row = state.GetRowByIndex(pos.Y);
                // Applies the same racking correction as the jacquard lookup before reading the
                // three values.
                pos.X = GetRearPositionAccordingRackingAndNeedleAction(pos.X, row);
                keKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetAt(pos.X);
                posX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetAt(pos.X);
                posY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetAt(pos.X);
            }

            return (keKey, posX, posY);
        }

        /// <summary>
        /// Finds the module arrangement assigned to the cell's row, and the cell's position
        /// relative to the arrangement's segment. Both relative coordinates stay null when the row
        /// has no arrangement, the arrangement cannot be found or initialised, or the segments
        /// report no position for the knitting element.
        /// </summary>
        internal (Key16 M_AKey, ushort? RelSectionPosX, ushort? RelSectionPosY) GetModuleArrangementNeedleDataAtPosition(IStateDataBase state, Position<int> pos)
        {
            var m_AKey = Key16.Empty;
            ushort? relSectionPosX = null;
            ushort? relSectionPosY = null;

            //Get MA key at position
            if (pos.X >= 0 && pos.X < state.NrOfNeedles && pos.Y >= 0 && pos.Y < state.NrOfRows)
            {
                // The arrangement key is row control data, not needle data, so it is read once per
                // row and does not depend on X.
                var row = state.GetRowByIndex(pos.Y);
                // The unracked position is passed on to GetKnittingElementNeedleDataAtPosition,
                // which applies the racking correction itself.
                m_AKey = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key ?? Key16.Empty;

                // Only a non-empty arrangement key leads to the segment lookup; otherwise the
                // method returns the empty key with null positions.
                if (m_AKey.Key != KeKey16.Empty.Key)
                {
                    //Get the Knitting element (Ke)
                    (KeKey16 keKey, ushort posX, ushort posY) = GetKnittingElementNeedleDataAtPosition(state, pos);

                    //Get the MA segment part that is covered by the Ke
                    var maSegments = DependencyInjectionFactory.GetInstance<IMASegments>();

                    Position<int> pos_SegmentAMAt_VisualRow = Position<int>.Empty;
                    // Init must succeed before the segments are queried; a null arrangement or a
                    // failed Init leaves the position at Empty.
                    var ma = PatternProjectData.ModuleArrangementCollection.GetModuleArrangement(m_AKey);
                    if (ma != null && maSegments.Init(ma))
                    {
                        // A design view maps the knitting element onto visual rows, and every
                        // other view maps it onto technic rows, so the same cell can yield
                        // different relative Y values depending on the view type.
                        if (this is DesignViewViewModel)
                        {
                            pos_SegmentAMAt_VisualRow = maSegments.GetKePositionByVisualRow(keKey, posX, posY);
                        }
                        else
                        {
                            pos_SegmentAMAt_VisualRow = maSegments.GetKePositionByTechnicRow(keKey, posX, posY);
                        }
                    }

                    // Position<int>.Empty marks "not found"; any other result is narrowed to
                    // ushort for the returned tuple.
                    if (pos_SegmentAMAt_VisualRow != Position<int>.Empty)
                    {
                        relSectionPosX = (ushort)pos_SegmentAMAt_VisualRow.X;
                        relSectionPosY = (ushort)pos_SegmentAMAt_VisualRow.Y;
                    }
                }
            }
            return (m_AKey, relSectionPosX, relSectionPosY);
        }

        /// <summary>
        /// Returns the needle index to read at when racking is taken into account. Nothing changes
        /// unless the ShowRacking option is on and the front needle action at posX is Not. Example:
        /// posX = 10, front action Not, rear racking value 2 gives posRear = 8. If the rear action
        /// at 8 is not Not, the result is 8; otherwise the method returns 10.
        /// </summary>
        internal int GetRearPositionAccordingRackingAndNeedleAction(int posX, IRowData curRow)
        {
            if (RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowRacking)
            {
                var posFront = posX;
                var posRear = posX;
                var naFront = curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetAt(posFront);
                // The condition reduces to checking that the front needle action is Not.
                if (false /* other version: naFront == NeedleActionId.AMiss (no such action here) */ || naFront == NeedleActionId.Not)
                {
                    //move on with racking only if the front needleaction is a miss
                    var curRackingRearVal = curRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                    // A row without a rear racking value keeps posRear equal to posX, so only the
                    // rear action at the same needle is tested.
                    if (curRackingRearVal != null)
                    {
                        posRear -= (int)curRackingRearVal;
                    }

                    var naRear = curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetAt(posRear);
                    // The condition reduces to checking that the rear needle action is not Not.
                    // Falling back to posX keeps the front position when the racked rear needle is
                    // also empty.
                    if (true /* other version: naRear != NeedleActionId.AMiss (no such action here) */ && naRear != NeedleActionId.Not)
                    {
                        posX = posRear;
                    }
                }
            }

            return posX;
        }

        /// <summary>
        /// Returns the front and rear system modification kinds of one cell, read from
        /// VisualWorkingState and not from the state argument. Only negative coordinates are
        /// rejected here, and a null row returned for Y leaves both kinds at None.
        /// </summary>
        internal (SystemModificationKind FrontModificationKind, SystemModificationKind RearModificationKind) GetSystemModificationAtPosition(IStateDataBase state, Position<int> pos)
        {
            var frontType = SystemModificationKind.None;
            var rearType = SystemModificationKind.None;
            // The property is copied to a local so the null check and the row lookup use the same
            // object.
            var visualWorkingState = VisualWorkingState;

            if (pos.X >= 0 && pos.Y >= 0 && visualWorkingState != null)
            {
                var row = visualWorkingState.GetRowByIndex(pos.Y);
                if (row != null)
                {
                    frontType = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetAt(pos.X);
                    rearType = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetAt(pos.X);
                }
            }
            return (frontType, rearType);
        }

        /// <summary>
        /// Translates a hit-point apply result into the text shown in ErrorMessage. A successful
        /// result leaves ErrorMessage as it was. The gap-filling result is a success that still
        /// sets a message.
        /// </summary>
        internal void SetErrorMessage(HitPointApplyResult result)
        {
            switch (result)
            {
                case HitPointApplyResult.Sucessfull:
                    // do nothing
                    break;
                case HitPointApplyResult.NotSucessfull:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.JacquardError_MinimumColors:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MinimumColors"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.JacquardError_MaximumColors:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_JacquardError_MaximumColors"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.MoveTool_NotSuccessfull:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_MovingNotSucessfull"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                // Combines the generic failure text and the maximum-needles text, separated by a
                // newline.
                case HitPointApplyResult.InsertNeedle_Pattern_MaxNeedles:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"];
                        var errorMessage = text.ToString();
                        errorMessage += "\n";
                        text = TranslationManager.Translation["ErrorText_Pattern_MaxNeedles"];
                        errorMessage += text.ToString();
                        ErrorMessage = errorMessage;
                    }
                    break;
                case HitPointApplyResult.InsertNeedle_Racking:
                    {
                        var text = TranslationManager.Translation["SymbolView_ErrorPopupMessage_TextInsertingNeedlesInRackingRegion"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.DeleteNeedle_Racking:
                    {
                        var text = TranslationManager.Translation["SymbolView_ErrorPopupMessage_TextRemovingNeedlesInRackingRegion"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.NotSucessfull_CannotDrawInStartArea:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_CannotDrawInStartArea"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.NotSucessfull_CanOnlyDrawColorInStartAreaInDesignProject:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_CanOnlyDrawColorInStartAreaInDesignProject"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.Sucessfull_ColumnCyclesWithGapsWereFilled:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_ColumnCyclesWithGapsWereFilled"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                case HitPointApplyResult.NotSucessfull_InvalidSymbolIdNeedleActionIdCombination:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_InvalidSymbolIdNeedleActionIdCombination"];
                        ErrorMessage = text.ToString();
                    }
                    break;
                // Unmapped results show the generic failure text followed by the enum member's
                // name on a new line, for example "...\nSomeResult".
                default:
                    {
                        var text = TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_NotSucessfull"];
                        var errorMessage = text.ToString();
                        errorMessage += "\n";
                        errorMessage += result.ToString();
                        ErrorMessage = errorMessage;
                    }
                    break;
            }
        }

        #region HelperMethods

        /// <summary>
        /// Works out the screen rectangle of the cell under the mouse for the synchronised
        /// crosshair. The mouse position is shifted into raster-image coordinates, truncated to
        /// whole pixels for the hit test, and the found cell is shifted back. Example: mouse X
        /// 105.7 with a scroll offset Left of 5 gives 100.7, which is truncated to 100 for the
        /// lookup.
        /// </summary>
        internal void SetMouseSyncCrossHairNdAreaCellRect(double mousePosRelativeToViewportSyncCrossHairNdAreaX, double mousePosRelativeToViewportSyncCrossHairNdAreaY)
        {
            // Without a raster image there is nothing to hit-test, and the previous rectangle
            // stays as it is.
            if (RasterImage == null)
            {
                return;
            }

            var mousePosRelativeToRasterImage = new Point(mousePosRelativeToViewportSyncCrossHairNdAreaX, mousePosRelativeToViewportSyncCrossHairNdAreaY);
            mousePosRelativeToRasterImage.X = mousePosRelativeToRasterImage.X - SmoothScrollingOffsetForRasterImageInNdArea.Left;
            mousePosRelativeToRasterImage.Y = mousePosRelativeToRasterImage.Y - SmoothScrollingOffsetForRasterImageInNdArea.Top;
            var cellRect = RasterImage.GetNdAreaInfoAtMousePosition((int)mousePosRelativeToRasterImage.X, (int)mousePosRelativeToRasterImage.Y).Rect;
            if (cellRect == Rect.Empty)
            {
                // No cell under the mouse is stored as a default zero-size Rect at 0,0, not as
                // Rect.Empty.
                MouseSyncCrossHairNdAreaCellRect = new Rect();
                return;
            }

            // transform the cellRect to absolute positions
            cellRect.Location = cellRect.Location.Addition(new Point(SmoothScrollingOffsetForRasterImageInNdArea.Left, SmoothScrollingOffsetForRasterImageInNdArea.Top));

            MouseSyncCrossHairNdAreaCellRect = cellRect;
        }

        /// <summary>
        /// Sets IsGlobalStatusVisualizerInactive from the active drawing area's working mode.
        /// Without the hot key, only MovingWithHitpoints makes it inactive. With the hot key,
        /// Active ends up active, MovingWithHitpoints becomes active only if it is currently
        /// inactive, and EditingWithDrawAlgorithm toggles the current value. Example: mode
        /// EditingWithDrawAlgorithm, hot key pressed and currently false gives true.
        /// </summary>
        internal void UpdateGlobalStatusVisualizerInactiveMode(bool hotKeyIsPressed = false)
        {
            // Views whose state is not the active drawing area's current state leave the flag
            // untouched.
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData != StateData)
            {
                //this check is required to update selectall event
                return;
            }

            // Working modes not listed in the switch keep this default, which means the visualizer
            // is active.
            var globalStatusVisualizerInactive = false;

            switch (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode)
            {
                case WorkingModeKind.Active:
                    globalStatusVisualizerInactive = false;
                    break;
                case WorkingModeKind.MovingWithHitpoints:
                    globalStatusVisualizerInactive = true;
                    break;
                case WorkingModeKind.EditingWithDrawAlgorithm:
                    globalStatusVisualizerInactive = false;
                    break;
            }

            if (hotKeyIsPressed)
            {
                switch (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode)
                {
                    case WorkingModeKind.Active:
                        {
                            // In Active mode the base value is already false, so this branch gives
                            // the same result either way.
                            if (IsGlobalStatusVisualizerInactive)
                            {
                                globalStatusVisualizerInactive = false;
                            }

                            break;
                        }
                    case WorkingModeKind.MovingWithHitpoints:
                        {
                            if (IsGlobalStatusVisualizerInactive)
                            {
                                globalStatusVisualizerInactive = false;
                            }

                            break;
                        }
                    case WorkingModeKind.EditingWithDrawAlgorithm:
                        {
                            globalStatusVisualizerInactive = !IsGlobalStatusVisualizerInactive;
                            break;
                        }
                }
            }

            IsGlobalStatusVisualizerInactive = globalStatusVisualizerInactive;
        }

        /// <summary>
        /// check whether selected rows have already assigned ca and if so ask the user whether they want to overwrite it or not.
        /// Make the ca controldata column visible after transaction
        /// </summary>
        /// <param name="newCa">ca which should be applied</param>
        /// <param name="rowIndices">visual rowindexes which should be affected</param>
        private void ApplyCaToControlColumns(IColorArrangementData newCa, IReadOnlyList<int> rowIndices)
        {
            // A color arrangement with ValidOfVersion 0 or less is ignored entirely: no rows
            // change and the column is not made visible.
            if (newCa.MetaData.ValidOfVersion > 0)
            {
                // When a filter is active, only the filtered rows are searched for an existing
                // arrangement.
                var rows = RasterImage?.Filter?.GetFilteredRows() ?? StateData.Rows;

                // All row changes are grouped into one transaction within the view's transaction
                // group.
                using (new TransactionUnit(TransactionId.Ndm_DRW_51320_ControlDataApplicationOfCA, true, TransactionGroupId))
                {
                    // check whether any ca is already in use, if so, show message box to inform about and get confirmation to overwrite.
                    var cancelApplyingCa = false;
                    // The overwrite question is asked only if a selected row that is also in
                    // rowIndices already has a non-empty arrangement key. Unselected target rows
                    // with an arrangement are overwritten without asking.
                    if (rows.Any(i => i.IsRowSelected &&
                                      rowIndices.Contains(i.RowIndex) &&
                                      KeKey16.Empty.Key != (i.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key ?? Key16.Empty).Key))
                    {
                        if (PhxMessageBox.Show(TranslationManager.Translation["Technic_MsgBox_Overwrite_Ca"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            cancelApplyingCa = true;
                        }
                    }

                    if (!cancelApplyingCa)
                    {
                        // Rows are fetched from StateData by index, not from the filtered list. A
                        // writeable copy of the row's arrangement data gets the new key and is
                        // stored back into the row.
                        foreach (var rowIndex in rowIndices)
                        {
                            var row = StateData.GetRowByIndex(rowIndex);

                            var ca = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
                            ca.SetKey(newCa.Key);

                            row.Set(ControlDataKind.CA, ca);
                        }
                    }
                }

                // The arrangement header column is made visible even when the user declined to
                // overwrite.
                var caItemViewModel = CdHeaderManagementViewModel.CdHeaderItemViewModels.FirstOrDefault(d=>d.RasterImageControlDataKind== RasterImageControlDataKind.CA);
                if (caItemViewModel!=null)
                {
                    caItemViewModel.IsVisible = true;
                }
                
            }
        }

        /// <summary>
        /// Subscribes to the shared drawing attributes so that this view follows changes to
        /// attributes and to the repetition element factor.
        /// </summary>
        private void AttachEvents()
        {
            GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
            GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged += OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged;
        }

        /// <summary>
        /// Asks for a name in a modal dialog, then builds a knitting element from the current
        /// selection. Cancelling returns null. On OK the visible control-data columns become
        /// validation options, the element is created, named and given three attribute flags, and
        /// creation errors are reported in a warning box. The element returned by Create is still
        /// returned in that case.
        /// </summary>
        private IModuleData CreateFullyFashionKnittingElementOfSelection(string newName)
        {
            StateOfCreation stateOfCreation;
            IModuleData ke = null;

            var questionDialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            questionDialog.DialogHeader = Translation["KeFromSelection_Dialog_Header"].ToString();
            questionDialog.NameForCreation = newName;
            questionDialog.Topmost = true;
            questionDialog.DoModal(null, true);

            if (questionDialog.ExitState == DialogExitState.Ok)
            {
                var validationOptions = new HashSet<ControlDataKind>();
                // Columns that map to kind 0 have no control data and are skipped; the HashSet
                // removes duplicate kinds.
                RasterImage?.VisibleControlData.ForEach(x =>
                {
                    var controlDataKind = x.ToControlDataKind();
                    if (controlDataKind != (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */)
                    {
                        validationOptions.Add(controlDataKind);
                    }
                });

                ke = DependencyInjectionFactory.GetInstance<IKeFromSelection>().Create(StateData, validationOptions.ToArray(), out stateOfCreation);

                // These metadata assignments run before the creation state is inspected, so they
                // apply to whatever Create returned.
                ke.MetaData.Name = questionDialog.NameForCreation;
                ke.MetaData.IsAttribTransfer1x1 = true;
                ke.MetaData.IsAttribTransferSurrounding = true;
                ke.MetaData.IsAttribCombineCastOffAndTransfer = true;

                switch (stateOfCreation)
                {
                    case StateOfCreation.Succeed:
                        // nothing to do, ke is already created
                        break;
                    case StateOfCreation.ErrorWrongSourceStateKind:
                        PhxMessageBox.Show(Translation["KeFromSelection_PhxMessageBox_ErrorWrongSourceStateKind"].ToString(), Translation["KeFromSelection_PhxMessageBox_KeNotCreated"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    case StateOfCreation.ErrorSymbolIdFound:
                        PhxMessageBox.Show(Translation["KeFromSelection_PhxMessageBox_ErrorSymbolIdFound"].ToString(), Translation["KeFromSelection_PhxMessageBox_KeNotCreated"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                }
            }

            return ke;
        }

        /// <summary>
        /// The create-from-selection command is enabled only when state data exists, part of it is
        /// selected and the state kind is Design.
        /// </summary>
        private bool CreateKnittingElementFromSelectionCanExecute(object obj)
        {
            if (StateData == null)
            {
                return false;
            }

            return StateData.IsSelected &&
                   (/* other version: StateData.StateKind == StateKind.Vmf ||
                    StateData.StateKind == StateKind.Smdb630 || (no such state kinds here) */
                    StateData.StateKind == StateKind.Design /* ||
                    StateData.StateKind == StateKind.Knit (other version) */);
        }

        /// <summary>
        /// Follows the same steps as CreateFullyFashionKnittingElementOfSelection, except that the
        /// module arrangement kind is always a validation option, even when its column is hidden.
        /// </summary>
        private IModuleData CreateKwKnittingElementOfSelection(string newName)
        {
            StateOfCreation stateOfCreation;
            IModuleData ke = null;

            var questionDialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
            questionDialog.DialogHeader = Translation["KeFromSelection_Dialog_Header"].ToString();
            questionDialog.NameForCreation = newName;
            questionDialog.Topmost = true;
            questionDialog.DoModal(null, true);

            if (questionDialog.ExitState == DialogExitState.Ok)
            {
                var validationOptions = new HashSet<ControlDataKind>();
                // Adding MA before the visible columns means the later Add for a visible MA column
                // is ignored by the set.
                validationOptions.Add(ControlDataKind.MA);
                RasterImage?.VisibleControlData.ForEach(x =>
                {
                    var cControlDataKind = x.ToControlDataKind();
                    if (cControlDataKind != (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */)
                    {
                        validationOptions.Add(cControlDataKind);
                    }
                });

                ke = DependencyInjectionFactory.GetInstance<IKeFromSelection>().Create(StateData, validationOptions.ToArray(), out stateOfCreation);

                ke.MetaData.Name = questionDialog.NameForCreation;
                ke.MetaData.IsAttribTransfer1x1 = true;
                ke.MetaData.IsAttribTransferSurrounding = true;
                ke.MetaData.IsAttribCombineCastOffAndTransfer = true;

                switch (stateOfCreation)
                {
                    case StateOfCreation.Succeed:
                        // nothing to do, ke is already created
                        break;
                    case StateOfCreation.ErrorWrongSourceStateKind:
                        PhxMessageBox.Show(Translation["KeFromSelection_PhxMessageBox_ErrorWrongSourceStateKind"].ToString(), Translation["KeFromSelection_PhxMessageBox_KeNotCreated"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    case StateOfCreation.ErrorSymbolIdFound:
                        PhxMessageBox.Show(Translation["KeFromSelection_PhxMessageBox_ErrorSymbolIdFound"].ToString(), Translation["KeFromSelection_PhxMessageBox_KeNotCreated"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                }
            }

            return ke;
        }
        #endregion

        #endregion

        #endregion
    }
}
