/*
 * Groups the shared enumerations and plain value structs of the GA_Processor view as nested types
 * of GA_Types, so other code names them as GA_Types.NeedleAction and so on; beyond
 * RackingDifferenz's text form and RowInfo's empty-value factory they hold data only.
 */
#region Using Directives

using System.Drawing.Imaging;
using System.Windows.Forms;

#endregion

namespace Phx.Components.UI.Views.GA_Processor
{
	public class GA_Types
	{
		/// <summary>
		/// Stored as a byte; members after NA_Nichts count up by one, so NA_NumNAs ends at 15 and
		/// equals the number of actions before it.
		/// </summary>
		public enum NeedleAction : byte
		{
			NA_Nichts = 0,
			NA_Masche,
			NA_Maschekurz,
			NA_Fang,
			NA_FangKurz,
			NA_GebenNachHinten,
			NA_GebenNachVorne,
			NA_GebenSplitNachHinten,
			NA_GebenSplitNachVorne,
			NA_Abwerfen,
			NA_Kullieren,
			NA_GebenAufZusatzHinten,
			NA_GebenAufZusatzVorne,
			NA_Abwerfen_OhneAuflösen,
			NA_Float,
			NA_NumNAs,
		}

		/// <summary>
		/// Apart from RC_Undefiniert the values are separate bits (1, 2, 4, 8), so they can be
		/// combined with bitwise OR; without a Flags attribute a combination such as 6 prints as a
		/// plain number.
		/// </summary>
		public enum RackingKind
		{
			RC_Undefiniert = 0,
			RC_Unmoeglich = 1,
			RC_Normal = 2,
			RC_Halb = 4,
			RC_Umhaengen = 8,
		}

		public enum RackingDifferenzListe
		{
			RC_V_H = 0,
			RC_V_HV = 1,
			RC_V_HH = 2,
			RC_V_HL = 3,
			RC_V_HR = 4,

			/// <summary>
			/// Takes the value 5, the count of entries above it.
			/// </summary>
			RC_Num_RCs,
		}

		public enum CarriageDirection
		{
			CD_ToTheLeft = 0,
			CD_ToTheRight,
			CD_Unknown,
		};

		public enum NeedleBed
		{
			NB_Front = 0,
			NB_Rear,
			NB_AuxFront,
			NB_AuxRear,
		};

		public enum FloatEndingKind : short
		{
			Ending_LeftLoopBase = 0,
			Ending_RightLoopBase,
			Ending_LeftTuckTop,
			Ending_RightTuckTop,
		};

		public struct FdfInfo
		{
			public readonly int DesignColorIndex;
			public readonly int YcColorFront;
			public readonly int YcColorRear;
			public readonly int DesignRgbColor;
			public readonly int Schiene;
			public readonly bool ConnectInsideRow;

			/// <summary>
			/// Parameter order differs from field order: designColorIndex comes fifth, after
			/// schiene, so positional calls must follow this list rather than the field layout.
			/// </summary>
			public FdfInfo(int ycColorFront, int ycColorRear, int designRgbColor, int schiene, int designColorIndex,
				bool connectInsideRow)
			{
				YcColorFront = ycColorFront;
				YcColorRear = ycColorRear;
				DesignRgbColor = designRgbColor;
				Schiene = schiene;
				DesignColorIndex = designColorIndex;
				ConnectInsideRow = connectInsideRow;
			}
		}

		public struct FdfMovement
		{
			public int FdfIndex;

			public int FromCol;

			public int ToCol;

			public int LinkerÜberFahrweg;

			public int RechterÜberFahrweg;

			public int FdfAction;

			public FdfMovement(int fdfIndex, int fromCol, int toCol, int linkerÜberFahrweg, int rechterÜberFahrweg,
				int fdfAction)
			{
				FdfIndex = fdfIndex;
				FromCol = fromCol;
				ToCol = toCol;
				LinkerÜberFahrweg = linkerÜberFahrweg;
				RechterÜberFahrweg = rechterÜberFahrweg;
				FdfAction = fdfAction;
			}
		}

		public struct RackingDifferenz
		{
			public int Amount;

			public RackingKind Kind;

			public RackingDifferenz(int amount, RackingKind kind)
			{
				Amount = amount;
				Kind = kind;
			}

			/// <summary>
			/// Prints the kind name, a space, then the amount, e.g. RC_Normal with 3 gives
			/// "RC_Normal 3".
			/// </summary>
			public override string ToString()
			{
				return Kind + " " + Amount;
			}
		}

		public struct RowInfo
		{
			public RackingDifferenz[] RackDiff;

			public NeedleAction[][] NAs;

			public bool[] IsMg;

			public ushort[][] MLs;

			public FdfMovement[] FdfMovement;

			public ushort[][] FDFIndexes;

			public ushort[][] DesignColors;

			public ushort[] VisualRow;

			public CarriageDirection CD;

			public int NumFdfMovements;

			public bool Contains4Bed;

			/// <summary>
			/// Assigns every field because a struct local must be fully assigned before it is
			/// returned; all arrays stay null, so callers must allocate them before indexing, and
			/// CD falls back to CD_ToTheLeft.
			/// </summary>
			public static RowInfo EmptyRowInfo()
			{
				RowInfo ri;
				ri.RackDiff = null;
				ri.NAs = null;
				ri.MLs = null;
				ri.CD = CarriageDirection.CD_ToTheLeft;
				ri.IsMg = null;
				ri.FdfMovement = null;
				ri.NumFdfMovements = 0;
				ri.FDFIndexes = null;
				ri.DesignColors = null;
				ri.VisualRow = null;
				ri.Contains4Bed = false;
				return ri;
			}
		}

	};
}
