/*
 * Runs the init-parameter-tables step over a range of pattern rows. It refreshes the used
 * information and calculates the needle allocation. It then runs a fixed set of precondition
 * checks and forwards their messages. Next, for each control-data kind the machine offers, it
 * gives a free machine index to table items that are in setup or used by the pattern and have no
 * index yet. After that it reports yarn carriers crowded at almost the same position and computes
 * yarn consumption. Start sets usedInformation, and every Handle method reads it, so those methods
 * depend on Start having run first.
 */
using System;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Translation;

namespace Phx.Components.Technic
{
	/// <summary>
	/// class for handling tables/indexes
	/// </summary>
	public class ProcessUnitInitParameterTables : ProcessUnitTechnicBase, IProcessUnitInitParameterTables
	{
		private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

		/// <summary>
		/// Set by CheckYcAccumulations and kept after it returns, together with the converter taken
		/// from it.
		/// </summary>
		private IProcessUnitOverrunCalculator overrunCalculator;
		private NeedlePositionConverter converter;
		/// <summary>
		/// Snapshot taken in Start after State.UpdateUsedInformation; each Handle method uses it to
		/// decide whether a table key is used by the pattern.
		/// </summary>
		private IUsedInformation usedInformation;

		/// <summary>
		/// Walks every row of State, not only the range given to Start. For each carrier in a row's
		/// Ycs control data, it counts the other carriers whose positions lie within 4 Nic32 units
		/// of it. A carrier whose count, itself included, is above 3 adds one entry. Example:
		/// carriers at 10.0, 12.5, 13.0 and 14.0 give the first one a count of 4, so it is
		/// reported. The second one is not, because the first is now excluded and its count is 3.
		/// </summary>
		public void CheckYcAccumulations()
		{
			overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
			// Init must come before Initialize, and both must run before Converter and
			// GetCurrentYcState are read below.
			overrunCalculator.Init(State);
			overrunCalculator.Initialize();
			converter = overrunCalculator.Converter;

			// The states come from the calculator, so they are read through ycStates[key].current
			// only after Start has been called for the row being checked.
			var ycStates = overrunCalculator.GetCurrentYcState();
			var ycAccu = new System.Collections.Generic.HashSet<Key16>();
			var ycToCheck = new System.Collections.Generic.HashSet<Key16>();
			var rowsWithTooHighYcConcentration = new System.Collections.Generic.List<(uint? Needle, uint Row, ControlDataKind? ControlData)>();

			for (var nRow = 0; nRow < State.NrOfRows; nRow++)
			{
				var row = State.GetRowByIndex(nRow);
				overrunCalculator.Start(nRow, nRow);
				var yc = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
				// Cleared per row: within a row, carriers already checked are left out of the
				// counts of later carriers. A crowded group therefore tends to be reported once,
				// through its first member, rather than once per member.
				ycToCheck.Clear();
				foreach (var yarnCarrier in yc)
				{
					var key = yarnCarrier.YcColorKey;
					var ycState = ycStates[key].current;
					// Seeded with the carrier itself, so the threshold below of more than 3 means
					// at least three other carriers nearby.
					ycAccu.Clear();
					ycAccu.Add(key);

					foreach (var otherKey in ycStates.Keys)
					{
						// Compares the inner Key values, so a state sharing the carrier's Key is
						// never counted as a neighbour.
						if (otherKey.Key != key.Key && !ycToCheck.Contains(otherKey))
						{
							var otherYc = ycStates[otherKey].current;

							// Carriers outside the knit border, or at a position below 0.1, are
							// never counted, neither as the checked carrier nor as a neighbour.
							// The window is inclusive: a difference of exactly 4 still counts.
							if (!ycState.OutsideKnitBorder && !otherYc.OutsideKnitBorder && ycState.AbsolutePosNic32 >= 0.1 && otherYc.AbsolutePosNic32 >= 0.1 &&
								Math.Abs(ycState.AbsolutePosNic32 - otherYc.AbsolutePosNic32) <= 4)
							{
								ycAccu.Add(otherKey);
							}
						}
					}
					if (ycAccu.Count > 3)
					{
						// The needle comes from rounding the checked carrier's Nic32 position
						// commercially. The control-data part of the entry stays null.
						var entry = (Needle: (uint?)converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial), Row: row.RowId, ControlData: (ControlDataKind?)null);
						rowsWithTooHighYcConcentration.Add(entry);
					}

					ycToCheck.Add(key);
				}
			}
			// All crowded positions from all rows go into one message instead of one message per
			// row.
			if (rowsWithTooHighYcConcentration.Any())
			{
				var m = new IPT_TooManyYcAtSamePositionMessage(State, null, rowsWithTooHighYcConcentration);
				AddMessage(m);
			}
        }

