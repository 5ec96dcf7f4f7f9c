/*
 * Static helpers for the image import UI: file dialogs that return a path or an empty string, a
 * checkerboard brush for transparent backgrounds, raw pixel reads and writes on 32-bit bitmaps, an
 * RGB to hue/saturation/luminosity conversion, a per-type XmlSerializer cache, and splitting an
 * image into bands of rows that share one color set. The serializer cache is the only shared
 * state, a static dictionary filled lazily on first use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Cursor = System.Windows.Input.Cursor;
using Phx.Components.Tools.ImageImport.Type;

namespace Phx.Components.Tools.ImageImport.Type
{
    public static class UtilityClass
    {
        /// <summary>
        /// Single-file selection; returns the chosen path, or an empty string when the dialog is
        /// cancelled or closed.
        /// </summary>
        public static string ShowOpenDialog(System.Windows.Window owner, string filter, string title, string initialDirectory)
        {
            var fd = new OpenFileDialog
            {
                Filter = filter,
                Title = title,
                Multiselect = false,
            };
            // An empty or null directory leaves the dialog's own default start folder in place.
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                fd.InitialDirectory = initialDirectory;
            }
            var dialogResult = fd.ShowDialog(owner);
            return dialogResult.HasValue && dialogResult.Value? fd.FileName : string.Empty;
        }

        /// <summary>
        /// Returns the full path the user confirmed, or an empty string on cancel; the dialog
        /// itself appends defaultExtension when AddExtension applies.
        /// </summary>
        public static string ShowSaveDialog(System.Windows.Window owner, string title, string defaultExtension, string filter, string filename)
        {
            var save = new SaveFileDialog
            {
                AddExtension = true,
                Title = title,
                Filter = filter,
                FileName = filename,
                DefaultExt = defaultExtension
            };

            var dialogResult = save.ShowDialog(owner);
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var filePath = save.FileName;

                if (filePath == Path.GetFileNameWithoutExtension(filePath))
                {
                    filename += defaultExtension;
                }

                return filePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a checkerboard: a white unit square overlaid with gray top-left and bottom-right
        /// quarters. Because the viewport is 5 by 5 absolute units, each check is 2.5
        /// device-independent units wide.
        /// </summary>
        public static DrawingBrush GetTileBackgroundBrush()
        {
            var backgroundBrush = new DrawingBrush();
            var background = new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, 1, 1)));
            var g = new GeometryGroup();
            g.Children.Add(new RectangleGeometry(new Rect(0, 0, 0.5, 0.5)));
            g.Children.Add(new RectangleGeometry(new Rect(0.5, 0.5, 0.5, 0.5)));
            // A gradient with a single gray stop paints solid gray.
            var cb = new LinearGradientBrush();
            cb.GradientStops.Add(new GradientStop(Colors.Gray, 0));
            var tile = new GeometryDrawing(cb, null, g);
            var drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(background);
            drawingGroup.Children.Add(tile);

            backgroundBrush.Drawing = drawingGroup;
            backgroundBrush.Viewport = new Rect(0, 0, 5, 5);
            backgroundBrush.ViewportUnits = BrushMappingMode.Absolute;
            backgroundBrush.TileMode = TileMode.Tile;
            return backgroundBrush;
        }

        public static int GetMaxPatternColorCount()
        {
            return 162;
        }

        /// <summary>
        /// Reads one pixel and interprets its four bytes as B, G, R, A, which is only correct for
        /// 32-bit BGRA-ordered formats.
        /// </summary>
        public static Color GetColorAtPoint(BitmapSource image, int x, int y)
        {
            var pixelColor = new byte[4];
            // This is the stride of a full row, not of one pixel: a 100-pixel-wide 32-bit image
            // gives (3200 + 7) / 8 = 400.
            var bytesPerPixel = (image.PixelWidth * image.Format.BitsPerPixel + 7) / 8;
            image.CopyPixels(new Int32Rect(x, y, 1, 1), pixelColor, bytesPerPixel, 0);
            return Color.FromArgb(pixelColor[3], pixelColor[2], pixelColor[1], pixelColor[0]);
        }

        /// <summary>
        /// byteArray must hold width * height * 4 bytes of premultiplied BGRA data, one row after
        /// another with no padding.
        /// </summary>
        public static BitmapSource GetImageSource(byte[] byteArray, int width, int height, double dpix, double dpiy)
        {
            var bmp = new WriteableBitmap(width, height, dpix, dpiy, PixelFormats.Pbgra32, null);
            bmp.WritePixels(new Int32Rect(0, 0, width, height), byteArray, width * 4, 0);
            // Freezing makes the bitmap immutable, so it can be shared across threads.
            bmp.Freeze();
            return bmp;
        }

        /// <summary>
        /// Despite the name, the third output is HSL luminosity, not HSV value; all three
        /// components are scaled to 0 to 255 and the method always returns true. Pure red (255, 0,
        /// 0) becomes r = 0.996, luminosity 0.498, saturation 1 and hue 0, which gives h = 0, s =
        /// 255, v = 127.
        /// </summary>
        public static bool GetColorHSV(Color colorRGB, out short h, out short s, out short v)
        {
            // Dividing by 256 rather than 255 keeps every channel slightly below 1.
            float r = colorRGB.R / 256f;
            float g = colorRGB.G / 256f;
            float b = colorRGB.B / 256f;

            float hue, saturation, luminosity;

            var minValue = Math.Min(r, Math.Min(g, b));
            var maxValue = Math.Max(r, Math.Max(g, b));

            // For grays min equals max, so the saturation and hue formulas would divide by zero;
            // hue and saturation are set to 0 instead.
            if (r == g && r == b)
            {
                hue = 0f;
                saturation = 0f;
                luminosity = r;
            }
            else
            {
                luminosity = (minValue + maxValue) / 2;

                if (luminosity < 0.5)
                {
                    saturation = (maxValue - minValue) / (maxValue + minValue);
                }
                else
                {
                    saturation = (maxValue - minValue) / (2 - maxValue - minValue);
                }

                // The hue sector is chosen by the dominant channel: red lies near 0, green near 2
                // and blue near 4, and dividing by 6 maps the result into 0 to 1.
                if (r == maxValue)
                {
                    hue = (g - b) / (maxValue - minValue);
                }
                else if (g == maxValue)
                {
                    hue = 2 + (b - r) / (maxValue - minValue);
                }
                else
                {
                    hue = 4 + (r - g) / (maxValue - minValue);
                }

                hue /= 6;
                // When red is the maximum and blue exceeds green, the hue is negative and is
                // wrapped into 0 to 1.
                if (hue < 0)
                {
                    hue++;
                }
            }

            h = (short)(hue * 255f);
            s = (short)(saturation * 255f);
            v = (short)(luminosity * 255f);
            return true;
        }


        /// <summary>
        /// Holds one serializer per type, built on first request and reused afterwards.
        /// </summary>
        private static readonly Dictionary<System.Type, XmlSerializer> xmlSerializerCache = new Dictionary<System.Type, XmlSerializer>();

        public static XmlSerializer CreateXmlSerializer(System.Type type)
        {
            if (xmlSerializerCache.TryGetValue(type, out var serializer))
            {
                return serializer;
            }

            // Serializers built from a type mapping are not cached by the framework, so this
            // dictionary is what prevents building one again for the same type.
            var importer = new XmlReflectionImporter();
            serializer = new XmlSerializer(importer.ImportTypeMapping(type));
            return xmlSerializerCache[type] = serializer;
        }

        /// <summary>
        /// Creates a list of row indices where the distinct color set changes.
        /// </summary>
        /// <param name="image">image of which the list of lines will be created</param>
        /// <returns>list of row indices where the distinct color set changes.</returns>
        public static IEnumerable<int> GetColorChangeRows(BitmapSource image)
        {
            // A null image yields null rather than an empty sequence.
            if (image == null)
            {
                return null;
            }

            var y = image.PixelHeight;
            var x = image.PixelWidth;

            // Assumes 4 bytes per pixel; the row buffer and the stride both depend on this.
            var rowLength = x * 4;

            var lineIndexList = new List<int>();

            List<Color> lastColorList = null;
            for (var i = 0; i < y; i++)
            {
                var pixels = new byte[rowLength];
                image.CopyPixels(new Int32Rect(0, i, x, 1), pixels, rowLength, 0);
                List<Color> currentColorList = null;

                currentColorList = Helper.GetDistinctColors(pixels).ToList();

                // The two needle action colors are dropped so they never count toward a row's
                // color set; a row containing only those colors has an empty set.
                if (currentColorList.Contains(Helper.TransparentNeedleActionColor))
                {
                    currentColorList.Remove(Helper.TransparentNeedleActionColor);
                }

                if (currentColorList.Contains(Helper.NoActionNeedleActionColor))
                {
                    currentColorList.Remove(Helper.NoActionNeedleActionColor);
                }
                // The first row always starts a band, and a change in the number of distinct
                // colors starts a new one.
                var isHit = lastColorList == null;
                isHit = isHit || !(currentColorList.Count == lastColorList.Count);
                if (!isHit)
                {
                    // With equal counts of distinct colors, the sets differ only if some current
                    // color is missing from the previous row.
                    foreach (var color in currentColorList.Where(color => color != Helper.TransparentNeedleActionColor 
                        && color != Helper.NoActionNeedleActionColor))
                    {
                        isHit = isHit || !lastColorList.Contains(color);
                        if (isHit)
                        {
                            break;
                        }
                    }
                }

                // The previous set is updated on every row, so each row is compared with the row
                // directly above it.
                lastColorList = currentColorList;
                if (isHit)
                {
                    lineIndexList.Add(i);
                }
            }

            // The image height is appended as a closing boundary. Rows with colors {A}, {A}, {B}
            // give 0, 2, 3, so consecutive entries delimit bands of rows.
            lineIndexList.Add(y);

            return lineIndexList;
        }
    }
}
