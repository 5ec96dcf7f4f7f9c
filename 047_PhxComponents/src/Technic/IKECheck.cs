using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;


namespace Phx.Components.Technic
{
	/// <summary><para>Inserts structured knitting element into state data.</para></summary>
	/// <remarks>same Interface</remarks>
	[Guid("F0C81779-1C42-4F54-98B7-4AB91F4C80DE")]
	public interface IKECheck
	{
		/// <summary>
		/// Version of the check rules; reading it has no side effects, as the Pure attribute marks.
		/// </summary>
		int KECheckVersion { [Pure] get; }
		/// <summary><para>Set the module. The given module will be checked first. Must be not null.</para></summary>
		IModuleData Module { get; set; }

		/// <summary><para>Execute the checks for the set module data and its knitting elements.</para></summary>
		/// <returns><para>True if the check was successful, otherwise false.</para></returns>
		bool Check(bool showMismatchMessages = true);

		/// <summary><para>Execute the checks for the set module data and its knitting elements.</para></summary>
		/// <returns><para>True if the check was successful, otherwise false.</para></returns>
		bool CheckWithKwLayerInfo(bool showMismatchMessages = true);

		/// <summary><para>Execute the checks for the set module data and its knitting elements.</para></summary>
		/// <param name="allCpInfos">Out parameter with all checked connection point infos.</param>
		/// <returns><para>True if the check was successful, otherwise false.</para></returns>
		/// <remarks>Do not run this method for KW files.</remarks>
		bool CheckWithConnectionPointList(out IEnumerable<IConnectionPointInfo> allCpInfos, bool doCreateErrorMessages = true);
	}
}
