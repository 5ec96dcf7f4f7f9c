using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using JetBrains.Annotations;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for knitting element service
	/// </summary>
	public interface IKnittingElementService
	{
		/// <summary>
		/// Opens view for knitting action.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="knittingActionIdentifierViewModel">The knittingActionIdentifierViewModel to display.</param>
		/// <returns>Returns the IView with the knitting action inside.</returns>
		IDocumentWindowViewModelBase? OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierViewModel knittingActionIdentifierViewModel);

		/// <summary>
		/// Opens view for knitting action.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="knittingActionIdentifierWithInheritanceViewModel">The knittingActionIdentifierWithInheritanceViewModel to display.</param>
		/// <returns>Returns the IView with the knitting action inside.</returns>
		IDocumentWindowViewModelBase? OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierWithInheritanceViewModel knittingActionIdentifierWithInheritanceViewModel);

		/// <summary>
		/// Opens view for knitting action.
		/// </summary>
		/// <param name="patternProjectData">The data of the pattern project.</param>
		/// <param name="knittingActionIdentifierWithInheritanceAndPatternElementViewModel">The knittingActionIdentifierWithInheritanceAndPatternElementViewModel to display.</param>
		/// <returns>Returns the IView with the knitting action inside.</returns>
		IDocumentWindowViewModelBase? OpenViewForKnittingAction(IPatternProjectData patternProjectData, IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel knittingActionIdentifierWithInheritanceAndPatternElementViewModel);


		/// <summary>
		/// Imports the yarn type file.
		/// </summary>
		/// <param name="file">The file name.</param>
		/// <param name="yarnElementCollection">The yarn element collection.</param>
		/// <returns>The yarn type or null.</returns>
		[CanBeNull]
		IYarnTypeData? ImportYarnTypeFile(string file, IYarnElementCollection yarnElementCollection);

		/// <summary>
		/// Imports the yarn texture file.
		/// </summary>
		/// <param name="file">The file name.</param>
		/// <param name="yarnElementCollection">The yarn element collection.</param>
		/// <returns>The yarn texture or null.</returns>
		[CanBeNull]
		IYarnTextureData? ImportYarnTextureFile(string file, IYarnElementCollection yarnElementCollection);

		/// <summary>
		/// Handles the pattern project group drop.
		/// </summary>
		/// <param name="patternProjectGroupDescriptor">The pattern project group descriptor.</param>
		/// <param name="patternProjectData">The pattern project data.</param>
		void HandlePatternProjectGroupDrop(Business.IPatternProjectGroupDescriptor patternProjectGroupDescriptor, IPatternProjectData patternProjectData);

		/// <summary>
		/// Handles the file drop.
		/// </summary>
		/// <param name="files">The files.</param>
		/// <param name="patternProjectData">The pattern project data.</param>
		void HandleFileDrop(string[] files, IPatternProjectData patternProjectData);

		/// <summary>
		/// Determines whether this instance [can handle file drop] the specified file.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <returns><c>true</c> if this instance [can handle file drop] the specified file; otherwise, <c>false</c>.</returns>
		bool CanHandleFileDrop(string file);
	}
}
