using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.Base.State
{
	/// <summary>
	/// Represents a base view model for state of a stripe stitching pattern.
	/// </summary>
	public class StateBaseViewModel : RepositoryBindingBase, IStateBaseViewModel
	{
		private readonly ObservableCollection<ICommentItemBaseViewModel> commentsCollection =
			new ObservableCollection<ICommentItemBaseViewModel>();

		private ActionRibbonCommand<ICommentItemBaseViewModel> deleteCommentCommand;

		private ActionRibbonCommand<ICommentItemBaseViewModel> resetCommentOffsetCommand;

		/// <summary>
		/// Initializes a new instance of the <see cref="StateBaseViewModel" /> class.
		/// </summary>
		/// <param name="stateData">Pattern data of a stripe stitching pattern.</param>
		protected StateBaseViewModel(
			IStateDataBase stateData)
		{
			State = stateData;
			State.Changed += OnStateDataChanged;
			State.PropertyChanged += OnStateDataPropertyChanged;

			// Add a readonly facade over the comment collection to the comments collection
			CommentsCollection = new ReadOnlyObservableCollection<ICommentItemBaseViewModel>(commentsCollection);

			// Set up comment collection
			foreach (var comment in State.Comments)
			{
				// The comment kind is chosen by precedence: any non-empty colour makes a pin, even
				// when Text is set, because the pin factories set both. Otherwise non-empty text
				// makes a text comment, and otherwise image data makes an image comment. A comment
				// with none of these gets no view model. The same rules are used when comments are
				// added later.
				if (comment.Color != DataColor.Empty)
				{
					var commentItemPinViewModel = new CommentItemPinViewModel(comment, this);
					commentsCollection.Add(commentItemPinViewModel);
				}
				else if (comment.Text != String.Empty &&
						 comment.Color == DataColor.Empty)
				{
					var commentItemTextViewModel = new CommentItemTextViewModel(comment, this);
					commentsCollection.Add(commentItemTextViewModel);
				}
				else if (comment.ImageData != null)
				{
					var commentItemImageViewModel = new CommentItemImageViewModel(comment, this);
					commentsCollection.Add(commentItemImageViewModel);
				}
			}

			// Subscribed after the initial fill, so comments that already exist are not added
			// twice.
			State.CommentsCollectionChanged += StateOnCommentsCollectionChanged;
		}

		/// <summary>Initialization of the command for deleting a comment item.</summary>
		public ActionRibbonCommand<ICommentItemBaseViewModel> DeleteCommentCommand =>
			deleteCommentCommand ??=
				new ActionRibbonCommand<ICommentItemBaseViewModel>(OnDeleteCommentCommandExecute)
				{
					ImageSourceSmallKey = "Delete16",
					ImageSourceLargeKey = "Delete16",
					LabelTranslationKey = "CommentControl_Label_DeleteComment",
				};

		/// <summary>Initialization of the command for reseting a comment item offset.</summary>
		public ActionRibbonCommand<ICommentItemBaseViewModel> ResetCommentOffsetCommand =>
			resetCommentOffsetCommand ??=
				new ActionRibbonCommand<ICommentItemBaseViewModel>(OnResetCommentOffsetCommandExecute)
				{
					LabelTranslationKey = "CommentControl_Label_ResetOffset"
				};

		/// <inheritdoc />
		public Guid Id => State.Id;

		/// <inheritdoc />
		public IEvidenceMessageData[] EvidenceMessages => State.EvidenceMessages;

		/// <inheritdoc />
		public ulong Watermark => State.Watermark;

		/// <inheritdoc />
		public bool IsStitchDensityInInch
		{
			get => State.IsStitchDensityInInch;
			set
			{
				// Returning on an unchanged value keeps a no-op set from creating an empty undo
				// transaction. The same guard is used by the other setters.
				if (IsStitchDensityInInch == value)
				{
					return;
				}

				// The assignment runs inside a ChangeStateDataData transaction so it can be
				// undone. The view-side notification comes back through
				// OnStateDataPropertyChanged.
				TransactionManagerHelper.UseTransaction(TransactionId.ChangeStateDataData, () =>
				{
					return State.IsStitchDensityInInch = value;
				});
			}
		}
		
		/// <inheritdoc />
		public bool IsStateKw => State.IsStateKw;

		/// <inheritdoc />
		public int MultiFabricPieceCount
		{
			get => State.MultiFabricPieceCount;
			set
			{
				if (MultiFabricPieceCount == value)
				{
					return;
				}

				TransactionManagerHelper.UseTransaction(TransactionId.ChangeStateDataData, () =>
				{
					return State.MultiFabricPieceCount = value;
				});
			}
		}

		/// <inheritdoc />
		public double StitchDensityNeedles
		{
			get => State.StitchDensityNeedles;
			set
			{
				// Equals is used for the double comparison, so two NaN values count as equal and
				// produce no transaction.
				if (StitchDensityNeedles.Equals(value))
				{
					return;
				}

				TransactionManagerHelper.UseTransaction(TransactionId.ChangeStateDataData, () =>
				{
					return State.StitchDensityNeedles = value;
				});
			}
		}

		/// <inheritdoc />
		public double StitchDensityRows
		{
			get => State.StitchDensityRows;
			set
			{
				if (StitchDensityRows.Equals(value))
				{
					return;
				}

				TransactionManagerHelper.UseTransaction(TransactionId.ChangeStateDataData, () =>
				{
					return State.StitchDensityRows = value;
				});
			}
		}

		/// <inheritdoc />
		public int Needles
		{
			get
			{
				var state = State;
				var rowStart = state.Rows.FirstOrDefault();
				var rowEnd = state.Rows.LastOrDefault();
				if (rowStart != null && rowEnd != null)
				{
					var rowIndexFirst = rowStart.RowIndex;
					var rowIndexLast = rowEnd.RowIndex;
					var min = int.MaxValue;
					var max = int.MinValue;
					// Walks every row index from the first row's index to the last row's index and
					// keeps the smallest first and largest last front needle that is not Not (no needle action);
					// a row without such a needle adds nothing.
					// For example, if one row's front needles run from 3 to 10 and another's from
					// 5 to 12, the result is 12 - 3 + 1 = 10 needles.
					for (var rowIndex = rowIndexFirst; rowIndex <= rowIndexLast; rowIndex++)
					{
						var row = state.GetRowByIndex(rowIndex);
						var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
						var first = front.IndexOf(needle => needle != NeedleActionId.Not);
						var last = front.LastIndexOf(needle => needle != NeedleActionId.Not);
						if (first >= 0)
						{
							min = Math.Min(min, first);
							max = Math.Max(max, last);
						}
					}

					// The width is the span from the leftmost to the rightmost used needle across
					// all rows, counting both ends; with no used needle it is zero.
					return max >= min ? max - min + 1 : 0;
				}
				else
				{
					// -1 marks a state with no rows.
					return -1;
				}
			}
		}

		/// <inheritdoc />
		public IStateDataBase State { get; }

		/// <inheritdoc />
		public int VisualRows
		{
			get
			{
				var rowLast = State.Rows.LastOrDefault();
				if (rowLast != null)
				{
					return rowLast.RowNumber;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <inheritdoc />
		public int Rows
		{
			get
			{
				var rowLast = State.Rows.LastOrDefault();
				if (rowLast != null)
				{
					// RowIndex starts at zero, so the count is the last index plus one. For
					// example, a last RowIndex of 41 gives 42 rows. VisualRows instead reports the
					// last row's RowNumber.
					return rowLast.RowIndex + 1;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <inheritdoc />
		public ReadOnlyObservableCollection<ICommentItemBaseViewModel> CommentsCollection { get; }

		/// <inheritdoc />
		public bool IsCommentsVisible
		{
			get => State.IsCommentsVisible;
			set
			{
				if (IsCommentsVisible == value)
				{
					return;
				}

				// Visibility is written directly, outside any transaction, so toggling it is not
				// an undo step. The change is announced right away rather than waiting for the
				// state event.
				State.IsCommentsVisible = value;
				OnAutoPropertyChanged(nameof(IsCommentsVisible));
			}
		}

		/// <inheritdoc />
		public void DeleteComment(
			ICommentItemBaseViewModel commentDataViewModel)
		{
			// A null parameter, such as a command with no target, is ignored.
			if (commentDataViewModel is null)
			{
				return;
			}

			TransactionManagerHelper.UseTransaction(TransactionId.DeleteComment, () =>
			{
				State.RemoveComment(commentDataViewModel.CommentData);
			});
		}

		/// <inheritdoc />
		public void ResetOffset(
			ICommentItemBaseViewModel commentDataViewModel)
		{
			// Both offsets are reset inside one ResetCommentOffset transaction unit, which is
			// closed on dispose, so they undo as a single step.
			using var transactionUnit = new TransactionUnit(TransactionId.ResetCommentOffset);
			commentDataViewModel.OffsetX = 0;
			commentDataViewModel.OffsetY = 0;
		}

		/// <inheritdoc />
		public void CreateAndAddPin1Comment(
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			// Each pin factory differs only in its colour and in the translated default text. The
			// comment is fully populated before AddComment, so the Added event already sees a
			// non-empty colour and builds a pin view model.
			newComment.Color = new DataColor(255, 255, 0, 0);
			newComment.Text = Translation["SymbolView_ContextMenu_AddCommentPin1"].ToString();
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public void CreateAndAddPin2Comment(
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			newComment.Color = new DataColor(255, 0, 185, 0);
			newComment.Text = Translation["SymbolView_ContextMenu_AddCommentPin2"].ToString();
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public void CreateAndAddPin3Comment(
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			newComment.Color = new DataColor(255, 0, 175, 255);
			newComment.Text = Translation["SymbolView_ContextMenu_AddCommentPin3"].ToString();
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public void CreateAndAddPin4Comment(
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			newComment.Color = new DataColor(255, 255, 209, 0);
			newComment.Text = Translation["SymbolView_ContextMenu_AddCommentPin4"].ToString();
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public void CreateAndAddTextComment(
			string text,
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			// Only the text is set and the colour is left unset, so the comment is classed as a
			// text comment. With empty text it would match no kind and get no view model.
			newComment.Text = text;
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public void CreateAndAddImageComment(
			BitmapSource bitmapSource,
			uint columnId,
			uint rowId)
		{
			// Create new comment
			var newComment = State.CreateNewComment();
			// The bitmap is stored as bytes. The comment is classed as an image only when it has
			// no colour and its text is empty.
			newComment.ImageData = bitmapSource.ToByteArray();
			newComment.ColumnId = columnId;
			newComment.RowId = rowId;

			// Add new comment
			TransactionManagerHelper.UseTransaction(TransactionId.AddComment, () =>
			{
				State.AddComment(newComment, true);
			});
		}

		/// <inheritdoc />
		public override void ChangeLanguage()
		{
			OnPropertyChanged(() => Translation);
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Detaches all three handlers subscribed in the constructor so the state no longer
			// holds this view model and raises nothing into it after cleanup.
			State.Changed -= OnStateDataChanged;
			State.PropertyChanged -= OnStateDataPropertyChanged;
			State.CommentsCollectionChanged -= StateOnCommentsCollectionChanged;
		}

		/// <summary>
		/// Handles the <see cref="IStateDataBase.Changed" /> event of the display model.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnStateDataChanged(
			object sender,
			EventArgs<StateDataChangedMessage> e)
		{
			// State events may arrive off the UI thread, and bound properties must be raised on
			// it.
			ThreadingHelper.SyncToUiThread(() =>
			{
				// Needles, Rows and VisualRows are computed from the rows, not stored, so they are
				// re-announced only when the data structure changed. Comments are pruned before
				// their calculated properties are updated, so no update runs on a comment whose
				// row or column has gone.
				if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
				{
					OnPropertyChanged(() => Needles);
					OnPropertyChanged(() => Rows);
					OnPropertyChanged(() => VisualRows);
					CheckIfCommentNeedsToBeRemoved();
					foreach (var symboleComment in CommentsCollection)
					{
						symboleComment.UpdateCalculatedProperties();
					}
				}
			});
		}

		/// <summary>
		/// Handles the <see cref="IStateDataBase.PropertyChanged" /> event of the display model.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnStateDataPropertyChanged(
			object sender,
			EventArgs<string> e)
		{
			ThreadingHelper.SyncToUiThread(() =>
			{
				// The event carries the property name as a string. Names that do not parse to
				// StateDataBaseProperties, or that are not listed below, are ignored.
				if (Enum.TryParse(e.Argument, out StateDataBaseProperties property))
				{
					switch (property)
					{
						case StateDataBaseProperties.Watermark:
							OnPropertyChanged(() => Watermark);
							break;
						case StateDataBaseProperties.StitchDensityNeedles:
							OnPropertyChanged(() => StitchDensityNeedles);
							break;
						case StateDataBaseProperties.StitchDensityRows:
							OnPropertyChanged(() => StitchDensityRows);
							break;
						case StateDataBaseProperties.IsStitchDensityInInch:
							OnPropertyChanged(() => IsStitchDensityInInch);
							break;
						case StateDataBaseProperties.MultiFabricPieceCount:
							OnPropertyChanged(() => MultiFabricPieceCount);
							break;
						case StateDataBaseProperties.Id:
							OnPropertyChanged(() => Id);
							break;
						case StateDataBaseProperties.EvidenceMessages:
							OnPropertyChanged(() => EvidenceMessages);
							break;
						case StateDataBaseProperties.IsCommentsVisible:
							OnPropertyChanged(() => IsCommentsVisible);
							break;
					}
				}
			});
		}

		/// <summary>
		/// Forces all properties to trigger
		/// </summary>
		internal void UpdateAllProperties()
		{
			OnAllPropertiesChanged();
		}

		/// <summary>
		/// Scans for comments whose row or column no longer exists in the state and deletes them,
		/// each in its own DeleteComment transaction so the removal is undoable. The hits are
		/// collected first, because the deletion raises CommentsCollectionChanged, which removes
		/// the item from commentsCollection, and changing the collection while enumerating it would
		/// throw.
		/// </summary>
		private void CheckIfCommentNeedsToBeRemoved()
		{
			var commentsToBeRemoved = new List<ICommentItemBaseViewModel>();
			foreach (var comment in CommentsCollection)
			{
				if (State.Rows.FirstOrDefault(x => x.RowId == comment.RowId) == null ||
					State.Columns.FirstOrDefault(x => x.ColumnId == comment.ColumnId) == null)
				{
					commentsToBeRemoved.Add(comment);
				}
			}

			foreach (var commentsToRemove in commentsToBeRemoved)
			{
				DeleteComment(commentsToRemove);
			}
		}
		/// <summary>
		/// Handles the delete comment command execution.
		/// </summary>
		/// <param name="commentItemBaseViewModel">Command execution parameter.</param>
		private void OnDeleteCommentCommandExecute(
			ICommentItemBaseViewModel commentItemBaseViewModel)
		{
			DeleteComment(commentItemBaseViewModel);
		}

		/// <summary>
		/// Handles the reset comment offset command execution.
		/// </summary>
		/// <param name="commentItemBaseViewModel">Command execution parameter.</param>
		private void OnResetCommentOffsetCommandExecute(
			ICommentItemBaseViewModel commentItemBaseViewModel)
		{
			ResetCommentOffset(commentItemBaseViewModel);
		}

		/// <summary>
		/// Reset comment's offset to 0
		/// </summary>
		/// <param name="commentItemBaseViewModel">Comment (TextComment or PinComment)</param>
		private void ResetCommentOffset(
			ICommentItemBaseViewModel commentItemBaseViewModel)
		{
			ResetOffset(commentItemBaseViewModel);
		}

		/// <summary>
		/// Handles the <see cref="IStateDataBase.CommentsCollectionChanged" /> event of the content items.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void StateOnCommentsCollectionChanged(
			object sender,
			EventArgs<CommentsChangeType, ICommentData> e)
		{
			if (e.FirstArgument == CommentsChangeType.Added)
			{
				// Uses the same kind precedence as the constructor: colour, then text, then image.
				// The view model is created on the raising thread and only the collection change
				// is marshalled to the UI dispatcher, because the observable collection is bound
				// to the view.
				if (e.SecondArgument.Color != DataColor.Empty)
				{
					var pinComment = new CommentItemPinViewModel(e.SecondArgument, this);
					ApplicationSettings.UIDispatcher.Invoke(() => { commentsCollection.Add(pinComment); });
				}
				else if (e.SecondArgument.Text != String.Empty &&
						 e.SecondArgument.Color == DataColor.Empty)
				{
					var textComment = new CommentItemTextViewModel(e.SecondArgument, this);
					ApplicationSettings.UIDispatcher.Invoke(() => { commentsCollection.Add(textComment); });
				}
				else if (e.SecondArgument.ImageData != null)
				{
					var imageComment = new CommentItemImageViewModel(e.SecondArgument, this);
					ApplicationSettings.UIDispatcher.Invoke(() => { commentsCollection.Add(imageComment); });
				}
			}
			else
			{
				// Any change kind other than Added is handled as a removal. The view model is
				// found by reference equality on CommentData, and nothing happens when no view
				// model wraps that comment.
				var commentDataViewModel = CommentsCollection.FirstOrDefault(x => x.CommentData == e.SecondArgument);
				if (commentDataViewModel != null)
				{
					ApplicationSettings.UIDispatcher.Invoke(() => commentsCollection.Remove(commentDataViewModel));
				}
			}
		}
	}
}
