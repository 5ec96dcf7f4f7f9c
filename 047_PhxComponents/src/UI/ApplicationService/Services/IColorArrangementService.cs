using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Key16 = Phx.Components.Data.Key16;
using Phx.Components.ViewModelFactory.PatternProject;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for color arrangement service
	/// </summary>
	public interface IColorArrangementService
	{
		/// <summary>
		/// Creates a new color arrangement. Can return null.
		/// </summary>
		/// <param name="fabricType">The fabric type.</param>
		/// <returns>Returns the color arrangement or null.</returns>
		[CanBeNull]
		IColorArrangementData CreateNewColorArrangement(FabricType fabricType);

		/// <summary>
		/// Creates a new local (from library) color arrangement. Can return null.
		/// </summary>
		/// <param name="patternProject">The pattern project.</param>
		/// <param name="fabricType">The fabric type.</param>
		/// <returns>Returns the unique color arrangement or null.</returns>
		[CanBeNull]
		IColorArrangementData CreateNewLocalColorArrangement([NotNull] IPatternProjectData patternProject, FabricType fabricType);

		/// <summary>
		/// Creates a new local color arraengement based on a global color arrangement.
		/// </summary>
		/// <param name="colorArrangementData">The global color arrangement data.</param>
		/// <param name="colorArrangementCollection">The color arrangement collection.</param>
		/// <param name="showPossibleErrorMessage">show error message</param>
		/// <returns>The created local color arrangement or null.</returns>
		[CanBeNull]
		IColorArrangementData? LocalizeColorArrangement([NotNull] IColorArrangementData colorArrangementData, IColorArrangementCollection colorArrangementCollection, bool showPossibleErrorMessage = true);

		/// <summary>
		/// Imports a color arrangement by means of a file.
		/// </summary>
		/// <param name="file">The file name.</param>
		/// <param name="colorArrangementCollection">The color arrangement collection.</param>
		/// <returns>The created color arrangement or null.</returns>
		[CanBeNull]
		IColorArrangementData? ImportColorArrangementElementFile(string file, IColorArrangementCollection colorArrangementCollection);

		/// <summary>
		/// Updates a color arrangement: This method updates all data which depend on this color arrangement.
		///		1. Color arrangement
		///		2. All color arrangement references invariant kind of Positions of all YarnElements
		/// </summary>
		/// <param name="ca">The color arrangement if updated.</param>
		/// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
		/// <returns><c>true</c> if the color arrangement can be found, otherwise <c>false</c>.</returns>
		bool UpdateColorArrangement(IColorArrangementData ca, IPatternProjectDataViewModel patternProjectDataViewModel);

		/// <summary>
		/// Opens view for color arrangement element.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="key">The CAE to display.</param>
		/// <param name="offset">Offset for symbols drawn in views of design editor.</param>
		/// <param name="colorKey">The HookedColorPID key.</param>
		/// <param name="insideShapeSpanIndex">index of the large of shape equipped by arrangement.</param>
		/// <returns>Returns the IView with the CAE inside.</returns>
		IDocumentWindowViewModelBase? OpenViewForColorArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = default(Position<ushort>?), Key16? colorKey = default(Key16?), int insideShapeSpanIndex = -1);

		/// <summary>
		/// Gets the view for color arrangement element (without open).
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="key">The CAE to display.</param>
		/// <param name="offset">Offset for symbols drawn in views of design editor.</param>
		/// <param name="colorKey">The HookedColorPID key.</param>
		/// <param name="insideShapeSpanIndex">index of the large of shape equipped by arrangement.</param>
		/// <returns>OpenRasterViewCaParameter.</returns>
		OpenRasterViewCaParameter GetOpenViewForColorArrangementElement(IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset, Key16? colorKey = default(Key16?), int insideShapeSpanIndex = -1);
	}
}
