using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.ReportDesigner.Helpers;

/// <summary>
/// Holds no state of its own. GetDataForShapeDescription, CheckIfAnyShapeIsAsymmetrical and the
/// single-shape GetDescriptionOfHalfShape read the project from
/// ReportList.PatternProjectDataViewModel, so that property must be set before any of them is
/// called.
/// </summary>
public class ReportShapeInfoHelper
{	
	/// <summary>
	/// Every out value is first set to an empty collection or to string.Empty, so a project with no
	/// sizes or no single shapes returns empty results, not unassigned ones. The header strings are
	/// reassigned for each single shape, so they end up holding the values of the last shape of the
	/// last size in SortIndex order.
	/// </summary>
	public static void GetDataForShapeDescription(
		out Dictionary<string, List<Sizes>> tempShapes, 
		out Dictionary<string, byte[]> thumbnails, out Dictionary<string, string> names,
		out Dictionary<string, int> startHeightInNeedlesDict, out Dictionary<string, double> stitchDensityWidths,
		out Dictionary<string, double> stitchDensityHeights, out Dictionary<string, double> startStitchDensityNeedles,
		out Dictionary<string, double> startStitchDensityRows, out string deliverDate, out string season,
		out string styleNumber, out string customerNumber, out string customer, out string retailer,
		out string technician, out string articleDescription, out string linkingGauge, out string linkingMaterial,
		out string comment, out Dictionary<string, string> customerFields)
	{
		tempShapes = new Dictionary<string, List<Sizes>>();
		// This translated text marks running-total entries. ProcessDescriptionOfHalfShape finds
		// totals by comparing FunctionName with the same translated text, so both places must read
		// the same translation key.
		var totalLabel = Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_TotalQuality"].ToString();

		thumbnails = new Dictionary<string, byte[]>();
		names = new Dictionary<string, string>();
		startHeightInNeedlesDict = new Dictionary<string, int>();
		stitchDensityWidths = new Dictionary<string, double>();
		stitchDensityHeights = new Dictionary<string, double>();
		startStitchDensityNeedles = new Dictionary<string, double>();
		startStitchDensityRows = new Dictionary<string, double>();
		deliverDate = string.Empty;
		season = string.Empty;
		styleNumber = string.Empty;
		customerNumber = string.Empty;
		customer = string.Empty;
		retailer = string.Empty;
		technician = string.Empty;
		articleDescription = string.Empty;
		linkingGauge = string.Empty;
		linkingMaterial = string.Empty;
		comment = string.Empty;
		customerFields = new Dictionary<string, string>();
		
		// These view models are matched to data objects by reference. They are used for the
		// thumbnail fallback, for the line lookup inside GetDescriptionOfHalfShape and for the
		// shape elements of each shape.
		var shapeViewModels = ReportList.PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels();
		
		var sizesInProject = ReportList.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection.ShapeSizes;

		var size = new Sizes();
		// Sizes are walked in ascending SortIndex. The order matters: the header strings keep the
		// values of the last shape processed, while the first-wins dictionaries keep the values of
		// the earliest size that reaches a key.
		foreach (var sizeData in sizesInProject.OrderBy(d => d.SortIndex))
		{
			// The size variable is later reassigned to the Sizes object of each shape element, so
			// a following single shape of the same size continues on that object. Every field it
			// relies on is reset or reassigned before use.
			size = new Sizes();
			
			foreach (var singleShape in sizeData.SingleShapes)
			{
				// A fresh list for each shape keeps marking points of the previous shape from
				// carrying over on the shared Sizes object.
				size.MarkingPoints = new List<MarkingPoint>();
				size.IsShapeElement = false; 
				
				// Marks are copied in table order with both their cm and stitch positions.
				var markingPoints = CollectMarkingPoints(singleShape);
				size.MarkingPoints.AddRange(markingPoints);
				
				// ToShortDateString formats with the current culture's short date pattern, so the
				// text depends on the UI culture.
				deliverDate = singleShape.ShapeCollection.Grading.GradingDefinition.DeliverDate.ToShortDateString();
				season = singleShape.ShapeCollection.Grading.GradingDefinition.Season;
				styleNumber = singleShape.ShapeCollection.Grading.GradingDefinition.StyleNumber;
				customerNumber = singleShape.ShapeCollection.Grading.GradingDefinition.CustomerNumber;
				customer = singleShape.ShapeCollection.Grading.GradingDefinition.Customer;
				retailer = singleShape.ShapeCollection.Grading.GradingDefinition.Retailer;
				technician = singleShape.ShapeCollection.Grading.GradingDefinition.Technician;
				articleDescription = singleShape.ShapeCollection.Grading.GradingDefinition.ArticleDescription;
				linkingGauge = singleShape.ShapeCollection.Grading.GradingDefinition.LinkingGauge;
				linkingMaterial = singleShape.ShapeCollection.Grading.GradingDefinition.LinkingMaterial;
				// The comment is taken from MetaData.Description of the shape collection; the
				// grading definition's Comment is not read on this path.
				comment = false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sock: other version */ ?
					singleShape.ShapeCollection.Grading.GradingDefinition.Comment : singleShape.ShapeCollection.MetaData.Description;
				
				// Fill customer fields
				foreach (var customField in singleShape.ShapeCollection.Grading.GradingDefinition.CustomerFields)
				{
					// Each customer field is a key and value pair. When several shapes define the
					// same key, the first value seen is kept and later ones are ignored, so a
					// repeated key raises no exception.
					var key = customField.Item1;
					var value = customField.Item2;

					if (!customerFields.ContainsKey(key))
					{
						customerFields.Add(key, value);
					}
				}

				// These are the shape's X and Y stitch densities. Below, they are stored under the
				// fabric piece key as width and height.
				var stitchDensityWidth = singleShape.TableShapeLine.SingleShape.StitchDensityX;
				var stitchDensityHeight = singleShape.TableShapeLine.SingleShape.StitchDensityY;

				// These are the start values for the running totals. Ints are passed by value, so
				// each half starts again from zero and the sums built inside
				// GetDescriptionOfHalfShape do not come back here.
				var rows = 0;
				var width = 0;

				// Left and right are described separately. Both calls seed and update the start
				// dictionaries under the same FabricPieceKey, so a start line on the right half
				// overwrites the start height set by the left half.
				size.DescriptionOfLeftSide = GetDescriptionOfHalfShape(singleShape, rows, totalLabel, width, startHeightInNeedlesDict, startStitchDensityNeedles, startStitchDensityRows, LineLocation.LeftHalf);
				size.DescriptionOfRightSide = GetDescriptionOfHalfShape(singleShape, rows, totalLabel, width, startHeightInNeedlesDict, startStitchDensityNeedles, startStitchDensityRows, LineLocation.RightHalf);
				// The size name is set after the descriptions because the same Sizes object may
				// still carry the name of an earlier element.
				size.Size = sizeData.Name;

				// After this call both description lists on size are empty, because
				// ProcessDescriptionOfHalfShape clears the very lists it receives.
				ProcessDescriptionOfHalfShape(size.DescriptionOfLeftSide, size.DescriptionOfRightSide, tempShapes, names, singleShape, size);

				// Thumbnails are keyed by fabric piece name, not by FabricPieceKey as the
				// densities are. The first size that reaches a piece supplies its image, and later
				// sizes reuse it.
				if (!thumbnails.ContainsKey(singleShape.TableItemFabricPiece.Name))
				{
					// When no image can be made, the raster information of the matching view model
					// is calculated through IShapingGrading, resolved from the dependency
					// injection factory, and the thumbnail is requested once more.
					var myImg = singleShape.CreateThumbnail(new Dimension<int>(128, 128));
					if (myImg == null)
					{
						var shapingBusiness = DependencyInjectionFactory.GetInstance<IShapingGrading>();
						var shapeViewModel = shapeViewModels.FirstOrDefault(x => x.SingleShape == singleShape);
						if (shapeViewModel != null)
						{
							shapingBusiness.SingleShapeBusiness.CalculateRasterInformation(shapeViewModel);
						}
						myImg = singleShape.CreateThumbnail(new Dimension<int>(128, 128));
					}
					thumbnails.Add(singleShape.TableItemFabricPiece.Name ,myImg.ToByteArray());
				}
                
				// Density entries use the text of FabricPieceKey as key, and the first size seen
				// for a piece supplies both values.
				if (!stitchDensityWidths.ContainsKey(singleShape.FabricPieceKey.ToString()))
				{
					stitchDensityWidths.Add(singleShape.FabricPieceKey.ToString(),stitchDensityWidth);
				}
                
				if (!stitchDensityHeights.ContainsKey(singleShape.FabricPieceKey.ToString()))
				{
					stitchDensityHeights.Add(singleShape.FabricPieceKey.ToString(),stitchDensityHeight);
				}

				var matchingShapeViewModel =
 shapeViewModels.FirstOrDefault(x => x.SingleShape == singleShape);
				// Every element except the Base element is described as a separate entry, using
				// the element overloads.
				var shapeElementViewModels = matchingShapeViewModel.ShapeElementCollection.Where(x => x.ShapeElementType != ShapeElementType.Base);
				foreach (var shapeElementViewModel in shapeElementViewModels)
				{
					// Element totals also start at zero and are passed by value, so each half of
					// each element is summed on its own.
					var rowsKnit = 0;
					var needlesWidth = 0;
					var shapeElemLocationOfSide = shapeElementViewModel.ShapeElementAnchorViewModel;
					// A new Sizes object for each element keeps element descriptions apart from
					// the single shape's descriptions. It also replaces the size variable for the
					// rest of this size.
					size = new Sizes
					{
						Size = sizeData.Name,
						DescriptionOfLeftSide = GetDescriptionOfHalfShape(shapeElementViewModel, rowsKnit, totalLabel, needlesWidth, LineLocation.LeftHalf),
						DescriptionOfRightSide = GetDescriptionOfHalfShape(shapeElementViewModel, rowsKnit, totalLabel, needlesWidth, LineLocation.RightHalf)
					};

					ProcessDescriptionOfHalfShape(size.DescriptionOfLeftSide, size.DescriptionOfRightSide, tempShapes, names, shapeElementViewModel, size);
					
					// The element thumbnail key joins the piece name, the element name and the
					// element key. The image stored is the parent shape's thumbnail.
					var tableItemFabricPieceName = singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Name + shapeElementViewModel.Key.ToString();

					if (!thumbnails.ContainsKey(tableItemFabricPieceName))
					{
						var myImg = singleShape.CreateThumbnail(new Dimension<int>(128, 128));
						thumbnails.Add(tableItemFabricPieceName ,myImg.ToByteArray());
					}
                    
					// Elements get zero for density, start height and start densities, so each
					// element key has an entry in every dictionary the single shapes fill.
					var stitchDensityWidthValue = 0;
					var stitchDensityHeightValue = 0;
                    
					// Element keys are the piece name plus the element key, while the shape's own
					// entries use the text of FabricPieceKey. The two sets of keys are therefore
					// built differently and must not be mixed when reading.
					if (!stitchDensityWidths.ContainsKey(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString()))
					{
						stitchDensityWidths.Add(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString(), stitchDensityWidthValue);
					}
                    
					if (!stitchDensityHeights.ContainsKey(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString()))
					{
						stitchDensityHeights.Add(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString(), stitchDensityHeightValue);
					}

					if (!startHeightInNeedlesDict.ContainsKey(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString()))
					{
						startHeightInNeedlesDict.Add(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString(), 0);
					}
					
					if (!startStitchDensityNeedles.ContainsKey(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString()))
					{
						startStitchDensityNeedles.Add(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString(), 0);
					}
					
					if (!startStitchDensityRows.ContainsKey(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString()))
					{
						startStitchDensityRows.Add(singleShape.TableItemFabricPiece.Name + shapeElementViewModel.Key.ToString(), 0);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Post-processes the two half descriptions of one single shape. It removes a running total
	/// that sits between two adjacent narrowing or gore entries, pads each Sizes held in tempShapes
	/// so both sides have the same length, and finally clears both input lists.
	/// </summary>
	private static void ProcessDescriptionOfHalfShape(List<ShapeSizeDescription> shapeSizeDescriptionOfLeftHalf, List<ShapeSizeDescription> shapeSizeDescriptionOfRightHalf, 
		Dictionary<string, List<Sizes>> tempShapes, Dictionary<string, string> names, ISingleShapeData singleShape, Sizes sizes)
	{
		// Entries are recognised by their translated FunctionName, so these translation keys must
		// match the ones GetDescriptionOfHalfShape uses to label its entries.
		var totalLabel = Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_TotalQuality"].ToString();
		var singleShapeName = TranslationManager.GetTextByGID(singleShape.TableItemFabricPiece.Name);

		// Example: [Narrowing, Total, Gore, Total] at i = 0 sees Total and then Gore, so it
		// removes index 1 and gives [Narrowing, Gore, Total]. Count is read again on each pass, so
		// at i = 1 the check against Count - 2 = 1 fails and the last total stays.
		for (var i = 0; i < shapeSizeDescriptionOfLeftHalf.Count; i++)
		{
			// Two entries must follow position i for the lookahead at i + 1 and i + 2 to stay in
			// range.
			if (i < shapeSizeDescriptionOfLeftHalf.Count - 2)
			{
				if (shapeSizeDescriptionOfLeftHalf[i].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
				    shapeSizeDescriptionOfLeftHalf[i].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString())
				{
					if (shapeSizeDescriptionOfLeftHalf[i + 1].FunctionName == totalLabel &&
					    (shapeSizeDescriptionOfLeftHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
					     shapeSizeDescriptionOfLeftHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString()))
					{
						// Only the total is removed, so a run of several such entries keeps one
						// total after its last entry. For example, [N, T, N, T, N, T] first
						// becomes [N, N, T, N, T] and then [N, N, N, T].
						shapeSizeDescriptionOfLeftHalf.RemoveAt(i + 1);
					}
				}
			}
		}
		
		// This is the same merge for the right half. Here the bound Count - 2 in the loop header
		// keeps i + 2 in range and is re-read after each removal.
		for (var i = 0; i < shapeSizeDescriptionOfRightHalf.Count - 2; i++)
		{
			if (shapeSizeDescriptionOfRightHalf[i].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() || 
				shapeSizeDescriptionOfRightHalf[i].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString())
			{
				if (shapeSizeDescriptionOfRightHalf[i + 1].FunctionName == totalLabel &&
				    (shapeSizeDescriptionOfRightHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
				     shapeSizeDescriptionOfRightHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString()))
				{
					shapeSizeDescriptionOfRightHalf.RemoveAt(i + 1);
				}
			}
		}
		
		if(false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sock: other version */)
		{
			if (tempShapes.ContainsKey(singleShape.FabricPieceKey.ToString()) && tempShapes.TryGetValue(singleShape.FabricPieceKey.ToString(), out var sizesList))
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					MarkingPoints = sizes.MarkingPoints
				};

				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}
				
				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				sizesList.Add(tempShape);
			}
			else
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					MarkingPoints = sizes.MarkingPoints
				};
				
				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}

				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				tempShapes.Add(singleShape.FabricPieceKey.ToString(), new List<Sizes> { tempShape });
			}
			
			if (!names.ContainsKey(singleShape.FabricPieceKey.ToString()))
			{
				names.Add(singleShape.FabricPieceKey.ToString(), singleShapeName);
			}
		}

