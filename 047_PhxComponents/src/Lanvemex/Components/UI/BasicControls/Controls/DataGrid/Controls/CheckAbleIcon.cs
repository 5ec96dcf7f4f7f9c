/*
 * Renders a check-box-like control as one 16x16 icon centered in its area, choosing the icon name
 * from the checked, selected and mouse-over state. Mouse and check-state events hooked in the
 * constructor, and changes to IconResource, all call UpdateIcon, which appends a state suffix to
 * IconResource and stores the result in Icon. Each new Icon redraws the control, and OnRender gets
 * the matching brush from GetIcon's cache, which all instances share.
 */
using Lanvemex;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// Just like a <see cref="CheckBox"/> and a <see cref="IconCheckBox"/>, but the icon can change when the state changes.
    /// </summary>
    public class CheckAbleIcon : IconCheckBox
    {
        #region Constructors (1)

        /// <summary>
        /// Just like a <see cref="CheckBox"/> and a <see cref="IconCheckBox"/>, but the icon can change when the state changes.
        /// </summary>
        [SuppressMessage(category: "Meziantou.Analyzer", checkId: "MA0051:Method is too long", Justification = "Constructor")]
        public CheckAbleIcon()
        {
            // Handlers are held weakly; mouse enter and leave and each check-state and selection
            // change go to the static UpdateIcon overload, which casts the sender back and
            // recomputes Icon.
            WeakEventManager<UIElement, EventArgs>.AddHandler(this, nameof(MouseEnter), UpdateIcon);
            WeakEventManager<UIElement, EventArgs>.AddHandler(this, nameof(MouseLeave), UpdateIcon);
            WeakEventManager<CheckAbleIcon, EventArgs>.AddHandler(this, nameof(Checked), UpdateIcon);
            WeakEventManager<CheckAbleIcon, EventArgs>.AddHandler(this, nameof(Unchecked), UpdateIcon);
            WeakEventManager<CheckAbleIcon, EventArgs>.AddHandler(this, nameof(Indeterminate), UpdateIcon);
            WeakEventManager<CheckAbleIcon, EventArgs>.AddHandler(this, nameof(Selected), UpdateIcon);

            // Sets Icon from the default IconResource before any event fires, so the first render
            // already has a resource name to load.
            UpdateIcon();
        }

        #endregion Constructors (1)

        #region Properties (3)

        /// <summary>
        /// Full resource name that OnRender passes to GetIcon; UpdateIcon normally writes it, and
        /// its AffectsRender metadata makes each new value trigger a redraw.
        /// </summary>
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Icon string
        /// </summary>
        public string IconResource
        {
            get { return (string)GetValue(IconResourceProperty); }
            set { SetValue(IconResourceProperty, value); }
        }

        #endregion Properties (3)

        #region Methods (3)

        protected override void OnRender(DrawingContext drawingContext)
        {
            #region Guideline values (1/1)

            drawingContext.PushGuidelineSet(new GuidelineSet(GuidelineSetX, GuidelineSetY));

            // Centers the 16x16 icon: an ActualWidth of 24 gives an offset of 4, and 25 gives 4.5,
            // which ToEven rounding turns into 4 when UseLayoutRounding is on.
            var marginOffsetX = (ActualWidth - 16d) / 2d;
            var marginOffsetY = (ActualHeight - 16d) / 2d;

            if (UseLayoutRounding)
            {
                marginOffsetX = Math.Round(marginOffsetX, MidpointRounding.ToEven);
                marginOffsetY = Math.Round(marginOffsetY, MidpointRounding.ToEven);
            }
            var iconRect = new Rect(new Point(marginOffsetX, marginOffsetY), new Size(16d, 16d));
            #endregion Guideline values (1/1)

            // A fill with alpha 1 is practically invisible but makes the whole control area, not
            // only the icon, respond to hit testing and mouse-over.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)), null, new Rect(new Size(ActualWidth, ActualHeight)));
            drawingContext.DrawRectangle(GetIcon(), null, iconRect);
            drawingContext.Pop();
        }

        private Brush GetIcon()
        {
            // The cache is static and shared by every instance; the lock serializes lookup and
            // insert, and a missing name is loaded once and kept for later renders.
            lock (ShowedBrushes)
            {
                if (ShowedBrushes.ContainsKey(Icon))
                {
                    return ShowedBrushes[Icon];
                }
                ShowedBrushes.Add(Icon, ImageLibrary.LoadDrawingBrush(Icon));
                return ShowedBrushes[Icon];
            }
        }

        /// <summary>
        /// Handle the dp-change
        /// </summary>
        /// <param name="d">the d</param>
        /// <param name="e">the e</param>
        private static void OnIconDependencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CheckAbleIcon)?.UpdateIcon();
        }

        /// <summary>
        /// Handle the mouse enter and leave
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the e</param>
        private static void UpdateIcon(object sender, EventArgs e)
        {
            (sender as CheckAbleIcon)?.UpdateIcon();
        }

        /// <summary>
        /// Updates the Icon
        /// </summary>
        private void UpdateIcon()
        {
            // Later assignments overwrite earlier ones, so the last matching rule wins. Example: a
            // box that is checked, selected and under the mouse passes through _Checked,
            // _CheckedSelected, _MouseOver, _MouseOverSelected and _CheckedMouseOver before ending
            // at _MouseOverSelectedChecked.
            string name;
            if (IsChecked.HasValue)
            {
                name = !IsChecked.Value ? "_Unchecked" : "_Checked";
                if (IsSelected)
                {
                    if (IsChecked.Value)
                    {
                        name = "_CheckedSelected";
                    }
                }

                // An unchecked box under the mouse ends as _MouseOver, or as _MouseOverSelected
                // when it is also selected.
                if (IsMouseOver)
                {
                    name = "_MouseOver";
                }
                if (IsMouseOver && IsSelected)
                {
                    name = "_MouseOverSelected";
                }

                if (IsMouseOver)
                {
                    if (IsChecked.Value)
                    {
                        name = "_CheckedMouseOver";
                    }
                }
                if (IsMouseOver && IsSelected)
                {
                    if (IsChecked.Value)
                    {
                        name = "_MouseOverSelectedChecked";
                    }
                }
            }
            else
            {
                // A null IsChecked is the indeterminate state; when selected and under the mouse
                // it yields _MouseOverSelected, the same suffix as an unchecked selected box under
                // the mouse.
                name = "_Indeterminate";
                if (IsSelected)
                {
                    name = "_IndeterminateSelected";
                }

                if (IsMouseOver)
                {
                    name = "_IndeterminateMouseOver";
                }

                if (IsMouseOver && IsSelected)
                {
                    name = "_MouseOverSelected";
                }
            }
            // With the default IconResource, a checked box that is neither selected nor under the
            // mouse gets the name DataGridCheckBox16_Checked; an empty IconResource leaves Icon as
            // it was.
            if (!string.IsNullOrEmpty(IconResource))
            {
                Icon = IconResource + name;
            }
        }

        #endregion Methods (3)

        #region Fields (4)

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(string), typeof(CheckAbleIcon), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Icon name.
        /// </summary>
        public static readonly DependencyProperty IconResourceProperty =
            DependencyProperty.Register(nameof(IconResource), typeof(string), typeof(CheckAbleIcon),
                new FrameworkPropertyMetadata(DefaultIconResource, OnIconDependencyChanged));

        private const string DefaultIconResource = "DataGridCheckBox16";

        private const int IconSize = 16;

        private static readonly double[] GuidelineSetX = [0, 0, IconSize, IconSize];
        private static readonly double[] GuidelineSetY = [0, 0, IconSize, IconSize];

        private static readonly Dictionary<string, Brush> ShowedBrushes = [];

        #endregion Fields (4)
    }
}
