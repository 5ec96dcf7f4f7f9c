/*
 * Writes the grading data and the edge shape lines of fabric piece 52 into a shape collection, all
 * tied to one shape size whose id is made the selected size first. The single method fills the
 * tables in a fixed order: one measurement, one formula that reads it, two dimensioning items over
 * grading points, four grading points mirrored in pairs, and last the shape lines anchored on
 * those points. Every table write goes through AddOrSet. The shapes part either builds piece 52
 * from scratch or adds the same four lines to a piece 52 that is already there.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// <see cref="IGksTemplateSetter"/> for implementing the grading data and
	///	the edge shape lines of fabric piece 52.
	/// </summary>
	[Guid("df4e421f-e6cf-4002-9ffd-46ff4eb84682")]
	public sealed class GksTemplateSetter90 : IGksTemplateSetter
	{
		#region Fields

		#endregion

		#region Properties

		#endregion

		#region Methods

		#region Implementation of IGksTemplateSetter
		/// <summary>
		/// Fills every table of shapeData in one pass. Grading, its four tables and ShapeSizes are
		/// all used without null checks, so each must already exist on the collection passed in.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData)
		{
			// The same size id is repeated in every size-specific entry below and in the size
			// lookup of the shapes section, so changing it means changing every copy together.
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

			#region TableMeasurement
			{
				ITableRefMeasurement table = shapeData.Grading.TableMeasurement;
				// Measurement 5700 is flagged for print-out and gets a single size entry of 7.0 cm
				// for the selected size. Both the formula below (as M5700) and dimension 5752 read
				// this key.
				ITableItemRefMeasurement tmp = table.CreateItem();
				tmp.IsPrintOut = true;
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("5700");
				tmp.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
				ISizeSpecificMeasurementOrFormulaData sizeSpecMeasOrFormData = tmp.CreateSizeSpecificMeasurementOrFormulaData();
				{
					sizeSpecMeasOrFormData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
					sizeSpecMeasOrFormData.LengthInCm = 7.0;
				}//<<
				tmp.AddSizeSpecificMeasurementOrFormulaData(sizeSpecMeasOrFormData);

				table.AddOrSet(tmp);
			}
			#endregion
			#region TableFormula
			{
				ITableRefFormula table = shapeData.Grading.TableFormula;
				ITableItemRefFormula tmp = table.CreateItem();
				// Doubles the hypotenuse of a right triangle with legs (M5600-F16400)/2 and M5700,
				// adds 2%, then adds F16400 back. Example: M5600=20, F16400=12, M5700=7 gives
				// 8*8/4=16, +49=65, sqrt≈8.062, *2≈16.125, *1.02≈16.447, +12≈28.447.
				tmp.FormulaExpression = "Sqrt(([M5600]-[F16400])*([M5600]-[F16400])/4+[M5700]*[M5700])*2*1.02+[F16400]";
				// One reference for each bracketed token in the expression, in the same order and
				// with repeats kept. That gives seven entries, with true for the M-prefixed keys
				// 5600 and 5700 and false for the F-prefixed key 16400.
				tmp.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
					new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)5600)),
					new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16400)),
					new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)5600)),
					new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16400)),
					new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)5700)),
					new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)5700)),
					new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16400))
				};
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("18000");
				tmp.Description = "gid:{f972a879-d36d-4d7a-ab0b-7113f1d18fe3}";
				ISizeSpecificMeasurementOrFormulaData sizeSpecMeasOrFormData = tmp.CreateSizeSpecificMeasurementOrFormulaData();
				{
					sizeSpecMeasOrFormData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
					// Unlike measurement 5700, which gets 7.0, the formula's size entry is given
					// -1.0 as its length.
					sizeSpecMeasOrFormData.LengthInCm = -1.0;
				}//<<
				tmp.AddSizeSpecificMeasurementOrFormulaData(sizeSpecMeasOrFormData);

				table.AddOrSet(tmp);
			}
			#endregion
			#region TableDimensioning
			{
				ITableRefDimensioning table = shapeData.Grading.TableDimensioning;


				// Horizontal dimension 16452 of piece 52, driven by formula key 16400, the same
				// key the formula above reads as F16400. Its size entry corrects the result by
				// -0.5 cm and -3 stitches.
				ITableItemRefDimensioning itemHorGRefF52VFormG2362_2364 = table.CreateItem();
				itemHorGRefF52VFormG2362_2364.IsHorizontal = true;
				itemHorGRefF52VFormG2362_2364.FabricPieceKey = Key16.Parse("52");
				itemHorGRefF52VFormG2362_2364.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				itemHorGRefF52VFormG2362_2364.Key = Key16.Parse("16452");
				itemHorGRefF52VFormG2362_2364.FormulaKey = Key16.Parse("16400");
				ISizeSpecificDimensioningData szSpecDimOfSFormG2362_2364 = itemHorGRefF52VFormG2362_2364.CreateSizeSpecificDimensioningData();
				{
					szSpecDimOfSFormG2362_2364.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
					szSpecDimOfSFormG2362_2364.CorrectionInCm = -0.5;
					szSpecDimOfSFormG2362_2364.CorrectionInStitches = -3;
				}//<<
				itemHorGRefF52VFormG2362_2364.AddSizeSpecificDimensioningData(szSpecDimOfSFormG2362_2364);

				// A single span from 2363 to 2364 with factor 1.0 and offset 4.0. Those two points
				// mirror each other across the vertical axis, so the span runs between a point and
				// its mirror image.
				IConcreteDimensioningData concreteDimensioningData = itemHorGRefF52VFormG2362_2364.CreateConcreteDimensioningData();
				{
					concreteDimensioningData.StartGradingPointKey = Key16.Parse("2363");
					concreteDimensioningData.EndGradingPointKey = Key16.Parse("2364");
					concreteDimensioningData.Factor = 1.0;
					concreteDimensioningData.Offset = 4.0;
				}//<<
				itemHorGRefF52VFormG2362_2364.AddConcreteDimensioningData(concreteDimensioningData);
				table.AddOrSet(itemHorGRefF52VFormG2362_2364);


				// Dimension driven by measurement 5700, the same measurement that feeds the
				// formula above. Its two concrete spans share start point 2344 and end at the
				// mirrored pair 2364 and 2363, each with factor 1.0 and offset 6.0.
				ITableItemRefDimensioning itemHorGRefF52VMeaG2363_2364 = table.CreateItem();
				// IsHorizontal is not set here, unlike on 16452, so this item keeps whatever value
				// CreateItem gives it.
				itemHorGRefF52VMeaG2363_2364.FabricPieceKey = Key16.Parse("52");
				itemHorGRefF52VMeaG2363_2364.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				itemHorGRefF52VMeaG2363_2364.Key = Key16.Parse("5752");
				itemHorGRefF52VMeaG2363_2364.MeasurementKey = Key16.Parse("5700");
				// This size entry sets only the size id and carries no cm or stitch correction,
				// unlike the entry of 16452.
				ISizeSpecificDimensioningData szSpecDimOfSFormG2363_2364 = itemHorGRefF52VMeaG2363_2364.CreateSizeSpecificDimensioningData();
				{
					szSpecDimOfSFormG2363_2364.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				}//<<
				itemHorGRefF52VMeaG2363_2364.AddSizeSpecificDimensioningData(szSpecDimOfSFormG2363_2364);

				IConcreteDimensioningData concreteDimensioningData1 = itemHorGRefF52VMeaG2363_2364.CreateConcreteDimensioningData();
				{
					concreteDimensioningData1.StartGradingPointKey = Key16.Parse("2344");
					concreteDimensioningData1.EndGradingPointKey = Key16.Parse("2364");
					concreteDimensioningData1.Factor = 1.0;
					concreteDimensioningData1.Offset = 6.0;
				}//<<
				itemHorGRefF52VMeaG2363_2364.AddConcreteDimensioningData(concreteDimensioningData1);

				IConcreteDimensioningData concreteDimensioningData2 = itemHorGRefF52VMeaG2363_2364.CreateConcreteDimensioningData();
				{
					concreteDimensioningData2.StartGradingPointKey = Key16.Parse("2344");
					concreteDimensioningData2.EndGradingPointKey = Key16.Parse("2363");
					concreteDimensioningData2.Factor = 1.0;
					concreteDimensioningData2.Offset = 6.0;
				}//<<
				itemHorGRefF52VMeaG2363_2364.AddConcreteDimensioningData(concreteDimensioningData2);
				table.AddOrSet(itemHorGRefF52VMeaG2363_2364);
			}
			#endregion
			#region TableGradingPoint
			{
				// Declares four points of piece 52, each depending on its partner by a
				// vertical-axis mirror. The pairs are 2361/2362 and 2363/2364, and the dimension
				// spans and shape lines in this method refer to these keys.
				ITableRefGradingPoint table = shapeData.Grading.TableGradingPoint;
				ITableItemRefGradingPoint tmp;

				tmp = table.CreateItem();
				tmp.FabricPieceKey = Key16.Parse("52");
				// Point 2361 names 2362 as its mirror, even though 2362 is only added two blocks
				// further down. The dependency holds a key, not an item.
				IGradingPointDependencyRef depRef = tmp.CreateDependency(GradingPointDependendyKind.Mirror);
				{
					depRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					depRef.KindMirrorGradingPointMirrored = Key16.Parse("2362");
				}
				tmp.AddDependency(depRef);
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("2361");
				table.AddOrSet(tmp);

				// 2363 pairs with 2364, the end points of the span of dimension 16452 above.
				tmp = table.CreateItem();
				tmp.FabricPieceKey = Key16.Parse("52");
				depRef = tmp.CreateDependency(GradingPointDependendyKind.Mirror);
				{
					depRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					depRef.KindMirrorGradingPointMirrored = Key16.Parse("2364");
				}
				tmp.AddDependency(depRef);
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("2363");
				table.AddOrSet(tmp);

				tmp = table.CreateItem();
				tmp.FabricPieceKey = Key16.Parse("52");
				depRef = tmp.CreateDependency(GradingPointDependendyKind.Mirror);
				{
					depRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					depRef.KindMirrorGradingPointMirrored = Key16.Parse("2361");
				}
				tmp.AddDependency(depRef);
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("2362");
				table.AddOrSet(tmp);

				tmp = table.CreateItem();
				tmp.FabricPieceKey = Key16.Parse("52");
				depRef = tmp.CreateDependency(GradingPointDependendyKind.Mirror);
				{
					depRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					depRef.KindMirrorGradingPointMirrored = Key16.Parse("2363");
				}
				tmp.AddDependency(depRef);
				tmp.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
				tmp.Key = Key16.Parse("2364");
				table.AddOrSet(tmp);
			}
			#endregion
			#region TableShapes
			{
				// Size M
				IShapeSizeData shape = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
				// When no size carries the id, this creates size M, marks it as the base size and
				// gives it the shared id. A later call then finds it through the lookup above
				// instead of creating a second size.
				if (shape == null)
				{
					shape = shapeData.CreateShapeSize("M");
					shape.IsBase = true;
					shape.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				}
				// F52V
				if (!shape.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
				{
					// New single shape for piece 52 in size M, filled from grading and sized with
					// SetDimension(150, 187). Its base element is created before BaseShapeElement
					// is read on the next lines.
					ISingleShapeData shSh = shapeData.CreateNewSingleShape(shape);
					shSh.CreateBaseShapeElement();
					shSh.SetDimension(150, 187);
					shSh.ShapeInputType = ShapeInputType.Grading;
					shSh.FabricPieceKey = Key16.Parse("52");
					IShapeElementData shEl = shSh.BaseShapeElement;
					{
						shEl.GeometryMirrorType = MirrorKind.NoMirror;
						// The base element lists its lines in the order 36300, 36100, 36400,
						// 36200, which alternates between the left and right pairs.
						shEl.AddShapeLineKey(new Key16((UInt16)36300));
						shEl.AddShapeLineKey(new Key16((UInt16)36100));
						shEl.AddShapeLineKey(new Key16((UInt16)36400));
						shEl.AddShapeLineKey(new Key16((UInt16)36200));
					}
					#region TableShapeLine
					{
						// Four lines, one per grading point. 36300 and 36400 are narrowing
						// J-curves at 2363 and 2364, and 36100 and 36200 are continuous bind-offs
						// at 2361 and 2362. The second line of each pair is placed on the right
						// half.
						ITableRefShapeLine table = shSh.TableShapeLine;
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 0;
							tmp.SteppingFactor = 0;
							tmp.LineSizeXInStitches = -10;
							tmp.LineSizeYInStitches = -10;
							tmp.LineSizeXInCm = -2.5;
							tmp.LineSizeYInCm = -2.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
							tmp.IsDynamicLineFunction = true;
							tmp.GradingPointKey = Key16.Parse("2363");
							tmp.CurveParameterForMainLine.StepWidthNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
							tmp.Key = Key16.Parse("36300");
							tmp.ItemColor = new DataColor("#ff80c0c0");
							table.AddOrSet(tmp);
						}
						{
							// 36400 copies 36300 in every value but three: its grading point is
							// 2364, LineLocation is set to RightHalf, and it has its own key and
							// colour.
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
							tmp.LineLocationForMainLine = LineLocation.RightHalf;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 0;
							tmp.SteppingFactor = 0;
							tmp.LineSizeXInStitches = -10;
							tmp.LineSizeYInStitches = -10;
							tmp.LineSizeXInCm = -2.5;
							tmp.LineSizeYInCm = -2.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
							tmp.IsDynamicLineFunction = true;
							tmp.GradingPointKey = Key16.Parse("2364");
							tmp.CurveParameterForMainLine.StepWidthNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
							tmp.Key = Key16.Parse("36400");
							tmp.ItemColor = new DataColor("#ffff40c0");
							table.AddOrSet(tmp);
						}
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 38;
							tmp.LineSizeXInStitches = 5;
							tmp.LineSizeYInStitches = 0;
							tmp.LineSizeXInCm = 2.0;
							tmp.LineSizeYInCm = 0.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
							tmp.IsDynamicLineFunction = true;
							tmp.BindOffKnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // bind off - continuous
							tmp.GradingPointKey = Key16.Parse("2361");
							tmp.Key = Key16.Parse("36100");
							tmp.ItemColor = new DataColor("#ffc04000");
							table.AddOrSet(tmp);
						}
						{
							// Right-half copy of 36100, anchored at point 2362 under key 36200.
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
							tmp.LineLocationForMainLine = LineLocation.RightHalf;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 38;
							tmp.LineSizeXInStitches = 5;
							tmp.LineSizeYInStitches = 0;
							tmp.LineSizeXInCm = 2.0;
							tmp.LineSizeYInCm = 0.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
							tmp.IsDynamicLineFunction = true;
							tmp.BindOffKnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // bind off - continuous
							tmp.GradingPointKey = Key16.Parse("2362");
							tmp.Key = Key16.Parse("36200");
							tmp.ItemColor = new DataColor("#ff8c632b");
							table.AddOrSet(tmp);
						}
					} // TableShapeLine
					#endregion
				}
				else
				{
					// Seems to exist already --> insert edges (which are rather needed in lace)
					ISingleShapeData shSh = shape.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
					IShapeElementData shEl = shSh.BaseShapeElement;
					// Takes the first existing line key that divides by 200 as the reference for
					// insertion. For example 36200 % 200 == 0, while 36300 % 200 == 100.
					Key16 firstEdge = shEl.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
						
					// 36300 and then 36100 are inserted relative to firstEdge with the same flag,
					// while 36400 and 36200 are appended at the end of the list.
					shEl.InsertShapeLineKey(new Key16((UInt16)36300), firstEdge, false);
					shEl.InsertShapeLineKey(new Key16((UInt16)36100), firstEdge, false);
					shEl.AddShapeLineKey(new Key16((UInt16)36400));
					shEl.AddShapeLineKey(new Key16((UInt16)36200));

					#region TableShapeLine
					{
						// Writes the same four lines with the same values as the new-shape branch,
						// so any change to a line must be made in both branches.
						ITableRefShapeLine table = shSh.TableShapeLine;
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 0;
							tmp.SteppingFactor = 0;
							tmp.LineSizeXInStitches = -10;
							tmp.LineSizeYInStitches = -10;
							tmp.LineSizeXInCm = -2.5;
							tmp.LineSizeYInCm = -2.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
							tmp.IsDynamicLineFunction = true;
							tmp.GradingPointKey = Key16.Parse("2363");
							tmp.CurveParameterForMainLine.StepWidthNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
							tmp.Key = Key16.Parse("36300");
							tmp.ItemColor = new DataColor("#ff80c0c0");
							table.AddOrSet(tmp);
						}
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
							tmp.LineLocationForMainLine = LineLocation.RightHalf;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 0;
							tmp.SteppingFactor = 0;
							tmp.LineSizeXInStitches = -10;
							tmp.LineSizeYInStitches = -10;
							tmp.LineSizeXInCm = -2.5;
							tmp.LineSizeYInCm = -2.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
							tmp.IsDynamicLineFunction = true;
							tmp.GradingPointKey = Key16.Parse("2364");
							tmp.CurveParameterForMainLine.StepWidthNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
							tmp.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
							tmp.Key = Key16.Parse("36400");
							tmp.ItemColor = new DataColor("#ffff40c0");
							table.AddOrSet(tmp);
						}
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 38;
							tmp.LineSizeXInStitches = 5;
							tmp.LineSizeYInStitches = 0;
							tmp.LineSizeXInCm = 2.0;
							tmp.LineSizeYInCm = 0.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
							tmp.IsDynamicLineFunction = true;
							tmp.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // bind off - continuous
							tmp.GradingPointKey = Key16.Parse("2361");
							tmp.Key = Key16.Parse("36100");
							tmp.ItemColor = new DataColor("#ffc04000");
							table.AddOrSet(tmp);
						}
						{
							ITableItemRefShapeLine tmp = table.CreateItem();
							tmp.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
							tmp.LineLocationForMainLine = LineLocation.RightHalf;
							tmp.LineSteppingXInStitches = 0;
							tmp.LineSteppingYInStitches = 38;
							tmp.LineSizeXInStitches = 5;
							tmp.LineSizeYInStitches = 0;
							tmp.LineSizeXInCm = 2.0;
							tmp.LineSizeYInCm = 0.0;
							tmp.SteppingFactorHandKnitting = 0;
							tmp.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
							tmp.IsDynamicLineFunction = true;
							tmp.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // bind off - continuous
							tmp.GradingPointKey = Key16.Parse("2362");
							tmp.Key = Key16.Parse("36200");
							tmp.ItemColor = new DataColor("#ff8c632b");
							table.AddOrSet(tmp);
						}
					} // TableShapeLine
					#endregion
				}
			}
			#endregion
		}
		#endregion

		#endregion
	}
}
