using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Represents the content presenter with specific visual styling that
    /// contains a user control that stays open when pressing enter
    /// </summary>
    [TemplatePart(Name = ButtonCloseName, Type = typeof(Border))]
    [TemplatePart(Name = ButtonApplyName, Type = typeof(Border))]
    public class StaysOpenContentPresenter : ContentPresenter
    {
        #region constants

        /// <summary>
        /// Identifies the <see cref="ApplyCommand"/> attached property.
        /// </summary>
        public static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register("ApplyCommand",
                                                                                                     typeof (ICommand), 
                                                                                                     typeof (StaysOpenContentPresenter), 
                                                                                                     new PropertyMetadata(null,
                                                                                                                          OnApplyCommandChanged));

        /// <summary>
        /// Identifies the <see cref="CloseCommand"/> attached property.
        /// </summary>
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand",
                                                                                                     typeof (ICommand), 
                                                                                                     typeof (StaysOpenContentPresenter), 
                                                                                                     new PropertyMetadata(null,
                                                                                                                          OnCloseCommandChanged));

        /// <summary>
        /// These names must match Border elements in the template, as declared by the TemplatePart
        /// attributes.
        /// </summary>
        private const string ButtonCloseName = "PART_ButtonClose";
        private const string ButtonApplyName = "PART_ButtonApply";

        #endregion

        #region Fields

        /// <summary>
        /// Looked up when the matching command changes and on mouse up, only while still null. Once found,
        /// it is kept. If the lookup yields null, the next change of that command or mouse up retries it.
        /// </summary>
        private Border buttonApply;
        private Border buttonClose;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the apply command.
        /// </summary>
        /// <value>The apply command.</value>
        public ICommand ApplyCommand
        {
            get
            {
                return (ICommand)GetValue(ApplyCommandProperty);
            }
            set
            {
                SetValue(ApplyCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public ICommand CloseCommand
        {
            get
            {
                return (ICommand)GetValue(CloseCommandProperty);
            }
            set
            {
                SetValue(CloseCommandProperty, value);
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Handles mouse up event.
        /// </summary>
        /// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Sources that are not a UIElement skip all of this. They are neither matched nor
            // marked handled.
            if (e.OriginalSource is UIElement sender)
            {
                // Only the nearest Border above the clicked element is compared with the two
                // parts.
                var border = sender.FindVisualParent<Border>();

                if (buttonApply == null)
                    buttonApply = this.FindNearestChild<Border>(ButtonApplyName);
                if (buttonClose == null)
                    buttonClose = this.FindNearestChild<Border>(ButtonCloseName);

                if (Equals(border, buttonApply))
                {
                    // Both commands run with a null parameter, and CanExecute is not checked
                    // first.
                    ApplyCommand?.Execute(null);
                }
                else 
                    if (Equals(border, buttonClose))
                    {
                        CloseCommand?.Execute(null);
                    }
                    else
                    {
                        // Any other mouse up is marked handled. Handlers above that ignore handled
                        // events never see it, which keeps clicks in the content from acting as
                        // close.
                        e.Handled = true;
                    }
            }

            // Runs in every branch, after Handled may already have been set.
            base.OnMouseUp(e);
        }

        #endregion

        static void OnApplyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contentPresenter = d as StaysOpenContentPresenter;
            if (contentPresenter != null && contentPresenter.buttonApply == null)
            {
                // Searches by the template part name.
                contentPresenter.buttonApply = contentPresenter.FindNearestChild<Border>(ButtonApplyName);
            }
        }

        static void OnCloseCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contentPresenter = d as StaysOpenContentPresenter;
            if (contentPresenter != null && contentPresenter.buttonClose == null)
            {
                contentPresenter.buttonClose = contentPresenter.FindNearestChild<Border>(ButtonCloseName);
            }
        }
    }
}
