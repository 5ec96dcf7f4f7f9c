using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using System.Windows.Input;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer
{
    public partial class OptionSplitButton : UserControl
    {
        #region Constants, Enums, Static Fields

        public static readonly DependencyProperty AvailableOptionsProperty =
            DependencyProperty.Register("AvailableOptions", typeof(IEnumerable),
                typeof(OptionSplitButton));

        /// <summary>
        /// Taken from the container when the control is created, not passed in through a binding.
        /// </summary>
        private readonly IGlobalStatus globalState = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        #endregion Constants, Enums, Static Fields

        #region Constructors

        public OptionSplitButton()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Public Methods and Operators

        public IEnumerable AvailableOptions
        {
            get { return (IEnumerable)GetValue(AvailableOptionsProperty); }
            set { SetValue(AvailableOptionsProperty, value); }
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Changes the new option item.
        /// Will be executed when clicking on one ne the rectangles with a specific color above.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Eventarguments with click specific infos.</param>
        private void ChangeOptionItem(object sender, MouseButtonEventArgs e)
        {
            var context = ((FrameworkElement)sender).DataContext;
            IDrawingAttribute.IReplaceColorItem item = context as IDrawingAttribute.IReplaceColorItem;
            if (item != null)
            {
                // DrawingAttributes is read as key/value pairs. When nothing matches,
                // FirstOrDefault returns a default pair whose Value is null, so the null check
                // below handles "not found".
                var drawingAttributesElement = globalState.DrawingAttributes
                    .FirstOrDefault(att => att.Key == item.Type);
                if (drawingAttributesElement.Value != null)
                {
                    // Only SymbolBackgroundMaterial is acted on. For any other kind, a click does
                    // nothing.
                    switch (item.Type)
                    {
                        // other version: case DrawingAttributeKind.SymbolBackgroundMaterial: (no such kind here)
                            // The cast assumes the attribute value for this kind is an
                            // ITableItemRefColor; any other type throws InvalidCastException.
                            // item.NewColorTableItem = (ITableItemRefColor)drawingAttributesElement.Value;
                            // break;
                    }
                }
            }
        }

        #endregion Methods
    }
}
