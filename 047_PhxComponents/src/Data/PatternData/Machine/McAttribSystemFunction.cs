/*
 * Turns the machine database's lists of system function names into combinations of SysFunction
 * values. CheckSysFktKomb then tests whether a requested set of functions fits within one of those
 * combinations. Combinations are filled once by the constructor or appended by CopyTo, and Load
 * and Save do nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
	internal class McAttribSystemFunction : IMcAttribSystemFunction
	{

		#region Data

		/// <summary>
		/// Each inner list is one combination, kept in the database's order.
		/// </summary>
		private readonly List<List<SysFunction>> sysFuncCombinations = new List<List<SysFunction>>();

		#endregion Data

		#region public propreties

		/// <summary>
		/// Default Constructor for Deserialisation
		/// </summary>
		public McAttribSystemFunction()
		{

		}

		public McAttribSystemFunction(JsonMcDbReader jsonMcDb)
		{
			// Every database entry produces one combination, even when all of its names are
			// dropped and the list ends up empty.
			foreach (var item in jsonMcDb.Stollmachine.SystemFunctions.SystemFunctions)
			{
				var sysFuncComb = new List<SysFunction>();
				foreach (var sysFunc in item)
				{
					switch (sysFunc)
					{
						case "Tuck":
							sysFuncComb.Add(SysFunction.Tuck);
							break;
						case "GiveToFront":
							sysFuncComb.Add(SysFunction.GiveToFrontNeedleBed);
							break;
						case "GiveToRear":
							sysFuncComb.Add(SysFunction.GiveToBackNeedleBed);
							break;
						case "GiveToAdditionalFront":
							sysFuncComb.Add(SysFunction.GiveToAdditionalFrontNeedleBed);
							break;
						case "GiveToAdditionalRear":
							sysFuncComb.Add(SysFunction.GiveToAdditionalBackNeedleBed);
							break;
						// The database spelling "ShortStich" must match exactly, because string
						// switch cases compare case-sensitively.
						case "ShortStich":
							sysFuncComb.Add(SysFunction.ShortStich);
							break;
						case "Stitch":
							sysFuncComb.Add(SysFunction.Stitch);
							break;
						case "GiveFromAdditionalFront":
							sysFuncComb.Add(SysFunction.GiveFromAdditionalFrontNeedleBed);
							break;
						case "GiveFromAdditionalBack":
							sysFuncComb.Add(SysFunction.GiveFromAdditionalBackNeedleBed);
							break;
						case "GiveSplit":
							sysFuncComb.Add(SysFunction.GiveSplitt);
							break;
						case "LoopSinking":
							sysFuncComb.Add(SysFunction.LoopSinking);
							break;
						case "ShortTuck":
							sysFuncComb.Add(SysFunction.ShortTuck);
							break;
						case "NonLoopSunkenTuck":
							sysFuncComb.Add(SysFunction.NonLoopSunkenTuck);
							break;
						case "DividedCam":
							sysFuncComb.Add(SysFunction.DividedCam);
							break;
						case "InlayThreadSlaving":
							sysFuncComb.Add(SysFunction.InlayThreadSlaving);
							break;
						case "NonLoopSunkenStitch":
							sysFuncComb.Add(SysFunction.NonLoopSunkenStitch);
							break;
						// This case and the next three are discarded without a trace. For example,
						// Stitch, Tuck and ReceiveFromFront yield Stitch and Tuck.
						case "InvalidSystemFunction":
							//All other functions are not supported by Phx
							break;
						case "ReceiveFromFront":
							//All other functions are not supported by Phx
							break;
						case "ReceiveFromRear":
							//All other functions are not supported by Phx
							break;
						case "TakeSplit_OnlyInGuiValid":
							//All other functions are not supported by Phx
							break;
						// Any unrecognised name is kept as InvalidSystemFunction, unlike the four
						// discarded names above.
						default:
							sysFuncComb.Add(SysFunction.InvalidSystemFunction);
							break;
					}
				}
				sysFuncCombinations.Add(sysFuncComb);
			}
		}

		/// <summary>
		/// Exposes the internal lists directly, seen as read-only enumerables.
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IEnumerable<SysFunction>> SysFuncCombinations
		{
			get { return sysFuncCombinations; }
		}

		/// <summary>
		/// Returns true if one database combination contains every requested function. For example,
		/// Stitch and Tuck fit a combination of Stitch, Tuck and GiveToFront. An empty request
		/// returns true if any combination exists, and false if none exists.
		/// </summary>
		public bool CheckSysFktKomb(System.Collections.ObjectModel.ReadOnlyCollection<SysFunction> sysFuncComb)
		{
			foreach (var sysFuncFromDB in sysFuncCombinations)
			{
				if (sysFuncComb.All(sf => sysFuncFromDB.Contains(sf)))
					return true;
			}

			return false;
		}

		public void CopyTo(IMcAttribSystemFunction destination)
		{
			if (destination == null)
				return;

			// The destination must be a McAttribSystemFunction. Combinations are appended without
			// clearing, so a non-empty destination accumulates entries.
			var systemFunction = (McAttribSystemFunction)destination;

			foreach (var combination in this.sysFuncCombinations)
			{
				// Each combination is copied into a new list, so the two objects share no inner
				// lists.
				var combinations = new List<SysFunction>();
				combination.ForEach(e => { combinations.Add(e); });
				systemFunction.sysFuncCombinations.Add(combinations);
			}
		}

		#endregion public propreties

		#region Serialization
		public bool Load(YElement node)
		{
			return true;
		}

		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			return null;
		}

		#endregion Serialization
	}
}
