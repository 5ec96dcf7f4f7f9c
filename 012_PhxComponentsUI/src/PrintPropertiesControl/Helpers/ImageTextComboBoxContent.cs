/*
 * Bindable content for one combo box entry: a text, an image brush, a second brush for the
 * selected state, a caption drawn on the image and its stroke styling. Every setter raises a
 * change notification through the base class, but only HasText and ImageVisibility skip it when
 * the value is unchanged. Setting ImageBrush also recomputes ImageVisibility, so the image is
 * shown exactly when a brush is present.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows.Media;
using System.Windows;

namespace Phx.Components.UI.PrintPropertiesControl.Helpers;

using static ImageLibrary;

public class ImageTextComboBoxContent : BindingBase
{
    private Brush imageBrush;
    private bool hasText = true;
    private double imageBrushHeight = 16;
    private double imageBrushWidth = 25;
    private string imageText;
    private Brush imageStrokeAndTextColor = Brushes.White;
    private double imageStrokeThickness = 1;
    private Visibility imageVisibility = Visibility.Collapsed;
    private Brush selectedImageBrush;
    private string text;
    private string toolTip;

    public ImageTextComboBoxContent() { }
    /// <summary>
    /// Brushes are looked up by id; when the selected-state id yields null, the normal brush is
    /// loaded again so both states show the same image. A null stroke colour becomes black here,
    /// while the field starts as white for the parameterless constructor. ImageBrushHeight is not a
    /// parameter and keeps 16.
    /// </summary>
    public ImageTextComboBoxContent(string text, string imageBrushId, string selectedImageBrushId, string imageText, object helpObject = null, Brush strokeAndTextColor = null, double width = 25, double imageStrokeThickness = 1)
    {
        // Null and empty text both count as no text.
        HasText = !string.IsNullOrEmpty(text);
        Text = text;
        ImageBrush = LoadDrawingBrush(imageBrushId);
        SelectedImageBrush = LoadDrawingBrush(selectedImageBrushId) ?? LoadDrawingBrush(imageBrushId);
        ImageText = imageText;
        HelperObject = helpObject;
        ImageBrushWidth = width;
        ImageStrokeAndTextColor = strokeAndTextColor ?? new SolidColorBrush(Colors.Black);
        ImageStrokeThickness = imageStrokeThickness;
    }

    #region Properties

    public bool HasText
    {
        get { return hasText; }
        set
        {
            if (hasText != value)
            {
                hasText = value;
                OnAutoPropertyChanged("HasText");
            }
        }
    }

    /// <summary>
    /// Plain auto property with no change notification; holds whatever object the caller passed in.
    /// </summary>
    public object HelperObject { get; set; }

    public Brush ImageBrush
    {
        get { return imageBrush; }
        set
        {
            imageBrush = value;
            // Collapsed for a null brush, Visible otherwise; the ImageVisibility notification
            // fires before the ImageBrush one.
            ImageVisibility = ImageBrush == null ? Visibility.Collapsed : Visibility.Visible;
            OnAutoPropertyChanged("ImageBrush");
        }
    }

    public double ImageBrushHeight
    {
        get { return imageBrushHeight; }
        set
        {
            imageBrushHeight = value;
            OnAutoPropertyChanged("ImageBrushHeight");
        }
    }

    public double ImageBrushWidth
    {
        get { return imageBrushWidth; }
        set
        {
            imageBrushWidth = value;
            OnAutoPropertyChanged("ImageBrushWidth");
        }
    }

    public Brush ImageStrokeAndTextColor
    {
        get { return imageStrokeAndTextColor; }
        set
        {
            imageStrokeAndTextColor = value;
            OnAutoPropertyChanged("ImageStrokeAndTextColor");
        }
    }

    public double ImageStrokeThickness
    {
        get { return imageStrokeThickness; }
        set
        {
            imageStrokeThickness = value;
            OnAutoPropertyChanged("ImageStrokeThickness");
        }
    }

    public string ImageText
    {
        get { return imageText; }
        set { imageText = value; OnAutoPropertyChanged("ImageText"); }
    }

    public Visibility ImageVisibility
    {
        get { return imageVisibility; }
        // Private, so only the ImageBrush setter decides visibility.
        private set
        {
            if (imageVisibility != value)
            {
                imageVisibility = value;
                OnAutoPropertyChanged("ImageVisibility");
            }
        }
    }

    public Brush SelectedImageBrush
    {
        get { return selectedImageBrush; }
        set
        {
            selectedImageBrush = value;
            OnAutoPropertyChanged("SelectedImageBrush");
        }
    }

    public string Text
    {
        get { return text; }
        set
        {
            text = value;
            OnAutoPropertyChanged("Text");
        }
    }

    public string ToolTip
    {
        get { return toolTip; }
        set
        {
            toolTip = value;
            OnAutoPropertyChanged("ToolTip");
        }
    }

    #endregion
}
