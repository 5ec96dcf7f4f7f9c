using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// Stellt ein Item für ToolTips dar.
    /// </summary>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public abstract class ToolTipRepositoryItem<TValue> : StaticRepositoryItem<TValue>, IToolTipRepositoryItem<TValue>, IToolTipRepositoryItem
    {
        /// <summary>
        /// Backing field for ShortDisplayText; only written through the setter so that a change
        /// always raises a notification.
        /// </summary>
        private string shortDisplayText;

        /// <summary>
        /// Gets/Sets the short DisplayText.
        /// </summary>
        public string ShortDisplayText
        {
            get { return shortDisplayText; }
            set
            {
                // Compares against the current value so that assigning the same text raises no
                // change notification.
                if (ShortDisplayText != value)
                {
                    shortDisplayText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set <see cref="IIndicatorWithIconResourceViewModel"/> in relation to type/dimension.
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="iconWhite"></param>
        public void SetIconResource(string icon, string iconWhite)
        {
            IndicatorIconResource = icon;

            IndicatorWhiteIconResource = iconWhite;

            // Only IndicatorIconResource is announced; a binding on IndicatorWhiteIconResource
            // picks up the new value only when something else refreshes it.
            OnPropertyChanged(() => IndicatorIconResource);
        }
    }
}
