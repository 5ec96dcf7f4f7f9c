	/*
	 * Reduces a list of pixel colors to a small set of pattern colors by frequency clustering.
	 * ImageClustering counts how often each distinct color occurs and keeps the most frequent
	 * colors as cluster centers. It pairs each center with the nearest pattern color not yet
	 * taken, then maps every distinct color to its nearest center and rewrites each pixel through
	 * that map. The map is handed back to the caller and can later be applied on its own through
	 * ImageAllocationClustering. Nearness is squared distance over the A, R, G and B channels, and
	 * both the pixel list and the caller's pattern list are changed in place.
	 */
	namespace Phx.Components.Business
	{
		using System;
		using System.Collections.Generic;
		using System.Linq;
		using System.Windows.Media;
		using Phx.Components.Business.TypeDefinition;
		using Phx.Components.Tools.ImageImport.Type;

		/// <summary>
		/// This class has functions to process image with clustering technique.
		/// </summary>
		public class ClusterInformation
		{
			/// <summary>
			/// Gets the image clustering.
			/// </summary>
			/// <param name="reducedImagePixelInformation"> The reduced image pixel information. </param>
			/// <param name="numberOfClusters"> The number of clusters. </param>
			/// <param name="patternColorDetail"> The pattern color detail. </param>
			/// <param name="progressAction"> The progress action. </param>
			/// <param name="patternColorMap"> The pattern color map. </param>
			/// <returns> The <see cref = "IList{NoiseReducedPixelInformation}" />. </returns>
			public IList<NoiseReducedPixelInformation> ImageClustering(IList<NoiseReducedPixelInformation> reducedImagePixelInformation, int numberOfClusters, IList<PatternColor> patternColorDetail, Action<double, int> progressAction, out Dictionary<Color, PatternColor> patternColorMap)
			{
				// totalColors receives every distinct color ordered by frequency, while colorList
				// holds only the first numberOfClusters of them, which act as the cluster centers.
				IList<Color> colorList = this.GetColorList(reducedImagePixelInformation, numberOfClusters, out List<Color> totalColors);
				// Needs both lists from GetColorList, so it must run after it; it also removes the
				// chosen entries from patternColorDetail.
				patternColorMap = this.GetColorPatterDictionary(totalColors, colorList, patternColorDetail, progressAction);
				// Every pixel color is a key of the map, because the map was built from the
				// distinct colors of this same list.
				return ColorReduction(reducedImagePixelInformation, patternColorMap, progressAction);
			}

			/// <summary>
			/// Applies an existing map without recomputing clusters; each pixel color must already
			/// be a key of patternColorMap, or the dictionary indexer throws KeyNotFoundException.
			/// </summary>
			public IList<NoiseReducedPixelInformation> ImageAllocationClustering(IList<NoiseReducedPixelInformation>
				reducedImagePixelInformation, Action<double, int> progressAction, Dictionary<Color, PatternColor> patternColorMap)
			{
				// Progress is reported only at 0 and 100, under stage id 13, the same id that
				// ColorReduction uses.
				progressAction.Invoke(0.0, 13);
				for (int pixelIdx = 0; pixelIdx < reducedImagePixelInformation.Count; pixelIdx++)
				{
					PatternColor patternColor = patternColorMap[reducedImagePixelInformation[pixelIdx].PixelColor];

					Color colorN = new Color();
					bool isTransparent = patternColor.NeedleState == NeedleAssignmentState.Transparent;
					bool isNoAction = patternColor.NeedleState == NeedleAssignmentState.NoAction;
					// Pixels whose pattern is marked Transparent or NoAction take the fixed helper
					// color for that state instead of the mapped pattern color.
					if (isTransparent || isNoAction)
					{
						byte transA = 0;
						byte transR = 0;
						byte transG = 0;
						byte transB = 0;
						colorN.A = isTransparent ? Helper.TransparentNeedleActionColor.A : isNoAction ? Helper.NoActionNeedleActionColor.A : transA;
						colorN.R = isTransparent ? Helper.TransparentNeedleActionColor.R : isNoAction ? Helper.NoActionNeedleActionColor.R : transR;
						colorN.G = isTransparent ? Helper.TransparentNeedleActionColor.G : isNoAction ? Helper.NoActionNeedleActionColor.G : transG;
						colorN.B = isTransparent ? Helper.TransparentNeedleActionColor.B : isNoAction ? Helper.NoActionNeedleActionColor.B : transB;
						reducedImagePixelInformation[pixelIdx].PixelColor = colorN;
					}
					else
					{
						reducedImagePixelInformation[pixelIdx].PixelColor = patternColor.MappedPatternColor;
					}
				}

				progressAction.Invoke(100.00, 13);
				// The same list instance is returned, with its elements changed in place.
				return reducedImagePixelInformation;
			}

			/// <summary>
			/// Gets the color list.
			/// </summary>
			/// <param name="reducedPixelInfn"> The reduced pixel infn. </param>
			/// <param name="numberOfColors"> The number of colors. </param>
			/// <param name="totalColors"> The total colors. </param>
			/// <returns> The <see cref = "IList{Color}" />. </returns>
			private IList<Color> GetColorList(IList<NoiseReducedPixelInformation> reducedPixelInfn, int numberOfColors, out List<Color> totalColors)
			{
				// Counts occurrences per distinct color; three red pixels and one blue pixel give
				// {red: 3, blue: 1}.
				Dictionary<Color, int> colorInformation = new Dictionary<Color, int>();

				foreach (NoiseReducedPixelInformation reducedPixel in reducedPixelInfn)
				{
					if (colorInformation.ContainsKey(reducedPixel.PixelColor))
					{
						colorInformation[reducedPixel.PixelColor]++;
					}
					else
					{
						colorInformation[reducedPixel.PixelColor] = 1;
					}
				}

				// Order by color frequencies
				Dictionary<Color, int> dictionary = colorInformation.OrderByDescending(entry => entry.Value).ToDictionary(pair => pair.Key, pair => pair.Value);

				// The dictionary is built from the descending sequence, so its keys hold each
				// distinct color once, most frequent first.
				totalColors = dictionary.Keys.ToList();

				// If numberOfColors exceeds the number of distinct colors, Take returns all of
				// them; zero or a negative count gives an empty list.
				return dictionary.Keys.Take(numberOfColors).ToList();
			}

			/// <summary>
			/// Gets the color pattern dictionary.
			/// </summary>
			/// <param name="totalColors"> The total colors. </param>
			/// <param name="sortedColorList"> The sorted color list. </param>
			/// <param name="patternColorDetail"> The pattern color detail. </param>
			/// <param name="progressAction"> The progress action. </param>
			/// <returns> The <see cref = "Dictionary{Color, PatternColor}" />. </returns>
			private Dictionary<Color, PatternColor> GetColorPatterDictionary(List<Color> totalColors, IList<Color> sortedColorList, IList<PatternColor> patternColorDetail, Action<double, int> progressAction)
			{
				// The resultant pattern color map
				var patternColorMap = new Dictionary<Color, PatternColor>();

				// The interim pattern color map
				Dictionary<Color, PatternColor> interimPatternColorMap = new Dictionary<Color, PatternColor>();

				// Stage id 12 marks this mapping step; only its start and end are reported.
				progressAction.Invoke(0.0, 12);

				// Iterate through the most dominant cluster colors and get the nearest pattern color for each
				foreach (Color sourceColor in sortedColorList)
				{
					// The starting bound only has to exceed the largest possible distance, 4 ×
					// 255² = 260100, so the first candidate always replaces it.
					double lowestColorDiff = int.MaxValue;
					int patternColorIndex = 0;
					for (int patternDetailIDx = 0; patternDetailIDx < patternColorDetail.Count; patternDetailIDx++)
					{
						Color patternColor = patternColorDetail[patternDetailIDx].MappedPatternColor;
						int deltaA = sourceColor.A - patternColor.A;
						int deltaR = sourceColor.R - patternColor.R;
						int deltaG = sourceColor.G - patternColor.G;
						int deltaB = sourceColor.B - patternColor.B;

						int powA = deltaA * deltaA;
						int powR = deltaR * deltaR;
						int powG = deltaG * deltaG;
						int powB = deltaB * deltaB;

						// Squared distance over four channels; for example (255,200,100,50)
						// against (255,190,110,50) gives 0 + 100 + 100 + 0 = 200.
						int product = powA + powR + powG + powB;

						// An exact match cannot be beaten, so the search stops early.
						if (product == 0)
						{
							patternColorIndex = patternDetailIDx;
							break;
						}

						// Strict less-than keeps the earliest candidate when two distances tie.
						if (product < lowestColorDiff)
						{
							lowestColorDiff = product;
							patternColorIndex = patternDetailIDx;
						}
					}

					PatternColor tempPatternColor = patternColorDetail[patternColorIndex];
					tempPatternColor.ReducedOriginalColor = sourceColor;
					interimPatternColorMap.Add(sourceColor, tempPatternColor);
					// Removing the chosen entry stops two centers from claiming the same pattern
					// color, so each later, less frequent center picks only from what the earlier
					// ones left; this also shrinks the caller's list.
					patternColorDetail.RemoveAt(patternColorIndex);
				}

				// Assign the total color pixel to the pattern
				foreach (Color pixelColor in totalColors)
				{
					// Same nearest search, but against the cluster centers, so every distinct
					// color is assigned to one center; a center matches itself at distance zero.
					double lowestColorDiff = int.MaxValue;
					int clusterIndex = 0;
					for (int sIdx = 0; sIdx < sortedColorList.Count; sIdx++)
					{
						Color clusterColor = sortedColorList[sIdx];
						int deltaA = pixelColor.A - clusterColor.A;
						int deltaR = pixelColor.R - clusterColor.R;
						int deltaG = pixelColor.G - clusterColor.G;
						int deltaB = pixelColor.B - clusterColor.B;

						int powA = deltaA * deltaA;
						int powR = deltaR * deltaR;
						int powG = deltaG * deltaG;
						int powB = deltaB * deltaB;

						int product = powA + powR + powG + powB;

						if (product == 0)
						{
							clusterIndex = sIdx;
							break;
						}

						if (product < lowestColorDiff)
						{
							lowestColorDiff = product;
							clusterIndex = sIdx;
						}
					}

					// The lookup succeeds because each center was added to the interim map in the
					// first loop.
					PatternColor tempPatternColor = interimPatternColorMap[sortedColorList[clusterIndex]];
					tempPatternColor.ReducedOriginalColor = pixelColor;
					// Add never meets a duplicate key, since totalColors holds each distinct color
					// once.
					patternColorMap.Add(pixelColor, tempPatternColor);
				}

				progressAction.Invoke(100.0, 12);

				// Return the color to pattern map
				return patternColorMap;
			}

			/// <summary>
			/// Rewrites each pixel's color through the map built by GetColorPatterDictionary and
			/// returns the same list.
			/// </summary>
			private static IList<NoiseReducedPixelInformation> ColorReduction(IList<NoiseReducedPixelInformation> reducedColorInformation, Dictionary<Color, PatternColor> colorList, Action<double, int> progressAction)
			{
				progressAction.Invoke(0.0, 13);

				for (int pixelIdx = 0; pixelIdx < reducedColorInformation.Count; pixelIdx++)
				{
					PatternColor patternColor = colorList[reducedColorInformation[pixelIdx].PixelColor];

					Color colorN = new Color();
					bool isTransparent = patternColor.NeedleState == NeedleAssignmentState.Transparent;
					bool isNoAction = patternColor.NeedleState == NeedleAssignmentState.NoAction;
					if (isTransparent || isNoAction)
					{
						byte transA = 0;
						byte transR = 0;
						byte transG = 0;
						byte transB = 0;
						colorN.A = isTransparent ? Helper.TransparentNeedleActionColor.A : isNoAction ? Helper.NoActionNeedleActionColor.A : transA;
						colorN.R = isTransparent ? Helper.TransparentNeedleActionColor.R : isNoAction ? Helper.NoActionNeedleActionColor.R : transR;
						colorN.G = isTransparent ? Helper.TransparentNeedleActionColor.G : isNoAction ? Helper.NoActionNeedleActionColor.G : transG;
						colorN.B = isTransparent ? Helper.TransparentNeedleActionColor.B : isNoAction ? Helper.NoActionNeedleActionColor.B : transB;
					}
					else
					{
						colorN = patternColor.MappedPatternColor;
					}

					// Assigning after the branch writes either the helper color or the mapped
					// pattern color in one place.
					reducedColorInformation[pixelIdx].PixelColor = colorN;
				}

				progressAction.Invoke(100.00, 13);

				return reducedColorInformation;
			}

			/// <summary>
			/// Returns the palette color nearest to the given color, not its index, using the same
			/// four-channel squared distance; an empty palette returns the input color unchanged.
			/// </summary>
			private static Color GetNearestColorIndex(Color color, IList<Color> palette)
			{
				int index = 0;
				int shortestDistance = int.MaxValue;
				if (palette.Count == 0)
				{
					return color;
				}

				for (int i = 0; i < palette.Count; i++)
				{
					Color temp = palette.ElementAt(i);
					int deltaA = color.A - temp.A;
					int deltaR = color.R - temp.R;
					int deltaG = color.G - temp.G;
					int deltaB = color.B - temp.B;

					int powA = deltaA * deltaA;
					int powR = deltaR * deltaR;
					int powG = deltaG * deltaG;
					int powB = deltaB * deltaB;

					int product = powA + powR + powG + powB;

					if (product == 0)
					{
						index = i;
						break;
					}

					if (product < shortestDistance)
					{
						shortestDistance = product;
						index = i;
					}
				}

				// When distances tie, the first closest entry wins, as in the loops above.
				return palette.ElementAt(index);
			}
		}
	}
