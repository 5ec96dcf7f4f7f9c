using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// Wraps a control data object and exposes indicator values for display, updating the
    /// language-dependent texts when the language changes.
    /// </summary>
    public abstract class ControlDataRepositoryItem<TControlData> : RepositoryItem, IControlDataRepositoryItem<TControlData> where TControlData : IControlDataBaseRw
    {
        private string displayText;
        private string displayTextWithValue;

        /// <summary>
        ///     The indication color.
        /// </summary>
        private Color indicatorColor;

        /// <summary>
        ///     The icon resource string for the indicator.
        /// </summary>
        private string indicatorIconResource;

        /// <summary>
        ///     The indication text.
        /// </summary>
        private string indicatorText;

        /// <summary>
        ///     The indicator value.
        /// </summary>
        private string indicatorValue;

        /// <summary>
        ///     The white icon resource string for the indicator.
        /// </summary>
        private string indicatorWhiteIconResource;

        protected ControlDataRepositoryItem(TControlData controlData)
        {
            // ControlData is set before subscribing because a language change handler reads it.
            ControlData = controlData;

            // The subscription is to a static event and is removed again in Cleanup.
            TranslationManager.LanguageChanged += OnTranslationManagerLanguageChanged;
        }

        #region IControlDataRepositoryItem<TControlData> Members

        /// <summary>
        ///     Gets the control data object.
        /// </summary>
        /// <value>The control data object.</value>
        public TControlData ControlData { get; }

        /// <summary>
        ///     Gets the display text.
        /// </summary>
        /// <value>The display text.</value>
        public string DisplayText
        {
            get => displayText;

            protected set
            {
                if (DisplayText != value)
                {
                    displayText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the display text with the value separated by a colon.
        /// </summary>
        /// <value>The display text with value.</value>
        public string DisplayTextWithValue
        {
            get => displayTextWithValue;

            protected set
            {
                if (DisplayTextWithValue != value)
                {
                    displayTextWithValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the indication color.
        /// </summary>
        /// <value>The color of the indication.</value>
        public Color IndicatorColor
        {
            get => indicatorColor;

            protected set
            {
                if (IndicatorColor != value)
                {
                    indicatorColor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the icon resource string for the indicator.
        /// </summary>
        /// <value>The indicator icon resource.</value>
        public string IndicatorIconResource
        {
            get => indicatorIconResource;

            // Unlike the other setters, the two icon resource setters raise no property change, so
            // bindings do not see later icon changes.
            protected set
            {
                if (IndicatorIconResource != value)
                {
                    indicatorIconResource = value;
                }
            }
        }

        /// <summary>
        ///     Gets the white icon resource string for the indicator.
        /// </summary>
        /// <value>The indicator icon white resource.</value>
        public string IndicatorWhiteIconResource
        {
            get => indicatorWhiteIconResource;

            protected set
            {
                if (IndicatorWhiteIconResource != value)
                {
                    indicatorWhiteIconResource = value;
                }
            }
        }

        /// <summary>
        ///     Gets the indication text.
        /// </summary>
        /// <value>The indication.</value>
        public string IndicatorText
        {
            get => indicatorText;

            protected set
            {
                if (IndicatorText != value)
                {
                    indicatorText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is auto.
        /// </summary>
        /// <value><c>true</c> if this instance is auto; otherwise, <c>false</c>.</value>
        public bool IsAuto
        {
            get => ControlData.IsAuto;

            set
            {
                // Writes go straight to the wrapped control data; the comparison avoids a
                // notification when the value is unchanged.
                if (ControlData.IsAuto != value)
                {
                    ControlData.IsAuto = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is transparent.
        /// </summary>
        /// <value><c>true</c> if this instance is transparent; otherwise, <c>false</c>.</value>
        public bool IsTransparent
        {
            get => ControlData.IsTransparent;

            set
            {
                if (ControlData.IsTransparent != value)
                {
                    ControlData.IsTransparent = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the type of the control data item.
        /// </summary>
        /// <value>The type of the control data item.</value>
        public ControlDataKind Kind => ControlData.Kind;

        /// <summary>
        ///     Determines whether this instance is equal to the specified <see cref="IControlDataBase" />.
        /// </summary>
        /// <param name="other">The reference.</param>
        /// <returns>
        ///     <c>true</c> if this instance is equal to the specified <c>other</c>; otherwise,
        ///     <c>false</c>.
        /// </returns>
        public bool IsEqual(IControlDataBase other)
        {
            return ControlData.IsEqual(other);
        }

        /// <summary>
        ///     Determines whether this instance is equal to the specified
        ///     <see cref="IControlDataBaseRw" />.
        /// </summary>
        /// <param name="other">The reference.</param>
        /// <returns>
        ///     <c>true</c> if this instance is equal to the specified <c>other</c>; otherwise,
        ///     <c>false</c>.
        /// </returns>
        public bool IsEqual(IControlDataBaseRw other)
        {
            return ControlData.IsEqual(other);
        }

        /// <summary>
        ///     Gets this instance as the IControlDataBase.
        /// </summary>
        /// <returns>This instance as a read-only control data object.</returns>
        public IControlDataBase AsControlDataBase()
        {
            return ControlData.AsControlDataBase();
        }

        /// <summary>
        ///     Updates the control data object with the data from a string.
        /// </summary>
        /// <param name="text">The string which should be converted.</param>
        /// <returns>
        ///     <c>true</c> if the string could be parsed; otherwise, <c>false</c>.
        /// </returns>
        public bool Parse(string text)
        {
            return ControlData.Parse(text);
        }

        #endregion

        #region RepositoryItem Members

        /// <summary>
        ///     When language is changed.
        /// </summary>
        public override void ChangeLanguage()
        {
            // Texts are refreshed before the base notification so the Translation binding sees the
            // new texts.
            SetLanguageDependentProperties();

            base.ChangeLanguage();
        }

        #endregion

        /// <summary>
        ///     Gets the indicator value.
        /// </summary>
        /// <value>The indicator value.</value>
        public virtual string IndicatorValue
        {
            get => indicatorValue;

            protected set
            {
                // Early return keeps a repeated value from raising a notification.
                if (indicatorValue == value)
                {
                    return;
                }

                indicatorValue = value;

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        ///     Sets the fixed properties.
        /// </summary>
        protected abstract void SetFixedProperties();

        /// <summary>
        ///     Sets the language depend properties.
        /// </summary>
        protected abstract void SetLanguageDependentProperties();

        #region ICleanup Members

        /// <summary>
        ///     Called when resources has to be cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            TranslationManager.LanguageChanged -= OnTranslationManagerLanguageChanged;
        }

        #endregion

        /// <summary>
        ///     Called when the language of the Translation Manager has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTranslationManagerLanguageChanged(object sender, EventArgs e)
        {
            // Runs on every language switch for as long as the item stays subscribed.
            ChangeLanguage();
        }

        /// <summary>
        /// These persistence members of the interface always throw NotSupportedException here; they
        /// are hidden from IntelliSense and marked obsolete so no one calls them.
        /// </summary>
        [Obsolete("Don't use it.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            throw new NotSupportedException();
        }

        [Obsolete("Don't use it.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool Load(YElement node)
        {
            throw new NotSupportedException();
        }

        [Obsolete("Don't use it.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IControlDataBaseRw PhxClone()
        {
            throw new NotSupportedException();
        }
    }
}