		/// <summary>
		/// Builds a display name by joining the Track and BasePosition of the carrier's entry in
		/// the order's Yc table.
		/// </summary>
		private string YcColorToName(Key16 colorId)
		{
			var item = Order.TableYc[colorId];
			return $"{item.Track}{item.BasePosition}";
		}

		/// <summary>
		/// Gets a shortcut of the unit like IPT for init parameterTables
		/// </summary>
		public override string UnitAbbreviation
		{
			get
			{
				return EvidenceMessageKind.IPT.ToString();
			}
		}

		/// <summary>
		/// All Rows of the pattern data are processed
		/// </summary>
		public override void Start()
		{
			// With zero rows this passes -1 as the upper bound, leaving an empty range.
			Start(0, State.NrOfRows - 1);
		}

		/// <summary>
		/// Start algorithm for machine specific operations for calculating needle allocation.
		/// </summary>
		/// <param name="fromRowIndex">From row index.</param>
		/// <param name="toRowIndex">To row index.</param>
		public void Start(int fromRowIndex, int toRowIndex)
		{
			// Used information is refreshed first, so the IsTableKeyUsed checks in the Handle
			// methods see the current pattern.
			State.UpdateUsedInformation();
			usedInformation = State.UsedInformation;

			// The needle beds must be calculated when the needle objects are generated in memory
			var needleAllocationCalculator = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
			// The first flag is true only when the machine has more than two needle beds. The
			// needle allocation is calculated for the same row range before any check runs.
			needleAllocationCalculator.Calculate(State, MachineData.Attrib.NeedleBed.Count > 2, MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible, false, fromRowIndex, toRowIndex);

			var checkPreConditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
			// These four checks run here, before stitch patterns are processed. Their findings
			// become messages of this unit rather than stopping the run.
			PreConditions[] checkPreConditionsInInitBeforeStitchPatterns = {PreConditions.DoCheckForDuplicateIndexesInTables, PreConditions.DoCheckRRAndRacking, PreConditions.DoCheckHangingStitches, PreConditions.DoCheckStitchLongTime};
			var preConditionMessages = new System.Collections.Generic.List<EvidenceMessage>();
			// Fills preConditionMessages by reference, and they are added in the order the checker
			// returned them.
			checkPreConditions.Check(State, checkPreConditionsInInitBeforeStitchPatterns, ref preConditionMessages, fromRowIndex, toRowIndex, false);
			if (preConditionMessages.Count > 0)
			{
				foreach (var message in preConditionMessages)
				{
					AddMessage(message);
				}
			}

			// Each table is handled only when the machine supports its control-data kind.
			// Otherwise its items keep whatever indexes they already have.
			if (MachineData.IsControlDataAvailable(ControlDataKind.Cycles))
				HandleCycleTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.TakeDownMain))
				HandleTakeDownMainTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.TakeDownAuxiliary))
				HandleTakeDownAuxiliaryTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.CarriageSpeed))
				HandleCarriageSpeedTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.StitchLengthFront))
				HandleStitchLengthTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.RackingCorrection))
				HandleRackingCorrectionTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.StitchLengthSecondFront))
				HandleStitchLengthSecondTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.ReclaimingFront))
				HandleReclaimingTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.PresserFootCorrection))
				HandlePresserFootCorrectionTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.Ypi))
				HandleYpiTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.Ydi))
				HandleYdiTable();

			if (MachineData.IsControlDataAvailable(ControlDataKind.Yci))
				HandleYciTable();

			// Runs whatever tables the machine supports, and it sets the overrunCalculator and
			// converter fields as a side effect.
			CheckYcAccumulations();

			var calculateYarnConsumption = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>();
			// Yarn consumption is computed last, after indexes are assigned, and only if an
			// implementation is registered.
			if (calculateYarnConsumption != null)
			{
				calculateYarnConsumption.CalculateYarnLength(State);
			}
		}

		/// <summary>
		/// Unlike the other tables, the cycle table has no next-free helper. A local function
		/// searches the range 1 to 39 and returns the smallest RSIndex no item uses. Example: items
		/// holding 1, 2 and 4 give 3.
		/// </summary>
		private void HandleCycleTable()
		{
			ITableRefCycle tableCycle = PatternProject.TableCycle;
			ushort? FindNextFreeRSIndex()
			{
				for (ushort index = 1; index <= 39; index++)
					if (tableCycle.All(cycle => cycle.RSIndex != index))
						return index;
				return null;
			};

			// Only cycle-switch items without an RSIndex, and either in setup or used by the
			// pattern, get an index. Because each new index is stored on the item at once, the
			// next search skips it.
			foreach (ITableItemRefCycle item in tableCycle)
				if (item.ItemType == TableItemCycleType.CycleSwitch)
					if (!item.RSIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.Cycle, item.Key))
						{
							// Null means all 39 indexes are taken. A message pointing back to the
							// item is added, and the item stays without an index.
							ushort? indexCandidate = FindNextFreeRSIndex();
							if (!indexCandidate.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableCycle.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
											TableKind = item.Kind, Keys = new[] { item.Key }
										}
								});
							item.RSIndex = indexCandidate;
						}
		}

		/// <summary>
		/// Same scheme as the cycle table, but the table picks the next free WMF index itself. Only
		/// Index-type items are handled.
		/// </summary>
		private void HandleTakeDownMainTable()
		{
			ITableRefTakeDownMain tableTakeDownMain = PatternProject.TableTakeDownMain;
			foreach (ITableItemRefTakeDownMain item in tableTakeDownMain)
				if (item.ItemType == TableItemTakeDownMainType.Index)
					if (!item.WMFIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.TakeDownMain, item.Key))
						{
							ushort? buffer = tableTakeDownMain.GetNextFreeWMFIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableTakeDownMain.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							// Stores null when no index was free, so the item remains unassigned
							// and later runs will try again.
							item.WMFIndex = buffer;
						}
		}

		/// <summary>
		/// Gives free WPF indexes to Index-type take-down auxiliary items that are used or in
		/// setup. An exhausted table is reported per item.
		/// </summary>
		private void HandleTakeDownAuxiliaryTable()
		{
			ITableRefTakeDownAuxiliary tableTakeDownAuxiliary = PatternProject.TableTakeDownAuxiliary;
			foreach (ITableItemRefTakeDownAuxiliary item in tableTakeDownAuxiliary)
				if (item.ItemType == TableItemTakeDownAuxiliaryType.Index)
					if (!item.WPFIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.TakeDownAuxiliary, item.Key))
						{
							ushort? buffer = tableTakeDownAuxiliary.GetNextFreeWPFIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableTakeDownAuxiliary.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.WPFIndex = buffer;
						}
		}

		/// <summary>
		/// Index-type items get the next free MSEC index. MSEC0 and MSEC1 items are always forced
		/// to 0 and 1, replacing any value they held.
		/// </summary>
		private void HandleCarriageSpeedTable()
		{
			ITableRefCarriageSpeed tableCarriageSpeed = PatternProject.TableCarriageSpeed;
			foreach (ITableItemRefCarriageSpeed item in tableCarriageSpeed)
			{
				if (item.ItemType == TableItemCarriageSpeedType.Index)
					if (!item.MsecIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.CarriageSpeed, item.Key))
						{
							ushort? buffer = tableCarriageSpeed.GetNextFreeMSECIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableCarriageSpeed.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.MsecIndex = buffer;
						}
				if (item.ItemType == TableItemCarriageSpeedType.MSEC0)
					item.MsecIndex = 0;
				if (item.ItemType == TableItemCarriageSpeedType.MSEC1)
					item.MsecIndex = 1;
			}
		}

		/// <summary>
		/// Gives free NP indexes to Index-type stitch-length items that are in setup or used. When
		/// none are left, a message names the table and the item key.
		/// </summary>
		private void HandleStitchLengthTable()
		{
			ITableRefStitchLength tableStitchLength = PatternProject.TableStitchLength;
			foreach (ITableItemRefStitchLength item in tableStitchLength)
				if (item.ItemType == TableItemStitchLengthType.Index)
					if (!item.NpIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.StitchLength, item.Key))
						{
							ushort? buffer = tableStitchLength.GetNextFreeNPIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableStitchLength.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.NpIndex = buffer;
						}
		}

		/// <summary>
		/// Same scheme for racking correction, with VCI indexes from the table's own next-free
		/// helper.
		/// </summary>
		private void HandleRackingCorrectionTable()
		{
			ITableRefRackingCorrection tableRackingCorrection = PatternProject.TableRackingCorrection;
			foreach (ITableItemRefRackingCorrection item in tableRackingCorrection)
				if (item.ItemType == TableItemRackingCorrectionType.Index)
					if (!item.VciIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.RackingCorrection, item.Key))
						{
							ushort? buffer = tableRackingCorrection.GetNextFreeVCIIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableRackingCorrection.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.VciIndex = buffer;
						}
		}

		/// <summary>
		/// Same scheme for presser-foot correction, with ESCI indexes.
		/// </summary>
		private void HandlePresserFootCorrectionTable()
		{
			ITableRefPresserFootCorrection tablePresserFootCorrection = PatternProject.TablePresserFootCorrection;
			foreach (ITableItemRefPresserFootCorrection item in tablePresserFootCorrection)
				if (item.ItemType == TableItemPresserFootCorrectionType.Index)
					if (!item.EsciIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.PresserFootCorrection, item.Key))
						{
							ushort? buffer = tablePresserFootCorrection.GetNextFreeESCIIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tablePresserFootCorrection.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.EsciIndex = buffer;
						}
		}

		/// <summary>
		/// Same scheme for the second stitch-length table, with NPS indexes.
		/// </summary>
		private void HandleStitchLengthSecondTable()
		{
			ITableRefStitchLengthSecond tableStitchLengthSecond = PatternProject.TableStitchLengthSecond;
			foreach (ITableItemRefStitchLengthSecond item in tableStitchLengthSecond)
				if (item.ItemType == TableItemStitchLengthSecondType.Index)
					if (!item.NpsIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.StitchLengthSecond, item.Key))
						{
							ushort? buffer = tableStitchLengthSecond.GetNextFreeNPSIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableStitchLengthSecond.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.NpsIndex = buffer;
						}
		}

		/// <summary>
		/// Same scheme for reclaiming, with PNP indexes.
		/// </summary>
		private void HandleReclaimingTable()
		{
			ITableRefReclaiming tableReclaiming = PatternProject.TableReclaiming;
			foreach (ITableItemRefReclaiming item in tableReclaiming)
				if (item.ItemType == TableItemReclaimingType.Index)
					if (!item.PnpIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.Reclaiming, item.Key))
						{
							ushort? buffer = tableReclaiming.GetNextFreePNPIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableReclaiming.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
									}
								});
							item.PnpIndex = buffer;
						}
		}

		/// <summary>
		/// Unlike the other tables, there is no item-type filter here: every Ypi item without an
		/// index that is in setup or used gets one.
		/// </summary>
		private void HandleYpiTable()
		{
			ITableRefYpi tableYpi = PatternProject.TableYpi;
			foreach (ITableItemRefYpi item in tableYpi)
				if (!item.YpiIndex.HasValue)
					if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.Ypi, item.Key))
					{
						ushort? buffer = tableYpi.GetNextFreeYpiIndex();
						if (!buffer.HasValue)
							AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableYpi.Kind.ToString()].ToString(), null)
							{
								BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
								}
							});
						item.YpiIndex = buffer;
					}
		}

		/// <summary>
		/// Same scheme for Ydi, limited to Index-type items.
		/// </summary>
		private void HandleYdiTable()
		{
			ITableRefYdi tableYdi = PatternProject.TableYdi;
			foreach (ITableItemRefYdi item in tableYdi)
				if (item.ItemType == TableItemYdiType.Index)
					if (!item.YdiIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.Ydi, item.Key))
						{
							ushort? buffer = tableYdi.GetNextFreeYdiIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableYdi.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
								}
								});
							item.YdiIndex = buffer;
						}
		}

		/// <summary>
		/// First gives free Yci indexes like the other tables. It then makes sure every used yarn
		/// carrier has a value in each used or in-setup Index-type Yci item.
		/// </summary>
		private void HandleYciTable()
		{
			ITableRefYci tableYci = PatternProject.TableYci;
			foreach (var item in tableYci)
				if (item.ItemType == TableItemYciType.Index)
					if (!item.YciIndex.HasValue)
						if (item.IsInSetup || usedInformation.IsTableKeyUsed(TableKind.Yci, item.Key))
						{
							ushort? buffer = tableYci.GetNextFreeYciIndex();
							if (!buffer.HasValue)
								AddMessage(new IPT_NoFreeIndexMessage(TranslationManager.Translation[tableYci.Kind.ToString()].ToString(), null)
								{
									BackReferenceTable = {
									TableKind = item.Kind, Keys = new[] { item.Key }
								}
								});
							item.YciIndex = buffer;
						}

			// sync of Yci-Yci-table
			ITableItemRefYci[] yciItemRefs = tableYci.Where(ycItem => (State.UsedYarnCarriers.Contains(ycItem.Key) || ycItem.IsInSetup) &&
																	 ycItem.ItemType == TableItemYciType.Index).ToArray();

			// Only carriers of the order that the pattern uses take part in the sync.
			ITableRefYc tableRefYc = Order.TableYc;
			ITableItemRefYc[] ycItemRefs = tableRefYc.Where(ycItem => State.UsedYarnCarriers.Contains(ycItem.Key)).ToArray();

			IProcessUnitSharedMethods processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
			foreach (ITableItemRefYc ycItemRef in ycItemRefs)
			{
				// Looks up the carrier's number. Values in the Yci items are matched by this
				// number, not by table key.
				processUnitSharedMethods.GetYcNumberAndNameOfYcItem(State, ycItemRef, out var actYcNumber);

				// A value is created only when the item has none for this number, so running again
				// adds no duplicates.
				foreach (ITableItemRefYci yciItemRef in yciItemRefs)
				{
					// YCIRefItem contains no more YC-Ref; so it was created new
					if (yciItemRef.MainNode.Values.All(node => node.YarnCarrierNumber != actYcNumber))
					{
						// The carrier number is cast to a byte for the new value.
						IYciYarnCarrierValue mainNodeValue = yciItemRef.MainNode.CreateValue((byte)actYcNumber);
						// For items not of Direct type, the new value's per-carrier settings are
						// set to null so they start unset.
						if (yciItemRef.ItemType != TableItemYciType.Direct)
						{
							mainNodeValue.CarriageSpeed = null;
							mainNodeValue.CarriageSpeedAutarkic = null;
							mainNodeValue.CarriageSpeedReduction = null;
							mainNodeValue.CorrectionValueLeft = null;
							mainNodeValue.CorrectionValueRight = null;
							mainNodeValue.CorrectionValueLowered = null;
							mainNodeValue.CorrectionValueRaised = null;
							mainNodeValue.EngagingWidth = null;
							mainNodeValue.HeightOffset = null;
							mainNodeValue.IntarsiaCorrectionValueLeft = null;
							mainNodeValue.IntarsiaCorrectionValueRight = null;
							mainNodeValue.IsAutomaticAdjust = null;
						}
					}
				}
			}
		}
	}
}
