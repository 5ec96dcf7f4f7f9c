/*
 * Exposes a fixed set of bitmap images as static properties, each read from one resource
 * dictionary that is loaded when the class is first used. Every property getter calls
 * GetImageFromDictionary with no argument, so the compiler supplies the property's own name as the
 * lookup key. The nested wrapper holds the loaded dictionary and rejects empty keys. A missing
 * entry, or one that is not a BitmapImage, yields null rather than an exception.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.IO;

namespace Phx.Images.Resources
{
    public partial class ImageResources : ResourceDictionary
    {
        /// <summary>
        /// Created once by the static constructor, so the dictionary is loaded a single time and
        /// shared by all property getters.
        /// </summary>
        private static readonly ResourceDictionaryWrapper<ImageResources> InternalResourceDictionaryWrapper;

        /// <summary>
        /// The key looked up is the property name itself, here "PanningBottom"; renaming this
        /// property changes which dictionary entry it returns, and if the XAML has no entry of that
        /// exact name the getter returns null.
        /// </summary>
        public static BitmapImage PanningBottom
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningBottomLeft
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningBottomRight
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningCenter
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningLeft
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningRight
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningStart
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningTop
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningTopLeft
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PanningTopRight
        {
            get { return GetImageFromDictionary(); }
        }

        /// <summary>
        /// The pin images follow the same pattern, so names with size and highlight variants, such
        /// as PinCommentLargeHighlighted, must match dictionary keys character for character.
        /// </summary>
        public static BitmapImage PinComment
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinCommentLarge
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinCommentHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinCommentLargeHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinError
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinErrorHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinErrorLargeHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinWarningHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinWarningLargeHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinErrorLarge
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinEvidenceMessageErrorLarge
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinEvidenceMessageErrorSmall
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinReference
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinReferenceLarge
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinReferenceHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinReferenceLargeHighlighted
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinWarning
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinWarningLarge
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinHighlightedWarning
        {
            get { return GetImageFromDictionary(); }
        }

        public static BitmapImage PinHighlightedWarningLarge
        {
            get { return GetImageFromDictionary(); }
        }

        /// <summary>
        /// Runs before the first property access, so a failure to load the XAML dictionary surfaces
        /// there as a TypeInitializationException.
        /// </summary>
        static ImageResources()
        {
            InternalResourceDictionaryWrapper = new ResourceDictionaryWrapper<ImageResources>();
        }

        /// <summary>
        /// CallerMemberName fills key with the calling member's name, so callers pass nothing; a
        /// call from PinError looks up "PinError". The null check and the as cast both lead to
        /// null, for an absent entry and for an entry of another type alike.
        /// </summary>
        private static BitmapImage GetImageFromDictionary([CallerMemberName] string key = "")
        {
            var val = InternalResourceDictionaryWrapper.GetValue(key);

            if (val == null) return null;

            return val as BitmapImage;
        }

        /// <summary>
        /// Keeps the loaded dictionary private and routes every lookup through one guarded method.
        /// </summary>
        private class ResourceDictionaryWrapper<T>
        {
            private readonly ResourceDictionary loadedResourceDictionary;
            public ResourceDictionaryWrapper()
            {
                // The path names a component inside a fixed assembly rather than one found at run
                // time as in ImageLibrary, so the XAML must be compiled into that assembly.
                string path = "/Dalranix.Cps.Vision;component/"
                              + "Resources/ImageResources.xaml";
                loadedResourceDictionary = Application.LoadComponent(
                                    new Uri(path, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }

            public object GetValue(string key)
            {
                // A null or empty key is rejected with InvalidDataException before any dictionary
                // lookup.
                if (string.IsNullOrEmpty(key)) throw new InvalidDataException();

                // The ResourceDictionary indexer returns null for an absent key, and
                // GetImageFromDictionary passes that null on to the caller.
                return loadedResourceDictionary[key];
            }
        }
    }
}
