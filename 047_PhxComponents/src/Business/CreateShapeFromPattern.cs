/*
 * Turns the fabric pieces of a pattern into temporary single shapes, and from those builds either
 * new raster elements or lists of border ranges to exchange when the border settings of a raster
 * form are updated. GetBorderDataUpdateRanges stores the update filter, the update parameter and
 * the update list in fields. It then builds a shape-creation parameter from the grading defaults
 * and runs CreateShapeForUpdate. Each resulting single shape becomes a RasterElementExchangeData,
 * and afterwards the temporary shape size and its fabric pieces are removed. UpdateBorderData
 * reads the fields that method stored, so it depends on GetBorderDataUpdateRanges having run
 * first. The nested types hold the steps, borders and form symbols collected from the pattern.
 */
namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Grading;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;

	/// <summary>
	///   This is a basic implementation of the <see cref="ICreateShapeFromPattern" />interface.
	/// </summary>
	internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
	{
		/// <summary>
		/// Column mode used by UpdateBorderData and passed on to raster creation. Any non-zero
		/// value doubles x positions and change widths, and turns on the right-facing offset.
		/// </summary>
		private RasterFormMode _rasterFormMode;

		/// <summary>
		///   this array defines which elements and fillings are affected by the increase or
		///   decrease of stitch table entries in case of adding ke after the last data for the next gg.
		///   Only if ke elements are START-Elements the array field has to be set to true.
		/// </summary>
		private static bool[] _startKe =
			{
			    false, true,  false, false, true,  false, true,  false, true,  false,  //  1- 10
			    false, false, true,  false, true,  true,  false, true,  false, true, // 11- 20
			    true,  false, false, false, false, false, false, false, false, false,  // 21- 30
			    false, false, false, false, false, false, false, false, false, false,  // 31- 40
			    false, false, false, false, false, false, false, false, false, false,  // 41- 50
			    false, false, false, false, false, false, false, false, false, false,  // 51- 60
			    false, false, false, false, false, true,  true,  false, true,  false,  // 61- 70
			    false, false, false, true,  false, false, false, false, false, false,  // 71- 80
			    false, false, false, false, false, false, false, false, false, false,  // 81- 90
			    false, false, true,  true,  true,  false, false, false, false, false,  // 91-100

			    false, false, true,  true,  false, false, false, false, false, false,  //101-110
			    true,  true,  false, true,  true,  false, false, false, false, false,  //111-120
			    false, false, true,  true,  false, false, false, false, false, false,  //121-130
			    true,  true,  true,  true,  false, false, false, false, false, false,  //131-140
			    false, false, false, false, false, false, false, false, false, false,  //141-150
			};

		private ShapeInfoType[] _shapeInfoArray;
		private int _enlargedWidth;
		private int _enlargedHeight;
		private IStateDataBase _stateData;
		private byte[] _fabricPieceArray;
		private List<FabricPieceStepping> _fabricPieceSteppingList;
		private ShapeInfoType[] _usedShapeElementTypes;
		private List<FormSymbolData>[] _formSymbols;
		private List<PhxSpan<int>>[] _insideShapeSpanArray;
		private List<BorderData>[] _borderDataArray;
		private bool _isNotDefaultFadeOutWidth;
		private bool _isNotDefaultFadeOutKe;
		private bool _isNotDefaultFadeOutPe;
		private bool _isNotDefaultNarrowingWidth;
		private bool _isNotDefaultNarrowingKe;
		private bool _isNotDefaultNarrowingLook;
		private bool _isNotDefaultWideningWidth;
		private bool _isNotDefaultWideningKe;
		private bool _isNotDefaultMultiStepNarrowingOverlapWidth;
		private bool _isNotDefaultMultiStepNarrowingKe;
		private bool _isNotDefaultMultiStepNarrowingLook;
		private bool _isNotDefaultMultiStepWideningKe;
		private bool _isNotDefaultBindOffKe;
		private bool _isNotDefaultBindOffAtTheEndKe;
		private bool _isNotDefaultStitchLengthBorderWidthFront;
		private bool _isNotDefaultStitchLengthBorderWidthRear;
		private bool _isNotDefaultStitchLengthBorderKeyFront;
		private bool _isNotDefaultStitchLengthBorderKeyRear;

		//the following data are needed for created rasterforms to be updated.
		private ICreateShapeFromPatternParameter _parameter;
		/// <summary>
		/// Filled by the shape creation run. Each entry is turned into one exchange result by
		/// GetBorderDataUpdateRanges.
		/// </summary>
		private List<SingleShapeCreationData> _singleShapeList;
		private List<FormMarkKeyData> _formMarkKeyList;
		/// <summary>
		/// This list and the two fields below are set at the start of GetBorderDataUpdateRanges and
		/// read later by UpdateBorderData. That is why the order of calls matters.
		/// </summary>
		private List<RasterformUpdateTypes> _borderColorDataToUpdate;
		private RasterformUpdateFilter _rasterFormUpdateFilter;
		private RasterformUpdateParameter _rasterFormUpdateParameter;
		private IShapeSizeDataViewModel _shapeSizeVm;
		private const string TempSizeName = "#TemporaryDebugSize";
		/// <summary>
		/// Recreated on each GetBorderDataUpdateRanges call, so keys gathered by an earlier call do
		/// not carry over.
		/// </summary>
		private HashSet<ushort> _usedKnittingElementKeys;
		/// <summary>
		/// Receives the fade out pattern element keys of borders whose fade out width
		/// UpdateBorderData actually changes.
		/// </summary>
		private HashSet<ushort> _usedPatternElementKeys;
		private CreationType _creationType;
		private bool _overlappingKwFabricPieces;

		//Form for which creation could not be continued because no filling for a shape element was found, key is shape type number
		private int _insideFormNotFound;

		/// <summary>
		/// Looked up by border key in the fade out branch of UpdateBorderData. It must be set
		/// before that branch runs for a border with a non-empty key.
		/// </summary>
		private ITableFormBorderColorViewModel _formBorderTable;

		/// <summary>
		/// the ShapeElement types that are used for size and shape elements in patterns
		/// this list contains all types from ShapeElement anorexic to hem shaping
		/// </summary>
		private HashSet<int> _shapeElementDependentSeparationHashSet;

		/// <summary>
		/// Gets the border data update ranges.
		/// </summary>
		/// <param name="updateFilter">The update filter.</param>
		/// <param name="updateParameter">The update parameter.</param>
		/// <returns></returns>
		public List<RasterElementExchangeData> GetBorderDataUpdateRanges(RasterformUpdateFilter updateFilter, RasterformUpdateParameter updateParameter)
		{
			// This may be null; it is replaced by an empty list further down before anything reads
			// it.
			this._borderColorDataToUpdate = updateParameter.RasterformUpdateTypeList;
			this._rasterFormUpdateFilter = updateFilter;
			this._rasterFormUpdateParameter = updateParameter;
			this._usedKnittingElementKeys = new HashSet<ushort>();
			this._usedPatternElementKeys = new HashSet<ushort>();

			// The pattern project into which new raster elements are created when a shape is
			// turned into a raster form.
			var patternProject = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData;
			var rasterElementExchangeDataList = new List<RasterElementExchangeData>();
			var defaultShapeLineValues = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;

			// Shape input, the narrowing limit (4, bind off) and the widening limit (1, multi-step
			// widening) are fixed here. Every other value comes from the grading defaults.
			this._parameter = new CreateShapeFromPatternParameter
			{
				ShapeInputType = ShapeInputType.Steps,
				IsRespectExistingShapeSymbols = true,
				NarrowingLimitCount = 4,
				NarrowingLimitType = ShapeLineFunctionType.BindOff,
				NarrowingLook = defaultShapeLineValues.NarrowingShapeNarrowingLook,
				NarrowingUnionKeKeyOrId = defaultShapeLineValues.NarrowingFillingUnionKeyOrId,
				NarrowingWidth = defaultShapeLineValues.NarrowingWidth,
				MultiStepNarrowingLook = defaultShapeLineValues.MultiStepNarrowingShapeNarrowingLook,
				MultiStepNarrowingOverlapWidth = defaultShapeLineValues.MultiStepNarrowingShapeOverlapWidthNarrowing,
				MultiStepNarrowingUnionKeKeyOrId = defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId,
				WideningLimitType = ShapeLineFunctionType.MultiStepWidening,
				WideningLimitCount = 1,
				WideningWidth = defaultShapeLineValues.WideningWidth,
				WideningUnionKeKeyOrId = defaultShapeLineValues.WideningFillingUnionKeyOrId,
				MultiStepWideningUnionKeKeyOrId = defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId,
				BindOffUnionKeKeyOrId = defaultShapeLineValues.BindOffKnittingElement,
				IsBindOffAtTheEnd = false,
				FadeOutWidth = defaultShapeLineValues.FadeOutWidth,
				FadeOutUnionKeKeyOrId = defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId
			};

			// Only the narrowing, widening, multi-step narrowing, multi-step widening and bind off
			// defaults are recorded as used, and only when they hold a key rather than an id.
			if (defaultShapeLineValues.NarrowingFillingUnionKeyOrId.IsKey)
			{
				this._usedKnittingElementKeys.Add(defaultShapeLineValues.NarrowingFillingUnionKeyOrId.Key.Key);
			}

			if (defaultShapeLineValues.WideningFillingUnionKeyOrId.IsKey)
			{
				this._usedKnittingElementKeys.Add(defaultShapeLineValues.WideningFillingUnionKeyOrId.Key.Key);
			}

			if (defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.IsKey)
			{
				this._usedKnittingElementKeys.Add(defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.Key.Key);
			}

			if (defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.IsKey)
			{
				this._usedKnittingElementKeys.Add(defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.Key.Key);
			}

			if (defaultShapeLineValues.BindOffKnittingElement.IsKey)
			{
				this._usedKnittingElementKeys.Add(defaultShapeLineValues.BindOffKnittingElement.Key.Key);
			}

			// The list starts empty, so whatever it holds after the next call was added during
			// this run.
			this._singleShapeList = new List<SingleShapeCreationData>();

			if (this._borderColorDataToUpdate == null)
			{
				this._borderColorDataToUpdate = new List<RasterformUpdateTypes>();
			}

			// A non-empty update list means an existing raster form is being updated. An empty
			// list means a temporary raster form is built.
			this._creationType = this._borderColorDataToUpdate.Count > 0 ? CreationType.UpdateRasterForm : CreationType.CreateTemporaryRasterForm;

			this.CreateShapeForUpdate();

			// With no shapes, only the temporary shape size is removed, if one exists, and an
			// empty list is returned.
			if (this._singleShapeList.Count == 0)
			{
				if (this._shapeSizeVm != null)
				{
					this._shapingBusiness.ShapeSizeBusiness.RemoveShapeSize(this._shapeSizeVm);
				}

				return rasterElementExchangeDataList;
			}

			foreach (var singleShape in this._singleShapeList)
			{
				// In update mode a shape with no exchange ranges contributes nothing. In the other
				// mode every shape yields a result.
				if (this._creationType != CreationType.UpdateRasterForm || singleShape.BorderDateExchangeRanges.Count != 0)
				{
					// When the update concerns knitting elements, look, overlapping widths or
					// stepping direction, only the ranges and the mode are returned and no raster
					// element is built.
					if (this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingKnittingElement) || this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningKnittingElement) || this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.BindOffKnittingElement) ||
					    this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingLook) || this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingOverlappingWidth) || this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningOverlappingWidth) ||
					    this._borderColorDataToUpdate.Contains(RasterformUpdateTypes.SteppingDirectionForNarrowingOrWidening))
					{                          
						rasterElementExchangeDataList.Add(new RasterElementExchangeData { BorderDataExchangeRangeList = singleShape.BorderDateExchangeRanges, Mode = singleShape.RasterFormMode });
					}
					else
					{
						// For other updates a new raster element is built from the single shape,
						// named after its fabric piece, and positioned by an offset.
						var rasterElement = patternProject.PatternElementCollection.CreatePatternElement();

						DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateRasterform(singleShape.SingleShape, rasterElement, patternProject, rasterElement.TableFormBorderColor, rasterElement.TableFormMarks, (Key16)1, (uint)this._rasterFormMode != 0, singleShape.RasterFormMode);

						rasterElement.MetaData.Name = singleShape.SingleShape.TableItemFabricPiece.Name;

						// Without a form info center the fix point is the empty position.
						var fixPoint = rasterElement.FormInfoCenter?.FixPoint ?? Position<int>.Empty;
						var widthL2 = (int)singleShape.RasterFormMode != 0 ? 2 : 1;
						// The shape's x is doubled in a non-zero mode before it is subtracted. For
						// example, fix point x 30, PositionX 10 and a non-zero mode give 30 − 20 =
						// 10.
						var positionOffsetX = fixPoint.X - singleShape.PositionX * widthL2;
						// The y offset is the negated shape position. In L1 mode the L1 position
						// is used instead.
						var positionOffsetY = singleShape.RasterFormMode == RasterFormMode.L1
							? -singleShape.PositionYL1
							: -singleShape.PositionY;

						rasterElementExchangeDataList.Add(new RasterElementExchangeData
						{
							RasterElement = rasterElement,
							BorderDataExchangeRangeList = singleShape.BorderDateExchangeRanges,
							PositionOffset = new Position<int>(positionOffsetX, positionOffsetY),
							Mode = singleShape.RasterFormMode
						});
					}
				}
			}

			// Removes the helper entries added for this run, so the project keeps no temporary
			// shape size.
			if (this._shapeSizeVm != null)
			{
				//remove all added VMs
				foreach (var singleShape in this._shapeSizeVm.SingleShapeCollection.ToList())
				{
					this._shapingBusiness.FabricPieceBusiness.RemoveFabricPiece(singleShape.FabricPieceViewModel);
				}

				this._shapingBusiness.ShapeSizeBusiness.RemoveShapeSize(this._shapeSizeVm);
			}

			return rasterElementExchangeDataList;
		}

		/// <summary>
		/// Returns either the original border data or a changed copy, and appends one exchange
		/// range for each width it changes. Which widths are checked depends on the update types
		/// stored by GetBorderDataUpdateRanges.
		/// </summary>
		private BorderData UpdateBorderData(BorderData originBorderData, Position<int> borderPosition, List<BorderDataExchangeRange> borderDataExchangeRanges)
		{
			var doubleWidthOnFront = (int)this._rasterFormMode == 0 && false /* other version: this.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.CMS */ ? 2 : 1;
			// In a non-zero mode each column counts double, so positions and change widths are
			// multiplied by 2.
			var widthL2 = (int)this._rasterFormMode != 0 ? 2 : 1;
			// A border facing left is shifted one column to the right in a non-zero mode. With x
			// 7, a non-zero mode and ToRight false, the range starts at 7 × 2 + 1 = 15.
			var toRightOffset = originBorderData.ToRight || (int) this._rasterFormMode == 0 ? 0 : 1;

			// The border is left unchanged when neither a new width nor a delta is given, or when
			// a set filter on border key, direction or form piece does not match. Passing this
			// check means that whenever NewFunctionWidth is absent, DeltaWidth has a value.
			if (!this._rasterFormUpdateParameter.NewFunctionWidth.HasValue && !this._rasterFormUpdateParameter.DeltaWidth.HasValue || (this._rasterFormUpdateFilter.BorderColorKey.HasValue && this._rasterFormUpdateFilter.BorderColorKey.Value.Key != originBorderData.BorderKey.Key || this._rasterFormUpdateFilter.BorderColorDirection.HasValue && this._rasterFormUpdateFilter.BorderColorDirection.Value == DirectionType.Right != originBorderData.ToRight ||
			    this._rasterFormUpdateFilter.CurrentFormPieceKey.HasValue && this._rasterFormUpdateFilter.CurrentFormPieceKey.Value.Key != this.SinglePatternDataViewModel.TableFormBorderColorViewModel.DataTable[originBorderData.BorderKey].FormPieceKey.Key))
			{
				return originBorderData;
			}

			// BorderData is a struct, so this copy is independent and the original stays untouched
			// for the caller.
			var borderData = new BorderData
			{
				BorderKey = originBorderData.BorderKey,
				FadeOutWidth = originBorderData.FadeOutWidth,
				XPosition = originBorderData.XPosition,
				ToRight = originBorderData.ToRight,
				FrontStitchLengthWidth = originBorderData.FrontStitchLengthWidth,
				RearStitchLengthWidth = originBorderData.RearStitchLengthWidth
			};

			// Each requested update type is applied in list order. Types without a case here leave
			// the copy as it is.
			foreach (var type in this._borderColorDataToUpdate)
			{
				switch ((type))
				{
					case RasterformUpdateTypes.FadeOutWidth:
						
						// A width that already equals the requested new value is skipped without
						// adding a range.
						if (this._rasterFormUpdateParameter.NewFunctionWidth.HasValue && originBorderData.FadeOutWidth == this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
						{
							break; //value already set
						}

						// With a current-width filter set, only borders whose width matches it are
						// changed.
						if (!this._rasterFormUpdateFilter.CurrentFunctionWidth.HasValue || this._rasterFormUpdateFilter.CurrentFunctionWidth.Value * doubleWidthOnFront == originBorderData.FadeOutWidth)
						{
							// Either the new width replaces the old one, or the delta is added and
							// the result is clamped at 0. For example, width 5 with delta −8 gives
							// Math.Max(0, −3) = 0.
							var newFadeOutWidth = this._rasterFormUpdateParameter.NewFunctionWidth.HasValue
								? (ushort)(this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
								: (ushort)Math.Max(0, originBorderData.FadeOutWidth + this._rasterFormUpdateParameter.DeltaWidth.Value * doubleWidthOnFront);

							// The range covers the wider of the old and new widths. Old 5 and new
							// 0 in a non-zero mode give 5 × 2 = 10 columns.
							borderDataExchangeRanges.Add(new BorderDataExchangeRange
							{
								BorderPosition = new Position<int>(borderPosition.X * widthL2 + toRightOffset, borderPosition.Y),
								ChangeWidth = Math.Max(originBorderData.FadeOutWidth, newFadeOutWidth) * widthL2,
								ToRight = originBorderData.ToRight
							});

							borderData.FadeOutWidth = newFadeOutWidth;
	
						// Only after the width has changed is the border's fade out pattern
						// element recorded as used. Ids and key 0 are not recorded.
						if (originBorderData.BorderKey.Key != Key16.Empty.Key)
						{
							var borderRow = this._formBorderTable.DataTable[originBorderData.BorderKey];

							if (!borderRow.FadeoutPatternElementKeyOrId.IsEmpty)
							{
								if (borderRow.FadeoutPatternElementKeyOrId.IsKey)
								{
									if (borderRow.FadeoutPatternElementKeyOrId.Key.Key != 0)
									{
										this._usedPatternElementKeys.Add(borderRow.FadeoutPatternElementKeyOrId.Key.Key);
									}
								}
							}
						}
					}
		
						break;
					case RasterformUpdateTypes.BorderStitchLengthFrontWidth:
						if (this._rasterFormUpdateParameter.NewFunctionWidth.HasValue && originBorderData.FrontStitchLengthWidth == this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
						{
							break; //value already set
						}

						if (!this._rasterFormUpdateFilter.CurrentFunctionWidth.HasValue || this._rasterFormUpdateFilter.CurrentFunctionWidth.Value * doubleWidthOnFront == originBorderData.FrontStitchLengthWidth)
						{
							var newFrontStitchLengthWidth = this._rasterFormUpdateParameter.NewFunctionWidth.HasValue
								? (ushort)(this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
								: (ushort)Math.Max(0, originBorderData.FrontStitchLengthWidth + this._rasterFormUpdateParameter.DeltaWidth.Value * doubleWidthOnFront);

							borderDataExchangeRanges.Add(new BorderDataExchangeRange
							{
								BorderPosition = new Position<int>(borderPosition.X * widthL2 + toRightOffset, borderPosition.Y),
								ChangeWidth = Math.Max(originBorderData.FrontStitchLengthWidth, newFrontStitchLengthWidth) * widthL2,
								ToRight = originBorderData.ToRight
							});

							borderData.FrontStitchLengthWidth = newFrontStitchLengthWidth;
						}

						break;
					case RasterformUpdateTypes.BorderStitchLengthRearWidth:
						if (this._rasterFormUpdateParameter.NewFunctionWidth.HasValue && originBorderData.RearStitchLengthWidth == this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
						{
							break; //value already set
						}

						if (!this._rasterFormUpdateFilter.CurrentFunctionWidth.HasValue || this._rasterFormUpdateFilter.CurrentFunctionWidth.Value * doubleWidthOnFront == originBorderData.RearStitchLengthWidth)
						{
							var newRearStitchLengthWidth = this._rasterFormUpdateParameter.NewFunctionWidth.HasValue
								? (ushort)(this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
								: (ushort)Math.Max(0, originBorderData.RearStitchLengthWidth + this._rasterFormUpdateParameter.DeltaWidth.Value * doubleWidthOnFront);

							borderDataExchangeRanges.Add(new BorderDataExchangeRange
							{
								BorderPosition = new Position<int>(borderPosition.X * widthL2 + toRightOffset, borderPosition.Y),
								ChangeWidth = Math.Max(originBorderData.RearStitchLengthWidth, newRearStitchLengthWidth) * widthL2,
								ToRight = originBorderData.ToRight
							});

							borderData.RearStitchLengthWidth = newRearStitchLengthWidth;
						}

						break;
					case RasterformUpdateTypes.BorderStitchLengthFrontAndRearWidth:
						// Skipped only when both the front and the rear width already equal the
						// new value.
						if ((this._rasterFormUpdateParameter.NewFunctionWidth.HasValue && originBorderData.FrontStitchLengthWidth == this._rasterFormUpdateParameter.NewFunctionWidth * doubleWidthOnFront && originBorderData.RearStitchLengthWidth == this._rasterFormUpdateParameter.NewFunctionWidth * doubleWidthOnFront))
						{
							break;//value already set
						}

						// With a filter set, the front and rear widths must both match the current
						// width.
						if (!this._rasterFormUpdateFilter.CurrentFunctionWidth.HasValue || this._rasterFormUpdateFilter.CurrentFunctionWidth.Value * doubleWidthOnFront == originBorderData.FrontStitchLengthWidth && this._rasterFormUpdateFilter.CurrentFunctionWidth.Value * doubleWidthOnFront == originBorderData.RearStitchLengthWidth)
						{
							var newFrontStitchLengthWidth = this._rasterFormUpdateParameter.NewFunctionWidth.HasValue
								? (ushort)(this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
								: (ushort)Math.Max(0, originBorderData.FrontStitchLengthWidth + this._rasterFormUpdateParameter.DeltaWidth.Value * doubleWidthOnFront);

							var newRearStitchLengthWidth = this._rasterFormUpdateParameter.NewFunctionWidth.HasValue
								? (ushort)(this._rasterFormUpdateParameter.NewFunctionWidth.Value * doubleWidthOnFront)
								: (ushort)Math.Max(0, originBorderData.RearStitchLengthWidth + this._rasterFormUpdateParameter.DeltaWidth.Value * doubleWidthOnFront);

							// The change covers the widest of the old and new front and rear
							// widths. For example, front 4 and rear 6 with delta 2 become 6 and 8,
							// so the range is 8 columns wide, doubled in a non-zero mode.
							var newWidth = Math.Max(newFrontStitchLengthWidth, newRearStitchLengthWidth);
							var oldWidth = Math.Max(originBorderData.FrontStitchLengthWidth, originBorderData.RearStitchLengthWidth);

							borderDataExchangeRanges.Add(new BorderDataExchangeRange
							{
								BorderPosition = new Position<int>(borderPosition.X * widthL2 + toRightOffset, borderPosition.Y),
								ChangeWidth = Math.Max(oldWidth, newWidth) * widthL2,
								ToRight = originBorderData.ToRight
							});

							borderData.FrontStitchLengthWidth = newFrontStitchLengthWidth;
							borderData.RearStitchLengthWidth = newRearStitchLengthWidth;
						}

						break;
				}
			}

			return borderData;
		}

	}
}

namespace Phx.Components.Business
{
	using System.Collections.Generic;
	using System.Windows;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Infrastructure;

	/// <summary>
	/// The main piece's members the other pieces use (declared in no file; written from their use):
	/// the shaping business it creates shapes with, the multi step calculation, the messages it
	/// collects, and the data it collects from a pattern.
	/// </summary>
	internal partial class CreateShapeFromPattern
	{
		/// <summary>
		/// Used to remove the temporary shape size and its fabric pieces after a run.
		/// </summary>
		private readonly IShapingLineShape _shapingBusiness = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

		private readonly ICalculateMultiSteppings _calculateMultiSteppings = DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();

		private readonly List<IEvidenceMessageData> _evidenceMessages = new();

		/// <summary>
		/// Form piece types collected per form piece key.
		/// </summary>
		private readonly Dictionary<Key16, KwFormPieceType> _formPieceTypes = new();

		/// <summary>
		/// What a run of the shape creation does.
		/// </summary>
		private enum CreationType
		{
			CreateShape,
			AddMissingShapeSymbols,
			CheckRasterForm,
			CreateSingleShapePart,
			/// <summary>
			/// Chosen when GetBorderDataUpdateRanges gets an empty update list.
			/// </summary>
			CreateTemporaryRasterForm,
			SubmitOnlyShapeGeometry,
			/// <summary>
			/// Chosen when the update list is not empty. In this mode shapes without exchange
			/// ranges are skipped.
			/// </summary>
			UpdateRasterForm,
		}

		/// <summary>
		/// The form symbol data of a border, as read from the raster form at one column.
		/// </summary>
		private class FormSymbolData
		{
			public int XPosition;
			public ushort FunctionWidth;
			public bool IsUnderlying;
			public KeKey16 KeKey;
			public ModuleTypes KeType;
			public byte OverlapWidth;
			public ShapeSteppingDirection SteppingDirection;

			public FormSymbolData()
			{
			}

			/// <summary>
			/// Fills every field in one call. The parameterless constructor leaves them at their
			/// defaults.
			/// </summary>
			public FormSymbolData(KeKey16 keKey, ShapeSteppingDirection steppingDirection, ushort functionWidth, bool isUnderlying, ModuleTypes keType, byte overlapWidth, int xPosition)
			{
				KeKey = keKey;
				SteppingDirection = steppingDirection;
				FunctionWidth = functionWidth;
				IsUnderlying = isUnderlying;
				KeType = keType;
				OverlapWidth = overlapWidth;
				XPosition = xPosition;
			}
		}

		/// <summary>
		/// The border of a step: its border colour key and side, and the fade out and stitch length
		/// widths there.
		/// </summary>
		private struct BorderData
		{
			/// <summary>
			/// Border colour key. An empty key skips the fade out element lookup in
			/// UpdateBorderData.
			/// </summary>
			public Key16 BorderKey;
			public bool ToRight;
			/// <summary>
			/// Widths as stored in the border, compared against the update's current and new
			/// widths.
			/// </summary>
			public ushort FadeOutWidth;
			public ushort FrontStitchLengthWidth;
			public ushort RearStitchLengthWidth;
			public int XPosition;
		}

		/// <summary>
		/// One step of a shape line (stitches across and rows up) with its border and form symbols.
		/// </summary>
		private class StepWithFormData
		{
			public int StepX;
			public int StepY;
			public ushort SteppingFactor;
			public int MultiStepWidth;
			public BorderData BorderData;
			public List<FormSymbolData> FormSymbolDataList;
		}

		/// <summary>
		/// A main shape line made of steps: its first step and the sub lines, with its curve and
		/// stepping settings.
		/// </summary>
		private class MainLineSteps
		{
			public StepWithFormData StepWithFormData;
			public List<StepWithFormData> SubLines;
			public ShapeCurveType CurveType;
			public bool IsAutoType;
			public int MinStepHeight;
			public int MinStepHeightEnd;
			public int StepWidth;
			public SteppingHeight SteppingHeightKind;
		}

		/// <summary>
		/// An inner shape element found in a fabric piece: its kind, anchor and the steps of its halves.
		/// </summary>
		private class ShapeElementSteps
		{
			public ShapeElementType ShapeElementType;
			public Position<int> AnchorPosition;
			public List<MainLineSteps> LeftElementFormDataSteps;
			public List<MainLineSteps> RightElementFormDataSteps;
		}

		/// <summary>
		/// A fabric piece found in the pattern: its anchor, size, start, form piece and the steps of
		/// its halves and inner elements.
		/// </summary>
		private class FabricPieceStepping
		{
			public int FabricPieceNumber;
			public Key16 FormPieceKey;
			public KwFormPieceType FormPieceType;
			public KwLayer KwLayer;
			public int AnchorPositionX;
			public int AnchorPositionY;
			public int AnchorPositionYL1;
			public int FabricPieceHeight;
			public int DoublingWidthLeft;
			public int DoublingWidthRight;
			public KeKey16 StartKeKey;
			public Int32Rect StartRectangle;
			public List<MainLineSteps> LeftFormDataSteps;
			public List<MainLineSteps> RightFormDataSteps;
			public List<ShapeElementSteps> ShapeElementStepList;
			public List<BorderDataExchangeRange> BorderDataExchangeRangeList;
		}

		/// <summary>
		/// A single shape made from a fabric piece, where it lies and the form piece it rasterizes to.
		/// </summary>
		private class SingleShapeCreationData
		{
			/// <summary>
			/// The shape handed to raster creation. Its fabric piece name becomes the raster
			/// element name.
			/// </summary>
			public ISingleShapeData SingleShape;
			public Key16 FormPieceKey;
			/// <summary>
			/// These positions are turned into the raster element's position offset. PositionYL1 is
			/// used only in L1 mode.
			/// </summary>
			public int PositionX;
			public int PositionY;
			public int PositionYL1;
			public RasterFormMode RasterFormMode;
			/// <summary>
			/// The border ranges returned with this shape. In update mode, an empty list means the
			/// shape is skipped.
			/// </summary>
			public List<BorderDataExchangeRange> BorderDateExchangeRanges;
		}

		/// <summary>
		/// A form mark found in the pattern and the fabric piece it lies in.
		/// </summary>
		private struct FormMarkKeyData
		{
			/// <summary>
			/// A form mark key, where it was found in the pattern, and the number of its fabric
			/// piece.
			/// </summary>
			public Key16 FormMarkKey;
			public Position<int> PatternPosition;
			public int FabricPieceNumber;
		}
	}
}
