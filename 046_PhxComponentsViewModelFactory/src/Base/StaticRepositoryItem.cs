/*
 * Base class for repository items that carry display text, an indicator colour, text, icon
 * resources and a typed Value. Subclasses fill these in through SetLanguageDependentProperties and
 * SetFixedProperties. ChangeLanguage runs those two methods, in that order, before the base
 * implementation. DisplayText, HasAdditionalValue and IndicatorText raise change notifications
 * when given a new value; IndicatorColor and the two icon properties do not. Value can be set only
 * from inside its assembly.
 */
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls;

namespace Phx.Components.ViewModelFactory.Base
{
    public abstract class StaticRepositoryItem<TValue> : RepositoryItem, IStaticRepositoryItem<TValue>, IIndicatorWithIconResourceViewModel
    {

        #region Instance variables

        private string displayText;
        private bool hasAdditionalValue;
        private string indicatorText;
        private string indicatorIconResource;
        private string indicatorWhiteIconResource;

        #endregion



        #region constructors

        protected StaticRepositoryItem()
        {
            // The indicator colour starts out transparent and stays that way until a subclass sets
            // one.
            IndicatorColor = Colors.Transparent;
        }

        #endregion



        #region properties

        public string DisplayText
        {
            get
            {
                return displayText;
            }

            protected set
            {
                if (DisplayText != value)
                {
                    displayText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool HasAdditionalValue
        {
            get
            {
                return hasAdditionalValue;

            }

            protected set
            {
                if (HasAdditionalValue != value)
                {
                    hasAdditionalValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public Color IndicatorColor { get; protected set; }

        public string IndicatorIconResource
        {
            get
            {
                return indicatorIconResource;
            }

            // Both icon setters store a differing value without raising a notification. A change
            // made after a binding has read the value is therefore not announced by these setters.
            protected set
            {
                if (IndicatorIconResource != value)
                {
                    indicatorIconResource = value;
                }
            }
        }

        public string IndicatorWhiteIconResource
        {
            get
            {
                return indicatorWhiteIconResource;
            }

            protected set
            {
                if (IndicatorWhiteIconResource != value)
                {
                    indicatorWhiteIconResource = value;
                }
            }
        }

        public string IndicatorText
        {
            get
            {
                return indicatorText;
            }

            protected set
            {
                if (IndicatorText != value)
                {
                    indicatorText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public TValue Value { get; internal set; }
        #endregion


        #region abstract functions

        protected abstract void SetLanguageDependentProperties();

        protected abstract void SetFixedProperties();

        #endregion



        #region overrides

        /// <summary>
        /// Fixed properties are set after the language-dependent ones, so if both write the same
        /// property, the fixed value is the one that remains.
        /// </summary>
        public override void ChangeLanguage()
        {
            SetLanguageDependentProperties();
            SetFixedProperties();
            base.ChangeLanguage();
        }

        /// <summary>
        /// This is intentionally empty and does not call the base Cleanup.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Returns DisplayText, which is null until a subclass sets it.
        /// </summary>
        public override string ToString()
            => DisplayText;

        #endregion

    }
}
