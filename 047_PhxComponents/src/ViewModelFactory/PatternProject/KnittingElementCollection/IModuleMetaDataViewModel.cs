/*
 * Declares the binding contract for one module's metadata as a repository-bound view model: text
 * fields, attribute flags, thumbnail, fabric type, variant and modification history, plus a
 * Changed event that carries ModuleMetaDataProperties. Most flags can be read and written, but
 * IsKw, IsDalranixDbStart, IsValid and the thumbnail and fabric-type members are get-only, so
 * callers cannot assign them through this interface.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

public interface IModuleMetaDataViewModel: IRepositoryBindingBase
{
	/// <summary>
	/// The JetBrains [NotNull] annotation here and on the later string, array and object members
	/// marks them as contractually non-null for callers.
	/// </summary>
	[NotNull]
	string Description { get; set; }

	[NotNull]
	string FilePath { get; set; }

	bool HasConnections { get; set; }

	bool IsAttribCombineCastOffAndTransfer { get; set; }

	bool IsAttribKwNoMoveOverLayers { get; set; }

	bool IsAttribKwTransferLayerSeparation { get; set; }

	bool IsAttribTransfer1x1 { get; set; }

	bool IsAttribTransferSurrounding { get; set; }

	bool IsConnectionPointsHandledTogether { get; set; }

	bool IsFirmware { get; set; }

	bool IsKw { get; }

	bool IsRepetition { get; set; }

	bool IsDalranixDbStart { get; }

	bool IsValid { get; }

	[NotNull]
	IModificationHistoryItem[] ModificationHistory { get; }

	[NotNull]
	string Name { get; set; }

	[NotNull]
	IThumbnail Thumbnail { get; }

	IThumbnailViewModel ThumbnailViewModel { get; }

	long Variant { get; set; }

	/// <summary>
	/// The new modifier hides a DataColor member inherited from a base interface, so calls made
	/// through this interface bind to this declaration and its NotNull contract.
	/// </summary>
	[NotNull]
	new DataColor DataColor { get; set; }
	
	FormFlags ActiveFormFlags { get; set; }

	ModuleRegionKind ActiveRegionKind { get; set; }

	event EventHandler<EventArgs<ModuleMetaDataProperties>>? Changed;

	FabricType FabricType { get; }

	IFabricTypeItemViewModel FabricTypeItemViewModel { get; }

	/// <summary>
	/// True if toggle file path is called (all occurrences if the same file path are toggled)
	/// </summary>
	bool IsFromDb { get; set; }

	/// <summary>
	/// True if the version ist out-of-date
	/// </summary>
	bool IsOutOfDate { get; set; }
}
