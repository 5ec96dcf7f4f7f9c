using JetBrains.Annotations;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Stores images under Key16 keys. Print items and fills refer to images by these keys only.
    /// </summary>
    public interface IImagePool : IDataContractRef
    {
        /// <summary>
        /// EventHandler to register to get notifications when an image collection changes occured
        /// </summary>
        event EventHandler<EventArgs<ImagePoolChangeType, Key16>> ImagesCollectionChanged;

        /// <summary>
        /// Function to add an image
        /// </summary>
        /// <param name="imageSource">image as a bitmap source</param>
        /// <param name="name">name of the image to add</param>
        /// <param name="key">newly created Key16 reference to the image</param>
        /// <returns>true if the image was created successfully</returns>
        bool AddImage([NotNull]BitmapSource imageSource, string name, out Key16 key);

        /// <summary>
        /// Function to add an image
        /// </summary>
        /// <param name="filename">full path as string to the image</param>
        /// <param name="key">newly created Key16 reference to the image</param>
        /// <returns>true if the image was created successfully</returns>
        bool AddImage([NotNull]string filename, out Key16 key);
       
        /// <summary>
        /// Function removes an image with a given key
        /// </summary>
        /// <param name="key">Key16 reference to the image</param>
        void RemoveImage(Key16 key);

        /// <summary>
        /// Function to get an image from the image pool with a given key.
        /// </summary>
        /// <param name="key">key of the image</param>
        /// <returns>Image of type ImageSource</returns>
        [CanBeNull]
        ImageSource this[Key16 key]
        {
            // Returns null for an unknown key, so always check before use.
            get;
        }

        /// <summary>
        /// Function to get an image from the image pool
        /// </summary>
        /// <param name="key">key of the image</param>
        /// <returns>Image of type ImageSource</returns>
        [CanBeNull]
        ImageSource GetImage(Key16 key);

        /// <summary>
        /// Function to get the name of an image with a given key
        /// </summary>
        /// <param name="key">key of the image</param>
        /// <returns>name of the image as a string</returns>
        [CanBeNull]
        string GetName(Key16 key);

        /// <summary>
        /// Property to check whether the image pool is empty ot not
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Function to get all images inside an image pool
        /// </summary>
        /// <returns>List containing the keys and images as ImageSource</returns>
        [NotNull]
        IEnumerable<KeyValuePair<Key16, ImageSource>> Images { get; }
    }
}
