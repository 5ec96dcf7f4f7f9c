/*
 * Burns one or more pending forms of a single pattern into the rows of a state. A real cut-out
 * empties needles outside the form, while an emulation only marks them transparent. Each public
 * entry stores the pattern and target state in fields, sets the real and ignore flags, and calls
 * Execute. Execute validates the pending forms and dispatches to the single-form, multi-form or
 * finishing-layer path. Those paths get an overlay state from an IPendingFormUpdater, merge each
 * overlay row into the state row of the same index through HandleOverlayRow and HandleControlData,
 * and then renumber the visual rows. Problems are recorded in Messages rather than thrown, and a
 * false return means the run was refused.
 */
namespace Phx.Components.Business {
	using System.Collections.Generic;
	using System.Linq;
	using Phx.Components.Business.Messages;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.Pattern;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.Infrastructure;
	using Phx.Framework;

	/// <summary>
	/// The BurnInShape class inserts one or more forms into a state. The form to be inserted is defined by the pending form.
	/// </summary>
	internal class BurnInShape : IBurnInShape {
		/// <summary>
		/// The state being modified. InitState sets it at the start of every entry call, and every
		/// path reads and writes it.
		/// </summary>
		private IStateDataBase stateData;
		/// <summary>
		/// Pattern whose pending forms, start data, knitting technology and finishing state drive
		/// the run.
		/// </summary>
		private ISinglePatternData singlePattern;
		/// <summary>
		/// Overlay returned by the pending form updater. Its rows are read by the same index as the
		/// rows of stateData, so it must have at least as many rows as the state.
		/// </summary>
		private IStateDataBase overlayState;
		/// <summary>
		/// True for CutOut and CutOutCopy. Then needles outside the form are emptied, idle rows are
		/// removed, pending forms may be detached and gap needles may be inserted. Emulations only
		/// mark outside needles transparent.
		/// </summary>
		private bool isRealCutOut;
		/// <summary>
		/// Set true by EmulateCutOutWithOutFinishingState and, on request, by CutOutCopy.
		/// </summary>
		private bool isIgnoringFinshingState;
		/// <summary>
		/// When true, Execute skips the whole pending-form branch and falls through to the
		/// finishing-state check or to the idle-row removal.
		/// </summary>
		private bool isIgnoringPendingForm;

		/// <summary>
		/// Every entry overwrites all the fields, so one instance must not run two cut-outs at the
		/// same time. Messages from earlier calls stay in the list.
		/// </summary>
		public bool CutOut(ISinglePatternData singlePatternData, IDesignStateData designState) {
			this.singlePattern = singlePatternData;
			InitState(designState);
			this.isRealCutOut = true;
			this.isIgnoringFinshingState = false;
			this.isIgnoringPendingForm = false;
			return this.Execute();
		}

		/// <summary>
		/// Same real cut-out as the design-state overload, but on an expanded state. For expanded
		/// states the multi-form path can also insert gap needles for even-width pieces.
		/// </summary>
		public bool CutOut(ISinglePatternData singlePatternData, IExpandedStateData expandedState, bool expandedInitial, IReadOnlyDictionary<int, IRowData> rowsOfSnapshot) {
			this.singlePattern = singlePatternData;
			InitState(expandedState);
			this.isRealCutOut = true;
			this.isIgnoringFinshingState = false;
			this.isIgnoringPendingForm = false;
			return this.Execute();
		}

		/// <summary>
		/// Emulates the CutOut method.
		/// </summary>
		/// <param name="singlePatternData">The parenting pattern.</param>
		/// <param name="patternElementState">The pattern element state.</param>
		/// <returns>True if success, otherwise false.</returns>
		public bool EmulateCutOut(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState) {
			this.singlePattern = singlePatternData;
			InitState(patternElementState);
			// Emulation: outside needles become transparent instead of empty, and no rows are
			// removed, no forms are detached and no needles are inserted.
			this.isRealCutOut = false;
			this.isIgnoringFinshingState = false;
			this.isIgnoringPendingForm = false;
			return this.Execute();
		}

		/// <summary>
		/// Emulates the CutOut method without finishing state.
		/// </summary>
		public bool EmulateCutOutWithOutFinishingState(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState) {
			this.singlePattern = singlePatternData;
			InitState(patternElementState);
			this.isRealCutOut = false;
			this.isIgnoringFinshingState = true;
			this.isIgnoringPendingForm = false;
			return this.Execute();
		}

		/// <summary>
		/// Emulates the CutOut method without a PendingForm.
		/// </summary>
		public bool EmulateCutOutWithOutPendingForm(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState) {
			this.singlePattern = singlePatternData;
			InitState(patternElementState);
			this.isRealCutOut = false;
			this.isIgnoringFinshingState = false;
			this.isIgnoringPendingForm = true;
			return Execute();
		}

		/// <summary>
		/// The real cut-out (as CutOut) run on a copy held in a pattern element state, for the state
		/// layer merger; the ignore flags are those of the two emulation variants.
		/// </summary>
		internal bool CutOutCopy(ISinglePatternData singlePatternData, IPatternElementStateData patternElementState, bool ignoringFinishingState, bool ignoringPendingForm) {
			this.singlePattern = singlePatternData;
			InitState(patternElementState);
			this.isRealCutOut = true;
			this.isIgnoringFinshingState = ignoringFinishingState;
			this.isIgnoringPendingForm = ignoringPendingForm;
			return this.Execute();
		}

		/// <summary>
		/// Only stores the state. Later casts to ISinglePatternStateDataBase or
		/// IPatternElementStateData pick the updater overload and the follow-up steps.
		/// </summary>
		private void InitState(IStateDataBase valueState) {
			this.stateData = valueState;
		}

