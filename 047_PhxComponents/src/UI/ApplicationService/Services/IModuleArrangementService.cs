using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject;
using Key16 = Phx.Components.Data.Key16;
using JetBrains.Annotations;
using Phx.Components.Data;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for the module arrangement service
	/// </summary>
	public interface IModuleArrangementService
	{
		/// <summary>
		/// Creates a new module arrangement. Can return null.
		/// </summary>
		/// <param name="fabricType">The fabric type.</param>
		/// <returns>Returns the module arrangement or null.</returns>
		[CanBeNull]
		IModuleArrangementData CreateNewModuleArrangement(FabricType fabricType);

		/// <summary>
		/// Creates a new local (from library) module arrangement. Can return null.
		/// </summary>
		/// <param name="patternProject">The pattern project.</param>
		/// <param name="fabricType">The fabric type.</param>
		/// <returns>Returns the unique module arrangement or null.</returns>
		[CanBeNull]
		IModuleArrangementData CreateNewLocalModuleArrangement([NotNull] IPatternProjectData patternProject, FabricType fabricType);

		/// <summary>
		/// Imports a module arrangement by means of a file.
		/// </summary>
		/// <param name="file">The file name.</param>
		/// <param name="moduleArrangementCollection">The module arrangement collection.</param>
		/// <returns>The created module arrangement or null.</returns>
		[CanBeNull]
		IModuleArrangementData? ImportModuleArrangementFile(string file, IModuleArrangementCollection moduleArrangementCollection);

		/// <summary>
		/// Updates a module arrangement: This method updates all data which depend on this module arrangement.
		///		1. Module arrangement
		///		2. All module arrangement references invariant kind of Positions of all modules
		/// </summary>
		/// <param name="ma">The module arrangement.</param>
		/// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
		/// <returns><c>true</c> if the module arrangement can be found, otherwise <c>false</c>.</returns>
		bool UpdateModuleArrangement(IModuleArrangementData ma, IPatternProjectDataViewModel patternProjectDataViewModel);

		/// <summary>
		/// Opens view for module arrangement element.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="key">The MAE to display.</param>
		/// <param name="offset">Offset for symbols drawn in views of design editor.</param>
		/// <returns>Returns the IView with the module arrangement element inside.</returns>
		IDocumentWindowViewModelBase? OpenViewForModuleArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = default(Position<ushort>?));

		/// <summary>
		/// Creates a new local module arraengement based on a global module arrangement.
		/// </summary>
		/// <param name="moduleArrangementData">The global module arrangement data.</param>
		/// <param name="moduleArrangementCollection">The module arrangement collection.</param>
		/// <param name="showPossibleErrorMessage">show error message</param>
		/// <returns>The created local module arrangement or null.</returns>
		[CanBeNull]
		IModuleArrangementData? LocalizeModuleArrangement([NotNull] IModuleArrangementData moduleArrangementData, IModuleArrangementCollection moduleArrangementCollection, bool showPossibleErrorMessage = true);
	}
}
