using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef
{
	/// <summary>
	/// A shape marks repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.FormMarks.TableItemFormMarksViewModel .
	/// </summary>
	public interface ITableItemFormMarksViewModel: ITableItemRefBaseViewModel<ITableItemRefFormMarks>, IHighlightMouseOverInformation, IIndicatorViewModel
	{

		/// <summary>
		/// The color with which the shape is filled.
		/// </summary>
		[NotNull]
		DataColor ItemColor
		{
			get;
			set;
		}

		/// <summary>
		/// The view model for the single pattern selected to be showed in the current dialog.
		/// </summary>
		ISinglePatternDataViewModel SinglePatternDataViewModel
		{
			get;
		}


		/// <summary>
		/// The key of the needle action element <see cref="ITableItemRefNeedleActionRef"/> or the key of a knitting element <see cref="ITableItemRefKnittingElement"/>.
		/// </summary>
		UnionKeKeyOrId KnittingElement
		{
			// Note that this uses the UnionKeKeyOrId type, while PatternElement uses UnionKeyOrId.
			// The two are different types and cannot be swapped.
			get;
			set;
		}

		/// <summary>
		/// The key of an item of the repository pattern elements <see cref="ITableItemRefPatternElement"/> element or the identifier <see cref="Order.PatternData.RasterDesign.RasterDesignData.ColorIndex"/>.
		/// </summary>
		UnionKeyOrId PatternElement
		{
			get;
			set;
		}


		/// <summary>
		/// This "property" according to the viewmodel notation style guidelines is mainly for implementing the viewmodel logic of combined editing
		/// <see cref="KnittingElement"/> and <see cref="PatternElement"/>.
		///
		/// The tuple value of instance of this class can be used as information carrier for defining an instance of another instance of this class:
		/// Except <see cref="TableItemRefFormMarksProperties.ItemMenuData"/> all properties can be copied to another instance.
		///
		/// Except the properties <see cref="DataAttributeResult.RecordKey"/> and <see cref="ITableKeyName.Name"/>. All other properties are cloned
		/// in the other instance.
		/// </summary>
		(UnionKeKeyOrId KnittingElement, UnionKeyOrId PatternElement) ContentTupleForCopyPaste
		{
			// Sets KnittingElement and PatternElement as one value, so copy-and-paste keeps them
			// consistent. The record key, name and ItemMenuData are not copied.
			get;
			set;
		}


		/// <summary>
		/// Defines where the on which side the shape mark will be displayed.
		/// </summary>
		ShapeSideAnchor Anchor
		{
			get;
			set;
		}

		/// <summary>
		/// The position index of the entity
		/// </summary>
		int Index
		{
			get;
			set;
		}


		/// <summary>
		/// The value of the property <see cref="Anchor"/> as a collection of instances of the data protocol type <see cref="IShapeMarkAlignmentItemViewModel"/>.
		/// </summary>
		IEnumerable<IShapeMarkAlignmentItemViewModel> ShapeSideAnchorItems
		{
			// Read-only. It presents Anchor as selectable items; it is changed by setting Anchor.
			get;
		}

		/// <summary>
		/// Shift in X direction
		/// </summary>
		short OffsetX
		{
			// OffsetX and OffsetY are signed, so a shift can go in either direction.
			get;
			set;
		}

		/// <summary>
		/// Shift in Y direction
		/// </summary>
		short OffsetY
		{
			get;
			set;
		}

		/// <summary>
		/// Depth effect, unimplemented feature
		/// </summary>
		ushort ZIndex
		{
			// ZIndex is described as an unimplemented feature, so setting it may have no visible
			// effect.
			get;
			set;
		}


		/// <summary>
		/// The view model wrapping the key and the identifier and (optionally) the stitch length - of the needle action element (knission element) and can be used to edit the data.
		/// </summary>
		IKnittingActionIdentifierViewModel KnittingElementKnittingActionIdentifierViewModel
		{
			get;
		}


		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefFormMarksProperties>> ItemChanged;

	}

}
