using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Pattern.EditCommentText;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Extensions;
using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     Represents a text comment item.
    /// </summary>
    public class CommentItemTextViewModel : CommentItemBaseViewModel, ICommentItemTextViewModel
    {
        private ActionRibbonCommand editCommentTextCommand;

        /// <summary>
        /// Text comment; it can be edited in a modal dialog by double click or through
        /// EditCommentTextCommand.
        /// </summary>
        public CommentItemTextViewModel(ICommentData commentData, IStateBaseViewModel stateBaseViewModel)
            : base(commentData, stateBaseViewModel)
        {
        }

        #region ICommentItemTextViewModel Members

        /// <summary>
        ///     Called when the MouseLeftButtonDown event is executed.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Send double click
            if (e.ClickCount == 2)
            {
                // A fresh dialog instance is resolved per edit and bound to this comment before it
                // is shown modally over the main window.
                var dlg = DependencyInjectionFactory.GetInstance<IEditCommentTextDialog>();
                dlg.Init(this);
                dlg.DoModal(Application.Current.MainWindow, true);
            }
        }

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
                if (Text != value)
                {
                    CommentData.Text = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the edit comment text command.
        /// </summary>
        /// <value>The edit comment text command.</value>
        public ActionRibbonCommand EditCommentTextCommand
        {
            get
            {
                // Created lazily once and then reused, so every binding shares the same command
                // instance.
                if (editCommentTextCommand == null)
                {
                    // The label and icon are resource keys resolved by the command, not literal
                    // text.
                    editCommentTextCommand = new ActionRibbonCommand(OnEditCommentTextCommandExecute)
                    {
                        LabelTranslationKey = "CommentControl_Label_EditComment",
                        ImageSourceSmallKey = "Pencil16"
                    };
                }

                return editCommentTextCommand;
            }
        }

        #endregion

        /// <summary>
        /// Called when the edit comment text command is executed.
        /// </summary>
        private void OnEditCommentTextCommandExecute()
        {
            // Same flow as the double click handler; keep the two in step when changing how the
            // dialog opens.
            var dlg = DependencyInjectionFactory.GetInstance<IEditCommentTextDialog>();
            dlg.Init(this);
            dlg.DoModal(Application.Current.MainWindow, true);
        }

        protected override void OnCommentDataChanged(object sender, EventArgs<CommentDataProperties> e)
        {
            switch (e.Argument)
            {
                // Text changes made on the data object are forwarded so the displayed text follows
                // external edits.
                case CommentDataProperties.Text:
                    OnPropertyChanged(() => Text);
                    break;
            }

            base.OnCommentDataChanged(sender, e);
        }
    }
}
