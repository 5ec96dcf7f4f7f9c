/*
 * Exposes an image comment for binding: the raw bytes live in the shared comment data, and a WPF
 * bitmap is decoded from them as PNG whenever it is read. Changes reported by the comment data
 * become a BitmapSource notification before the base class handles the position properties and
 * ItemChanged.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Extensions;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     Represents a image comment item.
    /// </summary>
    public class CommentItemImageViewModel : CommentItemBaseViewModel, ICommentItemImageViewModel
    {
        public CommentItemImageViewModel(ICommentData commentData, IStateBaseViewModel stateBaseViewModel)
            : base(commentData, stateBaseViewModel)
        {
        }

        #region ICommentItemImageViewModel Members

        /// <summary>
        /// Gets or sets the image data.
        /// </summary>
        /// <value>The image data.</value>
        [CanBeNull]
        public Byte[] ImageData
        {
            get => CommentData.ImageData;
            set
            {
                // Arrays compare by reference, so a new array with identical bytes is still
                // written and announced, while reassigning the same instance does nothing.
                if (ImageData != value)
                {
                    CommentData.ImageData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the bitmap source.
        /// </summary>
        /// <value>The bitmap source.</value>
        public BitmapSource BitmapSource
        {
            // Each read builds a new decoder over the stored bytes and returns a fresh frame
            // object; this class caches nothing between reads.
            get
            {
                if (this.CommentData.ImageData != null)
                {
                    var stream = new System.IO.MemoryStream(this.CommentData.ImageData);
                    var bitmapDecoder = new PngBitmapDecoder(
                        stream,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);
                    // Only the first decoded frame is used.
                    return bitmapDecoder.Frames.First();
                }

                return null;
            }

            set
            {
                if (BitmapSource != value)
                {
                    // The bitmap is stored back as a byte array, so the comment data holds bytes
                    // only.
                    this.CommentData.ImageData = value.ToByteArray();

                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        /// <summary>
        /// An ImageData change shows up as a BitmapSource change here; the base call then maps
        /// position properties and raises ItemChanged for every change kind.
        /// </summary>
        protected override void OnCommentDataChanged(object sender, EventArgs<CommentDataProperties> e)
        {
            switch (e.Argument)
            {
                case CommentDataProperties.ImageData:
                    OnPropertyChanged(() => BitmapSource);
                    break;
            }

            base.OnCommentDataChanged(sender, e);
        }
    }
}
