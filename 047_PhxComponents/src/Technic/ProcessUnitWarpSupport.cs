/*
 * Moves warp yarn carriers to their warp position by inserting float-kick knitting elements into
 * rows. Start runs only when the machine supports one of the three autarc warp carrier types and
 * the configuration does not use swinging carriers for warp. It then hands the row range 0 to
 * NrOfRows - 1 to the inherited Start. GetPositioningData turns a carrier's recorded direction and
 * MoveTo from stateDict into a needle range and travel direction. InsertKnittingElement writes
 * that range into a row as a float-kick element plus carriage direction, knitting system and yarn
 * carrier entries, and the element is loaded once and cached in keFloatKick.
 */
namespace Phx.Components.Technic
{
	using System.Collections.Generic;
	using System.Linq;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Machine;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Infrastructure;

	public class ProcessUnitWarpSupport : ProcessUnitTechnicBase, IProcessUnitWarpSupport
	{
		#region Constructors

		public ProcessUnitWarpSupport()
		{
		}

		#endregion

		#region Fields

		private readonly Dictionary<Key16, int> sizeOfYc = new Dictionary<Key16, int>();
		private readonly IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();

		/// <summary>
		/// Per-carrier state keyed by carrier key; GetPositioningData reads each entry's current
		/// direction and MoveTo.
		/// </summary>
		private Dictionary<Key16, YcStateContainer> stateDict;
		private IProcessUnitOverrunCalculator overrunCalculator;
		private IYarnCarrierCommonFunctions yarnCarrierCommonFunctions;
		private IProcessUnitSharedMethods sharedMethods;
		private IModuleData keFloatKick;

		#endregion

		/// <summary>
		/// The unit is identified by the name of the WSU evidence message kind.
		/// </summary>
		public override string UnitAbbreviation => EvidenceMessageKind.WSU.ToString();

		public override void Start()
		{
			if (
				!MachineData.Attrib.SupportedYc.PossibleYcTypes.Any(
					ycItem => ycItem.YcType == YcType.AutarcWarp1Inch || ycItem.YcType == YcType.AutarcWarp2Inch || ycItem.YcType == YcType.AutarcWarpHole))
			{
				return;
			}

			// Do not move warp carriers, when swinging carriers used.
			if (Configuration.IsWarpUsingSwinging)
			{
				return;
			}

			Start(0, this.State.NrOfRows - 1);
		}

		/// <summary>
		/// Returns null when the carrier has no state entry or already sits where the rotation
		/// needs it. Example: with rotation left to right and a carrier last moving left to right
		/// with MoveTo 10 and warp position 20, the float runs rightward over needles 11..19. With
		/// MoveTo 19, no branch matches and null is returned.
		/// </summary>
		private YcPositioningData GetPositioningData(Key16 ycToMove, int warpPosition, bool isRotationLeftToRight)
		{
			if (!stateDict.TryGetValue(ycToMove, out var container))
			{
				return null;
			}

			// In both rotations, rightward floats start at MoveTo + 1 for carriers last moving
			// left to right and at MoveTo for those moving right to left. Leftward floats end at
			// MoveTo or MoveTo - 1 respectively.
			YcPositioningData kickData = null;
			if (isRotationLeftToRight)
			{
				if (container.current.LeftToRight)
				{
					if (container.current.MoveTo < warpPosition - 1)
					{
						kickData = new YcPositioningData { leftToRight = true, floatFrom = container.current.MoveTo + 1, floatTo = warpPosition - 1 };
					}
					else if (container.current.MoveTo >= warpPosition)
					{
						kickData = new YcPositioningData { leftToRight = false, floatFrom = warpPosition, floatTo = container.current.MoveTo };
					}
				}
				else if (container.current.MoveTo < warpPosition)
				{
					kickData = new YcPositioningData { leftToRight = true, floatFrom = container.current.MoveTo, floatTo = warpPosition - 1 };
				}
				else if (container.current.MoveTo > warpPosition)
				{
					kickData = new YcPositioningData { leftToRight = false, floatFrom = warpPosition, floatTo = container.current.MoveTo - 1 };
				}
			}
			else
			{
				if (container.current.LeftToRight)
				{
					if (container.current.MoveTo < warpPosition)
					{
						kickData = new YcPositioningData { leftToRight = true, floatFrom = container.current.MoveTo + 1, floatTo = warpPosition };
					}
					else if (container.current.MoveTo > warpPosition)
					{
						kickData = new YcPositioningData { leftToRight = false, floatFrom = warpPosition + 1, floatTo = container.current.MoveTo };
					}
				}
				else
				{
					if (container.current.MoveTo <= warpPosition)
					{
						kickData = new YcPositioningData { leftToRight = true, floatFrom = container.current.MoveTo, floatTo = warpPosition };
					}
					else if (container.current.MoveTo > warpPosition + 1)
					{
						kickData = new YcPositioningData { leftToRight = false, floatFrom = warpPosition + 1, floatTo = container.current.MoveTo - 1 };
					}
				}
			}

			return kickData;
		}

