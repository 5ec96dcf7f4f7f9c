/*
 * Owns one ShapeFormulaEditorView and a ShapeFormulaEditorViewModel built from whichever of three
 * sources is passed to Init. Init sets that view model as the view's DataContext, then wires the
 * caret and selection bindings. One of the Init overloads has to run first, since
 * CanCommitFormulaExpression, FormulaExpression, CommitFormulaExpression and Cleanup all read the
 * view-model field that Init fills. Callers host the View element, check
 * CanCommitFormulaExpression, commit, and finally call Cleanup.
 */
using System.Windows;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

namespace Phx.Components.UI.VmControls.Shape.ShapeFormulaEditor
{
	public class ShapeFormulaEditorController
	{
		#region Fields

		/// <summary>
		/// Created once with the controller and reused by every Init call, which only swaps its
		/// DataContext and replaces its bindings.
		/// </summary>
		private readonly ShapeFormulaEditorView view = new ShapeFormulaEditorView();

		private ShapeFormulaEditorViewModel viewModel;

		#endregion

		#region Properties

		public bool CanCommitFormulaExpression
		{
			get
			{
				// Negates HasNameError.
				return !this.viewModel.HasNameError;
			}
		}

		public string FormulaExpression
		{
			get
			{
				return this.viewModel.FormulaExpression;
			}
		}

		public FrameworkElement View
		{
			get
			{
				return this.view;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Delegates the save to the view model and passes its success flag through unchanged.
		/// </summary>
		public bool CommitFormulaExpression()
		{
			return this.viewModel.SaveFormulaExpression();
		}

		public void Init(ITableItemFormulaViewModel tableItemFormulaViewModel)
		{
			this.viewModel = new ShapeFormulaEditorViewModel(tableItemFormulaViewModel);
			this.view.DataContext = this.viewModel;

			this.InitView();
		}

		public void Init(ITableItemDimensioningViewModel tableItemDimensioningViewModel)
		{
			this.viewModel = new ShapeFormulaEditorViewModel(tableItemDimensioningViewModel);
			this.view.DataContext = this.viewModel;
			this.InitView();
		}

		public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
		{
			this.viewModel = new ShapeFormulaEditorViewModel(shapeCollectionViewModel);
			this.view.DataContext = this.viewModel;

			this.InitView();
		}

		/// <summary>
		/// Cleans up the view before the view model, and needs a prior Init because the view-model
		/// field is otherwise null.
		/// </summary>
		public void Cleanup()
		{
			this.view.Cleanup();
			this.viewModel.Cleanup();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Each binding names the view model as its explicit Source, so it does not rely on
		/// DataContext. Through the metadata, the caret binding is two-way, while selected text and
		/// selection start flow one way from the view model.
		/// </summary>
		private void InitView()
		{
			var caretBinding = new System.Windows.Data.Binding(Property.NameOf(() => this.viewModel.CaretPosition))
			{
				Source = this.viewModel
			};

			this.view.SetBinding(ShapeFormulaEditorView.FormulaCaretPositionProperty, caretBinding);

			var selectionBinding = new System.Windows.Data.Binding(Property.NameOf(() => this.viewModel.SelectedFormulaText))
			{
				Source = this.viewModel
			};

			this.view.SetBinding(ShapeFormulaEditorView.SelectedFormulaTextProperty, selectionBinding);

			var formulaStartPositionBinding = new System.Windows.Data.Binding(Property.NameOf(() => this.viewModel.SelectionStartPosition))
			{
				Source = this.viewModel
			};

			this.view.SetBinding(ShapeFormulaEditorView.FormulaStartPositionProperty, formulaStartPositionBinding);

			// Runs at Loaded priority, after pending data-binding and render work, and puts the
			// caret at the end of the formula. For example, with "A+B" the caret goes to index 3,
			// and the two-way caret binding carries it into the text box.
			this.view.Dispatcher.Invoke(() => this.viewModel.CaretPosition = this.viewModel.FormulaExpression.Length, DispatcherPriority.Loaded);
		}

		#endregion
	}
}
