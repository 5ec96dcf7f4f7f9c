/*
 * Exposes a pin comment's text and colour for binding, reading and writing both straight through
 * the shared comment data on top of the base position handling. Colour changes reported by the
 * data raise a DataColor notification before the base class maps position changes and fires
 * ItemChanged.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Extensions;
using System;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     Represents a pin comment item.
    /// </summary>
    public class CommentItemPinViewModel : CommentItemBaseViewModel, ICommentItemPinViewModel
    {
        public CommentItemPinViewModel(ICommentData commentData, IStateBaseViewModel stateBaseViewModel)
            : base(commentData, stateBaseViewModel)
        {
        }

        #region ICommentItemPinViewModel Members

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        [NotNull]
        public string Text
        {
            get => CommentData.Text;
            set
            {
                // Strings compare by value, so assigning equal text writes nothing and raises no
                // notification.
                if (Text != value)
                {
                    CommentData.Text = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [NotNull]
        public DataColor DataColor
        {
            get => CommentData.Color;
            set
            {
                if (DataColor != value)
                {
                    // The property is named DataColor while the data field is Color; the change
                    // handler maps between the two names.
                    CommentData.Color = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        protected override void OnCommentDataChanged(object sender, EventArgs<CommentDataProperties> e)
        {
            switch (e.Argument)
            {
                case CommentDataProperties.Color:
                    OnPropertyChanged(() => DataColor);
                    break;
            }

            // The base call comes last, so bound properties are updated before ItemChanged
            // listeners run.
            base.OnCommentDataChanged(sender, e);
        }
    }
}
