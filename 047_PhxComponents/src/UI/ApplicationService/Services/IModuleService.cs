using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject;
using Key16 = Phx.Components.Data.Key16;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for the module service
	/// </summary>
	public interface IModuleService
	{
		/// <summary>
		/// Creates a new module. Can return null.
		/// </summary>
		/// <param name="type">The module type.</param>
		/// <param name="fabricType">The type of the fabric.</param>
		/// <param name="knittingTechnology">The knitting technology.</param>
		/// <returns>Returns the module or null.</returns>
		[CanBeNull]
		IModuleData CreateNewModule(ModuleTypes type, FabricType fabricType, KnittingTechnology knittingTechnology);

		/// <summary>
		/// Creates a new local (from library) module. Can return null.
		/// </summary>
		/// <param name="patternProject">The pattern project.</param>
		/// <param name="type">The module type.</param>
		/// <param name="fabricType">The type of the fabric.</param>
		/// <param name="knittingTechnology">The knitting technology.</param>
		/// <returns>Returns the unique module or null.</returns>
		[CanBeNull]
		IModuleData CreateNewLocalModule([NotNull] IPatternProjectData patternProject, ModuleTypes type, FabricType fabricType, KnittingTechnology knittingTechnology);

		/// <summary>
		/// Updates a module: This method updates all data which depend on this module.
		///		1. Module
		///		2. All module references of all ModuleAreas
		///		3. All references in PatternElements
		/// </summary>
		/// <param name="moduleData">The module.</param>
		/// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
		/// <returns><c>true</c> if module could be found.</returns>
		bool UpdateModule(IModuleData moduleData, IPatternProjectDataViewModel patternProjectDataViewModel);

		/// <summary>
		/// Updates a module: This method updates all data which depend on this module.
		///		1. Module
		///		2. All module references of all ModuleAreas
		///		3. All references in PatternElements
		/// </summary>
		/// <param name="moduleData">The module.</param>
		/// <param name="patternProjectData">The pattern project data.</param>
		/// <returns><c>true</c> if module could be found.</returns>
		bool UpdateModule(IModuleData moduleData, IPatternProjectData patternProjectData);

		/// <summary>
		/// Opens view for module.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="unFlaggedKey">The module unFlaggedKey to display.</param>
		/// <param name="zoomValue">The desired zoomValue of the module</param>
		/// <param name="filter">The filter: display ModuleAreas</param>
		/// <param name="doOpenWithFilterOption">Open the view with filter option</param>
		/// <returns>Returns the IView with the module inside.</returns>
		/// <param name="offset">The offset.</param>
		IDocumentWindowViewModelBase? OpenViewForModule(IPatternProjectData patternProjectData, Key16 unFlaggedKey, [CanBeNull] double? zoomValue = default(double?), [CanBeNull] KnittingElementFilterOptions? filter = null, bool doOpenWithFilterOption = false, Position<ushort>? offset = default(Position<ushort>?));

		/// <summary>
		/// Gets the module view parameter.
		/// </summary>
		/// <param name="patternProjectData">The pattern project data.</param>
		/// <param name="unFlaggedKey">The unFlaggedKey.</param>
		/// <param name="zoomValue">The zoom value.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="doOpenWithFilterOption">if set to <c>true</c> [do open with filter option].</param>
		/// <param name="offset">The offset.</param>
		/// <returns>OpenRasterViewKnittingElementParameter.</returns>
		OpenRasterViewKnittingElementParameter GetOpenRasterViewModuleViewParameter(IPatternProjectData patternProjectData, Key16 unFlaggedKey, double? zoomValue = default(double?), [CanBeNull] KnittingElementFilterOptions? filter = null, bool doOpenWithFilterOption = false, Position<ushort>? offset = default(Position<ushort>?));

		/// <summary>
		/// Creates a new local module from a global module.
		/// </summary>
		/// <param name="module">The global module.</param>
		/// <param name="moduleCollection">The module collection.</param>
		/// <param name="showPossibleErrorMessage">show error message</param>
		/// <returns>The created local module or null.</returns>
		[CanBeNull]
		IModuleData? LocalizeModule(IModuleData module, IModuleCollection moduleCollection, bool showPossibleErrorMessage = true);

		/// <summary>
		/// Imports a module by means of a file.
		/// </summary>
		/// <param name="file">The file name.</param>
		/// <param name="moduleCollection">The module collection.</param>
		/// <returns>The created module or null.</returns>
		[CanBeNull]
		IModuleData ImportModuleFile(string file, IModuleCollection moduleCollection);
	}
}