		if (false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Flat || ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Patch: other version */)
		{
			if (tempShapes.ContainsKey(singleShape.TableItemFabricPiece.Name))
			{
				if (tempShapes.TryGetValue(singleShape.TableItemFabricPiece.Name, out var sizesList))
				{
					var tempShape = new Sizes
					{
						Size = sizes.Size,
						MarkingPoints = sizes.MarkingPoints
					};

					foreach (var desc in shapeSizeDescriptionOfLeftHalf)
					{
						tempShape.DescriptionOfLeftSide.Add(desc);
					}

					foreach (var desc in shapeSizeDescriptionOfRightHalf)
					{
						tempShape.DescriptionOfRightSide.Add(desc);
					}
				
					tempShape.DescriptionOfLeftSide.Reverse();
					tempShape.DescriptionOfRightSide.Reverse();
				
					sizesList.Add(tempShape);
				}
			}
			else
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					MarkingPoints = sizes.MarkingPoints
				};
				
				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}

				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				tempShapes.Add(singleShape.TableItemFabricPiece.Name, new List<Sizes> { tempShape });
			}

			// The entry is added under FabricPieceKey only when that key is not already there.
			if (!names.ContainsKey(singleShape.FabricPieceKey.ToString()))
			{
				names.Add(singleShape.FabricPieceKey.ToString(), singleShapeName);
			}
		}
		
		// Each list in tempShapes is padded with null entries on its shorter side, so the left and
		// right entries line up row by row; readers of DescriptionOfLeftSide and
		// DescriptionOfRightSide must allow null. Example: with 5 left and 3 right entries, 2
		// nulls are appended to the right side. Equal lengths give zero iterations, so lists
		// padded by an earlier call stay unchanged.
		foreach (var values in tempShapes.Values)
		{
			foreach (var tempShape in values)
			{
				var numberOfInterval = Math.Abs(tempShape.DescriptionOfLeftSide.Count -
				                                tempShape.DescriptionOfRightSide.Count);
				
				if (tempShape.DescriptionOfLeftSide.Count < tempShape.DescriptionOfRightSide.Count)
				{
					for (var i = 0; i < numberOfInterval; i++)
					{
						tempShape.DescriptionOfLeftSide.Add(null);
					}
				}
				else
				{
					for (var i = 0; i < numberOfInterval; i++)
					{
						tempShape.DescriptionOfRightSide.Add(null);
					}
				}
			}
		}
		
		// This empties the caller's lists, which are the description lists of the Sizes passed in.
		// Entries survive only where they were copied one by one beforehand.
		shapeSizeDescriptionOfLeftHalf.Clear();
		shapeSizeDescriptionOfRightHalf.Clear();
	}
	
	/// <summary>
	/// This is the element counterpart of the method above. It uses the same merge of totals and
	/// the same clearing of its input lists, but it does not pad tempShapes.
	/// </summary>
	private static void ProcessDescriptionOfHalfShape(List<ShapeSizeDescription> shapeSizeDescriptionOfLeftHalf, List<ShapeSizeDescription> shapeSizeDescriptionOfRightHalf, 
		Dictionary<string, List<Sizes>> tempShapes, Dictionary<string, string> names, IShapeElementDataViewModel singleShape, Sizes sizes)
	{
		var totalLabel = Translation.TranslationManager.Translation["Tables_YarnDefinition_Column_TotalQuality"].ToString();
		var shapeElementName = TranslationManager.GetTextByGID(singleShape.Name);
		var singleShapeName = TranslationManager.GetTextByGID(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name);
		
		for (var i = 0; i < shapeSizeDescriptionOfLeftHalf.Count; i++)
		{
			if (i < shapeSizeDescriptionOfLeftHalf.Count - 2)
			{
				if (shapeSizeDescriptionOfLeftHalf[i].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
				    shapeSizeDescriptionOfLeftHalf[i].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString())
				{
					if (shapeSizeDescriptionOfLeftHalf[i + 1].FunctionName == totalLabel &&
					    (shapeSizeDescriptionOfLeftHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
					     shapeSizeDescriptionOfLeftHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString()))
					{
						shapeSizeDescriptionOfLeftHalf.RemoveAt(i + 1);
					}
				}
			}
		}
		
		// This is the right-half merge with the bound in the loop header, as in the single-shape
		// overload.
		for (var i = 0; i < shapeSizeDescriptionOfRightHalf.Count - 2; i++)
		{
			if (shapeSizeDescriptionOfRightHalf[i].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() || 
				shapeSizeDescriptionOfRightHalf[i].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString())
			{
				if (shapeSizeDescriptionOfRightHalf[i + 1].FunctionName == totalLabel && 
					(shapeSizeDescriptionOfRightHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString() ||
					shapeSizeDescriptionOfRightHalf[i + 2].FunctionName == Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString()))
				{
					shapeSizeDescriptionOfRightHalf.RemoveAt(i + 1);
				}
			}
		}
		
		if(false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sock: other version */)
		{
			if (tempShapes.ContainsKey(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key) && 
				tempShapes.TryGetValue(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key, out var sizesList))
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					IsShapeElement = sizes.IsShapeElement
				};

				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}
				
				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				sizesList.Add(tempShape);
			}
			else
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					IsShapeElement = sizes.IsShapeElement
				};

				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}

				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				tempShapes.Add(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key, new List<Sizes> { tempShape });
			}
			
			if (!names.ContainsKey(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key))
			{
				var newValue = singleShapeName + " - " + shapeElementName;
				names.Add(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key, newValue);
			}
		}
		
		if (false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Flat || ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Patch: other version */)
		{
			if (tempShapes.ContainsKey(singleShape.Name))
			{
				if (tempShapes.TryGetValue(singleShape.Name, out var sizesList))
				{
					var tempShape = new Sizes
					{
						Size = sizes.Size,
						IsShapeElement = sizes.IsShapeElement
					};

					foreach (var desc in shapeSizeDescriptionOfLeftHalf)
					{
						tempShape.DescriptionOfLeftSide.Add(desc);
					}

					foreach (var desc in shapeSizeDescriptionOfRightHalf)
					{
						tempShape.DescriptionOfRightSide.Add(desc);
					}
				
					tempShape.DescriptionOfLeftSide.Reverse();
					tempShape.DescriptionOfRightSide.Reverse();
				
					sizesList.Add(tempShape);
				}
			}
			else
			{
				var tempShape = new Sizes
				{
					Size = sizes.Size,
					IsShapeElement = sizes.IsShapeElement
				};
				
				foreach (var desc in shapeSizeDescriptionOfLeftHalf)
				{
					tempShape.DescriptionOfLeftSide.Add(desc);
				}

				foreach (var desc in shapeSizeDescriptionOfRightHalf)
				{
					tempShape.DescriptionOfRightSide.Add(desc);
				}

				tempShape.DescriptionOfLeftSide.Reverse();
				tempShape.DescriptionOfRightSide.Reverse();
				
				tempShapes.Add(singleShape.Name, new List<Sizes> { tempShape });
			}

			{
				var newValue = singleShapeName + " - " + shapeElementName;
				
				if (!names.ContainsValue(newValue))
				{
					names.Add(singleShape.SingleShapeDataViewModel.SingleShape.TableItemFabricPiece.Name + singleShape.Key, newValue);
				}
			}
		}
		
		// As in the single-shape overload, the caller's lists are emptied here, so anything that
		// must outlive the call has to be copied before this point.
		shapeSizeDescriptionOfLeftHalf.Clear();
		shapeSizeDescriptionOfRightHalf.Clear();
	}

	/// <summary>
	/// Each given single shape is matched to its view model by reference. The method returns false
	/// when the project has no view model list or when none of the given shapes has a matching view
	/// model.
	/// </summary>
	private static bool CheckIfAnyShapeIsAsymmetrical(IReadOnlyList<ISingleShapeData> singleShapes)
	{
		var shapeViewModels = ReportList.PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels();

		if (shapeViewModels == null)
		{
			return false;
		}

		foreach (var singleShape in singleShapes)
		{
			var matchingShapeViewModel = shapeViewModels.FirstOrDefault(x => x.SingleShape == singleShape);

			if (matchingShapeViewModel != null)
			{
				if (false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Sock: other version */)
				{
					var allMirroringEnabled = true;
					foreach (var shapeLine in matchingShapeViewModel.TableShapeLineViewModel.Items)
					{
                        
						if (shapeLine.TableItemGradingPointViewModel != null && !shapeLine.TableItemGradingPointViewModel.HasMirroringDependency)
						{
							allMirroringEnabled = false;
							break;
						}
					}
                    
					if (!allMirroringEnabled)
						return true;
				}

				if (false /* ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Flat || ReportList.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Patch: other version */)
				{
					var asymmetricalOrMirrored = matchingShapeViewModel.ShapeElementCollection.Any(m => false /* m.GeometryMirrorType == MirrorKind.ASYMMETRICAL: other version, no asymmetrical mirror kind here */);

					if (asymmetricalOrMirrored)
						return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Turns the shape lines of one half of a single shape into report entries. A plain line yields
	/// itself followed by a running total. A function line (narrowing, widening, multi-step, bind
	/// off, gore) yields its stepping entries and then one total. Start lines only update the start
	/// height and add no entry. Needle and row totals build up in the by-value parameters across
	/// the whole half, and the list is empty when the shape has no view model or no lines on that
	/// side.
	/// </summary>
	private static List<ShapeSizeDescription> GetDescriptionOfHalfShape(ISingleShapeData singleShape, int numberOfRowsKnit, string totalLabel, 
		int totalNeedlesWidth, IDictionary<string, int> startHeightInNeedlesDict, IDictionary<string, double> startStitchDensityNeedlesDict,
		IDictionary<string, double> startStitchDensityRowsDict, LineLocation sideOfShape)
	{
		var stitchInfo = new List<ShapeSizeDescription>();
		var functionString = string.Empty;
		var shapeViewModels = ReportList.PatternProjectDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels();
		// The match is by reference to the data object, so a shape without a view model leaves
		// both line lists empty.
		var viewmodel = shapeViewModels.FirstOrDefault(x => x.SingleShape == singleShape);
		
		var orderedShapeLines = new List<ITableItemShapeLineViewModel>();
		var shapeLine1 = new List<ITableItemShapeLineViewModel>();

		var width = 0.0;
		var rows = 0.0;
		ushort? startWidthAbsoluteWithoutFunc = null;
		var isStartShapeElementShape = false;
		
		if (viewmodel != null)
		{
			// Only lines of the requested half are used. orderedShapeLines keeps the sub lines in
			// SortIndex order for the group lookup below, while shapeLine1 holds the main lines of
			// the Base element.
			var viewmodelTableShapeLine = viewmodel.TableShapeLineViewModel.Items.Where(x => x.LineLocationForMainLine == sideOfShape).ToList();

			orderedShapeLines = viewmodelTableShapeLine.OrderBy(m => m.SortIndex).ToList();
			shapeLine1 = viewmodelTableShapeLine.Where(m => 
				!m.IsSubLine && m.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.Base).OrderBy(m => m.SortIndex).ToList();

			// When the half has no main Base lines, every line of the half, sub lines included, is
			// walked instead.
			if (shapeLine1.Count == 0)
			{
				shapeLine1 = orderedShapeLines;
			}

			startWidthAbsoluteWithoutFunc = viewmodel.SingleShapeStartDataViewModel.Rs1 ?? 0;
			isStartShapeElementShape = viewmodel.FabricPieceViewModel.StartData.StartElementKeyOrId.IsEmpty;
			
			// The width and rows variables hold the start stitch density of the fabric piece:
			// width holds needles and rows holds rows. They are stored once per piece in the start
			// density dictionaries below.
			width = viewmodel.FabricPieceViewModel.StitchDensityStartViewModel.Needles;
			rows = viewmodel.FabricPieceViewModel.StitchDensityStartViewModel.Rows;
		}
		
		foreach (var shapeLine in shapeLine1)
		{
			var lineSizeStart = shapeLine.IsStartForMainLine;
			var lineSizeYInStitches = 0;
			int? steppingX = null;
			int? groupFactor = null;
			int? lineSizeYInStitchesTotal = null;
			
			// The first line seen for a piece seeds the start height with its LineSizeYInStitches,
			// sign kept. Seeding comes before the start-line check, so the key exists even when
			// the half has no start line.
			if (!startHeightInNeedlesDict.ContainsKey(singleShape.FabricPieceKey.ToString()))
			{
				startHeightInNeedlesDict.Add(singleShape.FabricPieceKey.ToString(), shapeLine.LineSizeYInStitches);
			}
			
			// Start densities are written only once per piece, so the second half and later sizes
			// do not change them.
			if (!startStitchDensityNeedlesDict.ContainsKey(singleShape.FabricPieceKey.ToString()))
			{
				startStitchDensityNeedlesDict.Add(singleShape.FabricPieceKey.ToString(), width);
			}
			
			if (!startStitchDensityRowsDict.ContainsKey(singleShape.FabricPieceKey.ToString()))
			{
				startStitchDensityRowsDict.Add(singleShape.FabricPieceKey.ToString(), rows);
			}

			// A start line replaces the start height with the absolute row size. It adds nothing
			// to the description, because the code that creates entries sits in the else branch.
			if (lineSizeStart)
				startHeightInNeedlesDict[singleShape.FabricPieceKey.ToString()] =
					Math.Abs(shapeLine.LineSizeYInStitches);
			else
			{
				if(false /* singleShape.PatternProject.ProjectKind == PatternProjectKind.Flat: other version */ && startWidthAbsoluteWithoutFunc.HasValue && !isStartShapeElementShape)
				{
					startHeightInNeedlesDict[singleShape.FabricPieceKey.ToString()] = Convert.ToInt16(startWidthAbsoluteWithoutFunc * 2) + 2;
				}
				if(false /* singleShape.PatternProject.ProjectKind == PatternProjectKind.Patch: other version */ && startWidthAbsoluteWithoutFunc.HasValue && !isStartShapeElementShape)
				{
					startHeightInNeedlesDict[singleShape.FabricPieceKey.ToString()] = Convert.ToInt16(startWidthAbsoluteWithoutFunc * 2) + 2;
				}
				
				var isGroupStart = false;
				var isGroupEnd = false;
				var addingTotal = false;

				// This handles a line that changes only the width. Its X size is shown in the
				// total column of the entry and added to the running needles. addingTotal then
				// keeps the stepping code without sub lines from adding width a second time. Rows
				// grow by zero.
				if (shapeLine.LineSizeYInStitches == 0 && shapeLine.LineSizeXInStitches != 0)
				{
					lineSizeYInStitchesTotal = shapeLine.LineSizeXInStitches;
					lineSizeYInStitches = shapeLine.LineSizeYInStitches;
					numberOfRowsKnit += shapeLine.LineSizeYInStitches;
					groupFactor = null;
					steppingX = null;
					totalNeedlesWidth += Convert.ToInt32(lineSizeYInStitchesTotal);
					addingTotal = true;
				}

				// This handles a line that changes only the height. Its Y size is added to the
				// running rows, and isGroupEnd selects the rows label in the default case of the
				// switch.
				if (shapeLine.LineSizeYInStitches != 0 && shapeLine.LineSizeXInStitches == 0)
				{
					lineSizeYInStitches = shapeLine.LineSizeYInStitches;
					numberOfRowsKnit += shapeLine.LineSizeYInStitches;
					lineSizeYInStitchesTotal = 0;
					isGroupEnd = true;
					groupFactor = null;
					steppingX = null;
				}

				// Only completion lines with zero size in both directions are skipped; every other
				// line produces entries.
				if (!shapeLine.IsCompletionLine || shapeLine.LineSizeYInStitches != 0 ||
				    shapeLine.LineSizeXInStitches != 0)
				{
					var shapeLineFunctionIndex = shapeLine.ShapeLineFunctionType;
					
					// Function types get a translated label and go through the stepping logic. Any
					// other type becomes a plain line labelled with needles or rows, or with an
					// empty label when it has no size.
					switch (shapeLineFunctionIndex)
					{
						case ShapeLineFunctionType.Narrowing:
							functionString = Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString();
							isGroupStart = true;
							break;
						case ShapeLineFunctionType.Widening:
							functionString = Translation.TranslationManager.Translation["Widening_ShapeLineFunctionLabel"].ToString();
							isGroupStart = true;
							break;
						case ShapeLineFunctionType.MultiStepNarrowing:
							functionString = Translation.TranslationManager.Translation["MultiNarrowGroupLineEdit"].ToString();
							isGroupStart = true;
							break;
						case ShapeLineFunctionType.MultiStepWidening:
							functionString = Translation.TranslationManager.Translation["MultiWidenLineTableHeader"].ToString();
							isGroupStart = true;
							break;
						case ShapeLineFunctionType.BindOff:
							functionString = Translation.TranslationManager.Translation["BindOff_TabItem_ShapeBorderOptions"].ToString();
							isGroupStart = true;
							break;
						case ShapeLineFunctionType.Gore:
							functionString = Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString();
							isGroupStart = true;
							break;
						default:
							if (shapeLine.LineSizeYInStitches == 0 && shapeLine.LineSizeXInStitches == 0)
							{
								functionString = string.Empty;
							}
							else if (!isGroupEnd)
							{
                                functionString = Translation.TranslationManager.Translation["Needles"].ToString();
                            }
							else
							{
								functionString = Translation.TranslationManager.Translation["SearchAndReplace_Rows_SearchHit"].ToString();
							}
							break;
					}
					
					// A plain line adds two entries: the line with its sizes, then the running
					// needle and row total.
					if (!isGroupStart)
					{
						stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, lineSizeYInStitchesTotal, lineSizeYInStitches, null, null, false, false, null));
						stitchInfo.Add(new ShapeSizeDescription(totalLabel, null, null, totalNeedlesWidth, numberOfRowsKnit, null, null, false, false, null));
					}
					else
					{
						// Sub lines belong to the main line through MainIndex. The first line of
						// each GroupFactorId plus every line with GroupFactorId 0 form the list to
						// walk. The first line of group 0 appears in both sequences before
						// Distinct, and the result is put in SortIndex order.
						var subItems = orderedShapeLines.Where(m => m.MainIndex == shapeLine.MainIndex && m.IsSubLine).ToList();

						var subItemsDliweryFromRadioGroup1 = subItems.GroupBy(m => m.GroupFactorId).Select(m => m.First()).ToList();
						var subItemsDliweryFromRadioGroup2 = subItems.Where(m => m.GroupFactorId == 0).ToList();
						
						var distinctGroupFactorItems = subItemsDliweryFromRadioGroup1.Concat(subItemsDliweryFromRadioGroup2)
							.Distinct().OrderBy(m => m.SortIndex).ToList();
						
						if (subItems.Count != 0)
						{
							for (var subItem = 0; subItem < distinctGroupFactorItems.Count; subItem++)
							{
								// A group factor above 1 repeats a block of sub lines. Every line
								// of the group is emitted with the factor, the group id, first and
								// last flags, and a running row count in cnt. Example: factor 3,
								// stepping Y 2 and stepping factor 4 add 2 * 4 * 3 = 24 rows.
								// Width grows by the line's X size times 3.
								if (distinctGroupFactorItems[subItem].GroupFactor > 1)
								{
									var lines = subItems.Where(m => m.GroupFactorId == distinctGroupFactorItems[subItem].GroupFactorId).ToList();
									var cnt = 0;

									foreach (var shapeLine3 in lines)
									{

										var groupFactor1 = distinctGroupFactorItems[subItem].GroupFactor;
										var groupFactorId = distinctGroupFactorItems[subItem].GroupFactorId;
										var groupStart = shapeLine3 == lines.First();
										var grouEndShapeLine = shapeLine3 == lines.Last();

										steppingX = shapeLine3.LineSteppingXInStitches;
										groupFactor = shapeLine3.SteppingFactor;
										lineSizeYInStitches = shapeLine3.LineSteppingYInStitches;

										totalNeedlesWidth += Convert.ToInt32(shapeLine3.LineSizeXInStitches * groupFactor1);
										numberOfRowsKnit += Convert.ToInt32(lineSizeYInStitches * groupFactor * groupFactor1);
										cnt += shapeLine3.LineSizeYInStitches * groupFactor1;

										stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, null,
											lineSizeYInStitches, groupFactor1, groupFactorId, groupStart,
											grouEndShapeLine, cnt));
									}

									// The whole group has been emitted, so the single-line
									// handling below is skipped for this item.
									continue;
								}

								// This is a plain sub line. Width grows by steppingX * stepping
								// factor and rows grow by steppingY * factor; for example,
								// steppingX 1, factor 5 and steppingY 2 add 5 needles and 10 rows.
								// Convert.ToInt32 turns a null product into 0.
								steppingX = distinctGroupFactorItems[subItem].LineSteppingXInStitches;
								groupFactor = distinctGroupFactorItems[subItem].SteppingFactor;
								lineSizeYInStitches = distinctGroupFactorItems[subItem].LineSteppingYInStitches;

								totalNeedlesWidth += Convert.ToInt32((steppingX * groupFactor));
								numberOfRowsKnit += Convert.ToInt32((lineSizeYInStitches * groupFactor));

								stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, null,
									lineSizeYInStitches, null, null, false, false, null));
							}
						}
						else
						{
							// Without sub lines, the main line's own stepping is used, plus
							// remainders. Example: stepping X 2, Y 4, factor 3, remaining Y 1 and
							// remaining X 1 add 7 needles and 13 rows. This gives three entries
							// with stepping, factor and Y of 2/3/4, 0/1/1 and 1/1/0.
							steppingX = shapeLine.LineSteppingXInStitches;
							groupFactor = shapeLine.SteppingFactor;
							lineSizeYInStitches = shapeLine.LineSteppingYInStitches;

							var lineSteppingRemainingYInStitches = shapeLine.LineSteppingRemainingYInStitches;
							var lineSteppingRemainingXInStitches = shapeLine.LineSteppingRemainingXInStitches;
							
							// When the width already came from the line's X size above, it is not
							// added again. Rows are still added below in every case.
							if(!addingTotal)
								totalNeedlesWidth += Convert.ToInt32((steppingX * groupFactor));
							
							if (lineSteppingRemainingXInStitches != 0)
							{
								if(!addingTotal)
									totalNeedlesWidth += Convert.ToInt32(lineSteppingRemainingXInStitches);
							}
							
							numberOfRowsKnit += Convert.ToInt32(lineSizeYInStitches * groupFactor);
							
							stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, null,
								lineSizeYInStitches, null, null, false, false, null));
							
							if (lineSteppingRemainingYInStitches != 0)
							{
								numberOfRowsKnit += lineSteppingRemainingYInStitches;

								stitchInfo.Add(new ShapeSizeDescription(functionString, 0, 1, null,
									lineSteppingRemainingYInStitches, null, null, false, false, null));
							}
							
							if (lineSteppingRemainingXInStitches != 0)
							{
								stitchInfo.Add(new ShapeSizeDescription(functionString, lineSteppingRemainingXInStitches, 1, null,
									0, null, null, false, false, null));
							}
						}
						
						// Stepping and factor are cleared so the closing total entry carries only
						// the running needle and row sums.
						steppingX = null;
						groupFactor = null;
						
						stitchInfo.Add(new ShapeSizeDescription(totalLabel, steppingX, groupFactor, totalNeedlesWidth, numberOfRowsKnit, 
							null, null, false, false, null));
					}
				}
			}
		}
		
		return stitchInfo;
	}
	
	/// <summary>
	/// This is the element version of the description. Lines come from the element's ShapeLinesRef,
	/// and no start values are tracked. WithoutFunction lines that change both sizes or neither
	/// size are expanded like function lines. The result is empty for a null element.
	/// </summary>
	private static List<ShapeSizeDescription> GetDescriptionOfHalfShape(IShapeElementDataViewModel singleShape, int numberOfRowsKnit, string totalLabel, 
		int totalNeedlesWidth, LineLocation sideOfShape)
	{
		var stitchInfo = new List<ShapeSizeDescription>();
		var functionString = string.Empty;

		var orderedShapeLines = new List<ITableItemRefShapeLine>();
		var shapeLine1 = new List<ITableItemRefShapeLine>();
		
		if (singleShape != null)
		{
			// Lines of the half are ordered by MainIndex for the sub-line lookup. The main lines
			// are the non-sub lines in source order; when there are none, all lines of the half
			// are used.
			var singleShapeSideLines = singleShape.ShapeLinesRef.Where(x => x.LineLocationForMainLine == sideOfShape).ToList();
			orderedShapeLines = singleShapeSideLines.OrderBy(l => l.MainIndex).ToList();
			shapeLine1 = singleShapeSideLines.Where(l => !l.IsSubItem).ToList();
				
			if (shapeLine1.Count == 0)
			{
				shapeLine1 = orderedShapeLines;
			}
		}

		foreach (var shapeLine in shapeLine1)
		{
			var lineSizeYInStitches = 0;
			int? steppingX = null;
			int? groupFactor = null;
			int? lineSizeYInStitchesTotal = null;
			var startGr = false;
			var isEnd = false;
			var addingTotal = false;

			// As in the single-shape overload, a width-only line adds its X size to the needles.
			// Here addingTotal guards every later width addition for this main line, grouped ones
			// included.
			if (shapeLine.LineSizeYInStitches == 0 && shapeLine.LineSizeXInStitches != 0)
			{
				lineSizeYInStitchesTotal = shapeLine.LineSizeXInStitches;
				lineSizeYInStitches = shapeLine.LineSizeYInStitches;
				numberOfRowsKnit += shapeLine.LineSizeYInStitches;
				groupFactor = null;
				steppingX = null;
				totalNeedlesWidth += Convert.ToInt32(lineSizeYInStitchesTotal);
				addingTotal = true;
			}

			if (shapeLine.LineSizeYInStitches != 0 && shapeLine.LineSizeXInStitches == 0)
			{
				lineSizeYInStitches = shapeLine.LineSizeYInStitches;
				numberOfRowsKnit += shapeLine.LineSizeYInStitches;
				lineSizeYInStitchesTotal = 0;
				isEnd = true;
				groupFactor = null;
				steppingX = null;
			}

			if (!shapeLine.IsCompletionLine || shapeLine.LineSizeYInStitches != 0 ||
			    shapeLine.LineSizeXInStitches != 0)
			{
				var shapeLineFunctionIndex = shapeLine.ShapeLineFunctionType;

				switch (shapeLineFunctionIndex)
				{
					case ShapeLineFunctionType.Narrowing:
						functionString = Translation.TranslationManager.Translation["Narrowing_ShapeLineFunctionLabel"].ToString();
						startGr = true;
						break;
					case ShapeLineFunctionType.Widening:
						functionString = Translation.TranslationManager.Translation["Widening_ShapeLineFunctionLabel"].ToString();
						startGr = true;
						break;
					case ShapeLineFunctionType.MultiStepNarrowing:
						functionString = Translation.TranslationManager.Translation["MultiNarrowGroupLineEdit"].ToString();
						startGr = true;
						break;
					case ShapeLineFunctionType.MultiStepWidening:
						functionString = Translation.TranslationManager.Translation["MultiWidenLineTableHeader"].ToString();
						startGr = true;
						break;
					case ShapeLineFunctionType.BindOff:
						functionString = Translation.TranslationManager.Translation["BindOff_TabItem_ShapeBorderOptions"].ToString();
						startGr = true;
						break;
					case ShapeLineFunctionType.Gore:
						functionString = Translation.TranslationManager.Translation["GoreTypeShapeEditorTextBoxDropItem"].ToString();
						startGr = true;
						break;
					// WithoutFunction lines that change both width and height, or neither, are treated as a
					// "without function" group and go through the stepping logic. The empty check
					// inside is never true, because the outer test already needs exactly one size
					// to be non-zero.
					case ShapeLineFunctionType.WithoutFunction:
						if (shapeLine.LineSizeXInStitches != 0 && shapeLine.LineSizeYInStitches == 0 || shapeLine.LineSizeXInStitches == 0 && shapeLine.LineSizeYInStitches != 0) 
						{ 
							if (shapeLine.LineSizeYInStitches == 0 && shapeLine.LineSizeXInStitches == 0)
							{
								functionString = string.Empty;
							}
							else if (!isEnd)
							{
								functionString = Translation.TranslationManager.Translation["Needles"].ToString();
							}
							else
							{
								functionString = Translation.TranslationManager.Translation["SearchAndReplace_Rows_SearchHit"].ToString();
							}
						}
						else
						{
							functionString = Translation.TranslationManager.Translation["ShapeLineViewModel_Label_WithoutFunction"].ToString();
							startGr = true;
						}
						break;
					default:
						if (shapeLine.LineSizeYInStitches == 0 && shapeLine.LineSizeXInStitches == 0)
						{
							functionString = string.Empty;
						}
						else if (!isEnd)
						{
							functionString = Translation.TranslationManager.Translation["Needles"].ToString();
						}
						else
						{
							functionString = Translation.TranslationManager.Translation["SearchAndReplace_Rows_SearchHit"].ToString();
						}
						break;
				}
				
				// A plain line adds itself and then the running total, the same pair the
				// single-shape overload produces.
				if (!startGr)
				{
					stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, lineSizeYInStitchesTotal, 
						lineSizeYInStitches, null, null, false, false, null));
					stitchInfo.Add(new ShapeSizeDescription(totalLabel, null, null, totalNeedlesWidth, 
						numberOfRowsKnit, null, null, false, false, null));
				}
				else
				{
					// Sub lines are matched through MainIndex. The list to walk is built as in the
					// single-shape overload but sorted by SubIndex, not SortIndex.
					var subItems = orderedShapeLines.Where(sh => sh.MainIndex == shapeLine.MainIndex && sh.IsSubItem).ToList();

					var subItemsDliweryFromRadioGroup1 = subItems.GroupBy(sh => sh.GroupFactorId).Select(l => l.First()).ToList();
					var subItemsDliweryFromRadioGroup2 = subItems.Where(l => l.GroupFactorId == 0).ToList();
						
					var distinctGroupFactorItems = subItemsDliweryFromRadioGroup1.Concat(subItemsDliweryFromRadioGroup2)
						.Distinct().OrderBy(l => l.SubIndex).ToList();
					
					if (subItems.Count != 0)
					{
						for (var subItem = 0; subItem < distinctGroupFactorItems.Count; subItem++)
						{
							if (distinctGroupFactorItems[subItem].GroupFactor > 1)
							{
								var lines = subItems.Where(l => l.GroupFactorId == distinctGroupFactorItems[subItem].GroupFactorId).ToList();
								var cnt = 0;

								foreach (var shapeLine3 in lines)
								{
									
									var groupFactor1 = distinctGroupFactorItems[subItem].GroupFactor;
									var groupFactorId = distinctGroupFactorItems[subItem].GroupFactorId;
									var groupStart = shapeLine3 == lines.First();
									var groupEnd = shapeLine3 == lines.Last();

									steppingX = shapeLine3.LineSteppingXInStitches;
									groupFactor = shapeLine3.SteppingFactor;
									lineSizeYInStitches = shapeLine3.LineSteppingYInStitches;

									// In this overload a repeated group adds the main line's X
									// size to the width once, not each sub line's size times the
									// factor. addingTotal then blocks any further width from this
									// main line.
									if(!addingTotal)
									{
										totalNeedlesWidth += Convert.ToInt32(shapeLine.LineSizeXInStitches);
										addingTotal = true;
									}
									
									numberOfRowsKnit += Convert.ToInt32(lineSizeYInStitches * groupFactor * groupFactor1);
									// cnt here sums the stepping Y size times the group factor.
									// For example, lines with stepping Y 2 and 3 and group factor
									// 2 give cnt 4 and then 10.
									cnt += shapeLine3.LineSteppingYInStitches * groupFactor1;
									
									stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, 
										null, lineSizeYInStitches, groupFactor1, groupFactorId, groupStart, 
										groupEnd, cnt));
								}

								continue;
							}

							steppingX = distinctGroupFactorItems[subItem].LineSteppingXInStitches;
							groupFactor = distinctGroupFactorItems[subItem].SteppingFactor;
							lineSizeYInStitches = distinctGroupFactorItems[subItem].LineSteppingYInStitches;

							// Stepping width is skipped once the width has been taken from the
							// line size or from a repeated group.
							if (!addingTotal)
								totalNeedlesWidth += Convert.ToInt32((steppingX * groupFactor));
							
							numberOfRowsKnit += Convert.ToInt32((lineSizeYInStitches * groupFactor));
							
							stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, null, 
								lineSizeYInStitches, null, null, false, false, null));
						}
					}
					else
					{
						steppingX = shapeLine.LineSteppingXInStitches;
						groupFactor = shapeLine.SteppingFactor;
						lineSizeYInStitches = shapeLine.LineSteppingYInStitches;

						var lineSteppingRemainingYInStitches = shapeLine.LineSteppingRemainingYInStitches;
						var lineSteppingRemainingXInStitches = shapeLine.LineSteppingRemainingXInStitches;

						// Both the stepping width and the remaining width are guarded by
						// addingTotal. Rows are added in every case, remainder rows included.
						if (!addingTotal)
						{
							totalNeedlesWidth += Convert.ToInt32((steppingX * groupFactor));

							if (lineSteppingRemainingXInStitches != 0)
							{
								totalNeedlesWidth += lineSteppingRemainingXInStitches;
							}
						}

						numberOfRowsKnit += Convert.ToInt32(lineSizeYInStitches * groupFactor);

						stitchInfo.Add(new ShapeSizeDescription(functionString, steppingX, groupFactor, 
							null, lineSizeYInStitches, null, null, false, false, null));
						
						if (lineSteppingRemainingYInStitches != 0)
						{
							numberOfRowsKnit += lineSteppingRemainingYInStitches;

							stitchInfo.Add(new ShapeSizeDescription(functionString, 0, 
								1, null, lineSteppingRemainingYInStitches, null, null, false, false, null));
						}

						if (lineSteppingRemainingXInStitches != 0)
						{
							stitchInfo.Add(new ShapeSizeDescription(functionString, lineSteppingRemainingXInStitches, 
								1, null, 0, null, null, false, false, null));
						}
					}
					
					// Stepping and factor are cleared so the closing total carries only the sums.
					steppingX = null;
					groupFactor = null;
					
					stitchInfo.Add(new ShapeSizeDescription(totalLabel, steppingX, groupFactor, totalNeedlesWidth, 
						numberOfRowsKnit, null, null, false, false, null));
				}
			}
		}

		return stitchInfo;
	}
	
	/// <summary>
	/// Copies the shape's marks into MarkingPoint values in table order; a shape without marks
	/// gives an empty list.
	/// </summary>
	private static List<MarkingPoint> CollectMarkingPoints(ISingleShapeData singleShape)
	{
		var markingPoints = new List<MarkingPoint>();
		// Every mark keeps both its cm and stitch
		// positions.
		foreach (var shapeMark in singleShape.TableShapeMark.Where(x => true /* x.OriginPointAllSizes != OriginKind.Class: other version */))
		{
			var positionInCm = shapeMark.AbsolutePositionInCm;
			var positionInStitches = shapeMark.AbsolutePositionInStitches;
			var markName = shapeMark.Name;
			// The arguments are passed as cm X, cm Y, stitch X, stitch Y and then the mark name.
			markingPoints.Add(new MarkingPoint(positionInCm.X, positionInCm.Y, positionInStitches.X,
				positionInStitches.Y, markName));
		}
		return markingPoints;
	}
}
