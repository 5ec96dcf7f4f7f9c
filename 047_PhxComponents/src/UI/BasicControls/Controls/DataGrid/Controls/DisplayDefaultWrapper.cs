/*
 * Holds four display values for a content control, Text, ValueText, DefaultValueText and
 * IsDefaultValue, as dependency properties without change callbacks. Unlike DefaultTextBlock,
 * nothing here derives IsDefaultValue from ValueText or picks which text to show. Each value stays
 * exactly as set or bound, for styles and bindings to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    public class DisplayDefaultWrapper : ContentControl
    {
        /// <summary>
        /// Starts as an empty string and is never written by this class.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register
            (
                "Text",
                typeof(string),
                typeof(DisplayDefaultWrapper),
                new PropertyMetadata(string.Empty)
            );

        public static readonly DependencyProperty DefaultValueTextProperty =
                        DependencyProperty.Register
                        (
                            "DefaultValueText",
                            typeof(string),
                            typeof(DisplayDefaultWrapper),
                            new PropertyMetadata(string.Empty)
                        );

        /// <summary>
        /// Set independently of ValueText; it stays false unless set or bound.
        /// </summary>
        public static readonly DependencyProperty IsDefaultValueProperty =
               DependencyProperty.Register
               (
                   "IsDefaultValue",
                   typeof(bool),
                   typeof(DisplayDefaultWrapper),
                   new PropertyMetadata(false)
               );

        /// <summary>
        /// FrameworkPropertyMetadata with only a default behaves here like the plain metadata of
        /// the other properties.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register
            (
                "ValueText",
                typeof(string),
                typeof(DisplayDefaultWrapper),
                 new FrameworkPropertyMetadata(string.Empty)
            );
        public string DefaultValueText
        {
            get
            {
                return (string)GetValue(DefaultValueTextProperty);
            }
            set
            {
                SetValue(DefaultValueTextProperty, value);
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

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public string ValueText
        {
            get
            {
                return (string)GetValue(ValueTextProperty);
            }
            set
            {
                SetValue(ValueTextProperty, value);
            }
        }
    }
}
