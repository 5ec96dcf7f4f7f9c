using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Base class for items of all static repositories.
    /// </summary>
    public abstract class DefaultStaticRepositoryItemViewModel : BindingBase, IStaticRepositoryItem
    {
        #region fields
        /// <summary>
        /// Each backing field below has a setter that notifies only when the value actually
        /// changes, which keeps bound lists from redrawing needlessly.
        /// </summary>
        private string displayText;
        private bool hasAdditionalValue;
        private Color indicatorColor;
        private string indicatorIconResource;
        private string indicatorText;
        private string indicatorWhiteIconResource;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return displayText;
            }

            set
            {
                // String comparison is by value, so assigning an equal string raises no
                // notification. Assigning null over null raises none either.
                if (DisplayText != value)
                {
                    displayText = value;
                    // The property name is passed as a literal. It must be updated by hand if the
                    // property is renamed, or bindings stop updating.
                    OnAutoPropertyChanged("DisplayText");
                }
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool HasAdditionalValue
        {
            get
            {
                return hasAdditionalValue;
            }

            set
            {
                // Assigning the same flag again is ignored without a notification.
                if (HasAdditionalValue != value)
                {
                    hasAdditionalValue = value;
                    OnAutoPropertyChanged("HasAdditionalValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Color IndicatorColor
        {
            get
            {
                return indicatorColor;
            }

            set
            {
                // Color is a struct compared by its channel values, so an equal color built
                // separately raises no notification.
                if (IndicatorColor != value)
                {
                    indicatorColor = value;
                    OnAutoPropertyChanged("IndicatorColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string IndicatorIconResource
        {
            get
            {
                return indicatorIconResource;
            }

            set
            {
                // The icon resource key is stored as given and not checked against any resource.
                if (IndicatorIconResource != value)
                {
                    indicatorIconResource = value;
                    OnAutoPropertyChanged("IndicatorIconResource");
                }
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string IndicatorWhiteIconResource
        {
            get
            {
                return indicatorWhiteIconResource;
            }

            set
            {
                // The white icon variant is held separately from IndicatorIconResource. Setting
                // one does not change the other.
                if (IndicatorWhiteIconResource != value)
                {
                    indicatorWhiteIconResource = value;
                    OnAutoPropertyChanged("IndicatorWhiteIconResource");
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string IndicatorText
        {
            get
            {
                return indicatorText;
            }

            set
            {
                // Unlike the properties above, this one sits outside the properties region, but it
                // follows the same notify-on-change rule.
                if (IndicatorText != value)
                {
                    indicatorText = value;
                    OnAutoPropertyChanged("IndicatorText");
                }
            }
        }

        #region methods
        /// <summary>
        /// Gives the possibility to take some action on language change.
        /// Call this method to show text with translation in the GUI (include XAML binding to DisplayText, call this method in <see cref="IUiView.OnLanguageChanged" />).
        /// Don't call this method if no translation is needed on language change.<BR />
        /// </summary>
        public void ChangeLanguage()
        {
        }
        #endregion
    }
}
