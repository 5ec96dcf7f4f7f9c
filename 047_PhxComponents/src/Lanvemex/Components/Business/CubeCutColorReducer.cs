namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using System.Windows.Media;
	using Phx.Components.Business.TypeDefinition;

	/// <summary>
	/// Depending on the <see cref="ColorReductionType"/>
	/// Splits color cubes by direction of max variance in rgb space of color pixel counts
	/// reducing color count to the target.
	/// </summary>
	public class CubeCutColorReducer : IColorReducer
	{
		/// <summary>
		/// An instance of <see cref="ColorReductionType"/> to use for reduction type
		/// </summary>
		private readonly ColorReductionType type;

		/// <summary>
		/// Initializes a new instance of the <see cref="CubeCutColorReducer"/> class.
		/// Default constructor
		/// </summary>
		/// <param name="type">
		/// An instance of <see cref="ColorReductionType"/> to indicate the color reduction type.
		/// </param>
		public CubeCutColorReducer(ColorReductionType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Gets a map of each color to the color of the cube it is reduced to.
		/// </summary>
		/// <param name="colorCount">
		/// The number of colors required.
		/// </param>
		/// <param name="totalColors">
		/// The total number of colors.
		/// </param>
		/// <param name="progressAction"> An instance of delegate for progress indication callback function. </param>
		/// <returns>
		/// Dictionary with color as key and the cube color as value.
		/// </returns>
		public Dictionary<Color, Color> GetReducedColorMap(int colorCount, IList<KeyValuePair<Color, int>> totalColors, Action<double, int> progressAction)
		{
			if (progressAction == null)
			{
				progressAction = (value, hashcode) => { };
			}

			return GetReducedColorPalette(this.CreateCubes(colorCount, totalColors, progressAction), progressAction);
		}

		/// <summary>
		/// Gets the reduced color palette using the cubes.
		/// </summary>
		/// <param name="cubes"> List of <see cref = "ICube" />. </param>
		/// <param name="progressAction"> An instance of delegate for progress indication callback function. </param>
		/// <returns> The Dictionary of original color and corresponding approximated color. </returns>
		private static Dictionary<Color, Color> GetReducedColorPalette(List<ICube> cubes, Action<double, int> progressAction)
		{
			Dictionary<Color, Color> colorCubeMap = new Dictionary<Color, Color>();
			// At least 2 is used as the divisor so one or zero cubes do not divide by zero in the
			// progress percentage.
			int progress = cubes.Count < 2 ? 2 : cubes.Count - 1;
			progressAction.Invoke(0, 3);
			// With 256 or more cubes each color takes its own cube's color directly, avoiding a
			// palette search per color.
			if (cubes.Count >= 256)
			{
				List<Color> tempColorPalette = new List<Color>();
				for (int i = 0; i < cubes.Count; i++)
				{
					// store current color of the cube in temporary color palette to use for most near color search later
					tempColorPalette.Add(cubes[i].CubeColor);
				}

				// below step traces palette indices for all the colors belonging to the corresponding cube
				for (int i = 0; i < cubes.Count; i++)
				{
					foreach (KeyValuePair<Color, int> colorPair in cubes[i].ColorInfos)
					{
						if (!colorCubeMap.ContainsKey(colorPair.Key))
						{
							// Find the palette to add. Define the nearest color
							// Since cube color is the average of all the constituent colors
							// the cube that the inner color belongs to would be the closest
							colorCubeMap.Add(colorPair.Key, cubes[i].CubeColor);
						}
					}

					progressAction.Invoke(i * 100 / progress, 3);
				}
			}

			// With fewer than 256 cubes each color is mapped to the nearest color in the palette.
			else
			{
				List<Color> tempColorPalette = new List<Color>();
				for (int i = 0; i < cubes.Count; i++)
				{
					// store current color of the cube in temporary color palette to use for most near color search later
					tempColorPalette.Add(cubes[i].CubeColor);
				}

				// below step traces palette indices for all the colors belonging to the corresponding cube
				for (int i = 0; i < cubes.Count; i++)
				{
					foreach (KeyValuePair<Color, int> colorPair in cubes[i].ColorInfos)
					{
						// A color already mapped keeps its first assignment if it appears in more
						// than one cube.
						if (!colorCubeMap.ContainsKey(colorPair.Key))
						{
							// Find the palette to add. Define the nearest color
							colorCubeMap.Add(colorPair.Key, GetBestMatchingColor(colorPair.Key, tempColorPalette));
						}
					}

					progressAction.Invoke(i * 100 / progress, 3);
				}
			}

			return colorCubeMap;
		}

		public static Color GetBestMatchingColor(Color targetColor, List<Color> colorList)
		{
			if (colorList == null || colorList.Count == 0)
			{
				throw new ArgumentException("Color list must not be null or empty.");
			}

			// Find the color with the minimal distance
			Color bestMatch = colorList.OrderBy(c => ColorDistance(c, targetColor)).First();

			return bestMatch;
		}

		// Function to calculate the distance between two colors
		private static double ColorDistance(Color c1, Color c2)
		{
			var rDiff = c1.R - c2.R;
			var gDiff = c1.G - c2.G;
			var bDiff = c1.B - c2.B;
			// Alpha is ignored, so colors differing only in alpha are at distance zero.
			return Math.Sqrt(rDiff * rDiff + gDiff * gDiff + bDiff * bDiff);
		}

		/// <summary>
		/// Create the cubes
		/// </summary>
		/// <param name="colorCount">The color count</param>
		/// <param name="totalColors">The colors</param>
		/// <param name="progressAction">The progress action</param>
		/// <returns>List of cube</returns>
		/// <exception cref="ArgumentOutOfRangeException">Incorrect color reduction type provided</exception>
		private List<ICube> CreateCubes(int colorCount, IList<KeyValuePair<Color, int>> totalColors, Action<double, int> progressAction)
		{
			List<ICube> cubes = new List<ICube>();
			switch (this.type)
			{
				case ColorReductionType.MedianCutColorReducer:
					MedianBasedCube medianBasedCube = new MedianBasedCube(totalColors, colorCount);
					cubes.AddRange(medianBasedCube.Cubes);
					break;
				case ColorReductionType.MostRankedCutColorReducer:
					cubes.Add(new RankBasedCube(totalColors));
					SplitCubes(cubes, colorCount, progressAction);
					break;
				default:
					// Only the median and most ranked reduction types are supported.
					throw new ArgumentOutOfRangeException("ColorReductionType");
			}

			return cubes;
		}

		/// <summary>
		/// Splits the cubes progressively until the desired count is reached.
		/// </summary>
		/// <param name="cubes">The cubes reference</param>
		/// <param name="count">The number of needles that need to be there in the final picture</param>
		/// <param name="progressAction">Method to update the progress on the UI</param>
		private void SplitCubes(List<ICube> cubes, int count, Action<double, int> progressAction)
		{
			// Cubes with a single color cannot be split; a result of -1 means nothing more can be
			// split and the loop stops below the target count.
			int indexOfLastMostSplittableCube = cubes.FindLastIndex(cube => cube.ColorInfos.Count > 1);
			while (cubes.Count < count && indexOfLastMostSplittableCube > -1)
			{
				// A target count of 1 makes the divisor zero, but the loop never runs then because
				// one cube already meets it.
				progressAction.Invoke(cubes.Count * 100 / (count - 1), 2);
				ICube left, right;
				cubes[indexOfLastMostSplittableCube].Split(out left, out right);
				cubes.RemoveAt(indexOfLastMostSplittableCube);
				// Right is inserted last at the same index, so it ends up before left in the list.
				cubes.Insert(indexOfLastMostSplittableCube, left);
				cubes.Insert(indexOfLastMostSplittableCube, right);

				// if we successfully split a cube with more than 2 colors in it then the next cube to 
				// split will be the one that it most left because the new cubes were created in it's place
				// otherwise, look for the next largest cube
				if (--indexOfLastMostSplittableCube < 0 || cubes[indexOfLastMostSplittableCube].ColorInfos.Count <= 2)
				{
					indexOfLastMostSplittableCube = cubes.FindLastIndex(cube => cube.ColorInfos.Count > 1);
				}
			}
		}
	}
}
