using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece
{
	/// <summary>
	/// A fabric piece repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.FabricPiece.TableItemFabricPieceViewModel .
	/// </summary>
	public interface ITableItemFabricPieceViewModel: ITableItemRefBaseViewModel<ITableItemRefFabricPiece>, IHighlightMouseOverInformation
	{

		/// <summary>
		/// The amount of fabric pieces to be knit at one go.
		/// </summary>
		ushort CountOfPiecesToKnit
		{
			// Knitting several pieces in one go is expressed by this count.
			get;
			set;
		}

		/// <summary>
		/// The solid name of the fabric pieces
		/// </summary>
		string Name
		{
			// The getter never returns null. The setter carries no such rule, so NameValidation
			// and EmptyNameValidation must check what is assigned.
			[NotNull]
			get;
			set;
		}

		/// <summary>
		/// Defines a distance from left to right as a pixel count depending on Grading
		/// </summary>
		ushort DistanceLeftRight
		{
			get;
			set;
		}

		/// <summary>
		/// The key or id of a fill needles action used to create the fill of the shape.
		/// </summary>
		UnionKeKeyOrId FillKnittingElementOrNeedleAction
		{
			// Note that this uses the UnionKeKeyOrId type, while FillPatternElement uses
			// UnionKeyOrId. The two are different types and cannot be swapped.
			get;
			set;
		}

		/// <summary>
		/// The key or id of a fill needles action used to create the fill of the shape.
		/// </summary>
		UnionKeyOrId FillPatternElement
		{
			get;
			set;
		}

		/// <summary>
		/// The gauge of the shape
		/// </summary>
		byte GaugeId
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the shape is to be printed.
		/// </summary>
		bool IsPrintShape
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the shape has its own knit separation
		/// </summary>
		bool IsShapeWithSeparation
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the shape is active
		/// </summary>
		bool IsShowAndUseShape
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the piece has uneven width
		/// </summary>
		bool IsUnevenWidthAvailable
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the piece has uneven width for 1x1
		/// </summary>
		bool IsUnevenFor1x1
		{
			get;
			set;
		}

		/// <summary>
		/// The color to display the fabric piece
		/// </summary>
		[NotNull]
		DataColor ItemColor
		{
			get;
			set;
		}

		/// <summary>
		/// The knitting technology of the shape, front knitting or jacquard knitting
		/// </summary>
		KnittingTechnology KnittingTechnology
		{
			get;
			set;
		}

		/// <summary>
		/// Defines where the linking row is placed
		/// </summary>
		LinkingRowPositionKind LinkingRowPosition
		{
			get;
			set;
		}

		/// <summary>
		/// The length of the row to be linked
		/// </summary>
		Key16 LinkingRowStitchLengthKey
		{
			get;
			set;
		}


		/// <summary>
		/// Additional rows before and after shape
		/// </summary>
		[NotNull]
		IProtectionRowsRef ProtectionRowsRef
		{
			get;
		}

		/// <summary>
		/// Rotation angle relative to center
		/// </summary>
		int RotationAngle
		{
			// A signed int, so negative angles can be expressed.
			get;
			set;
		}


		/// <summary>
		/// The shape kind of the fabric piece.
		/// </summary>
		SingleShapeKind ShapeKind
		{
			get;
			set;
		}

		/// <summary>
		/// Provides positioning according to interior, exterior and special cases
		/// </summary>
		SingleShapePositionAtBody PositionAtBody
		{
			get;
			set;
		}

		/// <summary>
		/// Identifies whether the shape is an edge, full piece etc.
		/// </summary>
		Guid ShapeTypeControlId
		{
			// Identified by Guid, not by a Key16 like the other references on this item.
			get;
			set;
		}

		/// <summary>
		/// The additional data for the start of this shape
		/// </summary>
		[NotNull]
		IStartData StartData
		{
			get;
		}

		/// <summary>
		/// Additional row before body or shape, only effectively in shape with separation
		/// </summary>
		Key16 StitchDensityPatternKey
		{
			// StitchDensityPatternKey is the key behind StitchDensityPatternViewModel, and
			// StitchDensityStartKey is the key behind StitchDensityStartViewModel. Change the key,
			// not the view model.
			get;
			set;
		}

		/// <summary>
		/// Additional row in the shape, only effective in shape with separation
		/// </summary>
		Key16 StitchDensityStartKey
		{
			get;
			set;
		}


		/// <summary>
		/// Allows odd widths of fabric shape
		/// </summary>
		bool IsUnevenNumberedWidth
		{
			get;
			set;
		}

		/// <summary>
		/// The gradingpoint which provides the measurements for vertical sizes
		/// </summary>
		Key16 VerticalReferenceGradingPointKey
		{
			// Key of the grading point that VerticalReferenceGradingPointViewModel resolves.
			get;
			set;
		}

		/// <summary>
		/// The color with which the shape is filled.
		/// </summary>
		Key16 PatternColorKey
		{
			// Key behind PatternColorViewModel.
			get;
			set;
		}


		/// <summary>
		/// The color with which the shape is filled.
		/// </summary>
		ITableItemColorViewModel PatternColorViewModel
		{
			get;
		}

		/// <summary>
		/// The version of stitch information for patterning over width.
		/// </summary>
		ITableItemStitchDensityViewModel StitchDensityPatternViewModel
		{
			get;
		}

		/// <summary>
		/// The version of stitch information for the shapes at rows between the start of knitting and the start of patterning.
		/// </summary>
		ITableItemStitchDensityViewModel StitchDensityStartViewModel
		{
			get;
		}


		/// <summary>
		/// The view model wrapping the key and the identifier of needle action and fill needles action and can be used to edit the data.
		/// </summary>
		[NotNull]
		IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel
		{
			get;
		}


		/// <summary>
		/// The view model wrapping the key of the start item and can be used to edit the data.
		/// </summary>
		IStartDataRefViewModel StartDataRefViewModel
		{
			get;
		}

		/// <summary>
		/// The viewmodel can contain single shapes:
		/// </summary>
		IShapeCollectionViewModel ShapeCollectionViewModel
		{
			get;
		}


		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefFabricPieceProperties>> ItemChanged;


		/// <summary>
		/// Returns already created instances of <see cref="ISingleShapeDataViewModel" /> that are visible at all in the used <see cref="IFabricPieceDataViewModel"/> item.
		///
		/// Performance remark:
		///
		/// The call of this method is a performance gap as it first builds a list with a searching of the entities in a RecordKeySet(search g_comparer.Equals() ).
		/// Second it creates a copy of all items in a HashSet (use hash comparison) to eliminate the double items. After that step it removes all items that are not in the visible list (once again).
		/// Another performance problem is, that it constructs all the instances of this set independent from the occurence on the pattern.
		///
		/// It will be used in some dialogs only to select the shapes and to reduce the risk, that the knitting machine does not knit at this part - select a shape that is not knit  - no fill needles action
		/// knitting job possible.
		/// </summary>
		/// <returns>
		/// The pattern elementes of all recordsets with items belonging to <see cref="IFabricPieceDataViewModel"/> item.
		/// </returns>
		IEnumerable<ISingleShapeDataViewModel> GetSingleShapeViewModels();

		/// <remarks>
		/// Accessible after initializing only.
		/// </remarks>
		IEnumerable<ITableItemGradingPointViewModel> GetGradingPoints();

		/// <remarks>
		/// Accessible after initializing only.
		/// </remarks>
		ITableItemGradingPointViewModel OriginGradingPointViewModel
		{
			get;
		}

		/// <remarks>
		/// Accessible after initializing only.
		/// </remarks>
		ITableItemGradingPointViewModel VerticalReferenceGradingPointViewModel
		{
			get;
		}


		/// <summary>
		/// Validates the uniqueness of the name property to deny the create of a item with equally solid name of an existing item.
		/// </summary>
		Validator NameValidation
		{
			// NameValidation rejects duplicate names. EmptyNameValidation, below, rejects empty
			// ones. Both are needed to fully check a name.
			get;
		}

		/// <summary>
		/// Validates whether the name property is not empty
		/// </summary>
		Validator EmptyNameValidation
		{
			get;
		}


		/// <summary>
		/// The owning repository of this item.
		/// </summary>
		ITableFabricPieceViewModel TableFabricPieceViewModel
		{
			get;
		}

		string Description
		{
			get;
			set;
		}

	/// <remarks>
	/// Accessible after initializing only.
	/// </remarks>
	ISingleShapeDataViewModel GetSingleShapeViewModel(IShapeSizeDataViewModel shapeSizeDataViewModel);
	}

}
