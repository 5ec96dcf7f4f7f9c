/*
 * Renders a snapshot of the yarn carrier domain control for each sen and puts it on the matching
 * radio button as brush and tooltip. Snapshots are rebuilt when the domain control loads, when the
 * data context changes and when the view model raises its sen picture event. For each sen, the
 * view model's visibility flag is set, layout is forced, and the control is captured. The active
 * sen is always captured last.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;

/// <summary>
/// Interaction logic for SenKnittingAreas.xaml
/// </summary>
public partial class SenKnittingAreas : UserControlBase
{
    public SenKnittingAreas()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.OnDataContextChanged;
        
        // Hooked to the inner domain control rather than this control, since capturing needs that
        // control initialized and visible.
        YcDomainControl.Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        CreateImages();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is YarnCarriersDataViewModel viewModel)
        {
            viewModel.YcDomainViewModel.UpdateSenPictureEvent += this.OnUpdateSenPicturesEvent;
        }

        // Runs even when the new context is not the expected view model; CreateImages then does
        // nothing.
        CreateImages();
    }

    private void OnUpdateSenPicturesEvent(object sender, EventArgs e)
    {
        CreateImages();
    }

    /// <summary>
    /// The selection must be applied before the capture, and one brush fills both the button and a
    /// tooltip rectangle sized to the control.
    /// </summary>
    private void CreateImage(Action setSen, VisualContentRadioButton control)
    {
        setSen.Invoke();

        // Forcing layout now makes the capture reflect the newly set sen instead of waiting for
        // the dispatcher's next layout pass.
        YcDomainControl.InvalidateArrange();
        YcDomainControl.UpdateLayout();

        ImageBrush imageBrush = GetJpgImage(YcDomainControl, 1.0);
        
        control.Brush = imageBrush;
        control.ToolTip = new Rectangle { Width = YcDomainControl.ActualWidth, Height = YcDomainControl.ActualHeight, Fill = imageBrush };
    }



    private void CreateImages()
    {
        // With no matching view model, or a domain control that is uninitialized or hidden, no
        // images are made.
        if (this.DataContext is YarnCarriersDataViewModel viewModel &&
            this.YcDomainControl.IsInitialized &&
            this.YcDomainControl.IsVisible)
        {
            SenUsage activeSenUsage = viewModel.YcDomainViewModel.ActiveSen;

            void SetSen1AndCreateImage()
            {
                CreateImage(() => viewModel.IsSen1Visible = true, sen1Button);
            }

            void SetSen2AndCreateImage()
            {
                // Sens 2 to 4 are captured only when the view model reports them; sen 1 always is.
                if (viewModel.HasSen2)
                {
                    CreateImage(() => viewModel.IsSen2Visible = true, sen2Button);
                }
            }

            void SetSen3AndCreateImage()
            {
                if (viewModel.HasSen3)
                {
                    CreateImage(() => viewModel.IsSen3Visible = true, sen3Button);
                }
            }

            void SetSen4AndCreateImage()
            {
                if (viewModel.HasSen4)
                {
                    CreateImage(() => viewModel.IsSen4Visible = true, sen4Button);
                }
            }

            // With Sen3 active the order is 1, 4, 2, 3, so the active flag is the last one set;
            // any other value captures nothing.
            switch (activeSenUsage)
            {
                case SenUsage.Sen1:
                    SetSen2AndCreateImage();
                    SetSen3AndCreateImage();
                    SetSen4AndCreateImage();
                    SetSen1AndCreateImage();
                    break;

                case SenUsage.Sen2:
                    SetSen1AndCreateImage();
                    SetSen4AndCreateImage();
                    SetSen3AndCreateImage();
                    SetSen2AndCreateImage();
                    break;

                case SenUsage.Sen3:
                    SetSen1AndCreateImage();
                    SetSen4AndCreateImage();
                    SetSen2AndCreateImage();
                    SetSen3AndCreateImage();
                    break;

                case SenUsage.Sen4:
                    SetSen1AndCreateImage();
                    SetSen3AndCreateImage();
                    SetSen2AndCreateImage();
                    SetSen4AndCreateImage();
                    break;
                
            }
        }
    }

    /// <summary>
    /// Draws the element through a VisualBrush into a DrawingVisual scaled by the factor, then
    /// renders that to a bitmap of the scaled size.
    /// </summary>
    private static ImageBrush GetJpgImage(UIElement source, double scale)
    {
        double actualHeight = source.RenderSize.Height;
        double actualWidth = source.RenderSize.Width;

        double renderHeight = actualHeight * scale;
        double renderWidth = actualWidth * scale;

        VisualBrush sourceBrush = new(source);

        DrawingVisual drawingVisual = new();
        var drawingContext = drawingVisual.RenderOpen();
        using (drawingContext)
        {
            drawingContext.PushTransform(new ScaleTransform(scale, scale));
            drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
        }

        // The int casts truncate, so a width of 300.7 at scale 1.0 gives 300 pixels.
        var renderTarget = System.Windows.Media.Imaging.
                               RenderWriteableBitmap.Render(drawingVisual, (int)renderWidth, (int)renderHeight);

        return new ImageBrush(System.Windows.Media.Imaging.BitmapFrame.Create(renderTarget));
    }
}
