/*
 * Code-behind for the formula editor: an on-screen keypad edits FormularTextBox directly, and
 * caret and selection changes are copied into the ShapeFormulaEditorViewModel found in
 * DataContext. Insert buttons go through InsertTextAtCaretPosition, which replaces any selection
 * and can leave the caret inside the inserted brackets. Navigation and backspace buttons focus the
 * box before moving the caret. FormulaCaretPosition is the link back: when the bound view-model
 * value changes, its callback moves the text box caret. Most button edits end with
 * UpdateCaretPositionInViewModel so the view model's caret follows the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;

using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Phx.Components.UI.VmControls.Shape.ShapeFormulaEditor
{
	/// <summary>
	/// Interaction logic for ShapeFormulaEditorView.xaml
	/// </summary>
	public partial class ShapeFormulaEditorView : UserControlBase
	{
		#region Static fields

		/// <summary>
		/// Two-way by default, so a binding to the view model's caret both receives and returns the
		/// value; the change callback applies it to the text box.
		/// </summary>
		public static readonly DependencyProperty FormulaCaretPositionProperty = DependencyProperty.Register(
			nameof(FormulaCaretPosition),
			typeof(int),
			typeof(ShapeFormulaEditorView),
			new FrameworkPropertyMetadata(0, OnFormulaCaretPositionChanged) { BindsTwoWayByDefault = true });

		/// <summary>
		/// Registered one-way by default, unlike the caret property, so its binding flows from the
		/// view model to the view only.
		/// </summary>
		public static readonly DependencyProperty FormulaStartPositionProperty = DependencyProperty.Register(
			nameof(FormulaStartPosition),
			typeof(int),
			typeof(ShapeFormulaEditorView),
			new FrameworkPropertyMetadata(0) { BindsTwoWayByDefault = false });

		public static readonly DependencyProperty SelectedFormulaTextProperty =
			DependencyProperty.Register(
				nameof(SelectedFormulaText),
				typeof(string),
				typeof(ShapeFormulaEditorView),
				new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = false });

		#endregion

		#region Fields

		/// <summary>
		/// False until the first keypad insert, which first moves the caret to the end of the text
		/// because the box may not yet have had focus to place it.
		/// </summary>
		private bool isCaretIndexInit;

		#endregion

		#region Constructors

		public ShapeFormulaEditorView()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Properties

		public int FormulaCaretPosition
		{
			get
			{
				return (int)this.GetValue(FormulaCaretPositionProperty);
			}

			set
			{
				this.SetValue(FormulaCaretPositionProperty, value);
			}
		}

		public int FormulaStartPosition
		{
			get
			{
				return (int)this.GetValue(FormulaStartPositionProperty);
			}

			set
			{
				this.SetValue(FormulaStartPositionProperty, value);
			}
		}

		public string SelectedFormulaText
		{
			get
			{
				return (string)this.GetValue(SelectedFormulaTextProperty);
			}

			set
			{
				this.SetValue(SelectedFormulaTextProperty, value);
			}
		}

		/// <summary>
		/// Null when DataContext is unset or holds another type; the handlers that use it check for
		/// null first.
		/// </summary>
		[CanBeNull]
		internal ShapeFormulaEditorViewModel ViewModel
		{
			get
			{
				return this.DataContext as ShapeFormulaEditorViewModel;
			}
		}

		#endregion

		#region Overrides of FrameworkElement

		/// <summary>
		/// Subscribes to SelectionChanged so selection and caret moves in the text box reach the
		/// view model.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.FormularTextBox.SelectionChanged += this.FormulaTextBoxOnSelectionChanged;
		}

		#endregion

		#region Methods

		/// <summary>
		/// On focus, restores the caret from the view model unless it is 0. This keeps an earlier
		/// position, such as the controller's end-of-text assignment, across the focus change.
		/// </summary>
		private void FormulaTextBox_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.ViewModel != null && this.ViewModel.CaretPosition != 0)
			{
				var textBox = sender as TextBox;
				if (textBox != null && textBox.CaretIndex != this.ViewModel.CaretPosition)
				{
					textBox.CaretIndex = this.ViewModel.CaretPosition;
				}
			}
		}

		/// <summary>
		/// Both the keypad decimal key and the comma key insert a dot at the caret. Marking the
		/// event handled stops the original character from being typed, and the caret goes after
		/// the dot; for example, caret 2 in "12" gives "12." with caret 3.
		/// </summary>
		private void FormulaTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Decimal || e.Key == Key.OemComma)
			{
				var textBox = sender as TextBox;
				if (textBox != null)
				{
					var currentpos = textBox.CaretIndex;
					textBox.Text = textBox.Text.Insert(currentpos, ".");
					e.Handled = true;
					textBox.CaretIndex = currentpos + 1;
				}
			}
		}

		/// <summary>
		/// Copies selected text, selection start and caret into the view model each time the
		/// selection or caret moves.
		/// </summary>
		private void FormulaTextBoxOnSelectionChanged(object sender, RoutedEventArgs routedEventArgs)
		{
			var textBox = sender as TextBox;
			if (textBox != null && this.ViewModel != null)
			{
				this.ViewModel.SelectedFormulaText = textBox.SelectedText;
				this.ViewModel.SelectionStartPosition = textBox.SelectionStart;
				this.UpdateCaretPositionInViewModel();
			}
		}

		/// <summary>
		/// Worked example: inserting "Sin()" with caret 2 and no selection puts the caret at 2 + 5
		/// - 1 = 6, between the brackets.
		/// </summary>
		private void InsertTextAtCaretPosition(string text, bool containsParenthesis = false)
		{
			// the focus is not live at the init part of textchanged, then the caretindex is not updated
			if (!this.isCaretIndexInit)
			{
				this.FormularTextBox.CaretIndex = this.FormularTextBox.Text.Length;
				this.isCaretIndexInit = true;
			}

			int caretIndex;

			// A selection is replaced: its text is removed, the new text goes in at the selection
			// start, and the new caret is measured from there.
			if (this.FormularTextBox.SelectionLength > 0)
			{
				caretIndex = this.FormularTextBox.SelectionStart;
				this.FormularTextBox.Text = this.FormularTextBox.Text.Remove(caretIndex, this.FormularTextBox.SelectionLength);
				this.FormularTextBox.Text = this.FormularTextBox.Text.Insert(caretIndex, text);
			}
			else
			{
				caretIndex = this.FormularTextBox.CaretIndex;
				this.FormularTextBox.Text = this.FormularTextBox.Text.Insert(caretIndex, text);
			}

			this.FormularTextBox.CaretIndex = caretIndex + text.Length;

			// Steps back one place so the caret sits before the closing bracket.
			if (containsParenthesis)
			{
				this.FormularTextBox.CaretIndex -= 1;
			}

			this.UpdateCaretPositionInViewModel();
		}

		/// <summary>
		/// Leaves inserting the selected item to the view model; nothing happens without one.
		/// </summary>
		private void OnApplyClicked(object sender, RoutedEventArgs e)
		{
			this.ViewModel?.InsertSelectedItemInFormulaExpression();
		}

		/// <summary>
		/// With a selection, removes SelectionLength characters starting at CaretIndex and keeps
		/// the caret there. Otherwise it removes the single character before the caret, so at index
		/// 0 nothing changes.
		/// </summary>
		private void OnBackspaceClick(object sender, RoutedEventArgs e)
		{
			this.FormularTextBox.Focus();
			if (this.FormularTextBox.SelectionLength > 0)
			{
				var caretIndex = this.FormularTextBox.CaretIndex;
				this.FormularTextBox.Text = this.FormularTextBox.Text.Remove(this.FormularTextBox.CaretIndex, this.FormularTextBox.SelectionLength);
				this.FormularTextBox.CaretIndex = caretIndex;
			}
			else
			{
				var caretIndex = this.FormularTextBox.CaretIndex - 1;
				if (caretIndex >= 0)
				{
					this.FormularTextBox.Text = this.FormularTextBox.Text.Remove(caretIndex, 1);
					this.FormularTextBox.CaretIndex = caretIndex;
				}
			}

			this.UpdateCaretPositionInViewModel();
		}

		private void OnClearFormulaExpression(object sender, RoutedEventArgs e)
		{
			this.FormularTextBox.Text = string.Empty;
			this.FormularTextBox.CaretIndex = 0;
		}

		/// <summary>
		/// Moves the text box caret to the value pushed from the view model, only when it differs
		/// from the current index.
		/// </summary>
		private static void OnFormulaCaretPositionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
		{
			var editorView = dependencyObject as ShapeFormulaEditorView;
			if (editorView != null)
			{
				var newCaretPosition = (int)eventArgs.NewValue;
				if (editorView.FormularTextBox.CaretIndex != newCaretPosition)
				{
					editorView.FormularTextBox.CaretIndex = newCaretPosition;
				}
			}
		}

		private void OnInsertBlank(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition(" ");
		}

		private void OnInsertCosinus(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("Cos()", true);
		}

		private void OnInsertKeyContent(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button != null)
			{
				this.InsertTextAtCaretPosition(button.Content.ToString());
			}
		}

		private void OnInsertParenthesis(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("()", true);
		}

		/// <summary>
		/// After the insert the caret sits before ")". Two more steps back put it right after "(",
		/// so inserting at 0 gives caret 6, then 4. The view model is updated again because the
		/// caret moved after the insert's own update.
		/// </summary>
		private void OnInsertPower(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("Pow(,2)", true);
			this.FormularTextBox.CaretIndex -= 2;
			this.UpdateCaretPositionInViewModel();
		}

		private void OnInsertSinus(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("Sin()", true);
		}

		private void OnInsertSquareroot(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("Sqrt()", true);
		}

		private void OnInsertTangens(object sender, RoutedEventArgs e)
		{
			this.InsertTextAtCaretPosition("Tan()", true);
		}

		/// <summary>
		/// Focuses the box, then moves the caret one place left unless it is already at 0; the
		/// right button likewise stops at the text length.
		/// </summary>
		private void OnLeftClick(object sender, RoutedEventArgs e)
		{
			this.FormularTextBox.Focus();
			if (this.FormularTextBox.CaretIndex > 0)
			{
				this.FormularTextBox.CaretIndex -= 1;
			}
		}

		private void OnRightClick(object sender, RoutedEventArgs e)
		{
			this.FormularTextBox.Focus();
			if (this.FormularTextBox.CaretIndex < this.FormularTextBox.Text.Length)
			{
				this.FormularTextBox.CaretIndex += 1;
			}
		}

		private void UpdateCaretPositionInViewModel()
		{
			if (this.ViewModel != null)
			{
				this.ViewModel.CaretPosition = this.FormularTextBox.CaretIndex;
			}
		}

		#endregion
	}
}