		/// <summary>
		/// Chooses the path. With pending forms that are not ignored, it validates every form and
		/// dispatches on the form count. Otherwise a finishing state leads to the finishing-layer
		/// merge. Otherwise a real cut-out only drops idle rows. Only this last fall-through
		/// reaches cardigan insertion and cleanup here; the other paths do their own.
		/// </summary>
		private bool Execute() {
			//
			// Add pending form
			//
			if(singlePattern.PendingForms.Count > 0 && !this.isIgnoringPendingForm) {
				// Start element and anchor row of the first form. Every later form must match
				// both. For example, two forms anchored at row 12 pass, while anchors 12 and 13
				// add BIS_MtsMustHaveSameYPositionMessage.
				UnionKeKeyOrId? firstPendingFormStart = null;
				int? firstPendingFormTopY = null;
				bool isMtsState = false;
				// More than one form needs the MultiplePendingFormSupport feature. Without it a
				// message is added and false is returned before any state is changed.
				if(singlePattern.PendingForms.Count > 1) {
					if(!Features.IsFeatureEnabled(FeatureKind.MultiplePendingFormSupport)) {
						this.AddMessage(new BIS_MtsNotSupportedMessage(this.singlePattern.Name));
						return false;
					}

					isMtsState = true;
				}

				foreach(IPendingFormData pendingForm in singlePattern.PendingForms) {
					// Every form is checked before any state change, so an invalid second form
					// still leaves the state untouched.
					if(!pendingForm.SingleShape.MetaData.IsValid || pendingForm.SingleShape.BaseShapeElement == null || pendingForm.RasteredForm?.FormInfoCenter == null) {
						AddMessage(new BIS_InvalidFormMessage());
						return false;
					}

					if(firstPendingFormStart == null) {
						// If this form has no rasterize start, the field stays null and the next
						// form is again taken as the first one, with its own anchor row.
						firstPendingFormStart = pendingForm.StartDataForRasterize?.StartElementKeyOrId;
						firstPendingFormTopY = pendingForm.RowIndexOfAnchor;
					} else {
						if(firstPendingFormStart != pendingForm.StartDataForRasterize?.StartElementKeyOrId ) {
							AddMessage(new BIS_MtsMixedStartsMessage(this.singlePattern.Name));
							return false;
						}
						if(pendingForm.RowIndexOfAnchor != firstPendingFormTopY) {
							AddMessage(new BIS_MtsMustHaveSameYPositionMessage(this.singlePattern.Name));
							return false;
						}
					}
				}

				// One form goes to the single-form path, several go to the multi-form path.
				if(!isMtsState) {
					return this.DoExecuteWithSinglePendingForm();
				} else {
					return this.DoExecuteWithMtsPendingForm();
				}
			} else if(singlePattern.DesignState.FinishingState != null) {
				// Reached when there is no pending form or forms are ignored. That method returns
				// false for real cut-outs and for more than one pending form.
				return this.DoExecuteWithOnlyFinishingLayer(); //1
			} else if(isRealCutOut) {
				// With neither a pending form nor a finishing state, a real cut-out only drops
				// rows whose front needles are all idle.
				RemoveOutsideFormRows(stateData.Rows); //2
			}
			// Runs on this fall-through for real cut-outs and emulations alike.
			InsertCardiganInformation(); //3
			CleanupUnderGoreSymbol(); //4
			return true;
		}

		/// <summary>
		/// Copies every control data kind the source row uses onto the target row as a writeable
		/// copy. Kinds used only by the target row are left as they are.
		/// </summary>
		private static void HandleControlData(IRowData sourceRow, IRowData row) {
			foreach(ControlDataKind controlDataKind in sourceRow.UsedControlData) {
				row.Set(controlDataKind, sourceRow.GetOrDefault<IControlDataBase>(controlDataKind).GetWriteable());
			}
		}

		/// <summary>
		/// Rows are collected first and removed afterwards, so the list being enumerated does not
		/// change during the loop.
		/// </summary>
		private void RemoveOutsideFormRows(IReadOnlyList<IRowData> rows) {
			var removeRowsList = new List<IRowData>();
			foreach(IRowData row in rows) {
				var needleActionSet = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences;
				// A row whose front actions are {Not} is removed, and one with {Not, Stitch} is
				// kept. All over an empty occurrence set is true, so such a row is removed too.
				bool allFrontNeedlesAreIdle = needleActionSet.All(needleActionId => needleActionId == NeedleActionId.Not /* Idle of another version */);
				if(allFrontNeedlesAreIdle) {
					removeRowsList.Add(row);
				}
			}
			if(removeRowsList.Count > 0) {
				// Es sind Rows gefunden worden, die nur Leerrows enhalten und darum geloescht werden koennen.
				foreach(IRowData removeRow in removeRowsList) {
					stateData.RemoveRow(removeRow);
				}
			}
		}

