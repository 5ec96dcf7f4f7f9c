using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
  /// <summary>
  /// Column showing the rating of the row item as read-only text in StringFormat.
  /// </summary>
  public class DataGridRatingControlColumn : DataGridColumnBase
  {
    /// <summary>
    /// Gets or sets the format of the shown rating.
    /// </summary>
    public string StringFormat
    {
      get { return stringFormat; }
      set
      {
        if (!Equals(stringFormat, value))
        {
          stringFormat = value;
          NotifyPropertyChanged("StringFormat");
        }
      }
    }
    private string stringFormat;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
      return GenerateTextBlock(false);
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
      return GenerateTextBlock(true);
    }

    private TextBlock GenerateTextBlock(bool isEditing)
    {
      var textBlock = new TextBlock();

      ApplyStyle(isEditing, true, textBlock);
      ApplyBaseBindings(textBlock);
      ApplyBinding(textBlock, TextBlock.TextProperty, DataGridColumnFormat.WithStringFormat(Binding, StringFormat));

      return textBlock;
    }
  }
}