		/// <summary>
		/// Does nothing if the float-kick element cannot be loaded. kickData must be a non-null
		/// result of GetPositioningData. Its inclusive range sets both the element width and the
		/// carrier's needle span, so floatFrom 11 and floatTo 19 give a width of 9 starting at
		/// needle 11.
		/// </summary>
		private void InsertKnittingElement(IRowData rowToChange, Key16 ycToMove, YcPositioningData kickData)
		{
			// Ensure KE to is loaded
			if (!LoadAndLocalizeKe())
			{
				return;
			}

			// Create position coordinates
			var posInBand = new Position<int>(0, 1);
			var posInFabric = new Position<int>(kickData.floatFrom, rowToChange.RowIndex);

			// Add KE
			keInsert.Color = ycToMove;
			keInsert.YCColor = ycToMove;
			keInsert.IsRelativeRacking = true;
			keInsert.IsTechnicMode = true;
			keInsert.InsertTo(keFloatKick.StateData, this.State, posInBand, posInFabric, 1, kickData.floatTo - kickData.floatFrom + 1, NeedleDataKind.All, false, false, EdgingType.Exact, false);

			// 1. Change carriage direction for current line
			var directions = rowToChange.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
			directions.SetCarriageDirectionInstruction(kickData.leftToRight ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft);
			rowToChange.Set(ControlDataKind.CarriageDirection, directions);

			// 2. Disable YC switching next row
			var knittingSystem = rowToChange.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
			knittingSystem.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.NoStitch);
			rowToChange.Set(ControlDataKind.KnittingSystem, knittingSystem);

			// 3. Move YC to proper position in current line
			var ycs = rowToChange.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
			var yc = ycs.CreateYc();
			yc.YcColorKey = ycToMove;
			yc.UsedYcPlatingColorKey = Key16.Empty;
			yc.UsedDesignColorKey = ycToMove;
			yc.UsedYcDefinitionColorKey = ycToMove;
			// Needle positions are cast to ushort, so the float range must be non-negative to keep
			// its value.
			yc.ColorPosLeftNeedle = (ushort)kickData.floatFrom;
			yc.ColorPosRightNeedle = (ushort)kickData.floatTo;
			ycs.Add(yc);
			rowToChange.Set(ControlDataKind.Ycs, ycs);

			// Refreshes the not-moved yarn carrier data for this row once the new carrier entry is
			// in place.
			yarnCarrierCommonFunctions.UpdateNotMovedYarnCarriers(rowToChange.RowIndex, true);
		}

		/// <summary>
		/// Loads the element by its fixed Guid only on first use. A negative ValidOfVersion marks
		/// an unusable load and makes the method return false.
		/// </summary>
		private bool LoadAndLocalizeKe()
		{
			if (keFloatKick == null)
			{
				keFloatKick = sharedMethods.LoadAndLocalizeKe(new System.Guid("abe61eac-3bac-4dc7-8992-8c9a43ae7882"));
				if (keFloatKick.MetaData.ValidOfVersion < 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Holds the float range and direction for one carrier move. floatFrom and floatTo are
		/// inclusive needle indices, and -1 means unset.
		/// </summary>
		public class YcPositioningData
		{
			#region Constructors

			public YcPositioningData()
			{
				this.floatFrom = -1;
				this.floatTo = -1;
				this.leftToRight = false;
			}

			#endregion

			#region Fields

			public int floatFrom;

			public int floatTo;

			public bool leftToRight;

			#endregion
		}
	}
}