		/// <summary>
		/// Visits only rows whose form flags are not the default. The writeable buffers are fetched
		/// once per row, on the first needle that matches, and each is written back only if it was
		/// modified. Rows with no matching needle are therefore not rewritten.
		/// </summary>
		private void CleanupUnderGoreSymbol() {
			foreach(IRowData row in stateData.Rows) {
				if(!row.IsDefault(NeedleDataKind.FormFlags)) {
					INeedleDataNeedleActionFrontRw needleActionFront = null;
					INeedleDataNeedleActionRearRw needleActionRear = null;
					INeedleDataSystemModificationFrontRw notSunkenFront = null;
					INeedleDataSystemModificationRearRw notSunkenRear = null;
					INeedleDataSymbolIdRw symbolIds = null;
					INeedleDataColorIndexFrontRw colorFront = null;
					INeedleDataColorIndexRearRw colorRear = null;
					INeedleDataKeKeyRw keKeys = null;
					INeedleDataKeOffsetXRw keX = null;
					INeedleDataKeOffsetYRw keY = null;
					INeedleDataJacquardKeyRw jacquardKey = null;

					row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formFlagsValues);
					for(int i = 0; i < formFlagsValues.Length; i++) {
						if(false /* (formFlagsValues[i] & FormFlags.UnderGore) != 0: other version, no bits */) {

							if(needleActionFront == null) {
								needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
								needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
								notSunkenFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
								notSunkenRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
								symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
								colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
								colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
								keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
								keX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
								keY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
								jacquardKey = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
							}

							needleActionFront[i] = needleActionRear[i] = NeedleActionId.Undefined;
							notSunkenFront[i] = notSunkenRear[i] = SystemModificationKind.None;
							colorFront[i] = colorRear[i] = Key16.Empty;
							symbolIds[i] = SymbolId.None;
							keKeys[i] = KeKey16.Empty;
							keX[i] = 0xFFFF;
							keY[i] = 0xFFFF;
							jacquardKey[i] = JKey16.Empty;
						}
					}

					if(needleActionFront != null) {   // row was replaced
						if(needleActionFront.IsModified) {
							row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
						}

						if(needleActionRear.IsModified) {
							row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
						}

						if(notSunkenFront.IsModified) {
							row.Set(NeedleDataKind.SystemModificationFront, notSunkenFront);
						}

						if(notSunkenRear.IsModified) {
							row.Set(NeedleDataKind.SystemModificationRear, notSunkenRear);
						}

						if(symbolIds.IsModified) {
							row.Set(NeedleDataKind.SymbolId, symbolIds);
						}

						if(colorFront.IsModified) {
							row.Set(NeedleDataKind.ColorIndexFront, colorFront);
						}

						if(colorRear.IsModified) {
							row.Set(NeedleDataKind.ColorIndexRear, colorRear);
						}

						if(keKeys.IsModified) {
							row.Set(NeedleDataKind.KeKey, keKeys);
						}

						if(keX.IsModified) {
							row.Set(NeedleDataKind.KeOffsetX, keX);
						}

						if(keY.IsModified) {
							row.Set(NeedleDataKind.KeOffsetY, keY);
						}

						if(jacquardKey.IsModified) {
							row.Set(NeedleDataKind.JacquardKey, jacquardKey);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the row index of the end of the design start block. Rows are scanned from row 0
		/// while they contain the start element's KE key. For example, if the key sits on a needle
		/// with transparency 0 in rows 0 to 2, and row 3 holds it only on transparent needles, the
		/// scan stops at row 3 and returns 2. It returns -1 when there is no start, no key or no
		/// matching row.
		/// </summary>
		private int FindLastRowOfDesignStart() {
			// dazu muss ich herausfinden, was das letzte Element des Anstrickmusters ist und wie dies im State verarbeitet wird
			// letztes DA-Element ablesen
			var startElementKey = this.singlePattern.StartData.StartElementKeyOrId;
			// No start element: callers then merge from row 0 and skip cardigan handling.
			if(startElementKey.IsEmpty) {
				return -1;
			}
			// The start element's own technology wins; otherwise the pattern's technology is used
			// to resolve the key.
			KnittingTechnology knittingTechnology = this.singlePattern.StartData.StartElementKeyOrId.KnittingTechnology ?? this.singlePattern.KnittingTechnology;

			KeKey16 keKey = this.singlePattern.StartData.StartElementKeyOrId.GetKeKey(knittingTechnology, MirrorKind.NotMirrored);
			// Protect against the case the start data is on NullPointer:
			// See PBI T4Y18D-1670 for a sample data set.
			// The start data is NullPointer
			// But the messe report shows a STop, which is the single cut layer
			// So I decided to overrule the start data to be the idle system KEY.
			if(keKey.Key == 0) {
				UnionKeKeyOrId pickupKeyOrId = this.singlePattern.PickingUpElementKeyOrId;
				// Only a key-type picking-up element is used. An id leaves the key at 0, and the
				// next check returns -1.
				if(pickupKeyOrId.IsKey) {
					keKey = this.singlePattern.PickingUpElementKeyOrId.GetKeKey(this.singlePattern.KnittingTechnology, MirrorKind.NotMirrored);
				}
			}
			if(keKey.Key == 0) {
				// OK, this is a complete unnormal case.
				// Probably, the start does not exist.
				// But anyway, we can insert the overlay as last row.
				return -1;
			}
			IRowData lastRowOfDesignStart = null;
			for(int i = 0; i < stateData.NrOfRows; i++) {
				IRowData rowData = stateData.GetRowByIndex(i);
				// The first row without the key ends the scan, even if no matching row was found
				// yet.
				if(!rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(keKey)) {
					// Die Zeile beinhaltet die KE-Taste schon gar nicht
					// Das heisst, dies ist der erste Bereich, der noch nicht vorhanden ist.
					break;
				}
				bool isDesignStartHere = false;
				rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeyValues);
				rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparencyValues);
				for(int nn = 0; nn < stateData.NrOfNeedles; nn++) {
					// Buffers are read up to NrOfNeedles, so every row's KE key and transparency
					// buffers must be at least that long.
					if(keKeyValues[nn].Key == keKey.Key && transparencyValues[nn] == 0) {
						isDesignStartHere = true;
						break;
					}
				}
				if(isDesignStartHere) {
					lastRowOfDesignStart = rowData;
				}
				// Leading rows that hold the key only on transparent needles are skipped, because
				// nothing was found yet. After a match, the first such row ends the block.
				if(!isDesignStartHere && lastRowOfDesignStart != null) {
					// Wenn die Zeile nicht den DA-Anstrick beinhaltet, aber schon in die vorherige Zeile geschrieben worden ist,
					// ist der gesamte Anstrickbereich beruecksichtigt worden.
					break;
				}
			}
			if(lastRowOfDesignStart == null) {
				// Should never happen. If the design start is not available, this function should not call if ok.
				// It happens in a rare cutter only case.
				// Please see Y4T-8241 for more details.
				return -1;
			}
			// Returns RowIndex, which callers use both with GetRowByIndex and as a loop bound over
			// Rows, so it must equal the row's position.
			return lastRowOfDesignStart.RowIndex;
		}

		/// <summary>
		/// Looks at the row just after the design start and counts its inside-shape spans. Three or
		/// more spans add BIS_MoreAreasAsSupportedMessage for the position at the start of the
		/// second span. Spans that do not pass the checks below lead to
		/// ICardiganInStart.UpdateStartForCardigan on the design start row.
		/// </summary>
		private void InsertCardiganInformation() {
			int lastRowOfDesignStart = FindLastRowOfDesignStart();
			if(lastRowOfDesignStart < 0) {
				// Der Design-Start ist noch gar nicht im State vorhanden. D.h. die Kardiganinformation muss auch noch nicht eingefuegt werden.
				// Please see Y4T-8241 for more details.
				return;
			}

			IRowData lastRowOfDesignStartRowData = stateData.GetRowByIndex(lastRowOfDesignStart);
			IRowData nextRowData = stateData.GetNextRow(lastRowOfDesignStartRowData);
			// The design start ends in the last row, so there is no following row to adjust.
			if(nextRowData == null) {
				return;
			}

			bool belongsFirstRowToCardiganComponent = nextRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Any(_f => false /* (_f & FormFlags.OverlayMode) != 0: other version, no bits */);
			IReadOnlyList<PhxSpan<int>> spans = nextRowData.GetInsideShapeSpans();
			// The message is only recorded. The caller still returns true, so callers must inspect
			// Messages to see this case.
			if(spans.Count > 2) {
				// First, check if there is any overlay mode in the shape as weel as any other elements.
				var positionIds = stateData.GetPositionIdsAtIndex(needleIndex: spans[1].Start, rowIndex: lastRowOfDesignStartRowData.RowIndex);
				var shapeMsg = new BIS_MoreAreasAsSupportedMessage(spans.Count, positionIds);
				AddMessage(shapeMsg);
				return;
			}
			if(spans.Count < 2 && !belongsFirstRowToCardiganComponent) {
				// Just PendingForm -> everthing is ok
				return;
			}
			// Spans are separate when the first ends before the second starts. For example, start
			// 0 with count 10 ends at 10, which is before a span starting at 20.
			if(((spans.Count == 2 && (spans[0].Start + spans[0].Count) < spans[1].Start) && belongsFirstRowToCardiganComponent)) {
				// Second, check if there is a singlepattern component and an overlay mode in the row.
				var msg = new BIS_MixedAreasNotSupportedMessage(stateData.GetPositionIdsAtIndex(needleIndex: spans[1].Start, rowIndex: lastRowOfDesignStartRowData.RowIndex));
				AddMessage(msg);
				return;
			}

			// Resolved from the dependency injection container on every call.
			ICardiganInStart cardiganInStart = DependencyInjectionFactory.GetInstance<ICardiganInStart>();
			cardiganInStart.UpdateStartForCardigan(stateData, lastRowOfDesignStartRowData);
		}

		#region IReporter - Messages
		/// <summary>
		/// Gets the messages.
		/// </summary>
		/// <value>
		/// The messages.
		/// </value>
		public IReadOnlyList<EvidenceMessage> Messages { get { return this.messages; } }
		/// <summary>
		/// Filled by AddMessage during runs and emptied only by ClearMessages, so it keeps messages
		/// from earlier calls on the same instance.
		/// </summary>
		readonly List<EvidenceMessage> messages = new List<EvidenceMessage>();

		/// <summary>
		/// Adds the message.
		/// </summary>
		/// <param name="msg">The MSG.</param>
		public void AddMessage(EvidenceMessage msg) {
			this.messages.Add(msg);
		}

		protected void AddMessage(IEnumerable<EvidenceMessage> msgList) {
			this.messages.AddRange(msgList);
		}

		protected void ClearMessages() {
			this.messages.Clear();
		}

		#endregion



		/// <summary>
		/// Merges the overlay into the state rows below the design start, then runs cleanup and
		/// renumbers the rows. Only emulations with at most one pending form get past the first
		/// check.
		/// </summary>
		private bool DoExecuteWithOnlyFinishingLayer() {
			if(singlePattern.PendingForms.Count > 1 || this.isRealCutOut) {
				return false;
			}

			// Determine the overlay state
			var state1 = this.stateData as ISinglePatternStateDataBase;
			var state2 = this.stateData as IPatternElementStateData;
			IPendingFormUpdater updater = DependencyInjectionFactory.GetInstance<IPendingFormUpdater>();
			// Design and expanded states use the state-based overload; pattern element states use
			// the one that also takes the pattern.
			this.overlayState = state1 != null ?
													updater.DoUpdate(state1, true, true /* other version: ignoreFinishingState: true, isMtsState: false */) :
													updater.DoUpdate(state2, this.singlePattern /* other version: ignoreFinishingState: true, isMtsState: false */);
			var pendingFormData = singlePattern.PendingForms.First();

			TransactionUnit transactionUnit = null;
			if(this.isRealCutOut && stateData.StateKind != StateKind.Design && true /* stateData.StateKind != StateKind.CoreState: other version */) {
				transactionUnit = new TransactionUnit(TransactionId.StateData_BurnInShape, true);
			}

			// With -1, when no start is found, the merge begins at row 0. Otherwise the rows up to
			// and including the design start keep their data.
			int lastRowOfDesignStart = FindLastRowOfDesignStart();

			var rowsOfOverlay = this.overlayState.Rows;
			var rowsOfState = this.stateData.Rows; //Not nice because of side effect...

			// Reads overlay rows by the same index as state rows, so the overlay needs at least
			// rowsOfState.Count rows.
			for(int true_y = lastRowOfDesignStart + 1; true_y < rowsOfState.Count; true_y++) {
				var overlayRow = rowsOfOverlay[true_y];
				var stateRow = rowsOfState[true_y];

				this.HandleOverlayRow(overlayRow, stateRow, 0); //0 war pos
				HandleControlData(overlayRow, stateRow);
			}

			CleanupUnderGoreSymbol(); //4

			// Fixup the visual row numbers of all rows
			for(int rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++) {
				IRowData rowData = stateData.GetRowByIndex(rowIndex);
				rowData.VisualRowNumber = rowIndex + 1;
			}

			// Done
			transactionUnit?.Close();
			return true;
		}

		/// <summary>
		/// Merges one overlay row into one state row needle by needle. A non-transparent overlay
		/// needle counts as inside the form, and its values are taken by the rules below. Outside
		/// needles are emptied on a real cut-out or marked transparent on an emulation. With
		/// xoffset 0, which every call here passes, target needle nn reads source needle nn.
		/// </summary>
		private void HandleOverlayRow(IRowData sourceRow, IRowData targetRow, int xoffset) {
			// Fetch all the NeedleData kinds once.
			var colorFront = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			var colorRear = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			var slFront = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
			var slRear = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
			var needleActionFront = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			var needleActionRear = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			var notSunkenFront = targetRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
			var notSunkenRear = targetRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
			var keKeys = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
			var keOffsetX = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
			var keOffsetY = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
			var symbolIds = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
			var shape = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
			var shapeL1 = targetRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
			var formFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
			var formFlagsL1 = targetRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
			var jacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
			var transparency = targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
			var expandFlags = targetRow.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();

			//
			// Helper funcs
			//

			void SetEmptyAt(int nn) {
				colorFront[nn] = colorRear[nn] = Key16.Empty;
				slFront[nn] = slRear[nn] = Key16.Empty;
				keKeys[nn] = shape[nn] = shapeL1[nn] = KeKey16.Empty;
				formFlags[nn] = formFlagsL1[nn] = FormFlags.None;
				needleActionFront[nn] = needleActionRear[nn] = NeedleActionId.Not; // Idle of another version
				notSunkenFront[nn] = notSunkenRear[nn] = SystemModificationKind.None;
				keKeys[nn] = KeKey16.Empty;
				keOffsetX[nn] = keOffsetY[nn] = 0;
				symbolIds[nn] = SymbolId.None;
				jacquardKey[nn] = JKey16.Empty;
				expandFlags[nn] = 0;
			}

			// Set needle transparency
			void SetTransparentAt(int nn) {
				transparency[nn] = NeedleTransparency.Transparent;
			}

			//
			// Fetch all the NeedleData kinds from the overlay row once.
			// (We don't need to be able to modify them).
			// Retrieved properly to understand intentions.
			//
			// Prefix 'p' for pending form.

			var pcolorFront = sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
			var pcolorRear = sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
			var pFrontSLIndex = sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
			var pRearSLIndex = sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
			var pFrontAction = sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			var pRearAction = sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
			var pNotSunkenFront = sourceRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
			var pNotSunkenRear = sourceRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
			var pSymbolIds = sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			var pKeKeys = sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
			var pKeOffsetX = sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
			var pKeOffsetY = sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
			var pShape = sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
			var pShapeL1 = sourceRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1);
			var pFormFlags = sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
			var pFormFlagsL1 = sourceRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
			var pJacquardKeys = sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
			var pTransparency = sourceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
			var pExpandFlags = sourceRow.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags);

			//
			// For each needle
			//
			for(int nn = 0; nn < colorFront.Length; nn++) {

				int nnworld = nn - xoffset;
				// The needle lies inside the form, so the state takes the overlay's values.
				if(pTransparency[nnworld] != NeedleTransparency.Transparent) /* an position (x=0,y=0) */ {
					// Modify the row of the state so that it contains the pending form.

					//Farben aus Overlay nur uebernehmen, wenn beim uebergebenen Muster im StateData FarbID nicht
					//Null ist, allerdings werden die "wegzuschneidenden" Nadeln auch uebernommen, bei diesen wird die
					//KeyID auf Empty gesetzt auch wenn sie bereits Null ist

					if(pcolorFront[nnworld].Key != 0) {
						// A key of 0 keeps the state's color. ReservedForDelete writes Empty. Any
						// other key is copied, so an overlay can clear a color without ever
						// writing a 0 key.
						colorFront[nn] = pcolorFront[nnworld].Key == ColorKeys.ReservedForDelete.Key ? Key16.Empty : pcolorFront[nnworld];
					}
					if(pcolorRear[nnworld].Key != 0) {
						colorRear[nn] = pcolorRear[nnworld].Key == ColorKeys.ReservedForDelete.Key ? Key16.Empty : pcolorRear[nnworld];
					}

					if(pSymbolIds[nnworld] == SymbolId.BurnInSymbol) //Reserviert für Dynamic Patterning
					{
						//Nichts tun (vorher muss ggf. Dynamic Pattering durchgaengig Chipsymbole ausgeben)
					} else if(pSymbolIds[nnworld] != SymbolId.None) {
						symbolIds[nn] = pSymbolIds[nnworld];
						keKeys[nn] = pKeKeys[nnworld];
						keOffsetX[nn] = pKeOffsetX[nnworld];
						keOffsetY[nn] = pKeOffsetY[nnworld];
						// other version: needleActionFront[nn] = needleActionRear[nn] = NeedleActionId.Withdraw;
						notSunkenFront[nn] = pNotSunkenFront[nnworld];
						notSunkenRear[nn] = pNotSunkenRear[nnworld];
						jacquardKey[nn] = pJacquardKeys[nnworld];
					} else if(pFrontAction[nnworld] != NeedleActionId.Stitch || pRearAction[nnworld] != NeedleActionId.Stitch) {
						// Nur ersetzen wenn die Nadel nicht direkt gestrickt werden soll.
						needleActionFront[nn] = pFrontAction[nnworld];
						needleActionRear[nn] = pRearAction[nnworld];
						notSunkenFront[nn] = pNotSunkenFront[nnworld];
						notSunkenRear[nn] = pNotSunkenRear[nnworld];

						// Taking plain needle actions drops any symbol on the target needle,
						// together with its KE and jacquard data. If both sides are Stitch, none
						// of this branch applies.
						symbolIds[nn] = SymbolId.None;
						keKeys[nn] = KeKey16.Empty;
						keOffsetX[nn] = 0xFFFF;
						keOffsetY[nn] = 0xFFFF;
						jacquardKey[nn] = JKey16.Empty;  // Reset jacquardKey as well
					}

					// Take the SL if necessary.
					if(pFrontSLIndex[nnworld].Key != 0) {
						// Stitch length, expand, shape and flag values are copied only when
						// non-zero, so the target keeps its own values where the overlay has none.
						slFront[nn] = pFrontSLIndex[nnworld];
					}
					if(pRearSLIndex[nnworld].Key != 0) {
						slRear[nn] = pRearSLIndex[nnworld];
					}

					// Take the expand flag and key16 components
					if(pExpandFlags[nnworld] != 0) {     // non-zero dominates
						expandFlags[nn] = pExpandFlags[nnworld];
					}
					if(pShape[nnworld].Key != 0) {
						shape[nn] = pShape[nnworld];
					}
					if(pShapeL1[nnworld].Key != 0) {
						shapeL1[nn] = pShapeL1[nnworld];
					}
					if(pFormFlags[nnworld] != 0) {
						formFlags[nn] = pFormFlags[nnworld];
					}
					if(pFormFlagsL1[nnworld] != 0) {
						formFlagsL1[nn] = pFormFlagsL1[nnworld];
					}
				} else {
					// The needle lies outside the form.
					if(this.isRealCutOut) {
						SetEmptyAt(nn);
					} else {
						SetTransparentAt(nn);
					}
				}
			}

			// Only buffers that were changed are written back to the row.
			if(colorFront.IsModified) {
				targetRow.Set(NeedleDataKind.ColorIndexFront, colorFront);
			}

			if(colorRear.IsModified) {
				targetRow.Set(NeedleDataKind.ColorIndexRear, colorRear);
			}

			if(needleActionFront.IsModified) {
				targetRow.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
			}

			if(needleActionRear.IsModified) {
				targetRow.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
			}

			if(notSunkenFront.IsModified) {
				targetRow.Set(NeedleDataKind.SystemModificationFront, notSunkenFront);
			}

			if(notSunkenRear.IsModified) {
				targetRow.Set(NeedleDataKind.SystemModificationRear, notSunkenRear);
			}

			if(symbolIds.IsModified) {
				targetRow.Set(NeedleDataKind.SymbolId, symbolIds);
			}

			if(keKeys.IsModified) {
				targetRow.Set(NeedleDataKind.KeKey, keKeys);
			}

			if(keOffsetX.IsModified) {
				targetRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
			}

			if(keOffsetY.IsModified) {
				targetRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
			}

			if(slFront.IsModified) {
				targetRow.Set(NeedleDataKind.StitchLengthIndexFront, slFront);
			}

			if(slRear.IsModified) {
				targetRow.Set(NeedleDataKind.StitchLengthIndexRear, slRear);
			}

			if(shape.IsModified) {
				targetRow.Set(NeedleDataKind.FormModuleKey, shape);
			}

			if(shapeL1.IsModified) {
				targetRow.Set(NeedleDataKind.FormModuleKeyL1, shapeL1);
			}

			if(formFlags.IsModified) {
				targetRow.Set(NeedleDataKind.FormFlags, formFlags);
			}

			if(formFlagsL1.IsModified) {
				targetRow.Set(NeedleDataKind.FormFlagsL1, formFlagsL1);
			}

			if(jacquardKey.IsModified) {
				targetRow.Set(NeedleDataKind.JacquardKey, jacquardKey);
			}

			if(transparency.IsModified) {
				targetRow.Set(NeedleDataKind.Transparency, transparency);
			}

			if(expandFlags.IsModified) {
				targetRow.Set(NeedleDataKind.ExpandFlags, expandFlags);
			}
		}

