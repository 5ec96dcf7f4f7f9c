using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Tools.ImageImport;
using Phx.Components.Tools.ImageImport.Type;
using System.Linq;
using System.Collections.ObjectModel;
using Phx.Components.Business.Type;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using System.IO.Compression;

namespace Phx.Components.Business
{
	/// <summary>
	/// Implementierung von <see cref="IImageImport"/>: Funktionen, die Bitmap-Bilder/-Dateien einlesen und verändern können.
	/// </summary>
	internal class ImageImport : IImageImport
	{
		/// <summary>
		/// Shared between calls: the auto-create methods set it to the negation of the flag
		/// returned by GetTotalColors, and both GetPatternPalette and the Color-to-Color
		/// GetReducedBitmapSource branch on it. Callers using those methods directly get the value
		/// left by the last auto-create call, or false on a new instance.
		/// </summary>
		private bool ignoreTransparent;
		/// <summary>
		/// Lädt ein Bild aus einer Datei, reduziert die im Bild enthaltenen Farben auf die gegebene Anzahl und gibt dieses Bild als <see cref="BitmapSource"/> zurück.
		/// </summary>
		/// <param name="fileName">Pfad der Bild-Datei.</param>
		/// <param name="targetColorsCount">Anzahl der Zielfarben.</param>
		/// <returns>Das Bitmapbild.</returns>
		public BitmapSource GetAutoCreateBitmapSourceFromFile(string fileName, int targetColorsCount, ReductionTechnique reductionTechnique, ITableRefColor colorTable)
		{
			// Bilddatei laden, als Vollfarben-Bitmap zurückgeben
			var image = LoadBitmapSourceFromFile(fileName);
			// Gesamtliste der im Bild enthaltenen Farben auslesen
			var totalColors = GetTotalColors(image, null, out bool hasTransparent);
			// Must be set before the reductions below, which read it; both the 256-colour map and
			// the target map further down start from the full totalColors, not from the
			// intermediate image.
			ignoreTransparent = !hasTransparent;
			// auf max. 256 Farben reduzieren
			var reducedColorMap = GetReducedColorMap(256, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
			// Bitmap-Quelle rückgeben, enthält dann nur die hier reduzierten Farben
			var img = GetReducedBitmapSource(image, reducedColorMap, null);
			// auf Zielvorgabe reduzieren
			reducedColorMap = GetReducedColorMap(targetColorsCount, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
			// Braungarnpalette erzeugen
			var palette = GetPatternPalette(targetColorsCount, reducedColorMap.Values.Distinct().ToList(),colorTable);
			// Every key of the target-size map is tied to a palette entry: reducedColorMap gives
			// its reduced colour, palette turns that into a PatternColor, and each key receives
			// its own PhxClone result.
			var patternReducedColorMap = new Dictionary<Color, PatternColor>();
			// zugehörigen Farbpalettendatensatz für die reduzierte Farbe ermitteln, Zielanzahl Nadeln bestimmen
			foreach (var key in reducedColorMap.Keys)
			{
				var clone = palette[reducedColorMap[key]].PhxClone();
				patternReducedColorMap.Add(key, clone);
			}
			// The final step maps img, whose pixels carry the 256-colour values; in
			// GetReducedBitmapSource a pixel colour that is not a key of colorMap falls back to
			// the nearest key by squared ARGB distance, and isOriginalColor false draws
			// MappedPatternColor.
			var colorMap = new Dictionary<Color, PatternColor>(patternReducedColorMap);
			// auf Zielvorgabe reduzieren
			return reductionTechnique == ReductionTechnique.ColoredAreasReduction
				? GetReducedBitmapSource(img, colorMap, null, false)
				: GetDitheredImage(img, colorMap, null, false);
		}
		/// <summary>
		/// Lädt ein Bild aus einer Datei, reduziert die im Bild enthaltenen Farben auf die gegebene Anzahl und gibt dieses Bild als <see cref="PatternElement"/> zurück.
		/// </summary>
		/// <param name="fileName">Pfad der Bild-Datei.</param>
		/// <param name="targetColorsCount">Anzahl der Zielfarben.</param>
		/// <returns>Das <see cref="PatternElement"/>.</returns>
		public IPatternElementData GetAutoCreatePatternElementFromFile(string fileName, int targetColorsCount, ReductionTechnique reductionTechnique, bool is1X1Technic, ITableRefColor colorTable)
		{
			// Bilddatei laden, als Vollfarben-Bitmap zurückgeben
			var image = LoadBitmapSourceFromFile(fileName);
			// Gesamtliste der im Bild enthaltenen Farben auslesen
			var totalColors = GetTotalColors(image, null, out bool hasTransparent);
			// As in GetAutoCreateBitmapSourceFromFile, set before the calls that read the field.
			ignoreTransparent = !hasTransparent;
			// auf max. 256 Farben reduzieren
			var initialCutlist = GetReducedColorMap(256, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
			// Bitmap-Quelle rückgeben, enthält dann nur die hier reduzierten Farben
			var img = GetReducedBitmapSource(image, initialCutlist, null);
			// auf Zielvorgabe reduzieren
			var reducedColorMap = GetReducedColorMap(targetColorsCount, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
			// Braungarnpalette erzeugen
			var palette = GetPatternPalette(targetColorsCount, reducedColorMap.Values.Distinct().ToList(),colorTable);
			// Collects the uncloned palette entries; keys sharing a reduced colour yield the same
			// entry, so the set holds it once and becomes the target colour list used for the key
			// mapping in ExportImageToPatternElement.
			var filteredPatterncolors = new HashSet<PatternColor>();
			var patternReducedColorMap = new Dictionary<Color, PatternColor>();
			// zugehörigen Farbpalettendatensatz für die reduzierte Farbe ermitteln, Zielanzahl Nadeln bestimmen
			foreach (var key in reducedColorMap.Keys)
			{
				var color = palette[reducedColorMap[key]];
				var clone = color.PhxClone();
				filteredPatterncolors.Add(color);
				patternReducedColorMap.Add(key, clone);
			}
			var colorMap = new Dictionary<Color, PatternColor>(patternReducedColorMap);
			// auf Zielvorgabe reduzieren
			var reducedImage = reductionTechnique == ReductionTechnique.ColoredAreasReduction ? GetReducedBitmapSource(img, colorMap, null, false) : GetDitheredImage(img, colorMap, null, false);
			// Umwandeln in PatternElement
			return ExportImageToPatternElement(reducedImage, reducedImage.PixelWidth, reducedImage.PixelHeight,
												is1X1Technic, fileName, filteredPatterncolors.ToList<PatternColor>(), null);
		}

		/// <summary>
		/// Builds a new pattern element from a 32-bit B, G, R, A image; width and height must equal
		/// the image's pixel size, because the pixel offset runs straight through the copied
		/// buffer. With is1X1Checked each pixel fills two adjacent needles, so a 40 x 30 image
		/// gives an element 80 needles wide and 30 rows high.
		/// </summary>
		public IPatternElementData ExportImageToPatternElement(BitmapSource sourceImage, int width, int height, bool is1X1Checked, string fileName,IList<PatternColor> targetColors,
																Action<double, int> progressAction)
		{
			// A no-op keeps the progress calls unconditional; every report from this method passes
			// 8 as its second argument.
			progressAction = progressAction ?? new Action<double, int>((value, hashcode) => { return; });
			// With no target colours the key map stays empty, so every coloured needle gets the
			// default Key16.
			targetColors = targetColors ?? new List<PatternColor>();

			progressAction(0, 8);
			// neues PatternElement mit gegebenen Abmessungen erstellen
			var imagePatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
			// Front and rear defaults are Stitch; the loop below writes no needle actions of its
			// own.
			imagePatternElement.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Stitch;
			imagePatternElement.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Stitch;

			imagePatternElement.MetaData.KnittingTechnology = is1X1Checked ? KnittingTechnology.OneXOne : KnittingTechnology.AllNeedles;
			// Breite 2x bei 1x1-Technik, damit jedes Bild-Pixel auf zwei Nadeln abgebildet wird
			var copiedWidth = width * (is1X1Checked ? 2 : 1);
			var copiedHeight = height;
			imagePatternElement.CreatePatternElement(copiedWidth, copiedHeight);
			imagePatternElement.MetaData.Source = Data.PatternData.KnittingElements.PatternElementSource.ImageImport;

			// Farb-Mapping herstellen: RGB -> Pro-Number
			var keyByColor = new Dictionary<Color, Key16>();
			// When several target colours share one MappedPatternColor, the key of the first one
			// is kept.
			foreach (var patCol in targetColors)
			{
				if (!keyByColor.ContainsKey(patCol.MappedPatternColor))
				{
					keyByColor.Add(patCol.MappedPatternColor, patCol.Key);
				}
			}
			// Bildausschnitt auslesen
			var state = imagePatternElement.StateData;
			// The stride uses the image's own pixel width and 4 bytes per pixel, matching Pbgra32
			// images produced by this class.
			int stride = sourceImage.PixelWidth * 4;
			var srcPixels = new byte[stride * sourceImage.PixelHeight];
			sourceImage.CopyPixels(new Int32Rect(0, 0, sourceImage.PixelWidth, sourceImage.PixelHeight), srcPixels, stride, 0);
			// pxOffset is never reset per row: after the last needle of a row it already points at
			// the first pixel of the next image row.
			var pxOffset = 0;
			// Jede Musterzeile im PatternElement behandeln
			for (var y = copiedHeight - 1; y >= 0; y--) // !!! ACHTUNG !!! im PatternElement ist der Anfang eines Bildes unten !!! ACHTUNG !!!
			{
				// The top image row goes to the highest row index: with height 3, image rows 0, 1,
				// 2 land in pattern rows 2, 1, 0.
				var patRow = state.GetRowByIndex(y);
				patRow.RowKind = RowKind.DesignRow; // <--- wichtig! RowKind setzen!
				// Writable copies are filled in the needle loop and written back with Set once the
				// row is done.
				var frntClrWk = patRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				var rearClrWk = patRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
				var frntTrsWk = patRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
				var frntNactWk = patRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var rearNactWk = patRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				var ndlIdx = 0;
				// Jede Nadel bzw. 2 Nadeln durchgehen; jede Nadel in der Zeile mit dem Farbwert aus dem Bild füllen
				while (ndlIdx < copiedWidth)
				{
					Key16 currentKey;
					// Bytes come in B, G, R, A order, hence offsets 3, 2, 1, 0; unlike
					// GetTotalColors, no ConvertAlpha is applied before matching.
					var col = Color.FromArgb(srcPixels[pxOffset + 3], srcPixels[pxOffset + 2], srcPixels[pxOffset + 1], srcPixels[pxOffset]);
					if (is1X1Checked)
					{
						// These marker colours are the ones GetReducedBitmapSource writes for
						// NeedleState Transparent and NoAction, so such pixels become transparency
						// states and get no colour key.
						if (col == Helper.TransparentNeedleActionColor)
						{
							frntTrsWk[ndlIdx] = NeedleTransparency.Transparent;
							frntTrsWk[ndlIdx + 1] = NeedleTransparency.Transparent;
						}
						else if (col == Helper.NoActionNeedleActionColor)
						{
							frntTrsWk[ndlIdx] = NeedleTransparency.NoAction;
							frntTrsWk[ndlIdx + 1] = NeedleTransparency.NoAction;
						}
						else
						{
							// A colour missing from keyByColor leaves currentKey at its default
							// value, and the needle is still marked inside the form.
							keyByColor.TryGetValue(col, out currentKey);
							frntClrWk[ndlIdx] = currentKey;
							rearClrWk[ndlIdx] = currentKey;
							frntClrWk[ndlIdx + 1] = currentKey;
							rearClrWk[ndlIdx + 1] = currentKey;

							frntTrsWk[ndlIdx] = NeedleTransparency.InsideForm;
							frntTrsWk[ndlIdx + 1] = NeedleTransparency.InsideForm;
						}
						// One pixel has filled two needles, so ndlIdx moves by two while pxOffset
						// below still moves by one pixel.
						ndlIdx += 2;
					}

					else
					{
						if (col == Helper.TransparentNeedleActionColor)
						{
							frntTrsWk[ndlIdx] = NeedleTransparency.Transparent;
						}
						else if (col == Helper.NoActionNeedleActionColor)
						{
							frntTrsWk[ndlIdx] = NeedleTransparency.NoAction;
						}
						else
						{
							keyByColor.TryGetValue(col, out currentKey);
							frntClrWk[ndlIdx] = currentKey;
							rearClrWk[ndlIdx] = currentKey;
							frntTrsWk[ndlIdx] = NeedleTransparency.InsideForm;
						}
						// One pixel per needle in this technique.
						ndlIdx++;
					}



					pxOffset += 4; // jedes Pixel hat 4 Byte (RGBA), also zum nächsten Pixel im Streifen springen
				}

				// Daten in Musterzeile schreiben/aktualisieren
				if (frntClrWk.IsModified) { patRow.Set(NeedleDataKind.ColorIndexFront, frntClrWk); }
				if (rearClrWk.IsModified) { patRow.Set(NeedleDataKind.ColorIndexRear, rearClrWk); }
				if (frntNactWk.IsModified) { patRow.Set(NeedleDataKind.NeedleActionFront, frntNactWk); }
				if (rearNactWk.IsModified) { patRow.Set(NeedleDataKind.NeedleActionRear, rearNactWk); }
				// Transparency is always written back, while colour and needle action data are
				// written only when their writable copy reports a change.
				patRow.Set(NeedleDataKind.Transparency, frntTrsWk);
				// Percent of rows done, rounded down: with height 3 the reports are 33, 66 and 100
				// as y runs 2, 1, 0.
				var value = Math.Floor((double)((copiedHeight - y) * 100) / copiedHeight);

				progressAction(value, 8);
			}

			// Uses the unscaled width: photo.png at 40 x 30 gives photo_40X30 even when the
			// element is 80 needles wide.
			imagePatternElement.MetaData.Name = Path.GetFileNameWithoutExtension(fileName) + "_" + width + "X" + height;

			// Farbtabelle nachführen
			var tm = DependencyInjectionFactory.GetInstance<ITransactionManager>();
			var tableColor = imagePatternElement.Collection.PatternProject.TableColor;
			// All colour table changes from this import form one transaction, ended by
			// CloseTransaction after the loop.
			tm.StartTransaction(TransactionId.Table_Color_ImageImportColorItemsAdded, default(Guid));
			tm.StartTask();
			// An existing entry under the key gets the image colour, so a table colour can be
			// overwritten; a missing key gets a new item.
			foreach (var keyPair in keyByColor)
			{
				// Key schon vorhanden? -> Farbe updaten
				if (tableColor.ContainsKey(keyPair.Value))
				{
					tableColor[keyPair.Value].ItemColor = new DataColor(keyPair.Key);
				}
				else// neues Item anlegen und einfügen, Farbe setzen
				{
					var item = tableColor.CreateItem();
					item.Key = keyPair.Value;
					item.ItemColor = new DataColor(keyPair.Key);
					tableColor.Add(item);
				}
			}
			tm.CloseTransaction();

			return imagePatternElement;
		}

		/// <summary>
		/// Gives every reduced colour its own PatternColor from GetPatternColors, removing each
		/// chosen entry so no two reduced colours share one; the palette therefore needs at least
		/// as many entries as reducedColors, and reducedColors must hold no duplicates because the
		/// result is filled with Add. Each chosen entry gets ReducedOriginalColor set to its
		/// reduced colour. Earlier colours pick first, so the order of reducedColors decides which
		/// colour gets a contested closest entry.
		/// </summary>
		public Dictionary<Color, PatternColor> GetPatternPalette(int targetColorCount, IList<Color> reducedColors, ITableRefColor colorTable)
		{
			var patternColors = GetPatternColors(targetColorCount, colorTable);
			var mappedColors = patternColors.Select(itm => itm.MappedPatternColor).ToList();
			var patColorsMap = new Dictionary<Color, PatternColor>();
			// Here the nearest entry comes from Helper.GetNearestColorIndex, and mappedColors is
			// shortened together with patternColors so their indices stay aligned.
			if (ignoreTransparent)
			{
				foreach (var recol in reducedColors)
				{
					var index = Helper.GetNearestColorIndex(recol, mappedColors);
					var patColor = patternColors[index];
					patColor.ReducedOriginalColor = recol;

					patColorsMap.Add(recol, patColor);
					patternColors.RemoveAt(index);
					mappedColors.RemoveAt(index);
				}
				return patColorsMap;
			}
			// Otherwise the nearest entry is found inline by squared distance over A, R, G and B.
			for (var i = 0; i < reducedColors.Count; i++)
			{
				var recol = (Color)reducedColors[i];
				var delta = int.MaxValue;
				var index = 0;
				for (var j = 0; j < patternColors.Count; j++)
				{
					var ppcol = (Color)patternColors[j].MappedPatternColor;
					var da = recol.A - ppcol.A;
					var dr = recol.R - ppcol.R;
					var dg = recol.G - ppcol.G;
					var db = recol.B - ppcol.B;
					var aa = da * da;
					var rr = dr * dr;
					var gg = dg * dg;
					var bb = db * db;
					// Example: reduced (255,10,20,30) against entry (255,13,16,30) gives 0 + 9 +
					// 16 + 0 = 25; an exact match ends the search, and on ties the earlier entry
					// stays because the test is strictly smaller.
					var sum = aa + rr + gg + bb;
					if (sum == 0)
					{
						index = j;
						break;
					}
					else if (sum < delta)
					{
						delta = sum;
						index = j;
					}
				}
				var patColor = patternColors[index];
				patColor.ReducedOriginalColor = recol;

				patColorsMap.Add(recol, patColor);
				// Only patternColors is shortened here, since mappedColors is not read in this
				// branch.
				patternColors.RemoveAt(index);
			}
			return patColorsMap;
		}

		/// <summary>
		/// Builds new PatternColor objects from colorTable, or from the project colour table when
		/// colorTable is null, then limits the keys by the requested count. The ranges do not
		/// overlap, so at most one filter applies: 65 to 112 keeps keys up to 128, 113 to 152 up to
		/// 168, 153 to 168 up to 201, 169 to 188 up to 236, and above 188 nothing is removed. The
		/// limit of 64 for small counts applies only to the project table.
		/// </summary>
		public IList<PatternColor> GetPatternColors(int targetColorCount, ITableRefColor colorTable)
		{
			var superProject = DependencyInjectionFactory.GetInstance<IPatternCollection>().PatternProject;
			var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
			// The template is loaded into the project colour table even when a separate colorTable
			// is given.
			templateManager.LoadSpezificTemplate(superProject.TableColor);
			List<PatternColor> palette = null;
			if (colorTable == null)
			{
				palette = superProject.TableColor.Select(colorItem => new PatternColor { MappedPatternColor = colorItem.ItemColor.Color, Key = colorItem.Key }).ToList();
			}
			else
			{
				palette = colorTable.Select(colorItem => new PatternColor { MappedPatternColor = colorItem.ItemColor.Color, Key = colorItem.Key }).ToList();
			}
			// wenn mehr als 64 Zielfarben angefragt sind, Farbpalette von MIKA-keys auf PRO-keys umstellen
			if (targetColorCount > 168 && targetColorCount <= 188)
			{
				palette = palette.Where(color => color.Key.Key <= 236).ToList();
			}
			if (targetColorCount > 152 && targetColorCount <= 168)
			{
				palette = palette.Where(color => color.Key.Key <= 201).ToList();
			}
			if (targetColorCount > 112 && targetColorCount <= 152)
			{
				palette = palette.Where(color => color.Key.Key <= 168).ToList();
			}
			if (targetColorCount > 64 && targetColorCount <= 112)
			{
				// Example: 100 target colours fall into this range, so only entries with keys up
				// to 128 remain.
				palette = palette.Where(color => color.Key.Key <= 128).ToList();
			}
			// sind weniger als 64 Farben vorhanden, alle PRO-Only-Farben entfernen
			if (colorTable == null && targetColorCount <= 64)
			{
				palette = palette.Where(color => color.Key.Key <= 64).ToList();
			}
			return palette;
		}

		/// <summary>
		/// Counts how many pixels carry each colour after Helper.ConvertAlpha; the 4-byte step
		/// assumes a 32-bit format such as the Pbgra32 from LoadBitmapSourceFromFile. An empty
		/// image yields an empty dictionary and false.
		/// </summary>
		public Dictionary<Color, int> GetTotalColors(BitmapSource image, Action<double, int> progressAction, out bool hasTransparent)
		{
			hasTransparent = false;
			// The stride rounds up to whole bytes: 10 pixels at 32 bits give (320 + 7) / 8 = 40.
			int stride = (image.PixelWidth * image.Format.BitsPerPixel + 7) / 8;
			byte[] pixelData = new byte[image.PixelHeight * stride];
			image.CopyPixels(pixelData, stride, 0);
			if (pixelData == null)
			{
				throw new NullReferenceException();
			}
			progressAction = progressAction ?? new Action<double, int>((value, hashcode) => { return; });
			// Progress is reported only at 0 and 100, with 1 as second argument.
			progressAction(0, 1);
			var totalColors = new Dictionary<Color, int>();

			for (var pxOffset = 0; pxOffset < pixelData.Length; pxOffset += 4)
			{
				var color = Helper.ConvertAlpha(Color.FromArgb(pixelData[pxOffset + 3], pixelData[pxOffset + 2], pixelData[pxOffset + 1], pixelData[pxOffset]));
				var success = totalColors.ContainsKey(color);
				if (success)
				{
					totalColors[color]++;
				}
				else
				{
					totalColors[color] = 1;
				}
				// The out flag turns true at the first counted colour whose alpha is 255 and stays
				// true for the rest of the scan.
				if (!hasTransparent && color.A == 255)
				{
					hasTransparent = true;
				}
			}
			progressAction(100, 1);
			return new Dictionary<Color, int>(totalColors);
		}

		/// <summary>
		/// Lädt ein Bild aus einer Datei und gibt dieses Bild als <see cref="BitmapSource"/> zurück.
		/// </summary>
		/// <param name="fullPathToImage">Pfad der Bild-Datei.</param>
		/// <returns>Das Bitmapbild.</returns>
		public BitmapSource LoadBitmapSourceFromFile(string fullPathToImage)
		{
			// BitmapImage loads through a Uri, so fullPathToImage must be an absolute path or URI
			// string; any other pixel format is converted to premultiplied Pbgra32 so the 4-byte
			// loops elsewhere hold.
			BitmapSource imageSource = new BitmapImage(new Uri(fullPathToImage));
			if (imageSource.Format != PixelFormats.Pbgra32)
			{
				imageSource = new FormatConvertedBitmap(imageSource, PixelFormats.Pbgra32, null, 0);
			}
			// The pixel copy is taken after conversion so it can seed the 96 dpi rebuild below.
			int stride = (imageSource.PixelWidth * imageSource.Format.BitsPerPixel + 7) / 8;
			byte[] pixelData = new byte[imageSource.PixelHeight * stride];
			imageSource.CopyPixels(pixelData, stride, 0);

			// Sicherstellen, dass Bitmap-Auflösung 96 dpi x 96 dpi ist. http://stackoverflow.com/a/15864441
			if (imageSource.DpiX != 96 && imageSource.DpiY != 96)
			{
				// The rebuild runs only when both axes differ from 96; an image with exactly one
				// axis at 96 keeps its original resolution.
				imageSource = BitmapSource.Create(imageSource.PixelWidth, imageSource.PixelHeight, 96, 96, PixelFormats.Pbgra32, null, pixelData, stride);
			}

			// Freezing makes the returned bitmap read-only so it can be shared across threads.
			imageSource.Freeze();
			return imageSource;
		}

		/// <summary>
		/// Gibt eine Kopie des Ursprungs-<see cref="BitmapSource"/>-Bildes <paramref name="image"/> zurück, bei dem alle enthaltenen Farben gemäß <paramref name="colorMap"/> ersetzt sind.
		/// </summary>
		/// <param name="image">Ursprungs-<see cref="BitmapSource"/>-Bild.</param>
		/// <param name="colorMap">Liste der enthaltenen Farben und ihrem Ersatz.</param>
		/// <returns>Das reduzierte Bitmapbild.</returns>
		public BitmapSource GetReducedBitmapSource(BitmapSource image, Dictionary<Color, Color> colorMap, Action<double, int> progressAction)
		{
			// Assumes 4 bytes per pixel with a stride of width * 4; progress is reported at 0 and
			// 100 with 9 as second argument.
			progressAction = progressAction ?? new Action<double, int>((value, hashcode) => { return; });
			int stride = image.PixelWidth * 4;
			var pixelData = new byte[image.PixelWidth * image.PixelHeight * 4];
			image.CopyPixels(pixelData, stride, 0);

			// The mapping is copied so lookups leave the caller's dictionary alone; its keys also
			// serve as fallback candidates.
			var colorMapping = new Dictionary<Color, Color>(colorMap);
			var reducedColors = colorMap.Keys.ToArray();
			var totalIterations = pixelData.Length;
			progressAction(0, 9);
			for (var pxIndex = 0; pxIndex < totalIterations; pxIndex += 4)
			{
				// In this branch alpha is ignored: the lookup key is built with FromRgb, so it has
				// alpha 255, and the written pixel is fully opaque. A colour missing from the map
				// yields the default Color, whose channels are zero, so the pixel becomes opaque
				// black.
				if (ignoreTransparent)
				{
					var color = Color.FromRgb(pixelData[pxIndex + 2], pixelData[pxIndex + 1], pixelData[pxIndex]);
					colorMapping.TryGetValue(color, out Color mappedColor);
					pixelData[pxIndex + 3] = 255;
					pixelData[pxIndex + 2] = mappedColor.R;
					pixelData[pxIndex + 1] = mappedColor.G;
					pixelData[pxIndex] = mappedColor.B;
					continue;
				}
				var color2 = Helper.ConvertAlpha(Color.FromArgb(pixelData[pxIndex + 3], pixelData[pxIndex + 2], pixelData[pxIndex + 1], pixelData[pxIndex]));
				// A colour absent from the map takes the value of the nearest key by squared A, R,
				// G, B distance, as in GetPatternPalette; this fallback needs at least one key in
				// colorMap.
				if (!colorMapping.TryGetValue(color2, out Color mappedColor2))
				{
					var index = 0;
					var delta = int.MaxValue;
					for (var reducedColorsIndex = 0; reducedColorsIndex < reducedColors.Length; reducedColorsIndex++)
					{
						var ppcol = (Color)reducedColors[reducedColorsIndex];
						var da = color2.A - ppcol.A;
						var dr = color2.R - ppcol.R;
						var dg = color2.G - ppcol.G;
						var db = color2.B - ppcol.B;
						var aa = da * da;
						var rr = dr * dr;
						var gg = dg * dg;
						var bb = db * db;
						var sum = aa + rr + gg + bb;
						if (sum == 0)
						{
							index = reducedColorsIndex;
							break;
						}
						if (sum < delta)
						{
							delta = sum;
							index = reducedColorsIndex;
						}
					}
					colorMapping.TryGetValue(reducedColors[index], out mappedColor2);
				}
				pixelData[pxIndex + 3] = mappedColor2.A;
				pixelData[pxIndex + 2] = mappedColor2.R;
				pixelData[pxIndex + 1] = mappedColor2.G;
				pixelData[pxIndex] = mappedColor2.B;
			}
			progressAction(100, 9);
			// The result is rebuilt at 96 dpi whatever the input resolution.
			return GetImageSource(pixelData, image.PixelWidth, image.PixelHeight, 96, 96);
		}
		/// <summary>
		/// Gibt eine Kopie des Ursprungs-<see cref="BitmapSource"/>-Bildes <paramref name="image"/> zurück, bei dem alle enthaltenen Farben gemäß <paramref name="colorMap"/> ersetzt sind.
		/// </summary>
		/// <param name="image">Ursprungs-<see cref="BitmapSource"/>-Bild.</param>
		/// <param name="colorMap">Liste der enthaltenen Farben und ihrem Ersatz.</param>
		/// <returns>Das reduzierte Bitmapbild.</returns>
		public BitmapSource GetReducedBitmapSource(BitmapSource image, Dictionary<Color, PatternColor> colorMap, Action<double, int> progressAction, bool isOriginalColor = false)
		{
			// Same pixel walk as the Color overload, without the ignoreTransparent branch;
			// isOriginalColor chooses between ReducedOriginalColor and MappedPatternColor of the
			// matched PatternColor.
			progressAction = progressAction ?? new Action<double, int>((value, hashcode) => { return; });
			int stride = image.PixelWidth * 4;
			var pixelData = new byte[image.PixelWidth * image.PixelHeight * 4];
			image.CopyPixels(pixelData, stride, 0);
			var colorMapping = new Dictionary<Color, PatternColor>(colorMap);
			var reducedColors = colorMap.Keys.ToArray();
			var totalIterations = pixelData.Length;
			progressAction(0, 9);
			for (var pxIndex = 0; pxIndex < totalIterations; pxIndex += 4)
			{
				var color = Helper.ConvertAlpha(Color.FromArgb(pixelData[pxIndex + 3], pixelData[pxIndex + 2], pixelData[pxIndex + 1], pixelData[pxIndex]));
				if (!colorMapping.TryGetValue(color, out PatternColor mappedColor))
				{
					var index = 0;
					var delta = int.MaxValue;
					for (var reducedColorsIndex = 0; reducedColorsIndex < reducedColors.Length; reducedColorsIndex++)
					{
						var ppcol = (Color)reducedColors[reducedColorsIndex];
						var da = color.A - ppcol.A;
						var dr = color.R - ppcol.R;
						var dg = color.G - ppcol.G;
						var db = color.B - ppcol.B;
						var aa = da * da;
						var rr = dr * dr;
						var gg = dg * dg;
						var bb = db * db;
						var sum = aa + rr + gg + bb;
						if (sum == 0)
						{
							index = reducedColorsIndex;
							break;
						}
						if (sum < delta)
						{
							delta = sum;
							index = reducedColorsIndex;
						}
					}
					colorMapping.TryGetValue(reducedColors[index], out mappedColor);
				}
				byte A, R, G, B;
				if (!isOriginalColor)
				{
					A = mappedColor.MappedPatternColor.A;
					R = mappedColor.MappedPatternColor.R;
					G = mappedColor.MappedPatternColor.G;
					B = mappedColor.MappedPatternColor.B;
				}
				else
				{
					A = mappedColor.ReducedOriginalColor.A;
					R = mappedColor.ReducedOriginalColor.R;
					G = mappedColor.ReducedOriginalColor.G;
					B = mappedColor.ReducedOriginalColor.B;
				}

				// Needle state overrides the colour: Transparent wins over NoAction, and both
				// write the Helper marker colours that ExportImageToPatternElement turns back into
				// transparency states.
				bool isBlocked = mappedColor.NeedleState == NeedleAssignmentState.Transparent;
				bool isNoAction = mappedColor.NeedleState == NeedleAssignmentState.NoAction;

				pixelData[pxIndex + 3] = isBlocked ? Helper.TransparentNeedleActionColor.A : (isNoAction ? Helper.NoActionNeedleActionColor.A : A);
				pixelData[pxIndex + 2] = isBlocked ? Helper.TransparentNeedleActionColor.R : (isNoAction ? Helper.NoActionNeedleActionColor.R : R);
				pixelData[pxIndex + 1] = isBlocked ? Helper.TransparentNeedleActionColor.G : (isNoAction ? Helper.NoActionNeedleActionColor.G : G);
				pixelData[pxIndex] = isBlocked ? Helper.TransparentNeedleActionColor.B : (isNoAction ? Helper.NoActionNeedleActionColor.B : B);
			}
			progressAction(100, 9);
			return GetImageSource(pixelData, image.PixelWidth, image.PixelHeight, 96, 96);
		}
		/// <summary>
		/// Erzeugt aus den Pixeldaten <paramref name="byteArray"/> (Pbgra32) ein eingefrorenes <see cref="BitmapSource"/>-Bild.
		/// </summary>
		/// <param name="byteArray">Pixeldaten, 4 Byte je Pixel.</param>
		/// <param name="width">Breite in Pixeln.</param>
		/// <param name="height">Höhe in Pixeln.</param>
		/// <returns>Das Bitmapbild.</returns>
		public BitmapSource GetImageSource(byte[] byteArray, int width, int height, double dpiX, double dpiY)
		{
			// byteArray must hold at least width * height * 4 bytes in Pbgra32 order, since the
			// stride is fixed at width * 4; the frozen result can be shared across threads.
			var imageSource = new WriteableBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32, null);
			imageSource.WritePixels(new Int32Rect(0, 0, width, height), byteArray, width * 4, 0);
			imageSource.Freeze();
			return imageSource;
		}

		public BitmapSource GetDitheredImage(BitmapSource image, Dictionary<Color, PatternColor> colorMap, Action<double, int> progressAction, bool isOriginal = false)
		{
			// A new FloydSteinbergColorDitherer does the work on each call, so no state carries
			// over between images.
			var ditheredImage = new FloydSteinbergColorDitherer();
			return ditheredImage.GetDitheredImage(image, colorMap, progressAction, isOriginal);
		}
		public ImageSource CreateColorBarImage(byte[] colorBits, int pixelWidth, int pixelHeight, ref IList<DisplayItem> displayItemList, Action<double, int> progressAction)
		{
			var imodifier = new ImageModifier();
			// displayItemList is passed by ref, so ImageModifier may replace the caller's list.
			return imodifier.CreateColorBarImage(colorBits, pixelWidth, pixelHeight, ref displayItemList, progressAction);
		}
		public Dictionary<Color, Color> GetReducedColorMap(int colorCount, IList<KeyValuePair<Color, int>> totalColors, ColorReductionType type, Action<double, int> progressAction)
		{
			// The reducer is built with the requested ColorReductionType; the auto-create methods
			// pass MedianCutColorReducer.
			IColorReducer cubeCutReducer = new CubeCutColorReducer(type);
			return cubeCutReducer.GetReducedColorMap(colorCount, totalColors, progressAction);
		}
		public BitmapSource GetSegmentedImage(BitmapSource image, double thresholdValue, int numberOfSegments, IList<Color> totalColors, Action<double, int> progressAction, IList<PatternColor> patternColorDetail, out Dictionary<Color, PatternColor> patternColorMap)
		{
			var interPolationUsingClosestColor = new ColorImageSegmentation();
			// ColorImageSegmentation receives the colour list, threshold and segment count and
			// returns its colour assignment through patternColorMap.
			return interPolationUsingClosestColor.ImageSegmentation(image, thresholdValue, totalColors, numberOfSegments, progressAction,patternColorDetail ,out patternColorMap);
		}
		public BitmapSource GetAllocatedImage(BitmapSource segmentedImage, Dictionary<Color,PatternColor> patternColorMap, double thresholdValue,int numberOfSegments, Action<double,int> progressAction)
		{
			var interPolationUsingClosestColor = new ColorImageSegmentation();
			// A separate ColorImageSegmentation instance performs the allocation, so this call
			// shares nothing with GetSegmentedImage except the map passed in.
			return interPolationUsingClosestColor.ImageAllocation(segmentedImage, patternColorMap, thresholdValue,progressAction);
		}
	}
}
