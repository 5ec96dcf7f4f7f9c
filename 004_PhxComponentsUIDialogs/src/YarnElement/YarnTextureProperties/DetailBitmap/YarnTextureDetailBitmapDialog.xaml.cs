/*
 * Code-behind for a dialog that edits a yarn texture's hue and saturation ranges through a hue
 * slider named hs1, plus a bindable view model for one draggable point. Init binds the dialog view
 * model and seeds the slider. After that, the slider's range events copy its values back into that
 * view model, and its edit-state events are forwarded to the view model's edit token. The
 * constructor's three subscriptions are released in Cleanup. PointViewModel keeps a point's
 * position in both raw and zoom-scaled form and raises change notifications for values derived
 * from it.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.UserControls.HueSlider;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties.DetailBitmap
{
    /// <summary>
    /// Interaction logic for YarnTextureDetailBitmapDialog.xaml
    /// </summary>
    public partial class YarnTextureDetailBitmapDialog : DialogBase
    {
        public YarnTextureDetailBitmapDialog()
        {

            InitializeComponent();
            
            // Provide hue range change notification
            hs1.HueRangeChanged += Hs1_HueRangeChanged;
            hs1.SaturationRangeChanged += Hs1_SaturationRangeChanged ;
            hs1.HueRangeEditStateChanged += Hs1_HueRangeEditStateChanged ;
        }

        public override void Cleanup()
        {
            hs1.HueRangeChanged -= Hs1_HueRangeChanged;
            hs1.HueRangeEditStateChanged -= Hs1_HueRangeEditStateChanged;
            hs1.SaturationRangeChanged -= Hs1_SaturationRangeChanged ;
            // Handlers are removed before the base cleanup, matching the three subscriptions made
            // in the constructor.
            base.Cleanup();
        }

        private void Hs1_HueRangeEditStateChanged(object sender, RoutedEventArgs e)
        {
            if( e is HueSlider.HueRangeEditStateChangedEventArg arg)
            {
                // If the view model is not the expected type or has no edit token, the event is
                // ignored.
                if( (this.ViewModel as YarnTextureDetailBitmapDialogViewModel)?.EditToken is Phx.Components.ViewModelFactory.PatternProject.YarnCollection.IYarnTextureDetailBitmapEditToken token)
                {
                    token.SetHueRangeEditState ((int)arg.Index, (int)arg.HighlightDirection );
                    //Force update to OffsetHue when we're done editing the hue range
                    (this.ViewModel as YarnTextureDetailBitmapDialogViewModel).ForceUpdate = 1;

                    // Special case.. move the reference colors and reference angles UI to whatever as the most recent
                    // frame turns when we're done editing
                    if( arg.HighlightDirection == HueSlider.HueRangeEditStateChangedEventArg.HighlightAction.FinishEdit )
                    {
                        var rc = token.GetHueRangeReferenceColors ();
                        var ra = token.GetHueRangeReferenceAngles ();
                        // Reference angles are passed on only when reference colors were returned;
                        // a null colors result leaves the slider unchanged.
                        if( rc is not null )
                        {
                            hs1.SetHueRangeReferenceColorsAndAngles ( rc, ra );
                        }
                    }
                }

            }
        }

        private void Hs1_HueRangeChanged(object sender, RoutedEventArgs e)
        {
            // Only each entry's Angle is kept, and marking the event handled stops it from routing
            // further.
            var values = (e.Source as HueSlider.HueSlider).HueValues.ToArray();
            (this.ViewModel as YarnTextureDetailBitmapDialogViewModel).HueValues = values.Select(x => x.Angle).ToArray();
            e.Handled = true;
        }




        private void Hs1_SaturationRangeChanged(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as YarnTextureDetailBitmapDialogViewModel).SaturationValues = (e.Source as HueSlider.HueSlider).SaturationValues.ToArray();
            e.Handled = true;
        }

        public void Init(YarnTextureDetailBitmapDialogViewModel yarnScanParameterDialogViewModel)
        {
            // Until Init runs, the slider holds none of the view model's values. It is seeded from
            // the passed view model's current hue and saturation arrays after the DataContext is
            // set.
            this.DataContext = yarnScanParameterDialogViewModel;

            this.InitViewModel();

            // Init Hue slider range
            this.hs1.SetHueValues(yarnScanParameterDialogViewModel.HueValues);
            this.hs1.SetSaturationValues(yarnScanParameterDialogViewModel.SaturationValues);



        }


    }

	public class PointViewModel : BindingBase
	{
		private double offsetX;
		private double offsetY;
		private double positionX;
		private double positionY;

		public double OffsetX
		{
			get => offsetX;
			set
			{
				// Double.Equals treats NaN as equal to NaN, so setting an equal value, NaN
				// included, raises no notification.
				if (value.Equals(offsetX)) return;
				offsetX = value;
				OnPropertyChanged(() => OffsetX);
			}
		}

		public double OffsetY
		{
			get => offsetY;
			set
			{
				if (value.Equals(offsetY)) return;
				offsetY = value;
				OnPropertyChanged(() => OffsetY);
			}
		}

		public double PositionX
		{
			get => positionX;
			set
			{
				if (value.Equals(positionX)) return;
				positionX = value;
				OnPropertyChanged(() => PositionX);
                // A position change also notifies the derived properties that read PositionX, so
                // bindings to them refresh.
                OnPropertyChanged(() => PosToUseX);
				OnPropertyChanged(() => CanvasMargin);
			}
		}

		public double PositionY
		{
			get => positionY;
			set
			{
				if (value.Equals(positionY)) return;
				positionY = value;
				OnPropertyChanged(() => PositionY);
				OnPropertyChanged(() => PosToUseY);
				OnPropertyChanged(() => CanvasMargin);
            }
        }

		public double ZoomFactor { get; set; }

		/// <summary>
		/// Scaled position: PositionX 40 with ZoomFactor 2 gives 80. ZoomFactor defaults to 0, so
		/// the result is 0 until it is set.
		/// </summary>
		public double PosToUseX => PositionX * ZoomFactor ;

		public double PosToUseY => PositionY * ZoomFactor ;

        public Thickness CanvasMargin => new Thickness(PositionX, PositionY, 0, 0);

        public Thickness CanvasToUseMargin => new Thickness(PosToUseX, PosToUseY, 0, 0);

        public Phx.Components.ViewModelFactory.PatternProject.YarnCollection.IYarnTextureColorReferenceViewModel YarnTextureColorReferenceViewModel { get; set;}
        public Phx.Components.ViewModelFactory.PatternProject.YarnCollection.IYarnTextureColorReferencePointViewModel YarnTextureColorReferencePointViewModel { get; set; }
        public YarnTextureDetailBitmapDialogViewModel YarnTextureDetailBitmapDialogViewModel { get; set; }

    }

}
