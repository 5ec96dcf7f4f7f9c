/*
 * Converts a knitting pattern's per-row state data into flat row records, needle-action arrays,
 * racking tables, yarn-carrier movement lists and a per-carrier colour and type table. The
 * constructor stores the state source and decides whether the NPJ carrier-combining option stays
 * on. ReadPhxData is the entry point: it resets the sizes, caches and per-carrier position state,
 * runs ReadRow for each row in ascending order, then builds FdfInfos from the finished rows.
 * ReadRow carries carrier positions from one row to the next through the per-carrier arrays, so
 * rows must be read in order. The needle-action lookup tables are static and built once per
 * process by InitNATable.
 */
using System;
using System.Linq;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
	public class CYCPatternStorage
	{
		#region Constructor
		/// <summary>
		/// The NPJ combine option starts from the configuration value. It is forced off only when
		/// machine data exists and its system is not PTS; when no machine data is found, the
		/// configured value is kept.
		/// </summary>
		public CYCPatternStorage(ISinglePatternStateDataBase stateData)
		{
			ClearHighestValidRow();
			this.stateData = stateData;
			IsNPJCombineYarnCarriers = stateData.FindConfigurationData().IsNPJCombineYarnCarriers;

			if (IsNPJCombineYarnCarriers)
			{
				var machineData = stateData.FindMachineData();

				if (machineData != null)
				{
					// Not NPJ machine
					if (!machineData.Attrib.System.IsPTS) { IsNPJCombineYarnCarriers = false; }
				}
			}
		}
		#endregion

		#region Public Methods
		public int TransformRowIdToRowNumber(uint rowId)
		{
			// Returns -1 when no row has the given uid; otherwise returns that row's index.
			return this.stateData.GetRowByUid(rowId)?.RowIndex ?? -1;
		}

		/// <summary>
		/// -1 means no row has been read yet; ReadPhxData raises this value as it reads rows.
		/// </summary>
		public void ClearHighestValidRow()
		{
			this.HighestValidRow = -1;
		}

		/// <summary>
		/// Requires at least one row, because the column count is taken from the length of row 0's
		/// front needle-action data.
		/// </summary>
		public void ReadPhxData()
		{
			this.NumRows = this.stateData.Rows.Count;
			this.NumCols = this.stateData.GetRowByIndex(0).GetOrDefault(NeedleDataKind.NeedleActionFront).Length;
			// Starts at 2 on every read; ReadRow raises it to 4 when it meets a Mg_Vorne action,
			// and that affects the rows read after it.
			this.NumBeds = 2;
			this.NumFdfs = 256;

			// The module type caches have one slot per possible 16-bit KE key. They are allocated
			// again on each read, so module types from an earlier read are not reused.
			this.keSubtypCache = new ModuleSubTypes?[ushort.MaxValue + 1];
			this.keTypCache = new ModuleTypes?[ushort.MaxValue + 1];

			IConfigurationData configData = this.stateData.FindConfigurationData();
			this.YcCombineRule = configData.YcCombineInstruction;
			// Must run before ReadRow, because ReadRow converts needle actions through the static
			// tables built here.
			this.InitNATable();
			this.RowInfos = new CYCRowInfo[this.NumRows];
			// Per-carrier state with one slot for each low byte of a carrier colour key. It starts
			// at zero positions and no previous movement, and ReadRow updates it as each row is
			// read.
			this.currentFdfPosNic32 = new int[256];
			this.currentFdfMaxPosNic32 = new int[256];
			this.lastFdfMovement = new CYCFdfMovement[256];
			for (int currentRow = 0; currentRow < this.NumRows; currentRow++)
			{
				ReadRow(this.stateData, currentRow, ref this.RowInfos[currentRow], configData);
				// Reports progress: after row k has been read, rows 0 to k are usable.
				this.HighestValidRow = currentRow;
			}

			// Runs after every row has been read, because the FDF fallback pass reads each row's
			// FDFIndexes. Passing true makes that pass run even when YC data was found.
			this.CalculateFDFTable(this.stateData, true);
			// Set past the last row index to mark the read as complete; for example, with 3 rows
			// it goes 0, 1, 2 and then 4.
			this.HighestValidRow = this.NumRows + 1;
		}
		#endregion

		#region Data
		internal int NumRows;
		internal int NumCols;
		internal int NumBeds;
		internal int NumFdfs;
		/// <summary>
		/// -1 after a clear; during a read it is the last row read; after a full read it is NumRows
		/// + 1.
		/// </summary>
		internal int HighestValidRow;

		/// <summary>
		/// Indexed by the low byte of a carrier colour key (0 to 255); filled by CalculateFDFTable.
		/// </summary>
		internal CYCFdfInfo[] FdfInfos;
		internal CYCRowInfo[] RowInfos;

		internal YcCombineKind YcCombineRule;

		protected ISinglePatternStateDataBase stateData;

		/// <summary>
		/// Last absolute carrier position for each carrier, taken from its most recent movement. It
		/// becomes the start position of that carrier's next movement.
		/// </summary>
		private int[] currentFdfPosNic32;
		private int[] currentFdfMaxPosNic32;
		/// <summary>
		/// The previous movement of each carrier, used to give the next movement its lastSwing
		/// value.
		/// </summary>
		private CYCFdfMovement[] lastFdfMovement;
		private ModuleSubTypes?[] keSubtypCache;
		private ModuleTypes?[] keTypCache;
		#endregion

		#region Protected Methods
		/// <summary>
		/// Fills one row record from the state data. It reads the racking values, scans the KE keys
		/// for mesh and bind-off modules, converts the front and rear needle actions, collects the
		/// FDF indexes, the ignore mask, the carrier movements and the carriage direction. It
		/// always returns true.
		/// </summary>
		internal bool ReadRow(IStateDataBase stateDataLocal, int currentRow, ref CYCRowInfo row, IConfigurationData configData)
		{
			// NAs always has four bed slots. Only beds 0 and 1 are always filled; beds 2 and 3 are
			// created only when a Mg_Vorne action needs them.
			var beds = 4;
			row.rowData = stateDataLocal.GetRowByIndex(currentRow);
			row.NAs = new CYCNeedleAction[beds][];
			row.IgnoreDuringOrder = new bool[this.NumCols];
			// RackDiff slot 0 holds the rear racking, slot 1 the additional front value, slot 2
			// the additional rear value. Slots 3 and 4 are set to zero below.
			row.RackDiff = new CYCRackingDifference[5];
			row.FDFIndexes = new byte[this.NumBeds][];
			row.flags = CYCRowInfo.RowFlags.NonSpecial;

			var rackingTypeRegion = row.rowData.GetOrDefault(ControlDataKind.RackingRearType) as IControlDataRackingRearType;
			// Despite its name, this variable reads the RackingRearValue region.
			var rackingFrontValueRegion = row.rowData.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;

			if (rackingFrontValueRegion != null)
			{
				// The value is negated, and a null value gives 0; for example a value of 3 gives
				// an amount of -3.
				row.RackDiff[0].Amount = -rackingFrontValueRegion.Value ?? 0;
			}


			if (rackingTypeRegion != null)
			{
				// A racking type of null is treated as RefeedYarn. When the region itself is
				// missing, Kind keeps its default.
				switch (rackingTypeRegion.RackingType ?? RackingTypeKind.RefeedYarn)
				{
					case RackingTypeKind.RackToYarn:
						row.RackDiff[0].Kind = CYCRackingKind.RC_Halb;
						break;

					case RackingTypeKind.Rack:
						row.RackDiff[0].Kind = CYCRackingKind.RC_Normal;
						break;

					case RackingTypeKind.RefeedYarn:
						row.RackDiff[0].Kind = CYCRackingKind.RC_Umhaengen;
						break;
				}
			}

			for (int i = 1; i < 5; i++)
			{
				row.RackDiff[i].Kind = CYCRackingKind.RC_Umhaengen;
				row.RackDiff[i].Amount = 0;
			}

			ushort emptyKey = Key16.Empty.Key;
			var stateData = stateDataLocal;
			// Colour key that means no yarn on the front bed; columns with this key get FDF index
			// 0 further down.
			ushort emptyFdf = stateData.DefaultNeedleData.EmptyColorIndexFrontValue.Key;

			var racking_F_ValueRegion = row.rowData.GetOrDefault(ControlDataKind.RackingAdditionalFrontValue) as IControlDataRackingAdditionalFrontValue;
			var racking_B_ValueRegion = row.rowData.GetOrDefault(ControlDataKind.RackingAdditionalRearValue) as IControlDataRackingAdditionalRearValue;

			row.RackDiff[1].Amount = -racking_F_ValueRegion.Value ?? 0;
			row.RackDiff[2].Amount = -racking_B_ValueRegion.Value ?? 0;

			CYCRackingDifference[] first = new CYCRackingDifference[beds];
			// second points to the same array as first. It only gets its own array when slot 3 or
			// 4 of RackDiff has a non-zero amount.
			CYCRackingDifference[] second = first;
			first[0].Amount = 0;
			first[0].Kind = CYCRackingKind.RC_Undefiniert;
			// Slot 0 of the bed racking table is a fixed zero reference, and slot 1 holds the rear
			// racking.
			first[1] = row.RackDiff[0];

			INeedleDataKeKey regionKeInfo = row.rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

			IModuleCollection mcoll = stateDataLocal.FindModulesDataPresenter();
			for (int i = 0; i < this.NumCols; i++)
			{
				ushort kek = regionKeInfo[i].Key;

				// no KE or empty Key
				if (kek != 0 && kek != emptyKey)
				{
					// Chache is empty for specific kek
					if (!this.keSubtypCache[kek].HasValue)
					{
						// Looked up only on a cache miss, so each distinct KE key goes to the
						// module collection at most once per read.
						var data = mcoll.GetRegionizedModule(regionKeInfo[i]);
						this.keSubtypCache[kek] = data.ModuleSubType;
						this.keTypCache[kek] = data.ModuleType;
					}

					// One mesh module anywhere in the row is enough to flag the whole row; the
					// same holds for bind-off below.
					if (this.keSubtypCache[kek].Value == ModuleSubTypes.Mesh)
					{
						row.flags |= CYCRowInfo.RowFlags.ContainsMg;
					}

					if (this.keTypCache[kek].Value == ModuleTypes.BindOffFormModule)
					{
						row.flags |= CYCRowInfo.RowFlags.ContainsBindOff;
					}
				}
			}

			// NumBeds is set to 4 only later, inside the needle-action loop. This branch therefore
			// applies only to rows read after an earlier row contained a Mg_Vorne action.
			if (this.NumBeds == 4)
			{
				first[2] = row.RackDiff[1];
				first[3] = row.RackDiff[2];
				if (row.RackDiff[3].Amount != 0 || row.RackDiff[4].Amount != 0)
				{
					// The racking used for the right half of the columns then comes from slot 4 of
					// RackDiff, and the left half from slot 3.
					second = new CYCRackingDifference[this.NumBeds];
					second[0] = first[0];
					second[1] = first[1];
					first[2] = row.RackDiff[3];
					first[3] = row.RackDiff[3];
					second[2] = row.RackDiff[4];
					second[3] = row.RackDiff[4];
				}
			}

			// These key buffers are shared by both beds and overwritten on each pass of the bed
			// loop.
			var yrns = new ushort[this.NumCols];
			var yrnsSl = new ushort[this.NumCols];

			((INeedleDataSourceRowRw)row.rowData.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow)).CloseDirectData(false);

			// Bed 0 is the front bed and bed 1 the rear bed. Each bed reads its own needle-action,
			// colour, stitch-length and system-modification data through the internal buffers.
			for (int bed = 0; bed < 2; bed++)
			{
				row.NAs[bed] = new CYCNeedleAction[this.NumCols];
				row.FDFIndexes[bed] = new byte[this.NumCols];
				var na = row.NAs[bed];
				var fdf = row.FDFIndexes[bed];
				NeedleActionId[] buf;
				Key16[] bufy;
				Key16[] bufsl;
				INeedleDataBase<SystemModificationKind> systemModification;
				if (bed == 0)
				{
					var naFr = row.rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
					var yrnsFr = row.rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
					var yrnsSlFr = row.rowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
					systemModification = row.rowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);

					naFr.TryGetInternalBuffer(out buf);
					yrnsFr.TryGetInternalBuffer(out bufy);
					yrnsSlFr.TryGetInternalBuffer(out bufsl);
				}
				else
				{
					var naRe = row.rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
					var yrnsRe = row.rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
					var yrnsSlRe = row.rowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
					systemModification = row.rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);

					naRe.TryGetInternalBuffer(out buf);
					yrnsRe.TryGetInternalBuffer(out bufy);
					yrnsSlRe.TryGetInternalBuffer(out bufsl);
				}

				for (int col = 0; col < this.NumCols; col++)
				{
					yrns[col] = bufy[col].Key;
					yrnsSl[col] = bufsl[col].Key;
				}

				for (int col = 0; col < this.NumCols; col++)
				{
					// The table is chosen by bed, because a transfer on the front bed maps to a
					// move to the rear and the other way round.
					var cycNa = naConversionTable[bed][(byte)buf[col]];
					// LooseThreadAtLoopPosition turns Masche into NotSunkenStitch and Fang into
					// NotSunkenTuck. Without it, Fang becomes NotSunkenTuck only when the
					// configuration asks for it.
					if (systemModification[col] == SystemModificationKind.LooseThreadAtLoopPosition)
					{
						if (cycNa == CYCNeedleAction.Masche) na[col] = CYCNeedleAction.NotSunkenStitch;
						else if (cycNa == CYCNeedleAction.Fang) na[col] = CYCNeedleAction.NotSunkenTuck;
						else na[col] = cycNa;
					}
					else if (cycNa == CYCNeedleAction.Fang && configData.KnitTuckWithNonLoopSunkenTuck)
						na[col] = CYCNeedleAction.NotSunkenTuck;
					else
						na[col] = cycNa;

					// Any one 4-bed action in the row sets the flag for the whole row.
					if (is4BedNeedleAction[(byte)buf[col]])
					{
						row.flags |= CYCRowInfo.RowFlags.Contains4ed;
					}

					// Also affects later rows: their FDFIndexes get four slots, and the 4-bed
					// racking branch above runs for them.
					if (buf[col] == NeedleActionId.Mg_Vorne || buf[col] == NeedleActionId.Mg12_Vorne)
					{
						this.NumBeds = 4;
					}

					if (buf[col] == NeedleActionId.Mg_Vorne)
					{
						// The table is chosen by column half. With 200 columns, column 99 uses
						// first and column 100 uses second.
						CYCRackingDifference[] rackings = col < (this.NumCols / 2) ? first : second;
						if (bed == 0)
						{
#pragma warning disable S2583 // Do not remove because this coding might be used as a reference for other customers.
                            if (row.NAs[3] == null)
#pragma warning restore S2583 // Do not remove because this coding might be used as a reference for other customers.
                            {
								row.NAs[3] = new CYCNeedleAction[this.NumCols];
							}

							// The target column is shifted by the racking difference. For example,
							// column 10 with slot 0 at 0 and slot 3 at -2 lands at column 8 on bed
							// 3.
							int backCol = col - rackings[0].Amount + rackings[3].Amount;
							row.NAs[3][backCol] = CYCNeedleAction.GebenNachVorneVonZusatz; // gebensplitnachvorne
						}
						else
						{
#pragma warning disable S2583 // Do not remove because this coding might be used as a reference for other customers.
                            if (row.NAs[2] == null)
#pragma warning restore S2583 // Do not remove because this coding might be used as a reference for other customers.
                            {
								row.NAs[2] = new CYCNeedleAction[this.NumCols];
							}

							// Same shift for the rear bed, using the rear racking in slot 1 and
							// the table entry in slot 2.
							int backCol = col - rackings[1].Amount + rackings[2].Amount;
							row.NAs[2][backCol] = CYCNeedleAction.GebenNachHintenVonZusatz; // gebensplitnachhinten
						}
					}
				}

				for (int col = 0; col < this.NumCols; col++)
				{
					// The FDF index is the low byte of the colour key; for example a key of 0x0105
					// gives index 5. Columns with the empty colour key get 0.
					if (yrns[col] != emptyFdf)
					{
						byte yrn = (byte)yrns[col];
						fdf[col] = yrn;
					}
					else
					{
						fdf[col] = 0;
					}
				}
			}

			var ti = row.rowData.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion);

			for (int i = 0; i < this.NumCols; i++)
			{
				// A column is skipped during ordering when its technic insertion value has the
				// NoSelectionsInYarnInserting bit set.
				row.IgnoreDuringOrder[i] = (ti[i] & (int)TechnicInsertion.NoSelectionsInYarnInserting) != 0;
			}

			var ycData = row.rowData.GetOrDefault(ControlDataKind.Ycs) as IControlDataYcs;
			row.NumFdfMovements = 0;

			// If there are YC movements
			if (ycData != null)
			{
				row.NumFdfMovements = ycData.Count;
				row.FdfMovement = new CYCFdfMovement[row.NumFdfMovements];

				for (int i = 0; i < row.NumFdfMovements; i++)
				{
					var fdfMovement = ycData.GetAt(i);

					var colKey = fdfMovement.YcColorKey;

					// Per-carrier state is indexed by the low byte of the colour key, so keys that
					// share a low byte share one slot.
					var lastFdfMovement = this.lastFdfMovement[colKey.Key & 0xff];
					var leftPos = fdfMovement.ColorPosLeftNeedle;
					var rightPos = fdfMovement.ColorPosRightNeedle;

					bool swing = fdfMovement.IsSwing;
					// False for a carrier's first movement in the read.
					bool lastSwing = lastFdfMovement?.IsSwing ?? false;

					// A movement counts as a break point when it clamps, or when either needle
					// position is ushort.MaxValue.
					bool breakPoint = fdfMovement.Clamp == ClampInstruction.Clamp || fdfMovement.Clamp == ClampInstruction.ClampWithAbsoluteYcPosition || (leftPos == ushort.MaxValue || rightPos == ushort.MaxValue);

					// The start positions are the end positions of this carrier's previous
					// movement, or 0 for its first movement.
					int startPos = this.currentFdfPosNic32[colKey.Key & 0xff];
					int startMaxPos = this.currentFdfMaxPosNic32[colKey.Key & 0xff];
					int actPos = fdfMovement.AbsoluteYcPosNic32;
					int actMaxPos = fdfMovement.MaxAbsoluteYcPosNic32;

					row.FdfMovement[i] = new CYCFdfMovement(
						colKey,
						leftPos,
						rightPos,
						startPos,
						actPos,
						startMaxPos,
						actMaxPos,
						fdfMovement,
						swing,
						lastSwing,
						breakPoint);

					// Stored after the movement is built, so the next movement of this carrier, in
					// this row or a later one, starts here.
					this.currentFdfPosNic32[colKey.Key & 0xff] = actPos;
					this.currentFdfMaxPosNic32[colKey.Key & 0xff] = actMaxPos;
					this.lastFdfMovement[colKey.Key & 0xff] = row.FdfMovement[i];
				}
			}

			var carriageDir = row.rowData.GetOrDefault(ControlDataKind.CarriageDirection) as IControlDataCarriageDirection;
			if (!carriageDir.IsAuto)
			{
				var instruction = carriageDir.CarriageDirectionInstruction;
				if (instruction == CarriageDirection.ToTheRight)
				{
					row.CD = CYCCarriageDirection.CD_ToTheRight;
				}
				else
				{
					row.CD = CYCCarriageDirection.CD_ToTheLeft;
				}
			}
			else
			{
				// In auto mode the direction alternates by row index: even rows go left and odd
				// rows go right.
				if (currentRow % 2 == 0)
				{
					row.CD = CYCCarriageDirection.CD_ToTheLeft;
				}
				else
				{
					row.CD = CYCCarriageDirection.CD_ToTheRight;
				}
			}

			// The raw instruction is kept even in auto mode, where it does not decide CD.
			row.OriginalCD = carriageDir.CarriageDirectionInstruction;

			row.ShapePartNumbers = row.rowData.GetInsideShapeSpansWithPieceNumbers();

			return true;
		}
		#endregion

		#region Internal Properties
		internal bool IsNPJCombineYarnCarriers { get; private set; }
		#endregion

		#region NA conversion table
		/// <summary>
		/// Static and shared by all instances; InitNATable fills it once and naTableInitDone guards
		/// it.
		/// </summary>
		private static CYCNeedleAction[][] naConversionTable;
		private static bool[] is4BedNeedleAction;
		private static bool naTableInitDone;
		#endregion

		#region FDF Table Calculation
		/// <summary>
		/// Builds one CYCFdfInfo per carrier: its yarn-carrier table item, its supported carrier
		/// type and its colour packed as 0xBBGGRR. It returns without assigning FdfInfos when there
		/// is no machine data.
		/// </summary>
		private void CalculateFDFTable(ISinglePatternStateDataBase stateDataLocal, bool ignoreFdfs)
		{
			var machineData = this.stateData.FindMachineData();
			if (machineData == null) { return; }

			var ycAttrib = machineData.Attrib.SupportedYc;

			bool[] fdfInited = new bool[256];
			fdfInited.Initialize();
			this.NumFdfs = 256;
			bool fromYcData = false;
			var colTable = stateDataLocal.PatternProject.TableColor;
			var ycTable = stateDataLocal.SinglePattern.Order.TableYc;
			var technicTable = ycTable.TableTechnicColor;

			this.FdfInfos = new CYCFdfInfo[this.NumFdfs];

			// Determine colours and carrier types from YC table
			for (int row = 0; row < this.NumRows; row++)
			{
				var data = stateDataLocal.GetRowByIndex(row).GetOrDefault(ControlDataKind.Ycs) as IControlDataYcs;
				if (data != null)
				{
					foreach (var fdfMovement in data)
					{
						// Only the first movement seen for each carrier low byte sets its entry,
						// and the shared fdfInited array also keeps the FDF pass below from
						// overwriting it.
						if (fdfInited[(byte)fdfMovement.YcColorKey.Key] == false)
						{
							ushort fdfKey = (byte)fdfMovement.YcColorKey.Key;
							fdfInited[fdfKey] = true;
							byte r = colTable[fdfMovement.YcColorKey].ItemColor.Red;
							byte g = colTable[fdfMovement.YcColorKey].ItemColor.Green;
							// Packs the colour with blue in the high byte; for example r=0x10,
							// g=0x20, b=0x30 gives 0x302010.
							int col = ((colTable[fdfMovement.YcColorKey].ItemColor.Blue << 16) | (g << 8) | r);

							IMcAttribSupportedYcItem t = null;

							// Search yc in pattern
							ITableItemRefYc fdf = null;
							// Automatic is used when the carrier is not listed in the YC table.
							YcType ycType = YcType.Automatic;
							if (ycTable.ContainsKey(fdfMovement.YcColorKey))
							{
								fdf = ycTable[fdfMovement.YcColorKey];
								ycType = fdf.YarnCarrierType;
							}

							// Search carrier type in pattern technic
							t = ycAttrib.PossibleYcTypes.FirstOrDefault(item => item.YcType == ycType);

							if (t == null)
							{
								t = ycAttrib.PossibleYcTypes.FirstOrDefault();
							}

							this.FdfInfos[fdfKey] = new CYCFdfInfo(fdf, t, col);

							// A technic colour item assigned to this carrier replaces the colour
							// taken from the carrier's own key.
							var technicItem = technicTable.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == fdfMovement.YcColorKey.Key);

							if (technicItem != null)
							{
								r = colTable[technicItem.Key].ItemColor.Red;
								g = colTable[technicItem.Key].ItemColor.Green;
								col = ((colTable[technicItem.Key].ItemColor.Blue << 16) | (g << 8) | r);
								this.FdfInfos[fdfKey] = new CYCFdfInfo(fdf, t, col);
							}

							fromYcData = true;
						}
					}
				}
			}

			// Fills every carrier index that the YC pass left empty, scanning the front FDF
			// indexes of each row and then the rear ones.
			if (!fromYcData || ignoreFdfs)
			{
				// Determine colours from FDFs

				for (int row = 0; row < this.NumRows; row++)
				{
					byte[] fdfs = this.RowInfos[row].FDFIndexes[0];
					for (int col = 0; col < this.NumCols; col++)
					{
						ushort fdf = fdfs[col];
						byte fdf2 = (byte)fdf;
						if (fdfInited[fdf2] == false)
						{
							fdfInited[fdf2] = true;
							Key16 fdfKey;
							fdfKey.Key = fdf;
							// White is the default for index 0 and for keys not found in the
							// colour table.
							int clr = 0xffffff;
							if (colTable.ContainsKey(fdfKey) && fdf != 0)
							{
								byte r = colTable[fdfKey].ItemColor.Red;
								byte g = colTable[fdfKey].ItemColor.Green;
								clr = (int)((colTable[fdfKey].ItemColor.Blue << 16) | (g << 8) | r);
							}

							IMcAttribSupportedYcItem t = null;

							// Search carrier type in pattern
							ITableItemRefYc fdfItem = null;
							YcType ycType = YcType.Automatic;
							if (ycTable.ContainsKey(new Key16(fdf)))
							{
								fdfItem = ycTable[new Key16(fdf)];
								ycType = fdfItem.YarnCarrierType;
							}

							// Search carrier type in pattern technic
							t = ycAttrib.PossibleYcTypes.FirstOrDefault(item => item.YcType == ycType);

							if (t == null)
							{
								t = ycAttrib.PossibleYcTypes.FirstOrDefault();
							}

							this.FdfInfos[fdf] = new CYCFdfInfo(fdfItem, t, clr);
						}
					}

					byte[] fdfs2 = this.RowInfos[row].FDFIndexes[1];
					for (int col = 0; col < this.NumCols; col++)
					{
						ushort fdf = fdfs2[col];
						byte fdf2 = (byte)fdf;
						if (fdfInited[fdf2] == false)
						{
							fdfInited[fdf2] = true;
							// The rear pass reads the colour table directly. Only index 0 is
							// replaced with white.
							byte r = colTable[new Key16(fdf)].ItemColor.Red;
							byte g = colTable[new Key16(fdf)].ItemColor.Green;
							byte b = colTable[new Key16(fdf)].ItemColor.Blue;
							if (fdf == 0)
							{
								r = 255;
								g = 255;
								b = 255;
							}

							var clr = (int)((b << 16) | (g << 8) | r);
							ITableItemRefYc t = null;

							// Search carrier type in pattern
							YcType ycType = YcType.Automatic;
							if (ycTable.ContainsKey(new Key16(fdf)))
							{
								t = ycTable[new Key16(fdf)];
								ycType = t.YarnCarrierType;
							}

							// Search carrier type in pattern technic
							IMcAttribSupportedYcItem supportedItem = ycAttrib.PossibleYcTypes.FirstOrDefault(item => item.YcType == ycType);

							if (supportedItem == null)
							{
								supportedItem = ycAttrib.PossibleYcTypes.FirstOrDefault();
							}

							this.FdfInfos[fdf] = new CYCFdfInfo(t, supportedItem, clr);
						}
					}
				}
			}
		}
		#endregion

		#region conversion table load
		/// <summary>
		/// Builds the two static conversion tables and the 4-bed flags once; later calls return at
		/// once because of naTableInitDone.
		/// </summary>
		private void InitNATable()
		{
			if (naTableInitDone) { return; }

			naConversionTable = new CYCNeedleAction[2][];
			is4BedNeedleAction = new bool[256];
			int maxVal = 0;
			// The tables get one entry for each byte value up to the largest NeedleActionId, so
			// any defined action can be used as an index.
			foreach (NeedleActionId naid in System.Enum.GetValues(typeof(NeedleActionId)))
			{
				maxVal = Math.Max(maxVal, (byte)naid);
			}

			naConversionTable[0] = new CYCNeedleAction[maxVal + 1];
			naConversionTable[1] = new CYCNeedleAction[maxVal + 1];
			// Any action that is not mapped below converts to Nichts.
			for (int action = 0; action < maxVal + 1; action++)
			{
				naConversionTable[0][action] = CYCNeedleAction.Nichts;
				naConversionTable[1][action] = CYCNeedleAction.Nichts;
			}

			// Front-bed table: transfers map to moves toward the rear.
			naConversionTable[0][(byte)NeedleActionId.I] = CYCNeedleAction.Abwerfen;
			naConversionTable[0][(byte)NeedleActionId.Lr] = CYCNeedleAction.Abwerfen;
			naConversionTable[0][(byte)NeedleActionId.Lrr] = CYCNeedleAction.Abwerfen;

			naConversionTable[0][(byte)NeedleActionId.A] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.A_Z] = CYCNeedleAction.GebenAufZusatzHinten;
			naConversionTable[0][(byte)NeedleActionId.B] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.B_Z] = CYCNeedleAction.GebenAufZusatzHinten;
			naConversionTable[0][(byte)NeedleActionId.Fa] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Ma] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.X] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.F] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.Fle] = CYCNeedleAction.Flottung;
			naConversionTable[0][(byte)NeedleActionId.E_I] = CYCNeedleAction.Flottung;
			naConversionTable[0][(byte)NeedleActionId.E_II] = CYCNeedleAction.Flottung;
			naConversionTable[0][(byte)NeedleActionId.K] = CYCNeedleAction.Kullieren;
			naConversionTable[0][(byte)NeedleActionId.L] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.EqualSymbol] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.G] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.D] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.H] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.H_Z] = CYCNeedleAction.GebenSplitNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Ha_Z] = CYCNeedleAction.GebenSplitNachHinten;
			naConversionTable[0][(byte)NeedleActionId.A_H] = CYCNeedleAction.Masche;
			naConversionTable[0][(byte)NeedleActionId.B_H] = CYCNeedleAction.Masche;
			naConversionTable[0][(byte)NeedleActionId.Mg] = CYCNeedleAction.Masche;
			naConversionTable[0][(byte)NeedleActionId.Ha] = CYCNeedleAction.Fang;
			naConversionTable[0][(byte)NeedleActionId.Ma_H] = CYCNeedleAction.Fang;
			naConversionTable[0][(byte)NeedleActionId.Null] = CYCNeedleAction.Nichts;

			naConversionTable[0][(byte)NeedleActionId.A_Vorne] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.B_Vorne] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Fa_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.Ma_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.X_Vorne] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Y_Vorne] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Xa_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.Ya_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.A_Vorne_Z] = CYCNeedleAction.GebenAufZusatzHinten;
			naConversionTable[0][(byte)NeedleActionId.B_Vorne_Z] = CYCNeedleAction.GebenAufZusatzHinten;
			naConversionTable[0][(byte)NeedleActionId.Fa_Z_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.Ma_Vorne_Z] = CYCNeedleAction.Nichts;
			naConversionTable[0][(byte)NeedleActionId.X_Vorne_Z] = CYCNeedleAction.GebenNachHinten;
			naConversionTable[0][(byte)NeedleActionId.Y_Vorne_Z] = CYCNeedleAction.GebenNachHinten;

			// Rear-bed table: the same actions, with transfers mapped to moves toward the front.
			naConversionTable[1][(byte)NeedleActionId.I] = CYCNeedleAction.Abwerfen;
			naConversionTable[1][(byte)NeedleActionId.Lr] = CYCNeedleAction.Abwerfen;
			naConversionTable[1][(byte)NeedleActionId.Lrr] = CYCNeedleAction.Abwerfen;

			naConversionTable[1][(byte)NeedleActionId.A] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.A_Z] = CYCNeedleAction.GebenAufZusatzVorne;
			naConversionTable[1][(byte)NeedleActionId.B] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.B_Z] = CYCNeedleAction.GebenAufZusatzVorne;
			naConversionTable[1][(byte)NeedleActionId.Fa] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Ma] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.X] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.F] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.Fle] = CYCNeedleAction.Flottung;
			naConversionTable[1][(byte)NeedleActionId.E_I] = CYCNeedleAction.Flottung;
			naConversionTable[1][(byte)NeedleActionId.E_II] = CYCNeedleAction.Flottung;
			naConversionTable[1][(byte)NeedleActionId.K] = CYCNeedleAction.Kullieren;
			naConversionTable[1][(byte)NeedleActionId.L] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.EqualSymbol] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.G] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.D] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.H] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.H_Z] = CYCNeedleAction.GebenSplitNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Ha_Z] = CYCNeedleAction.GebenSplitNachVorne;
			naConversionTable[1][(byte)NeedleActionId.A_H] = CYCNeedleAction.Masche;
			naConversionTable[1][(byte)NeedleActionId.B_H] = CYCNeedleAction.Masche;
			naConversionTable[1][(byte)NeedleActionId.Mg] = CYCNeedleAction.Masche;
			naConversionTable[1][(byte)NeedleActionId.Ha] = CYCNeedleAction.Fang;
			naConversionTable[1][(byte)NeedleActionId.Ma_H] = CYCNeedleAction.Fang;
			naConversionTable[1][(byte)NeedleActionId.Null] = CYCNeedleAction.Nichts;

			naConversionTable[1][(byte)NeedleActionId.A_Vorne] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.B_Vorne] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Fa_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.Ma_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.X_Vorne] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Y_Vorne] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Xa_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.Ya_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.A_Vorne_Z] = CYCNeedleAction.GebenAufZusatzVorne;
			naConversionTable[1][(byte)NeedleActionId.B_Vorne_Z] = CYCNeedleAction.GebenAufZusatzVorne;
			naConversionTable[1][(byte)NeedleActionId.Fa_Z_Vorne] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.Ma_Vorne_Z] = CYCNeedleAction.Nichts;
			naConversionTable[1][(byte)NeedleActionId.X_Vorne_Z] = CYCNeedleAction.GebenNachVorne;
			naConversionTable[1][(byte)NeedleActionId.Y_Vorne_Z] = CYCNeedleAction.GebenNachVorne;

			// The array has 256 entries and every entry not set to true here stays false.
			is4BedNeedleAction[(byte)NeedleActionId.I] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Lr] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Lrr] = false;

			is4BedNeedleAction[(byte)NeedleActionId.A] = false;
			is4BedNeedleAction[(byte)NeedleActionId.A_Z] = true;
			is4BedNeedleAction[(byte)NeedleActionId.B] = false;
			is4BedNeedleAction[(byte)NeedleActionId.B_Z] = true;
			is4BedNeedleAction[(byte)NeedleActionId.Fa] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ma] = false;
			is4BedNeedleAction[(byte)NeedleActionId.X] = false;
			is4BedNeedleAction[(byte)NeedleActionId.F] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Fle] = false;
			is4BedNeedleAction[(byte)NeedleActionId.E_I] = false;
			is4BedNeedleAction[(byte)NeedleActionId.E_II] = false;
			is4BedNeedleAction[(byte)NeedleActionId.K] = false;
			is4BedNeedleAction[(byte)NeedleActionId.KP] = false;
			is4BedNeedleAction[(byte)NeedleActionId.L] = false;
			is4BedNeedleAction[(byte)NeedleActionId.EqualSymbol] = false;
			is4BedNeedleAction[(byte)NeedleActionId.G] = false;
			is4BedNeedleAction[(byte)NeedleActionId.D] = true;
			is4BedNeedleAction[(byte)NeedleActionId.H] = true;
			is4BedNeedleAction[(byte)NeedleActionId.H_Z] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ha_Z] = false;
			is4BedNeedleAction[(byte)NeedleActionId.A_H] = false;
			is4BedNeedleAction[(byte)NeedleActionId.B_H] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Mg] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ha] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ma_H] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Null] = false;

			is4BedNeedleAction[(byte)NeedleActionId.A_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.B_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Fa_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ma_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.X_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Y_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Xa_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Ya_Vorne] = false;
			is4BedNeedleAction[(byte)NeedleActionId.A_Vorne_Z] = true;
			is4BedNeedleAction[(byte)NeedleActionId.B_Vorne_Z] = true;
			is4BedNeedleAction[(byte)NeedleActionId.Fa_Z_Vorne] = true;
			is4BedNeedleAction[(byte)NeedleActionId.Ma_Vorne_Z] = true;
			is4BedNeedleAction[(byte)NeedleActionId.X_Vorne_Z] = false;
			is4BedNeedleAction[(byte)NeedleActionId.Y_Vorne_Z] = false;

			naTableInitDone = true;
		}
		#endregion
	}
}
