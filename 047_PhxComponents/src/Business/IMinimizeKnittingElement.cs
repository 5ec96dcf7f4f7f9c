/*
 * Declares operations for minimized start knitting elements. MinimizeStart and
 * MinimizeStartForUpdate take a project, a full-size start module and range mark keys. They return
 * a bool and hand the minimized, localized module back through an out parameter. Two further calls
 * prepare start data against a module collection before assignment and locate the large start
 * element through a project view model.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.Business
{
	/// <summary>
	/// Handles minimized knitting element. A minizmized knitting element can have one yarn, module and one range in it.
	/// </summary>
	[Guid("2D731E6F-7B78-48B5-9617-C0CB8EF47CF6")]
	public interface IMinimizeKnittingElement
	{
		/// <summary>
		/// The result exists only as the out module; the update variant shares the same signature.
		/// </summary>
		bool MinimizeStart([NotNull] IPatternProjectData patternProject, [NotNull] IModuleData fullsizeStart, [NotNull] Key16[] startRowRangeMarkKeys, out IModuleData minimizedAndLocalizedModuleData);
		bool MinimizeStartForUpdate([NotNull] IPatternProjectData patternProject, [NotNull] IModuleData fullsizeStart, [NotNull] Key16[] startRowRangeMarkKeys, out IModuleData minimizedAndLocalizedModuleData);
		
		/// <summary>
		/// Works on a module collection instead of a whole project.
		/// </summary>
		void MinimizeStartBeforeAssign([NotNull] IStartData newStartData, [NotNull] IModuleCollection moduleCollection);
		void FindAndSetLargeStartKnittingElement([NotNull] IPatternProjectDataViewModel patternProjectDataViewModel, [NotNull] IStartData startData);
	}
}