		/// <summary>
		/// Merges every row from row 0 up, because several forms share one anchor row and start.
		/// Then idle rows are removed on real cut-outs, cleanup runs and rows are renumbered.
		/// Finally, a real cut-out detaches all forms from a design state, or inserts gap needles
		/// per form in an expanded state. Cardigan insertion is not run on this path.
		/// </summary>
		private bool DoExecuteWithMtsPendingForm() {
			// Determine the overlay state
			var state1 = this.stateData as ISinglePatternStateDataBase;
			var state2 = this.stateData as IPatternElementStateData;

			bool ignoreFinishingState = !this.isIgnoringFinshingState;
			IPendingFormUpdater updater = DependencyInjectionFactory.GetInstance<IPendingFormUpdater>();
			this.overlayState = state1 != null ?
													updater.DoUpdate(state1, true, true /* other version: ignoreFinishingState: ignoreFinishingState, isMtsState: true */) :
													updater.DoUpdate(state2, this.singlePattern /* other version: ignoreFinishingState: ignoreFinishingState, isMtsState: true */);

			TransactionUnit transactionUnit = null;
			if(this.isRealCutOut && stateData.StateKind != StateKind.Design && true /* stateData.StateKind != StateKind.CoreState: other version */) {
				transactionUnit = new TransactionUnit(TransactionId.StateData_BurnInShape, true);
			}

			var rowsOfOverlay = this.overlayState.Rows;
			var rowsOfState = this.stateData.Rows; //Not nice because of side effect...
			// Starts at row 0, unlike the single-form path, which begins after the design start.
			for(int y = 0; y < rowsOfState.Count; y++) {
				IRowData overlayRow = rowsOfOverlay[y];
				IRowData stateRow = rowsOfState[y];

				this.HandleOverlayRow(overlayRow, stateRow, 0); //0 war pos
				HandleControlData(overlayRow, stateRow);
			}

			// Rows are removed before renumbering so the visual numbers stay contiguous.
			if(this.isRealCutOut) {
				RemoveOutsideFormRows(stateData.Rows);
			}

			CleanupUnderGoreSymbol(); //4

			// Fixup the visual row numbers of all rows
			for(int rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++) {
				IRowData rowData = stateData.GetRowByIndex(rowIndex);
				rowData.VisualRowNumber = rowIndex + 1;
			}

			if(this.isRealCutOut && state1 is IDesignStateData) {
				foreach(IPendingFormData pendingFormDataObj in singlePattern.PendingForms.ToList()) { //ToList soll Iterator-Probleme vermeiden
					singlePattern.DetachPendingForm(pendingFormDataObj);
				}
			} else if(this.isRealCutOut && state1 is IExpandedStateData) {
				foreach(IPendingFormData pendingFormDataObj in singlePattern.PendingForms.ToList()) { //ToList soll Iterator-Probleme vermeiden
					ushort additionNeedleCount = 0;
					Position<int>? fullWidthTuning = null;
					// An even-width piece gets a gap of DistanceOfShapePartsInNeedles needles,
					// doubled for OneXOne. For example, distance 3 gives 6 needles. Uneven width
					// inserts nothing.
					if(!pendingFormDataObj.SingleShape.TableItemFabricPiece.IsUnevenNumberedWidth) {
						additionNeedleCount = pendingFormDataObj.SingleShape.TableItemFabricPiece.DistanceOfShapePartsInNeedles;
						if(singlePattern.KnittingTechnology == KnittingTechnology.OneXOne) {
							additionNeedleCount *= 2;
						}

						fullWidthTuning = pendingFormDataObj.LeftBottomFormLocation;
					}

					bool hasPattern = pendingFormDataObj.RasteredForm != null;
					if(additionNeedleCount > 0 && hasPattern) {
						// For example, origin 40 plus left excess 2 plus form location 10, minus
						// 1, gives xPos 51. With 6 added needles, needles 52 to 57 are then reset.
						int xPos = pendingFormDataObj.RasteredForm.FormInfoCenter.OriginPoint.X + pendingFormDataObj.RasteredForm.FormInfoCenter.LeftExcessWidthOfStart + fullWidthTuning.Value.X - 1;
						this.stateData.InsertNeedles(xPos, additionNeedleCount, true, false, false /* the first flag is named substituteEmptyNeedles in another version */);

						// The new needles are reset in every row only when the form has a start
						// height above zero.
						if(pendingFormDataObj.RasteredForm.FormInfoCenter.HeightOfStart > 0) {
							for(int rowIndex = 0; rowIndex < this.stateData.NrOfRows; rowIndex++) {
								IRowData row = this.stateData.GetRowByIndex(rowIndex);

								var frontAction = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
								var rearAction = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
								var notSunkenFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
								var notSunkenRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
								var colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
								var colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
								var symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
								var keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

								var keOffsetsX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
								var keOffsetsY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
								var formKeyL0 = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
								var formFlagsL0 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

								for(int xNeedlePos = xPos + 1; xNeedlePos <= xPos + additionNeedleCount; xNeedlePos++) {
									// New needles become idle with empty colors, keys and symbols,
									// and take the state's default empty KE offsets.
									frontAction[xNeedlePos] = rearAction[xNeedlePos] = NeedleActionId.Not; // Idle of another version
									notSunkenFront[xNeedlePos] = notSunkenRear[xNeedlePos] = SystemModificationKind.None;

									colorFront[xNeedlePos] = colorRear[xNeedlePos] = Key16.Empty;
									symbolIds[xNeedlePos] = SymbolId.None;
									keKeys[xNeedlePos] = KeKey16.Empty;
									keOffsetsX[xNeedlePos] = this.stateData.DefaultNeedleData.EmptyKeOffsetXValue;
									keOffsetsY[xNeedlePos] = this.stateData.DefaultNeedleData.EmptyKeOffsetYValue;

									formKeyL0[xNeedlePos] = KeKey16.Empty;
									formFlagsL0[xNeedlePos] = FormFlags.None;
								}
								// Every buffer is written back, modified or not.
								row.Set(NeedleDataKind.NeedleActionFront, frontAction);
								row.Set(NeedleDataKind.NeedleActionRear, rearAction);
								row.Set(NeedleDataKind.SystemModificationFront, notSunkenFront);
								row.Set(NeedleDataKind.SystemModificationRear, notSunkenRear);
								row.Set(NeedleDataKind.ColorIndexFront, colorFront);
								row.Set(NeedleDataKind.ColorIndexRear, colorRear);
								row.Set(NeedleDataKind.SymbolId, symbolIds);
								row.Set(NeedleDataKind.KeKey, keKeys);
								row.Set(NeedleDataKind.KeOffsetX, keOffsetsX);
								row.Set(NeedleDataKind.KeOffsetY, keOffsetsY);
								row.Set(NeedleDataKind.FormModuleKey, formKeyL0);
								row.Set(NeedleDataKind.FormFlags, formFlagsL0);
							}
						}
					}
				}
			}
			transactionUnit?.Close();
			return true;
		}

