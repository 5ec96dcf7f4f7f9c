/*
 * Mirrors the messages held by an output message service into a local list that the output tool
 * window binds to. The constructor subscribes to the service's change event. Every change rebuilds
 * the list from scratch through RefreshList, which also makes the last message the view's current
 * item. Cleanup must run to drop that subscription. Clearing all messages goes through the
 * service, while deleting one message only edits the local copy, and help opens the selected
 * message's own topic when it has one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.HelpEnumTypes;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.VmControls.Common.Output
{
	[HelpTopic(HelpTopicId.OutputToolWinDef)]
	public class OutputControlViewModel : ViewModelBase, IToolWindowContentViewModel, IHotKeyClient
	{
		/// <summary>
		/// Wrappers rebuilt on every refresh; MessagesView and Messages both sit over this one
		/// list, so they reflect its changes.
		/// </summary>
		private readonly ObservableCollection<MessageItemViewModel> messages = new ObservableCollection<MessageItemViewModel>();
		private MessageItemViewModel selectedMessage;

		public OutputControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel = null)
		{
			PatternProjectDataViewModel = patternProjectDataViewModel;
			// Resolved from the container and may be null; every later use checks for that, and
			// with no service the list stays empty.
			OutputMessageService = DependencyInjectionFactory.GetInstance<IOutputMessageService>();
			if (OutputMessageService != null)
			{
				OutputMessageService.OutputMessagesChanged += OutputMessageService_OutputMessagesChanged;
			}

			// Enabled only while the local list has at least one item.
			DeleteAllMessagesCommand = new ActionRibbonCommand(OnDeleteAllMessagesCommandExecute, OnDeleteAllMessagesCommandCanExecute)
			{
				ImageSourceSmallKey = "DeleteMessageOutput16",
				ImageSourceLargeKey = "DeleteMessageOutput32",
				LabelTranslationKey = nameof(PhxSR.DeleteMessageCommandOutputToolWin),
				ScreenTipDescriptionTranslationKey = nameof(PhxSR.DeleteMessageCommandOutputToolWinTooltip),
				ScreenTipHeaderTranslationKey = nameof(PhxSR.DeleteMessageCommandOutputToolWinTooltipHeader)
			};
			DeleteMessageCommand = new ActionRibbonCommand<MessageItemViewModel>(OnDeleteMessageCommandExecute);

			// Wraps the same collection, so refreshes show in the view without recreating it.
			MessagesView = new ListCollectionView(messages);

			// Fills the list with whatever the service already holds when the view model is
			// created, before any change event arrives.
			RefreshList();
		}

		public ListCollectionView MessagesView { get; }

		private IOutputMessageService OutputMessageService { get; }

		[CanBeNull]
		public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

		public ActionRibbonCommand DeleteAllMessagesCommand { get; }

		public ActionRibbonCommand<MessageItemViewModel> DeleteMessageCommand { get; }

		/// <summary>
		/// Each read creates a new read-only wrapper over the same list, so callers see live
		/// changes but cannot edit them.
		/// </summary>
		public ReadOnlyObservableCollection<MessageItemViewModel> Messages => new ReadOnlyObservableCollection<MessageItemViewModel>(messages);

		public MessageItemViewModel SelectedMessage
		{
			get => selectedMessage;

			set
			{
				if (selectedMessage == value)
				{
					return;
				}

				selectedMessage = value;
			}
		}

		///  <summary>
		///  If the view is about to be activated.
		///  </summary>
		public void OnActivated()
		{
		}

		///  <summary>
		///  If the view is about to be deactivated.
		///  </summary>
		public void OnDeactivated()
		{
		}

		#region Public Methods

		public override void Cleanup()
		{
			base.Cleanup();
			var outputMessageService = OutputMessageService;

			if (outputMessageService != null)
			{
				// Without this the service's event keeps a reference to this view model and goes
				// on calling RefreshList after the window is gone.
				outputMessageService.OutputMessagesChanged -= OutputMessageService_OutputMessagesChanged;
			}
		}

		public void ClearList()
		{
			// Clears at the source first and then rebuilds, so the local list matches what the
			// service holds afterwards.
			OutputMessageService?.ClearMessages();

			RefreshList();
		}

		public void RefreshList()
		{
			// All wrappers are discarded and recreated, so items removed only locally by
			// DeleteMessageCommand reappear if the service still holds them.
			messages.Clear();
			var messageList = OutputMessageService?.EvidenceMessageOutputs;

			if (messageList != null)
			{
				foreach (var message in messageList)
				{
					messages.Add(new MessageItemViewModel(message));
				}
			}

			// Makes the newest message the view's current item, e.g. with three messages the
			// third; with none the current item is left as it was.
			var lastItem = messages.LastOrDefault();

			if (lastItem != null)
			{
				MessagesView.MoveCurrentTo(lastItem);
			}
		}

		#endregion Public Methods


		#region Private Methods

		/// <summary>
		/// Shows the help.
		/// </summary>
		public override void ShowHelp()
		{
			// Falls back to the general help when nothing is selected or the selected output
			// carries no evidence message.
			var selectedMessageItem = SelectedMessage;

			var evidenceMessage = selectedMessageItem?.EvidenceMessageOutput.EvidenceMessage;

			if (evidenceMessage == null)
			{
				base.ShowHelp();
				return;
			}

			DependencyInjectionFactory.GetInstance<IHelpSystem>().ShowMessageHelp(evidenceMessage.Data);
		}

		private void OutputMessageService_OutputMessagesChanged(object sender, EventArgs e)
		{
			RefreshList();
		}

		private bool OnDeleteAllMessagesCommandCanExecute(object obj) => messages.Count > 0;

		private void OnDeleteAllMessagesCommandExecute() => ClearList();

		private void OnDeleteMessageCommandExecute(MessageItemViewModel param)
		{
			// Removes every local item that wraps the same output as the parameter, so duplicates
			// go too; the service is not touched, and a null parameter throws.
			messages.RemoveAll(x => x.EvidenceMessageOutput == param.EvidenceMessageOutput);
		}

		#endregion Private Methods
	}


	/// <summary>
	/// Gives one service message output a bindable list item, plus a click handler that opens its
	/// help.
	/// </summary>
	public class MessageItemViewModel : BindingBase
	{
		public MessageItemViewModel(EvidenceMessageOutput evidenceMessageOutput) => EvidenceMessageOutput = evidenceMessageOutput;

		public void OnOpenOnlineHelp(object sender, MouseButtonEventArgs e)
		{
			DependencyInjectionFactory.GetInstance<IHelpSystem>()
									  .ShowMessageHelp(EvidenceMessageOutput.EvidenceMessage.Data);
			// Marks the event handled so the click stops routing to parent elements such as the
			// list item.
			e.Handled = true;
		}

		public EvidenceMessageOutput EvidenceMessageOutput { get; set; }
	}
}
