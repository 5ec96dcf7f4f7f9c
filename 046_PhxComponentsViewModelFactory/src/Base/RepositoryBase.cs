using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Translation;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     ViewModel for the general indicator.
    /// </summary>
    public abstract class RepositoryBase : RepositoryBindingBase, IRepositoryBase
    {
        /// <summary>
        ///     The background color.
        /// </summary>
        private Color backgroundColor = Colors.Transparent;

        /// <summary>
        ///     The display name.
        /// </summary>
        private string displayName;

        /// <summary>
        ///     The icon resource name.
        /// </summary>
        private string iconResource;

        /// <summary>
        ///     The icon white resource name.
        /// </summary>
        private string iconWhiteResource;

        #region IIndicatorViewModel Members

        /// <summary>
        ///     Gets the color of the background.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackgroundColor
        {
            get => backgroundColor;

            protected set
            {
                // The background starts as Transparent until SetBaseInformation assigns a colour.
                if (BackgroundColor != value)
                {
                    backgroundColor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region IRepositoryDisplayName Members

        /// <summary>
        ///     Gets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName
        {
            get => displayName;

            protected set
            {
                if (DisplayName != value)
                {
                    displayName = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the icon resource.
        /// </summary>
        /// <value>The icon resource.</value>
        public string IconResource
        {
            get => iconResource;
            protected set
            {
                if (IconResource != value)
                {
                    iconResource = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the icon white resource.
        /// </summary>
        /// <value>The icon white resource.</value>
        public string IconWhiteResource
        {
            get => iconWhiteResource;
            protected set
            {
                if (IconWhiteResource != value)
                {
                    iconWhiteResource = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Sets the icon resources.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="iconWhite">The icon white.</param>
        public void SetIconResource(
            string icon,
            string iconWhite)
        {
            // Each icon setter raises its own change notification, so one call can raise two.
            IconResource = icon;
            IconWhiteResource = iconWhite;
        }

        #endregion

        /// <summary>
        ///     When language is changed.
        /// </summary>
        public override void ChangeLanguage()
        {
            // Subclasses must make SetBaseInformation fill the display texts for the current
            // language, since this is the only place it runs again.
            OnPropertyChanged(() => Translation);

            SetBaseInformation();
        }

        /// <summary>
        ///     Sets the base information.
        /// </summary>
        protected abstract void SetBaseInformation();
    }
}