		/// <summary>
		/// Handles one form. It merges the overlay below the design start. On a real cut-out of an
		/// even-width piece, it removes the start, inserts and resets gap needles, and reinserts
		/// the start. Then it removes idle rows, inserts cardigan information if needed, runs
		/// cleanup and renumbers the rows. For a real cut-out on a design state it also detaches
		/// the form and copies its rasterize start into the pattern's start data.
		/// </summary>
		private bool DoExecuteWithSinglePendingForm() {
			// Determine the overlay state
			var state1 = this.stateData as ISinglePatternStateDataBase;
			var state2 = this.stateData as IPatternElementStateData;

			bool ignoreFinishingState = !this.isIgnoringFinshingState;
			IPendingFormUpdater updater = DependencyInjectionFactory.GetInstance<IPendingFormUpdater>();
			this.overlayState = state1 != null ?
													updater.DoUpdate(state1, true, true /* other version: ignoreFinishingState: ignoreFinishingState, isMtsState: true */) :
													updater.DoUpdate(state2, this.singlePattern /* other version: ignoreFinishingState: ignoreFinishingState, isMtsState: true */);
			var pendingFormData = singlePattern.PendingForms.First();
			var formData = pendingFormData.SingleShape;

			ushort additionNeedleCount = 0;
			Position<int>? fullWidthTuning = null;
			// Gap needles are only planned for real cut-outs. Emulations leave additionNeedleCount
			// at 0.
			if(this.isRealCutOut && !formData.TableItemFabricPiece.IsUnevenNumberedWidth) {
				additionNeedleCount = formData.TableItemFabricPiece.DistanceOfShapePartsInNeedles;
				if(this.singlePattern.KnittingTechnology == KnittingTechnology.OneXOne) {
					additionNeedleCount *= 2;
				}
				fullWidthTuning = pendingFormData.LeftBottomFormLocation;
			}

			TransactionUnit transactionUnit = null;
			if(this.isRealCutOut && stateData.StateKind != StateKind.Design && true /* stateData.StateKind != StateKind.CoreState: other version */) {
				transactionUnit = new TransactionUnit(TransactionId.StateData_BurnInShape, true);
			}


			//START OF HandleOverlayState
			int lastRowOfDesignStart = FindLastRowOfDesignStart();

			var rowsOfOverlay = this.overlayState.Rows;
			var rowsOfState = this.stateData.Rows; //Not nice because of side effect...
			for(int true_y = lastRowOfDesignStart + 1; true_y < rowsOfState.Count; true_y++) {
				IRowData overlayRow = rowsOfOverlay[true_y];
				IRowData stateRow = rowsOfState[true_y];

				this.HandleOverlayRow(overlayRow, stateRow, 0); //0 war pos
				HandleControlData(overlayRow, stateRow);
			}
			//END HandleOverlayState

			if(this.isRealCutOut && state1 is IDesignStateData) {
				// Only a real cut-out on a design state detaches the form. Expanded and pattern
				// element states keep it.
				singlePattern.DetachPendingForm(pendingFormData);
			}

			// Start DataFormInsertion for ExpandedState onl!!!
			UnionKeKeyOrId startKeKeyOrId;
			// Needs a design or expanded state and a planned gap. The start is removed before
			// needles are inserted and is written back from the rasterize data afterwards, but
			// only if one existed.
			if(additionNeedleCount > 0 && state1 != null) {
				bool isOldStart = false;
				IReplaceStart ori = DependencyInjectionFactory.GetInstance<IReplaceStart>();

				startKeKeyOrId = pendingFormData.StartDataForRasterize.StartElementKeyOrId;
				if(!startKeKeyOrId.IsEmpty) {
					ori.RemoveStart(state1, pendingFormData.StartDataForRasterize.StartElementKeyOrId);
					isOldStart = true;
				}

				//Z.Zt. kein Cut-Out bei 2Schuss-Technik mit mehrteiligen Muster als Drilling-Muster
				int minimumxposition = int.MaxValue;
				foreach(IRowData overlayRow in overlayState.Rows) {
					overlayRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparencyValues);
					for(int nn = 0; nn < transparencyValues.Length; nn++) {
						if(transparencyValues[nn] != NeedleTransparency.Transparent) {
							minimumxposition = System.Math.Min(minimumxposition, nn);
							break;
						}
					}
				}
				// fullWidthTuning has a value here because it is set together with a non-zero
				// additionNeedleCount.
				int xPos = (pendingFormData.RasteredForm.FormInfoCenter.OriginPoint.X + pendingFormData.RasteredForm.FormInfoCenter.LeftExcessWidthOfStart) + fullWidthTuning.Value.X - 1;
				this.stateData.InsertNeedles(xPos, additionNeedleCount, true, false, false /* the first flag is named substituteEmptyNeedles in another version */);

				// Unlike the multi-form path, the new needles are reset in every row regardless of
				// the start height.
				foreach(IRowData row in this.stateData.Rows) {
					var frontAction = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
					var rearAction = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
					var notSunkenFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
					var notSunkenRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
					var colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
					var colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
					var symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
					var keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

					var keOffsetsX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
					var keOffsetsY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
					var formKeyL0 = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
					var formFlagsL0 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

					for(int xNeedlePos = xPos + 1; xNeedlePos <= xPos + additionNeedleCount; xNeedlePos++) {
						frontAction[xNeedlePos] = rearAction[xNeedlePos] = NeedleActionId.Not; // Idle of another version
						notSunkenFront[xNeedlePos] = notSunkenRear[xNeedlePos] = SystemModificationKind.None;

						colorFront[xNeedlePos] = colorRear[xNeedlePos] = Key16.Empty;
						symbolIds[xNeedlePos] = SymbolId.None;
						keKeys[xNeedlePos] = KeKey16.Empty;
						keOffsetsX[xNeedlePos] = this.stateData.DefaultNeedleData.EmptyKeOffsetXValue;
						keOffsetsY[xNeedlePos] = this.stateData.DefaultNeedleData.EmptyKeOffsetYValue;

						formKeyL0[xNeedlePos] = KeKey16.Empty;
						formFlagsL0[xNeedlePos] = FormFlags.None;
					}
					var formFlagsFront = formFlagsL0 as INeedleDataFormFlagsRw;
					// In every row, overlay mode is cleared on the needle just left of the gap.
					// other version (no bits): formFlagsFront[xPos] &= ~FormFlags.OverlayMode;


					row.Set(NeedleDataKind.NeedleActionFront, frontAction);
					row.Set(NeedleDataKind.NeedleActionRear, rearAction);
					row.Set(NeedleDataKind.SystemModificationFront, notSunkenFront);
					row.Set(NeedleDataKind.SystemModificationRear, notSunkenRear);
					row.Set(NeedleDataKind.ColorIndexFront, colorFront);
					row.Set(NeedleDataKind.ColorIndexRear, colorRear);
					row.Set(NeedleDataKind.SymbolId, symbolIds);
					row.Set(NeedleDataKind.KeKey, keKeys);
					row.Set(NeedleDataKind.KeOffsetX, keOffsetsX);
					row.Set(NeedleDataKind.KeOffsetY, keOffsetsY);
					row.Set(NeedleDataKind.FormModuleKey, formKeyL0);
					row.Set(NeedleDataKind.FormFlags, formFlagsL0);
				}

				if(isOldStart) {
					DependencyInjectionFactory.GetInstance<IReplaceStart>().InsertStart(state1, pendingFormData.StartDataForRasterize);  //nur zurueck schreiben, wenn zuvor ein Start vorhanden war
				}
			}
			// End DataFormInsertion for ExpandedState onl!!!

