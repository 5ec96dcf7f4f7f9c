/*
 * Adds ribbon display data to the generic action command: label, key tip, screen tip texts and
 * large and small images, all exposed as notifying properties. Text properties can be driven by
 * translation keys. Setting a key looks up the translated string and stores it in the matching
 * display property, and a handler on the language-change event repeats these lookups so the texts
 * follow the active language. Images are built lazily from a drawing brush named by the image key
 * and cached until a new key is set. Change notifications are raised on the UI dispatcher thread,
 * with a synchronous hand-off when they come from another thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Input;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Translation;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.BasicControls.ActionCommands
{
    /// <summary>
    /// T is the command parameter type, passed through to the base ActionCommand&lt;T&gt; handlers.
    /// This type adds only presentation state and raises its own PropertyChanged event.
    /// </summary>
    public class ActionRibbonCommand<T> : ActionCommand<T>, IRibbonCommandUIProvider, INotifyPropertyChanged, Contracts.IHotKeyCommandProvider
    {
        /// <summary>
        /// Fields ending in Key hold translation or image keys. Their paired fields hold the values
        /// resolved from those keys, which the key setters and OnLanguageChanged overwrite.
        /// </summary>
        private Hotkey hotKey;
        /// <summary>
        /// The cached images use null to mean "not built yet", and the getters build them on first
        /// read when a key is set.
        /// </summary>
        private ImageSource imageSourceLarge;
        private string imageSourceLargeKey;
        private ImageSource imageSourceSmall;
        private string imageSourceSmallKey;
        private string keyTipAccessTextKey;
        private string label;
        private string labelTranslationKey;
        private object screenTipDescription;
        private string screenTipDescriptionTranslationKey;
        private object screenTipFooter;
        private object screenTipHeader;
        private string screenTipHeaderTranslationKey;
        private Uri screenTipHelpUri;
        private ImageSource screenTipImageSource;

        /// <summary>
        /// Subscribes to the static TranslationManager.LanguageChanged event, so the event's
        /// handler list keeps a reference to this instance while it is subscribed. Texts set
        /// through keys are translated again on each language change.
        /// </summary>
        public ActionRibbonCommand(Action<T> actionHandler, Predicate<T> canExecuteHandler = null, bool registerToCommandManager = true) : base(actionHandler, canExecuteHandler, registerToCommandManager)
        {
            TranslationManager.LanguageChanged += this.OnLanguageChanged;
        }

        /// <summary>
        /// Intended for derived types: it calls the base parameterless constructor, so no handlers
        /// are passed here, and it subscribes the same language handler.
        /// </summary>
        protected ActionRibbonCommand()
        {
            TranslationManager.LanguageChanged += this.OnLanguageChanged;
        }

        /// <summary>
        /// Get or sets the Helptopic
        /// </summary>
        public HelpTopicId HelpTopic { get; set; }

        /// <summary>
        /// Get or sets the image source large key
        /// </summary>
        public string ImageSourceLargeKey
        {
            get
            {
                return imageSourceLargeKey;
            }
            set
            {
                // The new value is compared with the current one, and an equal value causes no
                // change and no notification.
                if (this.ImageSourceLargeKey != value)
                {
                    imageSourceLargeKey = value;
                    // A non-empty key drops the cached image and announces ImageSourceLarge, so
                    // bound controls read the getter again and it rebuilds from the new key. A
                    // null or empty key keeps the old image.
                    if (!string.IsNullOrEmpty(imageSourceLargeKey))
                    {
                        imageSourceLarge = null;
                        this.OnPropertyChanged(() => this.ImageSourceLarge);
                    }
                    // CallerMemberName fills in "ImageSourceLargeKey" here, because the call is
                    // made from this property's setter.
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image source small key
        /// </summary>
        public string ImageSourceSmallKey
        {
            get
            {
                return imageSourceSmallKey;
            }
            set
            {
                if (this.ImageSourceSmallKey != value)
                {
                    imageSourceSmallKey = value;
                    // The rule is the same as for the large key: only a non-empty key clears the
                    // cached small image.
                    if (!string.IsNullOrEmpty(imageSourceSmallKey))
                    {
                        imageSourceSmall = null;
                        this.OnPropertyChanged(() => this.ImageSourceSmall);
                    }
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the key tip access text key
        /// </summary>
        public string KeyTipAccessTextKey
        {
            get
            {
                return keyTipAccessTextKey;
            }
            set
            {
                if (this.KeyTipAccessTextKey != value)
                {
                    keyTipAccessTextKey = value;
                    // KeyTipAccessText is an auto property with a private setter and raises
                    // nothing itself, so the next line announces the change explicitly. The lookup
                    // runs for any new value.
                    this.KeyTipAccessText = TranslationManager.Translation[keyTipAccessTextKey].ToString();
                    this.OnPropertyChanged(() => this.KeyTipAccessText);
                }
            }
        }

        /// <summary>
        /// Gets or sets the label translation key
        /// </summary>
        public string LabelTranslationKey
        {
            get
            {
                return labelTranslationKey;
            }
            set
            {
                if (this.LabelTranslationKey != value)
                {
                    labelTranslationKey = value;
                    // Only a non-empty key replaces the label, so clearing the key keeps the last
                    // translated text. The Label setter raises the notification, and no event is
                    // raised for LabelTranslationKey itself.
                    if (!string.IsNullOrEmpty(this.LabelTranslationKey))
                    {
                        this.Label = TranslationManager.Translation[this.LabelTranslationKey].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip description translation key
        /// </summary>
        public string ScreenTipDescriptionTranslationKey
        {
            get
            {
                return screenTipDescriptionTranslationKey;
            }
            set
            {
                if (this.ScreenTipDescriptionTranslationKey != value)
                {
                    screenTipDescriptionTranslationKey = value;
                    // The ScreenTipDescription setter notifies only when the reference changes.
                    // The extra call below announces the property again, so a key change is
                    // reported even when the setter raised nothing.
                    this.ScreenTipDescription = TranslationManager.Translation[value].ToString();
                    this.OnPropertyChanged(() => this.ScreenTipDescription);
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip header translation key
        /// </summary>
        public string ScreenTipHeaderTranslationKey
        {
            get
            {
                return this.screenTipHeaderTranslationKey;
            }
            set
            {
                if (this.ScreenTipHeaderTranslationKey != value)
                {
                    this.screenTipHeaderTranslationKey = value;
                    // Follows the same pattern as the description key: translate, store through
                    // the notifying setter, then raise ScreenTipHeader once more.
                    this.ScreenTipHeader = TranslationManager.Translation[value].ToString();
                    this.OnPropertyChanged(() => this.ScreenTipHeader);
                }
            }
        }


        /// <summary>
        /// Gets or sets the hot key
        /// </summary>
        public Hotkey HotKey
        {
            get
            {
                return this.hotKey;
            }
            set
            {
                if (this.hotKey != value)
                {
                    this.hotKey = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the image source large
        /// </summary>
        public ImageSource ImageSourceLarge
        {
            get
            {
                // Lazy build: the drawing brush named by the key is rendered to a 32x32 bitmap and
                // passed through the ribbon image provider. The result is cached in the field
                // until a new non-empty key clears it.
                if (this.imageSourceLarge == null && !string.IsNullOrEmpty(this.ImageSourceLargeKey))
                {
                    this.imageSourceLarge = ImageProvider.Default.GetImageSource(
                        ImageLibrary.LoadDrawingBrush(
                            this.ImageSourceLargeKey, false).CreateBitmap(32, 32, true),
                        new ImageProviderRequest());
                }
                return this.imageSourceLarge;
            }
            set
            {
                // Comparing through the getter may build the image first. Assigning null while a
                // key is set only clears the cache, and the next read rebuilds the image from the
                // key.
                if (this.ImageSourceLarge != value)
                {
                    this.imageSourceLarge = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the image source small
        /// </summary>
        public ImageSource ImageSourceSmall
        {
            get
            {
                if (this.imageSourceSmall == null && !string.IsNullOrEmpty(this.ImageSourceSmallKey))
                {
                    // The size comes from the key's suffix: a key such as "Save21" gives a 21x21
                    // bitmap, and any other key, such as "Save", gives 16x16.
                    if (this.ImageSourceSmallKey.EndsWith("21"))
                    {
                        this.imageSourceSmall = ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(this.ImageSourceSmallKey, false).CreateBitmap(21, 21, true), new ImageProviderRequest());
                    }
                    else
                    {
                        this.imageSourceSmall = ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(this.ImageSourceSmallKey, false).CreateBitmap(16, 16, true), new ImageProviderRequest());
                    }

                    if (System.Environment.UserName.Equals("devuser1")
                        || System.Environment.UserName.Equals("devuser2")
                        || System.Environment.UserName.Equals("devuser3"))
                    {
                        this.ScreenTipDescription = this.ScreenTipDescription?.ToString() + " [" + this.ImageSourceSmallKey + "]";
                    }
                }
                return this.imageSourceSmall;
            }
            set
            {
                if (this.ImageSourceSmall != value)
                {
                    this.imageSourceSmall = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the key tip access text
        /// </summary>
        public string KeyTipAccessText { get; private set; }

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                // Strings compare by value, so setting the same text again raises nothing.
                if (this.Label != value)
                {
                    this.label = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip description
        /// </summary>
        public object ScreenTipDescription
        {
            get
            {
                return this.screenTipDescription;
            }
            set
            {
                // The property is typed object, so != compares references. An equal string held in
                // a different instance still counts as a change and is raised, while the same
                // instance is not.
                if (this.ScreenTipDescription != value)
                {
                    this.screenTipDescription = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip footer
        /// </summary>
        public object ScreenTipFooter
        {
            get
            {
                return this.screenTipFooter;
            }
            set
            {
                if (this.ScreenTipFooter != value)
                {
                    this.screenTipFooter = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip header
        /// </summary>
        public object ScreenTipHeader
        {
            get
            {
                return this.screenTipHeader;
            }
            set
            {
                if (this.ScreenTipHeader != value)
                {
                    this.screenTipHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip help URI
        /// </summary>
        public Uri ScreenTipHelpUri
        {
            get
            {
                return this.screenTipHelpUri;
            }
            set
            {
                if (this.screenTipHelpUri != value)
                {
                    this.screenTipHelpUri = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the screen tip image source
        /// </summary>
        public ImageSource ScreenTipImageSource
        {
            get
            {
                return this.screenTipImageSource;
            }
            set
            {
                if (this.ScreenTipImageSource != value)
                {
                    this.screenTipImageSource = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Raised by the three helpers below, which call handlers on the UI dispatcher thread when
        /// a dispatcher is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used by the property setters: CallerMemberName supplies the calling property's name, for
        /// example "Label" from the Label setter. With no dispatcher configured, or when already on
        /// the dispatcher's thread, the event is raised at once. Otherwise Dispatcher.Invoke runs
        /// it on the UI thread and blocks the caller until the handlers return.
        /// </summary>
        protected void OnAutoPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                if ((ApplicationSettings.UIDispatcher == null) || ApplicationSettings.UIDispatcher.CheckAccess())
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                else
                {
                    ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }));
                }
            }
        }

        /// <summary>
        /// Is called when a property changed
        /// </summary>
        /// <param name="propertyExtension">Name of the changed property</param>
        [ThreadSafe]
        protected void OnPropertyChanged<TResult>(System.Linq.Expressions.Expression<Func<TResult>> propertyExtension)
        {
            // Takes a lambda such as () => this.ImageSourceLarge and reads the member name from
            // its body, giving "ImageSourceLarge". The body must be a plain member access, or the
            // cast throws InvalidCastException.
            if (this.PropertyChanged != null)
            {
                if (ApplicationSettings.UIDispatcher.CheckAccess())
                {
                    this.OnPropertyChanged(((System.Linq.Expressions.MemberExpression)propertyExtension.Body).Member.Name);
                }
                else
                {
                    // Off the UI thread, the name is read and forwarded inside the Invoke call.
                    // The string overload then runs on the dispatcher thread and raises the event
                    // directly.
                    ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.OnPropertyChanged(((System.Linq.Expressions.MemberExpression)propertyExtension.Body).Member.Name);
                    }));
                }

            }
        }

        /// <summary>
        /// Is called when a property changed
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The expression overload calls this one, and it repeats the dispatcher check, which
            // passes at once when already on the UI thread.
            if (this.PropertyChanged != null)
            {
                if (ApplicationSettings.UIDispatcher.CheckAccess())
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                else
                {
                    ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }));
                }

            }
        }

        /// <summary>
        /// Called when the language changed, sets all texts which use a translation key, with translation from new selected language
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Einvent arguments</param>
        private void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // Each non-empty key is looked up again in the new language and written through the
            // notifying setters. Image keys are not touched, so the cached images stay as they
            // are.
            if (!string.IsNullOrEmpty(LabelTranslationKey))
            {
                this.Label = TranslationManager.Translation[this.LabelTranslationKey].ToString();
            }

            if (!string.IsNullOrEmpty(this.KeyTipAccessTextKey))
            {
                // KeyTipAccessText needs the explicit notification because its own setter raises
                // none.
                this.KeyTipAccessText = TranslationManager.Translation[this.KeyTipAccessTextKey].ToString();
                this.OnPropertyChanged(() => this.KeyTipAccessText);
            }

            if (!string.IsNullOrEmpty(this.ScreenTipDescriptionTranslationKey))
            {
                this.ScreenTipDescription = TranslationManager.Translation[this.ScreenTipDescriptionTranslationKey].ToString();

            }

            if (!string.IsNullOrEmpty(this.ScreenTipHeaderTranslationKey))
            {
                this.ScreenTipHeader = TranslationManager.Translation[this.ScreenTipHeaderTranslationKey].ToString();
            }
        }
    }
}
