/*
 * Loads images for the application: bitmaps by relative path from the assembly's own pack
 * resources, and vector drawings as frozen DrawingBrush objects from one resource dictionary. The
 * static constructor loads that dictionary and also stores the assembly component prefix that
 * LoadBitmap later prepends, so both methods depend on the constructor having run first. While a
 * dark theme is active, brush lookups prefer a white variant of the key and fall back to the given
 * key.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Themes;

namespace Phx
{
    public static class ImageLibrary
    {
        private static int imageRequestCounter;
        private const string Component = "component";
        private const string ResourceDictionaryRelativePath =
            "Resources/VectorGraphics/VectorGraphics.xaml";

        private const string Splitter = "/";
        private const string PackApplication = "pack://application:,,,";

        /// <summary>
        /// Throws if the dictionary cannot be loaded or is not a ResourceDictionary; because the
        /// failure happens in a static constructor, the type stays unusable for the rest of the
        /// process.
        /// </summary>
        static ImageLibrary()
        {
            VectorGraphicsResourceDictionary = LoadResourceDictionary();
            if (VectorGraphicsResourceDictionary == null)
            {
                throw new NullReferenceException("Resourcedictionary konnte nicht geladen werden");
            }
        }

        public static BitmapImage LoadBitmap(string relativeImagePath)
        {
            try
            {
                return new BitmapImage(new Uri(PackApplication + applicationComponentPath + relativeImagePath, UriKind.RelativeOrAbsolute));
            }
            catch(IOException ex)
            {
                // Only IOException is translated, and the requested path is kept so callers can
                // report which image was missing; other exceptions pass through unchanged.
                throw new ImageNotFoundException(ex.Message, relativeImagePath); 
            }
        }

        public static DrawingBrush LoadDrawingBrush(string resourceKey, bool ignoreTheming = false)
        {
            // A null key returns null before the lock, without consulting the theme or the
            // dictionary.
            if (resourceKey == null) return null;

            // Locking on the shared dictionary serializes lookups and the Freeze calls on the
            // brush instances it hands out.
            lock (VectorGraphicsResourceDictionary)
            {
                if (!ignoreTheming)
                {
                    imageRequestCounter++;

                    // Verwende zunächst die dunkle Version der Zeichnungen (im Darktheme)
                    if (ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme) && !resourceKey.Contains("_White"))
                    {
                        // Farbe steht am Ende des Ressourcennamens, kann somit entfernt werden.
                        if (resourceKey.Contains("_Blue")) resourceKey = resourceKey.Substring(0, resourceKey.Length - 5);
                        // Under a dark theme a key such as Arrow_Blue first loses its last five
                        // characters, the length of "_Blue", giving Arrow, and then Arrow_White is
                        // tried.
                        string whiteResourceKey = resourceKey + "_White";
                        if (VectorGraphicsResourceDictionary.Contains(whiteResourceKey))
                        {
                            var whiteBrush = (DrawingBrush)VectorGraphicsResourceDictionary[whiteResourceKey];
                            // Freezing makes the brush read-only, so the single dictionary
                            // instance can go to every caller and be used across threads; freezing
                            // an already frozen brush on later calls does nothing.
                            whiteBrush.Freeze();
                            return whiteBrush;
                        }

                        // A missing white variant is only traced, and execution falls through to
                        // the plain key, which by now no longer carries a _Blue suffix.
                        System.Diagnostics.Trace.TraceError("Requested vector graphic '" + whiteResourceKey + "' not found");
                    }
                }

                if (VectorGraphicsResourceDictionary.Contains(resourceKey))
                {
                    var drawingBrush = (DrawingBrush)VectorGraphicsResourceDictionary[resourceKey];
                    drawingBrush.Freeze();
                    return drawingBrush;
                }

                System.Diagnostics.Trace.TraceError("Requested vector graphic '" + resourceKey + "' not found");
                // A missing graphic yields null rather than an exception, so callers must handle
                // null.
                return null;
            }
        }

        private static ResourceDictionary LoadResourceDictionary()
        {
            string assemblyName = typeof (ImageLibrary).Assembly.GetName().Name;
            var strBuilder = new StringBuilder();
            strBuilder.Append(Splitter);
            strBuilder.Append(assemblyName);
            strBuilder.Append(";");
            strBuilder.Append(Component);
            strBuilder.Append(Splitter);
            // Stored before the dictionary path is appended, so LoadBitmap can reuse the bare
            // /Name;component/ prefix.
            applicationComponentPath = strBuilder.ToString();
            strBuilder.Append(ResourceDictionaryRelativePath);

            return Application.LoadComponent(new Uri(strBuilder.ToString(), UriKind.RelativeOrAbsolute)) as ResourceDictionary;
        }

        private static string applicationComponentPath;
        private static readonly ResourceDictionary VectorGraphicsResourceDictionary;
    }
}
