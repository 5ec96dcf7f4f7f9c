/*
 * Holds the working state of a carriage direction pass: yarn carrier usage records, flags for
 * searched colors, multi-system color tracking lists keyed by color, the last processed row and
 * per-fabric-piece direction pairs. Initialize resets everything to its starting values and nine
 * fabric-piece slots. The constructor calls it, and CopyTo calls it on the target before filling
 * it, so one state can be snapshotted into another. CopyTo builds new UsedYcInfo,
 * MultiSystemColorInfo and span objects rather than sharing them, but passes the ColorItems array
 * reference along as is.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
	/// <summary>
	/// State at a specific point in the algorithm to determine the carriage direction for a specific fabric piece
	/// </summary>
	public class CarriageDirectionState
	{
		#region Attributes

		public class DataPerFabricPiece
		{
			public int FirstRowIndexOfCurrentVNeck { get; set; }
			/// <summary>
			/// Two slots, each holding one nullable direction per carrier, where null means no
			/// direction is set. The field initializer gives every instance its own arrays, so
			/// CopyTo can write into slots 0 and 1 without allocating.
			/// </summary>
			public (CarriageDirection? directionCarrier1, CarriageDirection? directionCarrier2)[] prevDirections = { (null, null), (null, null) };
			public (CarriageDirection? directionCarrier1, CarriageDirection? directionCarrier2)[] actDirections = { (null, null), (null, null) };
			public List<PhxSpan<int>> supportedInsideShapeSpans;
		}

		public DataPerFabricPiece[] DataPerFabricPieces;

		private readonly List<UsedYcInfo> ycInfos = new List<UsedYcInfo>();
		private readonly Dictionary<ushort, bool> colorsSearched = new Dictionary<ushort, bool>();

		public IList<UsedYcInfo> YcInfos => ycInfos;
		public Dictionary<ushort, bool> ColorsSearched => colorsSearched;
		public Dictionary<ushort, List<MultiSystemColorInfo>> MsInfos { get; } = new Dictionary<ushort, List<MultiSystemColorInfo>>();
		public int LastRowIndexProcessed { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Executed to have just created object with all attributes 
		/// properly initialized as copyTo does not do it
		/// </summary>
		public CarriageDirectionState()
		{
			Initialize();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copy all this instance to dstState
		/// </summary>
		/// <param name="dstState">target instance</param> 
		public void CopyTo(CarriageDirectionState dstState)
		{
			// The target's collections are readonly and can only be cleared, not replaced. Without
			// this reset, reusing a target would append duplicate yarn carrier entries, and
			// Dictionary.Add would throw ArgumentException on keys already present.
			dstState.Initialize();
			dstState.LastRowIndexProcessed = LastRowIndexProcessed;
			foreach (UsedYcInfo hyi in YcInfos)
			{
				// A fresh UsedYcInfo is built from three copied properties, so later changes to
				// the source entry's properties do not show up in the target.
				UsedYcInfo chyi = new UsedYcInfo
				{
					LastUsedRowIndex = hyi.LastUsedRowIndex,
					YcRange = hyi.YcRange,
					LastUsedVisualRowNr = hyi.LastUsedVisualRowNr
				};
				dstState.YcInfos.Add(chyi);
			}
			foreach (var color in ColorsSearched)
				dstState.colorsSearched.Add(color.Key, color.Value);
			foreach (var mslist in MsInfos)
			{
				List<MultiSystemColorInfo> newlist = new List<MultiSystemColorInfo>();
				foreach (MultiSystemColorInfo msi in mslist.Value)
				{
					MultiSystemColorInfo newmsi = new MultiSystemColorInfo
					{
						FirstRowIndex = msi.FirstRowIndex,
						LastRowIndex = msi.LastRowIndex,
						IsEndDefinedByKnitOut = msi.IsEndDefinedByKnitOut,
						LastSingleColorItemWorked = msi.LastSingleColorItemWorked,
						RemainingRowCnt = msi.RemainingRowCnt,
						DockingAmount = msi.DockingAmount,
						IsLastStopInsideShape = msi.IsLastStopInsideShape,
						IsRhythm = msi.IsRhythm,
						ColorItems = msi.ColorItems,
						LastPatternSpanWorked = msi.LastPatternSpanWorked
					};
					newlist.Add(newmsi);
				}
				dstState.MsInfos.Add(mslist.Key, newlist);
			}
			// The array is sized from the source, so the copy keeps the source's slot count rather
			// than the nine set by Initialize.
			dstState.DataPerFabricPieces = new DataPerFabricPiece[DataPerFabricPieces.Length];
			for (int fp = 0; fp < dstState.DataPerFabricPieces.Length; fp++)
			{
				dstState.DataPerFabricPieces[fp] = new DataPerFabricPiece
				{
					FirstRowIndexOfCurrentVNeck = DataPerFabricPieces[fp].FirstRowIndexOfCurrentVNeck,
					supportedInsideShapeSpans = new List<PhxSpan<int>>(DataPerFabricPieces[fp].supportedInsideShapeSpans.Count)
				};
				// The tuples are value types, so each assignment copies the pair of directions.
				dstState.DataPerFabricPieces[fp].prevDirections[0] = DataPerFabricPieces[fp].prevDirections[0];
				dstState.DataPerFabricPieces[fp].prevDirections[1] = DataPerFabricPieces[fp].prevDirections[1];
				dstState.DataPerFabricPieces[fp].actDirections[0] = DataPerFabricPieces[fp].actDirections[0];
				dstState.DataPerFabricPieces[fp].actDirections[1] = DataPerFabricPieces[fp].actDirections[1];
				for (int i = 0; i < DataPerFabricPieces[fp].supportedInsideShapeSpans.Count; i++)
				{
					PhxSpan<int> actSpan = DataPerFabricPieces[fp].supportedInsideShapeSpans[i];
					// A new span is rebuilt from Start and Count, and the list was presized to the
					// source count.
					PhxSpan<int> newSpan = new PhxSpan<int>(actSpan.Start, actSpan.Count);
					dstState.DataPerFabricPieces[fp].supportedInsideShapeSpans.Add(newSpan);
				}
			}
		}

		/// <summary>
		/// Initialize instance to its original state
		/// </summary>
		public void Initialize()
		{
			YcInfos.Clear();
			MsInfos.Clear();
			ColorsSearched.Clear();
			// The value starts at int.MaxValue, above any real row index, as does
			// FirstRowIndexOfCurrentVNeck below.
			LastRowIndexProcessed = int.MaxValue;
			// Every one of the nine slots gets an instance with an empty span list. This keeps
			// CopyTo from reading a null supportedInsideShapeSpans on an initialized source.
			DataPerFabricPieces = new DataPerFabricPiece[9];
			for (int fp = 0; fp < DataPerFabricPieces.Length; fp++)
			{
				DataPerFabricPieces[fp] = new DataPerFabricPiece
				{
					FirstRowIndexOfCurrentVNeck = int.MaxValue,
					supportedInsideShapeSpans = new List<PhxSpan<int>>()
				};
			}
		}

		#endregion

	}
}
