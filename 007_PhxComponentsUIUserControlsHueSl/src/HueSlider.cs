using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.UserControls.HueSlider
{             
    /// <summary>
    /// Interaction logic for HueSlider.xaml
    /// </summary>
    public partial class HueSlider : UserControl
    {
        /// <summary>
        /// Re-raises every PropertyChanged of an item as a Replace CollectionChanged, so
        /// subscribers to CollectionChanged also see edits inside items, not only adds and removes.
        /// </summary>
        public sealed class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
        {
            public TrulyObservableCollection()
            {
                // Subscribed before anything is added, so items passed to the second constructor
                // get their PropertyChanged handler too.
                CollectionChanged += FullObservableCollectionCollectionChanged;
            }

            public TrulyObservableCollection(IEnumerable<T> pItems) : this()
            {
                foreach (var item in pItems)
                {
                    this.Add(item);
                }
            }

            private void FullObservableCollectionCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.NewItems != null)
                {
                    foreach (Object item in e.NewItems)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (Object item in e.OldItems)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                    }
                }
            }

            private void ItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                // Old and new item are the same object. This collection's own handler runs on it
                // too, adds the handler and then removes it, so the item keeps exactly one
                // subscription. IndexOf compares references because HueSeparationValue does not
                // override Equals.
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, this.IndexOf((T)sender));
                this.OnCollectionChanged(args);
            }
        }

        /// <summary>
        /// Index -1 with HighlightSaturation is what the short constructor produces and what
        /// OnMouseDown sends for a saturation drag.
        /// </summary>
        public class HueRangeEditStateChangedEventArg : RoutedEventArgs
        {
            public enum HighlightAction
            { HighlightUp, HighlightDown, HighlightBoth, HighlightSaturation, HighlightSetHueRangeReferenceColors, HighlightSetHighlightIndex, HighlightFinished}

            readonly int _index;

            readonly HighlightAction _highlightDirection;

            public HueRangeEditStateChangedEventArg(RoutedEvent routedEvent, int index, HighlightAction h) : base(routedEvent)
            {
                _index = index;
                
                _highlightDirection = h;
            }

            public HueRangeEditStateChangedEventArg(RoutedEvent routedEvent) : base(routedEvent)
            {
                _index = -1;

                _highlightDirection = HighlightAction.HighlightSaturation;
            }

            public int Index => _index;

            public HighlightAction HighlightDirection => _highlightDirection;

        }

        /// <summary>
        /// One marker on the hue circle. Angle is in degrees, 0 to 360. Highlight switches the XAML
        /// between the small and the large thumb. Number is the label shown next to the marker.
        /// </summary>
        public class HueSeparationValue : INotifyPropertyChanged
        {
            float _angle;
            Brush? _lbrush, _rbrush;
            float _rightRefAngle;
            int _number;
            bool _highlight;

            public event PropertyChangedEventHandler? PropertyChanged;


            public HueSeparationValue(float value)
            {
                _angle = value;
                _lbrush = null;
                _rbrush = null;
                _rightRefAngle = value;
                _number = 0;
                _highlight = false;
            }

            public float Angle
            {
                get => _angle;
                set
                {
                    if (_angle != value)
                    {
                        _angle = value;
                        OnPropertyChanged("Angle");
                    }
                }
            }

            public Brush? Lbrush
            {
                get => _lbrush;
                set
                {
                    // Brushes are compared by reference, so every new SolidColorBrush counts as a
                    // change and raises PropertyChanged.
                    if (_lbrush != value)
                    {
                        _lbrush = value;
                        OnPropertyChanged("Lbrush");
                    }
                }
            }

            public Brush? Rbrush
            {
                get => _rbrush;
                set
                {
                    if (_rbrush != value)
                    {
                        _rbrush = value;
                        OnPropertyChanged("Rbrush");
                    }
                }
            }

            public float RightRefAngle
            {
                get => _rightRefAngle;
                set
                {
                    if (_rightRefAngle != value)
                    {
                        _rightRefAngle = value;
                        OnPropertyChanged("RightRefAngle");
                    }
                }
            }            

            public int Number
            {
                get => _number;
                set
                {
                    if (_number != value)
                    {
                        _number = value;
                        OnPropertyChanged("Number");
                    }
                }
            }
            public bool Highlight
            {
                get => _highlight;
                set
                {
                    if (_highlight != value)
                    {
                        _highlight = value;
                        OnPropertyChanged("Highlight");
                    }
                }
            }

            protected void OnPropertyChanged([CallerMemberName] string? name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

        }

        /// <summary>
        /// Defaults to null. The HueValues getter creates and stores an empty collection on first
        /// read.
        /// </summary>
        public static readonly DependencyProperty HueValuesProperty = DependencyProperty.Register(
            "HueValues", typeof(TrulyObservableCollection<HueSeparationValue>), typeof(HueSlider), new FrameworkPropertyMetadata(null));

        public TrulyObservableCollection<HueSeparationValue> HueValues
        {
            get
            {
                object? coll = GetValue(HueValuesProperty);
                if (coll == null)
                {
                    coll = new TrulyObservableCollection<HueSeparationValue>();
                    SetValue(HueValuesProperty, coll);
                }
                return (TrulyObservableCollection<HueSeparationValue>)coll;

            }

            set => SetValue(HueValuesProperty, value);
        }


        public static readonly DependencyProperty SaturationValuesProperty = DependencyProperty.Register(
           "SaturationValues", typeof(ObservableCollection<float>), typeof(HueSlider), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Index 0 must always exist: the SaturationLimit setter writes it and
        /// SetHueRangeReferenceColorsAndAngles reads it. The default therefore holds a single 0.
        /// </summary>
        public ObservableCollection<float> SaturationValues
        {
            get
            {
                object? coll = GetValue(SaturationValuesProperty);
                if (coll == null)
                {
                    coll = new ObservableCollection<float>() { 0 };
                    SetValue(SaturationValuesProperty, coll);
                }
                return (ObservableCollection<float>)coll;
            }

            set => SetValue(SaturationValuesProperty, value);
        }

        /// <summary>
        /// Diameter in pixels of the saturation circle, kept between minSatLimit and maxSatLimit.
        /// It starts at the minimum, which means saturation 0.
        /// </summary>
        float _saturationLimit = 50;

        public float SaturationLimit
        {
            get => _saturationLimit;
            set
            {
                // avoid stack overflow. After this if block the width is probably different from the _saturationLimit and it may be necesssary 
                // to update visual elements if they are available (if we are not in the constructor)
                if ((SaturationLimit != value) || (SaturationCircle != null && SaturationCircle.Width != value))
                {
                    _saturationLimit = value;
                    // Maps the diameter range 50..200 to 0..1. For example, 110 gives (110 - 50) /
                    // 150 = 0.4. Writing this element raises SaturationRangeChanged unless
                    // doNotRaiseChangedEvent is set.
                    SaturationValues[0] = (value - minSatLimit) / 150;
                    if (SaturationCircle != null)
                    {
                        SaturationCircle.Width = _saturationLimit;
                        // The white inner circle is kept 5 px smaller, matching SaturationLimit2,
                        // which the XAML reads only once.
                        SaturationCircle2.Width = (_saturationLimit - 5);

                        SaturationCircle.Height = _saturationLimit;
                        SaturationCircle2.Height = (_saturationLimit - 5);
                    }
                }

            }
        }

        public float SaturationLimit2 => _saturationLimit - 5;

        public static readonly RoutedEvent HueRangeChangedEvent = EventManager.RegisterRoutedEvent(
           "HueRangeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HueSlider));

        public event RoutedEventHandler HueRangeChanged
        {
            add { AddHandler(HueRangeChangedEvent, value); }
            remove { RemoveHandler(HueRangeChangedEvent, value); }
        }

        public static readonly RoutedEvent SaturationRangeChangedEvent = EventManager.RegisterRoutedEvent(
            "SaturationRangeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HueSlider));

        public event RoutedEventHandler SaturationRangeChanged
        {
            add { AddHandler(SaturationRangeChangedEvent, value); }
            remove { RemoveHandler(SaturationRangeChangedEvent, value); }
        }

        public static readonly RoutedEvent HueRangeEditStateChangedEvent = EventManager.RegisterRoutedEvent(
            "HueRangeEditStateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HueSlider));

        public event RoutedEventHandler HueRangeEditStateChanged
        {
            add { AddHandler(HueRangeEditStateChangedEvent, value); }
            remove { RemoveHandler(HueRangeEditStateChangedEvent, value); }
        }

        int lastHighlightRangeIndexSent = -1;

        int lastThumbHighlightRangeIndexSent = -1;

        int activeIndex = -1;

        /// <summary>
        /// Signed grab distance in degrees between the pointer and the marker. A drag subtracts it,
        /// so the marker does not jump to the pointer.
        /// </summary>
        float angleOffset = float.MaxValue, radiusOffset = float.MaxValue;

        float nextAngle, prevAngle;

        /// <summary>
        /// Set while the public setters rebuild the collections, so only user edits raise
        /// HueRangeChanged or SaturationRangeChanged. It is not nested: any setter resets it to
        /// false at its end.
        /// </summary>
        bool doNotRaiseChangedEvent;

        /// <summary>
        /// Saturation circle diameters in pixels. 50 maps to saturation 0 and 200 maps to
        /// saturation 1.
        /// </summary>
        private const float minSatLimit = 50;

        private const float maxSatLimit = 200;

        /// <summary>
        /// DataContext is this control, so the XAML binds straight to HueValues and
        /// SaturationLimit.
        /// </summary>
        public HueSlider()
        {            
            this.DataContext = this;

            // Starts with one marker at 0. The handlers are attached to the collections that exist
            // at this point.
            HueValues = new TrulyObservableCollection<HueSeparationValue>(new HueSeparationValue[] { new HueSeparationValue(0) });
            HueValues.CollectionChanged += HueValues_Changed;
            
            SaturationValues.CollectionChanged += SaturationValues_Changed;
            
            // Named elements such as SaturationCircle are null until this call, which is why the
            // SaturationLimit setter checks for null.
            this.InitializeComponent();
        }

        // this function takes a histogram as array of float values and displays it in the HueSlider control

        public void SetHueHistogramm(float[] hueHisto)
        {
            // Adds Length + 1 points. The last one repeats the first through i % Length and closes
            // the outline. An empty array throws DivideByZeroException there.
            PointCollection canvasPoints = new PointCollection(hueHisto.Length);
            
            for (int i = 0; i <= hueHisto.Length; i++) // .Length must not be bigger than 360
            {
                double angle = i * 2 * Math.PI / hueHisto.Length;
                // Points are in pixels from the control centre. A bin value of 0 lies at radius
                // 100 and a value of 40 at radius 80. Larger values move towards the centre.
                double value = 100.0 - hueHisto[i % hueHisto.Length] / 2.0;

                // -sin instead of sin works because the direction is mirrored due to the way the drawing is done here
                // and since we see the tiles of hue direction from behind this actually does not produce mirrored results.
                canvasPoints.Add(new Point(- value * Math.Cos(angle), value * Math.Sin(angle)));
            }

            histogrammPolygon.Points = canvasPoints;
        }

        // this function takes an array of angles exprssed as naturals from 0 to 360

        public void SetHueValues(float[] hvs)
        {
            // An empty array leaves the current markers unchanged.
            if (hvs.Length == 0)
                return;

            doNotRaiseChangedEvent = true;

            // remember the new values in a temporary variable
            var newHvs = new List<HueSeparationValue>();

            foreach (var hv in hvs)
            {
                // Stored in the given order without sorting. Inserting and wrap handling during a
                // drag assume ascending angles.
                newHvs.Add(new HueSeparationValue(hv));
            }

            // remove all elements of HueValues
            HueValues.Clear();

            // add the new elements
            foreach(HueSeparationValue hv in newHvs)
            {
                HueValues.Add(hv);
            }

            doNotRaiseChangedEvent = false;
        }

        // this function takes an array with a single decimals usually from 0 to 1, rarely beyond 1, representing a saturation

        public void SetSaturationValues(float[] _svs)
        {
            var svs = _svs;
            if (svs.Length == 0)
                svs = new float[] { 0 };

            doNotRaiseChangedEvent = true;

            SaturationValues.Clear();
            foreach (var sv in svs)
            {
                SaturationValues.Add(sv);
            }

            // Inverse of the mapping in the SaturationLimit setter: 0.4 gives 110. Values above 1
            // give diameters beyond 200 here, because only mouse input clamps.
            SaturationLimit = SaturationValues[0] * 150 + minSatLimit;

            doNotRaiseChangedEvent = false;
        }

        // this function takes an array of colors and an array of refercence angles. 

        // Purpose of this function is to update the colors of the Paths that actually display the place between hue markers.
        // Reference angles are used to make sure the colors actually suggest the hue change i.e. 0 is mapped to the middle of
        // the shown place, not the outer edge.

        public void SetHueRangeReferenceColorsAndAngles(uint[] refColors, float[] refAngles)
        {
            doNotRaiseChangedEvent = true;

            // in case we include 0 hue sat not = 0, we need to have more reference colors. Could be changed, but this function is 
            // already really and probably unnecesesarily complicated. arrays are easier and more performant, but not as easy
            // to generate, especially for our usecase, it would definitely only be sensible if users want to have arbitrary
            // amounts of ranges and need etceteras for every one of them

            bool include0 = SaturationValues.Count > 0 && SaturationValues[0] > 0;

            for (int i = 0; i < HueValues.Count; i++)
            {
                // Equals (i + 1) % Length. With three colours, marker 0 gets colour 1 on the left
                // and colour 2 on the right. An empty refColors array throws
                // DivideByZeroException.
                int i0 = (i + refColors.Length + 1) % refColors.Length;
                int i0_color = (int)refColors[i0];
                // The cast to int can make the value negative. The shift then copies the sign bit,
                // but masking with 0xFF still yields the right byte. Bytes run A, R, G, B from
                // high to low, so 0xFF00FF00 is opaque green.
                Color c0 = Color.FromArgb((byte)((i0_color >> 24) & 0xFF), (byte)((i0_color >> 16) & 0xFF), (byte)((i0_color >> 8) & 0xFF), (byte)((i0_color >> 0) & 0xFF));

                HueValues[i].Lbrush = new SolidColorBrush(c0);

                int i1 = (i + 1 + refColors.Length + 1) % refColors.Length;
                int i1_color = (int)refColors[i1];
                Color c1 = Color.FromArgb((byte)((i1_color >> 24) & 0xFF), (byte)((i1_color >> 16) & 0xFF), (byte)((i1_color >> 8) & 0xFF), (byte)((i1_color >> 0) & 0xFF));

                HueValues[i].Rbrush = new SolidColorBrush(c1);
                // refAngles needs at least HueValues.Count + 1 entries.
                HueValues[i].RightRefAngle = refAngles[i + 1];
                // Labels start at 1, or at 2 when a saturation range above 0 exists.
                HueValues[i].Number = i + 1 + (include0 ? 1 : 0);
            }

            doNotRaiseChangedEvent = false;
        }

        /// <summary>
        /// Every marker property change arrives here as Replace. Highlight changes from hovering
        /// set the flag, so only the other changes raise HueRangeChanged.
        /// </summary>
        private void HueValues_Changed(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // raise event HueRangeChanged if actual user input made this array change

            if (!doNotRaiseChangedEvent)
                RaiseEvent(new RoutedEventArgs(HueRangeChangedEvent, this));
        }

        private void SaturationValues_Changed(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // raise event SaturationRangeChanged if actual user input made this array change
            if (!doNotRaiseChangedEvent)
                RaiseEvent(new RoutedEventArgs(SaturationRangeChangedEvent, this));
        }


        // begin canvas mouse event handler methods


        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // make sure we deal only with left clicks

            if (e.ChangedButton != MouseButton.Left)
                return;

            // start capturing mouse so we can also deal with mouse moves outside of this element

            ((UIElement)sender).CaptureMouse();

            var path = (Path)sender;
            var mousePos = e.GetPosition(path);

            (var angle, var radius) = GetAngleAndRadius(mousePos.X, mousePos.Y, path.ActualWidth, path.ActualHeight);

            // Compares the pointer diameter with the circle diameter. With a limit of 110, a
            // radius of 50 gives -10, which starts a saturation drag. The tolerance is 10 px of
            // radius on either side.
            float radiusOffsetLocal = 2 * radius - SaturationLimit;

            // Radius 109 is the inner grey ring (218 wide). Below it, and away from the saturation
            // circle, a press is ignored and the capture is released.
            if (Math.Abs(radiusOffsetLocal) < 20)
            {
                // handle saturation
                activeIndex = -1;

                radiusOffset = radiusOffsetLocal;

                var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, activeIndex, HueRangeEditStateChangedEventArg.HighlightAction.HighlightSaturation);
                RaiseEvent(rhce);
            }
            else if (radius < 109)
            {
                // ignore for now - maybe some later event if this is wished

                ((UIElement)sender).ReleaseMouseCapture();
                return;
            }
            else
            {

                // find out if we are going to influence an existing color marker or create a new one

                float offsetBestFit = float.MaxValue, offsetBestFitWithSign = float.MaxValue;

                for (int i=0; i < HueValues.Count; i++)
                {
                    // The signed difference lies in -180..180 for angles in 0..360. For example,
                    // AngleDifference(350, 10) = 20.
                    var offset = AngleDifference(HueValues[i].Angle, angle);

                    var offsetAbs = Math.Abs(offset);

                    if (offsetAbs < offsetBestFit)
                    {
                        offsetBestFit = offsetAbs;
                        offsetBestFitWithSign = offset;
                        activeIndex = i;
                        angleOffset = offsetBestFitWithSign;
                    }
                }

                // More than 10 degrees from every marker creates a new one.
                if (offsetBestFit > 10)
                { 
                    // create new marker and send event

                    activeIndex = 0;

                    // Inserts before the first marker at or above the pointer angle. This keeps
                    // the order ascending if it was ascending before.
                    while (activeIndex < HueValues.Count && HueValues[activeIndex].Angle < angle)
                    {
                        ++activeIndex;
                    }

                    angleOffset = 0;

                    var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, activeIndex, HueRangeEditStateChangedEventArg.HighlightAction.HighlightBoth);
                    RaiseEvent(rhce);

                    // The event is raised before the insert, carrying the index the new marker
                    // will take.
                    if (activeIndex == HueValues.Count)
                        HueValues.Add(new HueSeparationValue((int)angle));
                    else
                        HueValues.Insert(activeIndex, new HueSeparationValue((float)angle));
                }
                else
                {
                    // we need to detect when the user is trying to move a marker onto another one, because that would cause viisual problems

                    float d = (180 - Math.Abs(angle - 180)) / (180 - 125);

                    // d is 0 at angle 0 or 360 and about 3.27 at 180. For example, angle 90 gives
                    // 90 / 55, about 1.64. Pointing below the marker by more than d counts as
                    // Down.
                    if (offsetBestFitWithSign + d < 0)
                    {
                        var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, activeIndex, HueRangeEditStateChangedEventArg.HighlightAction.HighlightDown);
                        RaiseEvent(rhce);
                    }
                    else
                    {

                        var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, activeIndex, HueRangeEditStateChangedEventArg.HighlightAction.HighlightUp);
                        RaiseEvent(rhce);
                    }
                }

                ClearThumbHighlighting();

                // Adding 16 * Count keeps the left operand non-negative, because C# % keeps the
                // sign of the dividend. For example, index 0 with Count 3 gives (-1 + 48) % 3 = 2.
                int nextIndex = (activeIndex + 1 + 16 * HueValues.Count) % HueValues.Count;
                int prevIndex = (activeIndex - 1 + 16 * HueValues.Count) % HueValues.Count;

                nextAngle = HueValues[nextIndex].Angle;
                prevAngle = HueValues[prevIndex].Angle;

                // Unwraps across 0 so that prev..next is one contiguous interval. For example,
                // prev 300 and next 20 become 300..380. With a single marker, next becomes prev +
                // 360.
                if (nextAngle <= prevAngle)
                { 
                    nextAngle += 360;
                }

                // For a new marker angleOffset is 0, so the marker starts exactly at the pointer.
                angle -= angleOffset;
                angle = (angle + 360) % 360;
                UpdateValue(angle);
            }
        }

        private void ClearThumbHighlighting()
        {
            // clear earlier highlightning of thumbs above histogram
            if (lastThumbHighlightRangeIndexSent >= 0)
            {
                if (lastThumbHighlightRangeIndexSent < HueValues.Count)
                {
                    doNotRaiseChangedEvent = true;
                    HueValues[lastThumbHighlightRangeIndexSent].Highlight = false;
                    doNotRaiseChangedEvent = false;
                }

                lastThumbHighlightRangeIndexSent = -1;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // clear thumb highlightning if the mouse leaves the control

            ClearThumbHighlighting();
            
            if (lastHighlightRangeIndexSent != -1)
            {
                lastHighlightRangeIndexSent = -1;

                var hrhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, 0, HueRangeEditStateChangedEventArg.HighlightAction.HighlightFinished);
                RaiseEvent(hrhce);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // do not deal with events, we can't deal with from other than this element

            if (!((UIElement)sender).IsMouseCaptured)
                return;

            // make sure we deal only with left clicks

            if (e.ChangedButton != MouseButton.Left) 
                return;

            ((UIElement)sender).ReleaseMouseCapture();

            // A negative activeIndex means a saturation drag just ended.
            if (activeIndex < 0)
            {
                var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, activeIndex, HueRangeEditStateChangedEventArg.HighlightAction.HighlightSetHueRangeReferenceColors);
                RaiseEvent(rhce);

                return;
            }

            // Equality is exact. UpdateValue assigns prevAngle itself when a marker is pushed past
            // its neighbour, so that marker is removed here.
            if (HueValues.Count > 1)
            {
                // check if marker is at the same level as at one of its neibhbors and eliminate one of them if this is the case.
                if (HueValues[activeIndex].Angle == HueValues[(activeIndex - 1 + 16 * HueValues.Count) % HueValues.Count].Angle)
                {
                    HueValues.RemoveAt(activeIndex);
                }
                else if (HueValues[activeIndex].Angle == HueValues[(activeIndex + 1 + 16 * HueValues.Count) % HueValues.Count].Angle)
                {
                    HueValues.RemoveAt(activeIndex);
                }
                else if (activeIndex == HueValues.Count - 1)
                {
                    // check if the marker is overlapping the border where the same color should send all colors between it and the other extreme.
                    // if we find such a case we fix it by moving the affected marker to the other extreme.

                    if (HueValues[activeIndex].Angle < HueValues[0].Angle)
                        HueValues.Move(activeIndex, 0);
                }
                else if (activeIndex == 0)
                {
                    // same as above, only for the last marker in the array which must be before the first marker in the array

                    if (HueValues[activeIndex].Angle > HueValues[HueValues.Count - 1].Angle)
                        HueValues.Move(activeIndex, HueValues.Count - 1);
                }                
            }

            // Sent after every completed hue drag, including after a marker has been removed or
            // moved.
            var hrhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, -1, HueRangeEditStateChangedEventArg.HighlightAction.HighlightSetHueRangeReferenceColors);
            RaiseEvent(hrhce);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var path = (Path)sender;
            var mousePos = e.GetPosition(path);

            (var angle, var radius) = GetAngleAndRadius(mousePos.X, mousePos.Y, path.ActualWidth, path.ActualHeight);

            if (!((UIElement)sender).IsMouseCaptured)
            {
                // send events in case the user hovers over different parts of the hue range setter without initiating an actual change

                ClasifyAngleAndRadiusAndSendEventIfNecessary(angle, radius);
            }
            else
            {
                // check if we handle saturation or hue change

                if (activeIndex < 0)
                {
                    // handle saturation

                    float fakeSat = 2 * radius;

                    // The pointer diameter is clamped to 50..200. For example, a radius of 120
                    // gives 240, which becomes 200.
                    SaturationLimit = Math.Min(maxSatLimit, Math.Max(minSatLimit, fakeSat));

                    SaturationCircle.Width = SaturationLimit;
                    SaturationCircle2.Width = ( SaturationLimit - 5);

                    SaturationCircle.Height = SaturationLimit;
                    SaturationCircle2.Height = (SaturationLimit - 5);
                }
                else
                {
                    // handle hue

                    angle -= angleOffset;
                    angle = (angle + 360) % 360;

                    UpdateValue(angle);
                }
            }
        }

        // end canvas mouse event handler methods

        public static float AngleDifference(float angle1, float angle2)
        {
            // For inputs in 0..360 the left operand of % stays positive, so the result is in
            // -180..180.
            return (angle2 - angle1 + 360 + 180) % 360 - 180;
        }

        private static (float Angle, float Radius) GetAngleAndRadius(double X, double Y, double width, double height)
        {
            // Only the ratio x / r feeds the angle, so this scaling cancels when width equals
            // height. Radius below uses the unscaled pixel position.
            var x = X / (width * 2);
            var y = Y / (height * 2);

            // according to https://mathinsight.org/polar_coordinates
            var r = Math.Sqrt(x * x + y * y);

            // The exact centre has no direction. NaN passes through the Math.Min/Max clamp below
            // unchanged.
            if (r == 0)
                return (float.NaN, 0);

            // Acos gives 0..pi and the sign of y extends this to -pi..pi. After +180 degrees,
            // pointing left is 0 or 360, down is 270, and right is 180. This matches how the
            // thumbs' RotateTransform places Angle.
            var angle = (float)Math.Acos(x / r);
            if (y < 0)
                angle = -angle;

            // convert from radian to degree plus add an angle so color distance is maximal at 0
            angle = (angle * 360 / (float)(2 * Math.PI)) + 180;

            var radius = (float)Math.Sqrt(X * X + Y * Y);

            // ensure values are within specifications bounds

            return (Angle: Math.Max(0, Math.Min(360, angle)), Radius: radius);
        }

        /// <summary>
        /// Requires prevAngle and nextAngle from OnMouseDown, with nextAngle already unwrapped
        /// above prevAngle. With one marker the general path below also runs and writes the final
        /// value.
        /// </summary>
        void UpdateValue(float angle)
        {
            if (HueValues.Count == 1)
            {
                // simple case for just one marker

                HueValues[activeIndex].Angle = angle;
            }

            // Brings the angle into prevAngle..prevAngle+360 so it can be compared with the
            // unwrapped nextAngle.
            if (angle < prevAngle)
                angle += 360;

            // Beyond the next neighbour, or within 5 degrees of the only other marker, the marker
            // is parked on its previous neighbour. For example, prev 100, next 200 and pointer 210
            // give 100. OnMouseUp then removes it.
            if (angle > nextAngle || (HueValues.Count == 2 && Math.Abs(angle - prevAngle) < 5))
            {
                // moved too far, switch to other marker

                HueValues[activeIndex].Angle = prevAngle;
            }
            else
            {
                HueValues[activeIndex].Angle = angle % 360;
            }
        }

        /// <summary>
        /// Hover only. It overwrites activeIndex and angleOffset, but OnMouseDown recomputes both
        /// before any drag uses them.
        /// </summary>
        void ClasifyAngleAndRadiusAndSendEventIfNecessary(float angle, float radius)
        {
            float fakeSat = 2 * radius;

            float satLimit = SaturationLimit;

            // Inside the saturation circle. Index 0 stands for the saturation range. Nothing is
            // sent while the limit is at its minimum, because no saturation range exists then.
            if (fakeSat < satLimit)
            {
                // send event: saturation highlight on; others off

                if (satLimit != minSatLimit && this.lastHighlightRangeIndexSent != 0)
                {
                    ClearThumbHighlighting();

                    lastHighlightRangeIndexSent = 0;

                    var rhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, 0, HueRangeEditStateChangedEventArg.HighlightAction.HighlightSaturation);
                    RaiseEvent(rhce);
                }

                return;
            }

            // The marker ring runs from the inner grey circle (radius 109) to the edge of the hit
            // area (radius 145).
            if (radius >= 109  && radius < 145)
            {
                // find out if we are going to influence an existing color marker or create a new one

                float offsetBestFit = float.MaxValue, offsetBestFitWithSign = float.MaxValue;

                for (int i = 0; i < HueValues.Count; i++)
                {
                    var offset = AngleDifference(HueValues[i].Angle, angle);

                    var offsetAbs = Math.Abs(offset);

                    if (offsetAbs < offsetBestFit)
                    {
                        offsetBestFit = offsetAbs;
                        offsetBestFitWithSign = offset;
                        activeIndex = i;
                        angleOffset = offsetBestFitWithSign;
                    }
                }

                // set a flag in case the marker is clos enough indicating that clicking the button will "use" this marker

                if (offsetBestFit < 10)
                {
                    if (lastThumbHighlightRangeIndexSent >= 0 && lastThumbHighlightRangeIndexSent != activeIndex)
                    {
                        ClearThumbHighlighting();
                    }

                    lastThumbHighlightRangeIndexSent = activeIndex;

                    doNotRaiseChangedEvent = true;
                    HueValues[lastThumbHighlightRangeIndexSent].Highlight = true;
                    doNotRaiseChangedEvent = false;
                }
                else
                {
                    ClearThumbHighlighting();
                }
            }
            else
            {
                ClearThumbHighlighting();
            }

            // Outside radius 120 the pointer is not over a hue range, so any range highlight ends.
            if (radius > 120)
            {
                // send out an event telling the listener to remove highlightning

                if (lastHighlightRangeIndexSent != -1)
                {
                    lastHighlightRangeIndexSent = -1;

                    ClearThumbHighlighting();

                    var hrhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, 0, HueRangeEditStateChangedEventArg.HighlightAction.HighlightFinished);
                    RaiseEvent(hrhce);
                }

                return;
            }

            // it is sensible to add a new marker if the user is about to click an inner circle and is over an area that has no color assigned

            if (HueValues.Count <= 1)
                return;


            // Ranges are numbered from 1 and range i + 1 ends at marker i. With markers 30, 120
            // and 250, angle 10 unwraps to 370 against 390 and gives range 1. Angle 200 gives
            // range 3.
            var prevI = HueValues.Count - 1;
           
            for (int i = 0; i < HueValues.Count; i++)
            {
                var ang = angle;
                if (ang < HueValues[prevI].Angle)
                    ang += 360;

                var ang0 = HueValues[i].Angle;
                if (ang0 < HueValues[prevI].Angle)
                    ang0 += 360;

                // check that angle is in (lastangle, curangle) interval

                if (ang <= ang0)
                {
                    if (lastHighlightRangeIndexSent != i + 1)
                    {
                        lastHighlightRangeIndexSent = i + 1;
                        var hrhce = new HueRangeEditStateChangedEventArg(HueRangeEditStateChangedEvent, i + 1, HueRangeEditStateChangedEventArg.HighlightAction.HighlightSetHighlightIndex);
                        RaiseEvent(hrhce);
                    }

                    return;
                }

                prevI = i;
            }
        }

    }

    /// <summary>
    /// true gives Hidden, not Collapsed, so the hidden thumb keeps its layout. Convert casts
    /// directly and throws for values that are not bool.
    /// </summary>
    public class BoolToInvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Hidden maps back to true. Collapsed gives false.
            if (value is Visibility && (Visibility)value == Visibility.Hidden)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

}
