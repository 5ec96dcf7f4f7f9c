/*
 * Builds a color-bar image from BGRA pixel data. Every distinct color of the whole image, apart
 * from the two marker colors, gets a fixed slot in a sorted list. For each source row, each color
 * in that row is painted into its slot, and empty slots stay zero. The changes between rows are
 * run-length counted into the DisplayItem list.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.Business.TypeDefinition
{
	public class ImageModifier
	{
		public BitmapSource CreateColorBarImage(byte[] imageBytes, int pixelWidth, int pixelHeight, ref IList<DisplayItem> displayitemList, Action<double, int> progressAction)
		{
			if (progressAction == null)
			{
				progressAction = (value, hashcode) => { };
			}

			List<byte> totalBytes = new List<byte>();

			// imageBytes must hold pixelWidth × pixelHeight × 4 bytes, because each row below
			// copies exactly one line of that size.
			int lineWidthInBytes = pixelWidth * 4;
			var outputColors = Helper.GetDistinctColors(imageBytes).ToList();
			outputColors.Sort(Helper.GetColorComparison());
			outputColors.Remove(Helper.TransparentNeedleActionColor);
			outputColors.Remove(Helper.NoActionNeedleActionColor);

			int width;
			int colorCount = outputColors.Count;

			// Fewer colors give wider slots: 8 colors take 6 pixels each, for a bar 48 pixels
			// wide. With 0 colors the width falls to 1.
			if (colorCount >= 1 && colorCount <= 5)
			{
				width = 10;
			}
			else if (colorCount >= 6 && colorCount <= 10)
			{
				width = 6;
			}
			else if (colorCount >= 11 && colorCount <= 20)
			{
				width = 5;
			}
			else if (colorCount >= 21 && colorCount <= 30)
			{
				width = 4;
			}
			else if (colorCount >= 31 && colorCount <= 50)
			{
				width = 3;
			}
			else if (colorCount >= 51 && colorCount <= 100)
			{
				width = 2;
			}
			else
			{
				width = 1;
			}

			var bytesPerElement = width * 4;

			List<Color> previousList = new List<Color>();
			HashSet<Color> processed = new HashSet<Color>();
			int processedBytes = 0;

			for (int y = 0; y < pixelHeight; y++)
			{
				var resultLine = new byte[lineWidthInBytes];

				int z = 0;
				while (processedBytes < lineWidthInBytes * (1 + y))
				{
					resultLine[z] = imageBytes[processedBytes];
					processedBytes++;
					z++;
				}

				var outputBytes = new byte[colorCount * bytesPerElement];

				processed.Clear();
				for (int i = 0; i < resultLine.Length; i += 4)
				{
					var currentColor = Color.FromArgb(resultLine[i + 3], resultLine[i + 2], resultLine[i + 1], resultLine[i]);

					if (currentColor != Helper.NoActionNeedleActionColor && currentColor != Helper.TransparentNeedleActionColor && processed.Add(currentColor))
					{
						// The slot is the color's position in the sorted, global list, so a color
						// keeps the same column in every row.
						int idx = outputColors.IndexOf(currentColor) * bytesPerElement;
						for (int j = idx; j < bytesPerElement + idx; j += 4)
						{
							outputBytes[j] = resultLine[i];
							outputBytes[j + 1] = resultLine[i + 1];
							outputBytes[j + 2] = resultLine[i + 2];
							outputBytes[j + 3] = resultLine[i + 3];
						}
					}
				}

				int countValue = processed.Count;

				// Each item's Text is the number of colors in a row, and its Count is how many
				// rows in a row have an equal set. Rows {A,B}, {A,B}, {C} give "2" with Count 2,
				// then "1" with Count 1.
				if (y == 0)
				{
					DisplayItem displayitem = new DisplayItem() { Text = countValue.ToString(), Count = 1 };
					displayitemList.Add(displayitem);
				}
				else
				{
					bool isDifferent = false;
					foreach (var currColor in processed)
					{
						isDifferent = isDifferent || !previousList.Contains(currColor);
						if (isDifferent)
							break;
					}

					// A set that is a subset with the same count is equal, so together these tests
					// find any change in the set.
					isDifferent = isDifferent || countValue != previousList.Distinct().Count();

					var dispitem = new DisplayItem();
					if (isDifferent)
					{
						if (y > 0)
						{
							dispitem = new DisplayItem() { Text = countValue.ToString(), Count = 1 };
							displayitemList.Add(dispitem);
						}
					}
					else
					{
						// The list is only added to and never cleared, so entries the caller
						// already had stay in front.
						if (displayitemList.Count > 0 &&
							displayitemList[displayitemList.Count - 1].Text == countValue.ToString())
						{
							displayitemList[displayitemList.Count - 1].Count += 1;
						}
					}
				}
				previousList = new List<Color>(processed);

				totalBytes.AddRange(outputBytes);
				if (pixelHeight > 1)
				{
					progressAction((y * 100) / (pixelHeight - 1), 6);
				}
				else
				{
					progressAction(100, 6);
				}
			}

			// With no remaining colors, each row has zero bytes, and a single transparent pixel is
			// returned in place of an empty bitmap.
			if (totalBytes.Count == 0)
			{
				return Helper.GetImageSource(new byte[4], 1, 1);
			}

			return Helper.GetImageSource(totalBytes.ToArray(), (colorCount * width), pixelHeight);
		}
	}
}
