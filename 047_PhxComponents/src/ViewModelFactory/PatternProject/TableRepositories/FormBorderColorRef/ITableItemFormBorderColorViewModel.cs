using System;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Components.Data.PatternData;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef
{
	/// <summary>
	/// A color of the shape forms border repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.FormBorderColor.TableItemFormBorderColorViewModel .
	/// </summary>
	public interface ITableItemFormBorderColorViewModel: ITableItemRefBaseViewModel<ITableItemRefFormBorderColor>, IHighlightMouseOverInformation, IIndicatorViewModel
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
		/// The direction of a single shape that is surrounded by surface edge lines.
		/// </summary>
		DirectionType Direction
		{
			get;
			set;
		}

		/// <summary>
		/// The value of the <see cref="Direction"/> property with additional information for display.
		/// </summary>
		IDirectionTypeItemViewModel DirectionTypeItemViewModel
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
		/// The key of the border fade out needle action or the needle action itself. Depending on the direction the <see cref="IControlDataRef.Key">control id</see> of
		/// fadeout alignment might be set as long it has not been changed.
		/// </summary>
		UnionKeKeyOrId FadeoutKnittingElementKeyOrId
		{
			// Changing Direction may set this to the fadeout alignment control id, but only while
			// the user has not changed it.
			get;
			set;
		}

		/// <summary>
		/// The key of the pattern element that is the content of the shape or substracts of the content for non closed shapes. Note that the maximum permitted
		/// amount of key elements is limited to 64.
		/// </summary>
		UnionKeyOrId FadeoutPatternElementKeyOrId
		{
			// Only up to 64 key elements are permitted.
			get;
			set;
		}

		/// <summary>
		/// This "property" according to the viewmodel notation style guidelines is mainly for implementing the viewmodel logic of combined editing
		/// <see cref="FadeoutKnittingElementKeyOrId"/> and <see cref="FadeoutPatternElementKeyOrId"/> properties.
		///
		/// The tuple value of instance of this class can be used as information carrier for defining an instance of another instance of this class:
		/// Except <see cref="TableItemRefFormBorderColorProperties.ItemMenuData"/> all properties can be copied to another instance.
		///
		/// Except the properties <see cref="DataAttributeResult.RecordKey"/> and <see cref="ITableKeyName.Name"/>. All other properties are cloned
		/// in the other instance.
		/// </summary>
		(UnionKeKeyOrId FadeoutKnittingElementKeyOrId, UnionKeyOrId FadeoutPatternElementKeyOrId) FadeoutTupleForCopyPaste
		{
			// Sets both fadeout keys as one value, so a copy-and-paste between items moves them
			// together. The record key, name and ItemMenuData are not carried over.
			get;
			set;
		}


		/// <summary>
		/// The jacquard counterpart of FadeoutKnittingElementKeyOrId. It is edited through
		/// FadeoutJacquardKnittingActionIdentifierViewModel.
		/// </summary>
		UnionKeKeyOrId FadeoutJacquardKnittingElementKeyOrId
		{
			get;
			set;
		}


		/// <summary>
		/// The width of the jacquard knit. Valid value only if shape kind is <see cref="Data.PatternData.Tables.SingleShapeKind.JACQUARD_INVERT"/>
		/// or <see cref="Data.PatternData.Tables.SingleShapeKind.JACQUARD"/>.
		/// </summary>
		ushort FadeoutJacquardWidth
		{
			// Meaningful only for the JACQUARD and JACQUARD_INVERT shape kinds. For any other kind
			// the value carries no meaning.
			get;
			set;
		}


		/// <summary>
		/// The view model wrapping the key and the identifier of the knission element and - (optionally) the stitch length - and can be used to edit the data.
		/// </summary>
		IKnittingActionIdentifierViewModel FadeoutKeKnittingActionIdentifierViewModel
		{
			get;
		}


		/// <summary>
		/// The view model wrapping the key and the identifier of the jacquard knission element and - (optionally) the stitch length - and can be used to edit the data.
		/// </summary>
		IKnittingActionIdentifierViewModel FadeoutJacquardKnittingActionIdentifierViewModel
		{
			get;
		}


		/// <summary>
		/// The key of the stitch length item (knitting length) to be used with front bed.
		/// </summary>
		Key16 StitchLengthKeyFront
		{
			get;
			set;
		}

		/// <summary>
		/// The key of the stitch length item (knitting length) to be used with rear bed.
		/// </summary>
		Key16 StitchLengthKeyRear
		{
			get;
			set;
		}


		/// <summary>
		/// The control id of the form of piece. The default one is the name of the used shape in the ppl template and is the key of the default record of the tableform repository.
		/// </summary>
		Key16 FormPieceKey
		{
			// Key of an item in the form piece repository. The default is the key of that
			// repository's default record.
			get;
			set;
		}


		/// <summary>
		/// The position index of the entity
		/// </summary>
		int Index
		{
			// Position of this item within the table.
			get;
			set;
		}

		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefFormBorderColorProperties>> ItemChanged;

	}
}
