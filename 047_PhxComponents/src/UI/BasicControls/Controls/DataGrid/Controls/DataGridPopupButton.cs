/*
 * Shows a popup drop-down from a data-grid cell button and turns clicks in its cell into starting
 * and ending the cell edit. Opening sets IsDropDownOpen, whose change callback captures the mouse
 * for the button's subtree. Escape, Enter, ClosePopupCommand, a release outside the popup content
 * or a lost capture clear it again; the callback then releases capture and ends the cell edit. The
 * popup content Border is looked up each time the popup opens and then serves as the "inside" test
 * for mouse-up and capture-loss handling. Layout adds a 12-pixel strip on the right, where
 * OnRender draws a drop-down glyph on hover and an orange marker when IsDefaultValue is false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// The Popup comes from the template by name, but the Border named PART_PopupContent is
    /// searched inside the popup's child when it opens, not fetched as a template child.
    /// </summary>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_PopupContent", Type = typeof(Border))]
    public class DataGridPopupButton : Button
    {
        #region mandatory
        /// <summary>
        /// Latches once the pointer is seen over the popup content while open and is reset on every
        /// open and close; OnMouseLeftButtonUp ignores releases until it is set.
        /// </summary>
        private bool hasMouseEnteredPopup;
        /// <summary>
        /// Width in pixels of the right-hand strip that MeasureOverride adds and that
        /// IsMouseInDirectOpenArea treats as the direct-open click area.
        /// </summary>
        private const int DirectOpenWidth = 12;
        /// <summary>
        /// AffectsRender repaints on change; a null brush makes OnRender skip the strip, the glyph
        /// and the orange marker alike.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundProperty = DependencyProperty.Register("DefaultBackground", typeof(Brush), typeof(DataGridPopupButton), new FrameworkPropertyMetadata(Brushes.HotPink, FrameworkPropertyMetadataOptions.AffectsRender));


        public Brush DefaultBackground
        {
            get { return (Brush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        /// <summary>
        /// Glyph size; OnRender centres it vertically using DropDownHeight.
        /// </summary>
        private const int DropDownHeight = 4;
        private const int DropDownWidth = 6;

        /// <summary>
        /// Keys are handled only by KeyDownHandler; the base Button key handling is not invoked.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            KeyDownHandler(e);
        }

        /// <summary>
        /// Closes the open drop-down when the button is released outside the popup content, once
        /// the pointer has visited that content; a release inside it is only marked handled.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsDropDownOpen)
            {
                return;
            }

            if (!hasMouseEnteredPopup)
            {
                return;
            }

            // The Border ancestor named as the content part, as found from the release target,
            // must be the stored popupContent; any other result, including null, closes.
            if (!Equals(
                    VisualHelperClass.FindVisualParent<Border>(e.OriginalSource as FrameworkElement,
                        PopupContentTemplateName), popupContent))
            {
                Close();
            }

            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }
        #endregion

        #region oringinal
        /// <summary>
        /// SetCurrentValue leaves any binding on IsDropDownOpen in place; OnIsDropDownOpenChanged
        /// then releases capture and ends the cell edit.
        /// </summary>
        private void Close()
        {
            if (IsDropDownOpen)
            {
                SetCurrentValue(IsDropDownOpenProperty, false); //will call property changed to close menu
            }
        }

        private void KeyboardCloseDropDown(bool commitSelection)
        {
            KeyboardToggleDropDown(false, commitSelection);
        }

        /// <summary>
        /// Flips the current open state.
        /// </summary>
        private void KeyboardToggleDropDown(bool commitSelection)
        {
            KeyboardToggleDropDown(!IsDropDownOpen, commitSelection);
        }

        private void KeyboardToggleDropDown(bool openDropDown, bool commitSelection)
        {
            // SetCurrentValue keeps a two-way binding attached while the change callback pushes
            // the new value to its source.
            SetCurrentValue(IsDropDownOpenProperty, openDropDown);
        }

        /// <summary>
        /// Alt+Up, Alt+Down and F4 without Alt toggle the drop-down; Escape and Enter close it only
        /// while it is open. Keys that act are marked handled so they stop bubbling to ordinary
        /// handlers.
        /// </summary>
        private void KeyDownHandler(KeyEventArgs e)
        {
            bool retVal = false;
            var key = e.Key;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so Alt+Up
            // and Alt+Down still reach their cases.
            if (key == Key.System)
            {
                key = e.SystemKey;
            }
            switch (key)
            {
                case Key.Up:
                    // Set before the Alt check, so a plain Up or Down is also marked handled
                    // without toggling.
                    retVal = true;
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(true);
                    }
                    break;
                case Key.Down:
                    retVal = true;
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(true);
                    }
                    break;
                case Key.F4:
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(true);
                        retVal = true;
                    }
                    break;
                case Key.Escape:
                    if (IsDropDownOpen)
                    {
                        KeyboardCloseDropDown(false);
                        retVal = true;
                    }
                    break;
                case Key.Enter:
                    if (IsDropDownOpen)
                    {
                        KeyboardCloseDropDown(true);
                        retVal = true;
                    }
                    break;
                default:
                    retVal = false;
                    break;
            }
            if (retVal)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// PopupContent and PopupTemplate are stored without change callbacks; this class reads
        /// neither.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register("PopupContent", typeof(object), typeof(DataGridPopupButton),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PopupTemplateProperty =
             DependencyProperty.Register("PopupTemplate", typeof(DataTemplate), typeof(DataGridPopupButton),
                 new FrameworkPropertyMetadata(null));

        private const string PopupContentTemplateName = "PART_PopupContent";
        private const string PopupTemplateName = "PART_Popup";

        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(DataGridPopupButton), new PropertyMetadata(false));

        /// <summary>
        /// popup is replaced in OnApplyTemplate, popupContent stays null until the popup first
        /// opens, and myColumn is set by SetParentDataGridColumn and cleared on unload.
        /// </summary>
        private Popup popup;
        private Border popupContent;
        private DataGridPopupButtonColumn myColumn;

        /// <summary>
        /// Class handler for capture losses in the button's subtree. If the loss comes from the
        /// button itself, the popup content decides whether to stay open; if it comes from a
        /// descendant, the drop-down closes unless that descendant lies in the content Border.
        /// </summary>
        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var reference = (DataGridPopupButton)sender;

            // Used only in the last case, when a descendant rather than the button lost capture.
            var popupContent = VisualHelperClass.FindVisualParent<Border>(e.OriginalSource as FrameworkElement,
                PopupContentTemplateName);

            // Capture still held by this button keeps the drop-down open.
            if (Equals(Mouse.Captured, reference))
            {
                return;
            }

            if (Equals(e.OriginalSource, reference))
            {
                // Capture lost by the button itself closes the drop-down unless it moved into the
                // popup content or was released by a click inside it.
                var capturedContent = Mouse.Captured == null ? null : VisualHelperClass.FindVisualParent<Border>(
                    Mouse.Captured as FrameworkElement, PopupContentTemplateName);
                // With no new capture holder, IsMouseOver on the content decides; with a new
                // holder, its content Border must be the stored one. If the popup never opened,
                // popupContent is null, both tests are false and the drop-down closes.
                var keepOpen = Mouse.Captured == null
                    ? reference.popupContent != null && reference.popupContent.IsMouseOver
                    : capturedContent != null && Equals(capturedContent, reference.popupContent);
                if (!keepOpen)
                {
                    reference.Close();
                }
                return;
            }
            // A descendant lost capture; it keeps the drop-down open only if its content Border is
            // the stored one.
            if (!Equals(popupContent, reference.popupContent))
            {
                reference.Close();
            }
        }

        /// <summary>
        /// Registered with handledEventsToo, so it runs even after an inner element handled the
        /// press. It pulls keyboard focus to the button when focus is outside it and marks the
        /// press handled.
        /// </summary>
        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var reference = (DataGridPopupButton)sender;
            if (!reference.IsKeyboardFocusWithin)
            {
                reference.Focus();
            }
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// True only when the button itself, not one of its descendants, holds capture.
        /// </summary>
        private bool HasCapture
        {
            get
            {
                return Equals(Mouse.Captured, this);
            }
        }

        /// <summary>
        /// Defaults to true; when false and the pointer is not over the button, OnRender draws the
        /// orange marker.
        /// </summary>
        public static readonly DependencyProperty IsDefaultValueProperty = DependencyProperty.Register("IsDefaultValue", typeof(bool), typeof(DataGridPopupButton), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DataGridPopupButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// BindsTwoWayByDefault makes plain bindings write the open state back;
        /// OnIsDropDownOpenChanged runs the open and close side effects.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
             DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DataGridPopupButton),
                 new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        /// <summary>
        /// Read-only, so only code holding this key can set it; the constructor assigns a command
        /// that calls Close.
        /// </summary>
        public static readonly DependencyPropertyKey ClosePopupCommandPropertyKey =
                    DependencyProperty.RegisterReadOnly("ClosePopupCommand", typeof(System.Windows.Input.ICommand), typeof(DataGridPopupButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ClosePopupCommandProperty =
            ClosePopupCommandPropertyKey.DependencyProperty;

        /// <summary>
        /// Class handlers attach once for all instances. The glyph brushes are loaded once and
        /// frozen, so every button can share the same read-only instances.
        /// </summary>
        static DataGridPopupButton()
        {
            EventManager.RegisterClassHandler(typeof(DataGridPopupButton), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
            EventManager.RegisterClassHandler(typeof(DataGridPopupButton), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);

            DropDownBrush = Phx.ImageLibrary.LoadDrawingBrush("DataGridComboBoxDropDown");
            DropDownBrush.Freeze();

            DropDownUpBrush = Phx.ImageLibrary.LoadDrawingBrush("DataGridComboBoxDropDownUp");
            DropDownUpBrush.Freeze();
        }

        public DataGridPopupButton()
        {
            // Assigned through the key because the public property is read-only.
            SetValue(ClosePopupCommandPropertyKey,
                     new ActionCommand(OnClosePopupCommandExecute));

            this.Unloaded += OnUnloaded;
        }

        public ICommand ClosePopupCommand
        {
            get { return (ICommand)GetValue(ClosePopupCommandProperty); }
        }

        public bool IsCloseButtonVisible
        {
            get
            {
                return (bool)GetValue(IsCloseButtonVisibleProperty);
            }
            set
            {
                SetValue(IsCloseButtonVisibleProperty, value);
            }
        }
        [Bindable(true), Category("Appearance"), Browsable(false)]
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public bool IsDefaultValue
        {
            get
            {
                return (bool)GetValue(IsDefaultValueProperty);
            }
            set
            {
                SetValue(IsDefaultValueProperty, value);
            }
        }

        [System.ComponentModel.Bindable(true)]
        public object PopupContent
        {
            get
            {
                return GetValue(PopupContentProperty);
            }
            set { SetValue(PopupContentProperty, value); }
        }

        public DataTemplate PopupTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PopupTemplateProperty);
            }
            set
            {
                SetValue(PopupTemplateProperty, value);
            }
        }

        // Templated parts

        public override void OnApplyTemplate()
        {
            // The Opened handler moves from the old popup to the new one, so only the current
            // popup updates popupContent. If the drop-down is already open when the template is
            // applied, the button takes subtree capture.
            base.OnApplyTemplate();

            if (popup != null)
            {
                popup.Opened -= OnPopupOpened;
            }

            popup = GetTemplateChild(PopupTemplateName) as Popup;

            if (popup != null)
            {
                popup.Opened += OnPopupOpened;
            }

            if (IsDropDownOpen)
            {
                Mouse.Capture(this, CaptureMode.SubTree);
            }

        }

        /// <summary>
        /// OnRender uses this column's ActualWidth in place of the button's own width.
        /// </summary>
        internal void SetParentDataGridColumn(DataGridPopupButtonColumn dataGridPopupButtonColumn)
        {
            myColumn = dataGridPopupButtonColumn;
        }

        /// <summary>
        /// Example: content measuring 80 wide returns 92, reserving the strip for the glyph.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            size = new Size(size.Width + DirectOpenWidth, size.Height);
            return size;
        }

        /// <summary>
        /// Repaints so the hover strip and glyph disappear when the pointer leaves.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            TriggerReDraw();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            // Only while open; the flag stays true for the rest of this open period.
            if (IsDropDownOpen)
            {
                var isMouseOverPopup = popupContent?.IsMouseOver ?? false;
                hasMouseEnteredPopup = hasMouseEnteredPopup || isMouseOverPopup;
            }

            base.OnMouseMove(e);
            // Each move repaints, because whether the strip is drawn depends on the pointer
            // position.
            TriggerReDraw();
        }
        /// <summary>
        /// With Alt held, the handler returns at once and base handling is skipped. When the
        /// drop-down is closed, a click on the cell's right 12 pixels selects it and begins
        /// editing, while a click elsewhere on an already selected cell selects and focuses it.
        /// While open, any click in the cell ends the edit. Clicks outside a DataGridCell go
        /// straight to base handling.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                return;
            }

            var cell = VisualHelperClass.FindVisualParent<DataGridCell>(e.OriginalSource as FrameworkElement);

            if (cell != null)
            {
                if (!IsDropDownOpen)
                {
                    if (IsMouseInDirectOpenArea())
                    {
                        StartEdit(cell, shouldDefaultCellStart: true);
                    }
                    else if (cell.IsSelected)
                    {
                        StartEdit(cell, shouldDefaultCellStart: false);
                    }
                }
                else
                {
                    EndEdit(cell);
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A nearly transparent fill over the whole area makes every pixel hit-testable even
            // where nothing visible is drawn.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)), null, new Rect(new Size(this.ActualWidth, this.ActualHeight)));
            var value = this.GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty);
            bool isCellReadOnly = false;
            // An unset attached value counts as editable; a read-only cell gets nothing but the
            // fill.
            if (value != DependencyProperty.UnsetValue)
            {
                isCellReadOnly = (bool)value;
            }

            if (DefaultBackground != null && !isCellReadOnly)
            {
                var totalWidth = this.ActualWidth;

                // The column width is used when known, so the glyph lines up with the column's
                // right edge.
                if (myColumn != null)
                {
                    totalWidth = myColumn.ActualWidth;
                }

                // Example: totalWidth 100 gives 100 − 12 + 6 − 3 = 91, so the 6-wide glyph spans
                // 91 to 97; ActualHeight 22 gives a top of (22 − 4) / 2 = 9. With layout rounding,
                // a top of 8.5 rounds to 8.
                var dropDownRight = totalWidth - DirectOpenWidth + DropDownWidth - 3;
                var dropDownTop = (this.ActualHeight - DropDownHeight) / 2;
                if (this.UseLayoutRounding)
                {
                    dropDownRight = System.Math.Round(dropDownRight, MidpointRounding.ToEven);
                    dropDownTop = System.Math.Round(dropDownTop, MidpointRounding.ToEven);
                }

                if (this.IsMouseOver)
                {
                    // The strip shows while the pointer is over the button but left of the
                    // direct-open area, measured against the button's own width.
                    if (!IsMouseInDirectOpenArea())
                    {
                        drawingContext.DrawRectangle(this.DefaultBackground, null, new Rect(new Point(totalWidth - 12d, 0d), new Size(DirectOpenWidth, this.ActualHeight)));
                    }
                    Brush dropDownBrush = DropDownBrush;
                    // The up-pointing glyph marks an open drop-down.
                    if (IsDropDownOpen)
                    {
                        dropDownBrush = DropDownUpBrush;
                    }

                    drawingContext.DrawRectangle(dropDownBrush, null, new Rect(new Point(dropDownRight, dropDownTop), new Size(DropDownWidth, DropDownHeight)));
                }
                else if (!IsDefaultValue)
                {
                    // The marker is drawn 6 pixels high, not DropDownHeight.
                    drawingContext.DrawRectangle(Brushes.Orange, null, new Rect(new Point(dropDownRight, dropDownTop), new Size(DropDownWidth, 6)));
                }
            }
            base.OnRender(drawingContext);
        }


        /// <summary>
        /// A DefaultCell ends its own edit; for other cells the owning grid commits the row edit,
        /// unless its selection unit is FullRow.
        /// </summary>
        private void EndEdit(DataGridCell cell)
        {
            var celli = cell as DefaultCell;
            if (celli != null)
            {
                celli.EndEdit();
            }
            else
            {
                var dataGrid = DataGridHelper.GetDataGridParent(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    }
                }
            }
        }

        /// <summary>
        /// The handler detaches itself; clearing myColumn makes OnRender fall back to ActualWidth.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= OnUnloaded;
            myColumn = null;
        }

        /// <summary>
        /// Example: with ActualWidth 100, this is true for X greater than 88.
        /// </summary>
        private bool IsMouseInDirectOpenArea()
        {
            var mousePosition = Mouse.GetPosition(this);
            return this.ActualWidth - DirectOpenWidth < mousePosition.X;
        }

        private void OnClosePopupCommandExecute()
        {
            Close();
        }

        /// <summary>
        /// Both directions push the value to a binding's source and reset the popup-visit latch.
        /// Opening takes capture in SubTree mode. Closing releases capture only if the button
        /// itself holds it, then ends the edit of the enclosing cell. The repaint flips the glyph
        /// direction.
        /// </summary>
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reference = (DataGridPopupButton)d;
            if ((bool)e.NewValue == true) //Open
            {
                reference.GetBindingExpression(DataGridPopupButton.IsDropDownOpenProperty)?.UpdateSource();
                reference.hasMouseEnteredPopup = false;
                Mouse.Capture(reference, CaptureMode.SubTree);
            }
            else //Close
            {
                reference.GetBindingExpression(DataGridPopupButton.IsDropDownOpenProperty)?.UpdateSource();
                reference.hasMouseEnteredPopup = false;

                if (reference.HasCapture)
                {
                    Mouse.Capture(null);
                }
                var cell = VisualHelperClass.FindVisualParent<DataGridCell>(reference);
                reference.EndEdit(cell);
            }
            reference.InvalidateVisual();
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            // Runs on every open, so a regenerated popup child is picked up; until the first open,
            // popupContent stays null and inside-content tests fail.
            popupContent = VisualHelperClass.FindChild<Border>(popup.Child, PopupContentTemplateName, null);
        }
        /// <summary>
        /// A DefaultCell clears its grid's selection, takes focus and becomes selected, and begins
        /// editing only when shouldDefaultCellStart is set. Other cells act only in grids whose
        /// selection unit is not FullRow, and there editing begins regardless of the flag.
        /// </summary>
        private void StartEdit(DataGridCell cell, bool shouldDefaultCellStart)
        {
            var celli = cell as DefaultCell;
            if (celli != null)
            {
                celli.DataGridOwner.SelectedCells.Clear();
                celli.Focus();
                celli.IsSelected = true;
                if (shouldDefaultCellStart)
                {
                    celli.BeginEdit();
                }
            }
            else
            {
                var dataGrid = VisualHelperClass.FindVisualParent<DataGridBase>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        dataGrid.SelectedCells.Clear();
                        cell.Focus();
                        cell.IsSelected = true;
                        dataGrid.BeginEdit();
                    }
                }
            }
        }

        private void TriggerReDraw()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Glyphs for the closed and open states, shared by all instances.
        /// </summary>
        private static readonly Brush DropDownBrush;
        private static readonly Brush DropDownUpBrush;

    }
}
