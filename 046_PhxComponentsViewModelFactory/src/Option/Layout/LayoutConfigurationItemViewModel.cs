/*
 * Wraps one LayoutConfigurationItemData in a bindable view model. Every property reads from and
 * writes to that same data object, so changes made here appear directly in what the data object
 * saves. Each setter checks whether the value has changed, writes it to the data, raises
 * ItemChanged with the matching LayoutConfigurationItemProperties value, and then calls
 * OnAutoPropertyChanged from BindingBase. The preview image is stored as raw bytes and is decoded
 * into an ImageSource on every read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class LayoutConfigurationItemViewModel : BindingBase, ILayoutConfigurationItemViewModel
    {
        /// <summary>
        /// Holds the handlers that are attached through the ItemChanged event accessors.
        /// </summary>
        private readonly UiWeakEvent propertyChangedWeakEvent = new UiWeakEvent("LayoutConfigurationItemChanged");

        /// <summary>
        /// Stores its arguments without raising events. CreateItem in the parent view model passes
        /// null for the parent, and AddItem sets it later.
        /// </summary>
        public LayoutConfigurationItemViewModel(LayoutConfigurationViewModel parentViewModel, LayoutConfigurationItemData layoutConfigurationItemData)
        {
            ParentViewModel = parentViewModel;
            LayoutConfigurationItemData = layoutConfigurationItemData;
        }

        public string DebuggerDisplay => $"{nameof(LayoutConfigurationItemViewModel)} " + "\t " +
                 $"{nameof(Id)} : {Id}" + "\t " + $"{nameof(Type)} : {Type}" + "\t " + $"{nameof(UserDefinedName)} : {UserDefinedName}";

        /// <summary>
        /// Every setter below follows the same pattern: nothing happens when the value is
        /// unchanged, and otherwise ItemChanged handlers run before the BindingBase notification.
        /// </summary>
        public Guid Id
        {
            get
            {
                return LayoutConfigurationItemData.Id;
            }

            set
            {
                if (Id != value)
                {
                    LayoutConfigurationItemData.Id = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.Id);
                    OnAutoPropertyChanged();
                }
            }
        }

        public XElement Layout
        {
            get
            {
                return LayoutConfigurationItemData.Layout;
            }

            set
            {
                // XElement does not overload !=, so this compares references: assigning a
                // different element with identical content counts as a change, while editing the
                // current element in place raises nothing.
                if (Layout != value)
                {
                    LayoutConfigurationItemData.Layout = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.Layout);
                    OnAutoPropertyChanged();
                }
            }
        }

        public XElement ViewConfiguration
        {
            get
            {
                return LayoutConfigurationItemData.ViewConfiguration;
            }

            set
            {
                if (ViewConfiguration != value)
                {
                    LayoutConfigurationItemData.ViewConfiguration = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.ViewConfiguration);
                    OnAutoPropertyChanged();
                }
            }
        }

        public string MainWindowPositionSizeAndWindowsState
        {
            get
            {
                return LayoutConfigurationItemData.MainWindowPositionSizeAndWindowsState;
            }

            set
            {
                if (MainWindowPositionSizeAndWindowsState != value)
                {
                    LayoutConfigurationItemData.MainWindowPositionSizeAndWindowsState = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.MainWindowPositionSizeAndWindowsState);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the layout configuration data.
        /// </summary>
        /// <value>
        /// The layout configuration data.
        /// </value>
        public LayoutConfigurationItemData LayoutConfigurationItemData { get; }

        /// <summary>
        /// Gets or sets the parent view model.
        /// </summary>
        /// <value>
        /// The parent view model.
        /// </value>
        [CanBeNull]
        public LayoutConfigurationViewModel ParentViewModel { get; set; }

        /// <summary>
        /// Has no setter because the image is derived from the stored bytes. Each read decodes a
        /// new image, so two reads give two different objects; the getter returns null when no
        /// bytes are stored.
        /// </summary>
        public ImageSource PreviewImage
        {
            get
            {
                if (LayoutConfigurationItemData.ImageAsByteStream != null)
                {
                    // Only PNG data decodes here; other byte content makes the decoder throw. The
                    // first frame is the image that is shown.
                    var image = new PngBitmapDecoder(new MemoryStream(LayoutConfigurationItemData.ImageAsByteStream), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
                    // Freezing makes the WPF image read-only, which allows it to be used from
                    // threads other than the one that created it.
                    image.Freeze();

                    return image;
                }

                return null;
            }
        }

        public ushort SortIndex
        {
            get
            {
                return LayoutConfigurationItemData.SortIndex;
            }

            set
            {
                if (SortIndex != value)
                {
                    LayoutConfigurationItemData.SortIndex = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.SortIndex);
                    OnAutoPropertyChanged();
                }
            }
        }

        public string TranslationNameKey
        {
            get
            {
                return LayoutConfigurationItemData.TranslationNameKey;
            }

            set
            {
                if (TranslationNameKey != value)
                {
                    LayoutConfigurationItemData.TranslationNameKey = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.TranslationNameKey);
                    OnAutoPropertyChanged();
                }
            }
        }

        public LayoutType Type
        {
            get
            {
                return LayoutConfigurationItemData.Type;
            }

            set
            {
                if (Type != value)
                {
                    LayoutConfigurationItemData.Type = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.Type);
                    OnAutoPropertyChanged();
                }
            }
        }

        public string UserDefinedName
        {
            get
            {
                return LayoutConfigurationItemData.UserDefinedName;
            }

            set
            {
                if (UserDefinedName != value)
                {
                    LayoutConfigurationItemData.UserDefinedName = value;
                    FireChangeEvent(LayoutConfigurationItemProperties.UserDefinedName);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the property setters, this has no equality check and always raises both
        /// notifications. Passing null clears the preview, and Save then omits the PreviewImage
        /// attribute.
        /// </summary>
        public void SetPreviewImage(byte[] imageAsByteStream)
        {
            LayoutConfigurationItemData.ImageAsByteStream = imageAsByteStream;
            FireChangeEvent(LayoutConfigurationItemProperties.PreviewImage);
            // Raised explicitly by name because PreviewImage has no setter that could raise it.
            OnPropertyChanged(() => PreviewImage);
        }

        /// <summary>
        /// Fire item changed event.
        /// </summary>
        /// <param name="changedProperty">The property.</param>
        private void FireChangeEvent(LayoutConfigurationItemProperties changedProperty)
        {
            // The event arguments carry only which property changed; handlers read the new value
            // from the sender.
            this.propertyChangedWeakEvent.FireEvent(this, new EventArgs<LayoutConfigurationItemProperties>(changedProperty));
        }

        public event EventHandler<EventArgs<LayoutConfigurationItemProperties>> ItemChanged
        {
            add => this.propertyChangedWeakEvent.Add(value);

            remove => this.propertyChangedWeakEvent.Remove(value);
        }
    }
}