			if(this.isRealCutOut) {
				// Rows are removed after needle insertion and before cardigan insertion, so the
				// design start index computed earlier may no longer match if rows above it were
				// removed.
				RemoveOutsideFormRows(stateData.Rows);
			}

			// Suppress to call Cardigan. This will be handled internal
			if(lastRowOfDesignStart > 0 && additionNeedleCount == 0) {
				// Skipped when the design start was not found or ends at row 0 (-1 or 0), or when
				// gap needles were inserted.
				InsertCardiganInformation(); //3
			}

			CleanupUnderGoreSymbol(); //4

			// Fixup the visual row numbers of all rows
			for(int rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++) {
				IRowData rowData = stateData.GetRowByIndex(rowIndex);
				rowData.VisualRowNumber = rowIndex + 1;
			}

			if(this.isRealCutOut && (state1 is IDesignStateData)) {
				// Update StartData for DesignState only !!!
				startKeKeyOrId = pendingFormData.StartDataForRasterize.StartElementKeyOrId;
				// The pattern's start data takes the form's rasterize start only when that start
				// is not empty.
				if(!startKeKeyOrId.IsEmpty) {
					pendingFormData.StartDataForRasterize.CopyTo(singlePattern.StartData);
				}
			}

			// Closes the transaction opened for real cut-outs on states other than design states.
			transactionUnit?.Close();
			return true;
		}
	}
}
