/*
 * Wraps a piece of content on a canvas and lets the user move, resize, rotate or scale it by
 * dragging handle panels from the control template. Pressing a handle records the start point,
 * captures the mouse and sets the interaction mode. Each later mouse move changes X, Y, Rotation,
 * Scale or the content width by the distance from the previous point. Releasing the button folds
 * the X/Y offsets into the Canvas position and raises Changed. In edit mode, entering the control
 * shows the handle container and sets z-order among sibling interactions; leaving starts a delayed
 * background hide, counted in a static counter that all instances share.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Phx.Components.UI.UserControls;
using Phx.Components.Data;
using Phx.Translation;

using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Button=ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Phx.Components.UI
{
	/// <summary>
	/// An interactive printing control.
	/// </summary>
	[TemplatePart(Name="PART_ControlContainer", Type=typeof(Panel))]
	[TemplatePart(Name="PART_MoveControls", Type=typeof(Panel))]
	[TemplatePart(Name="PART_RotateControls", Type=typeof(Panel))]
	[TemplatePart(Name="PART_ScaleControls", Type=typeof(Panel))]
	[DebuggerDisplay("Kind = {Kind}  Id = {Id}")]
	class TransformInteraction:ContentControl, IDisposable
	{
		#region -------------------- members --------------------

		/// <summary>
		/// Maximum number of running hide tasks.
		/// </summary>
		private const int MAX_TASK_COUNTER=8;

		/// <summary>
		/// Delay of one animation step in milliseconds.
		/// </summary>
		private const int ANIMATION_DELAY=100;

		/// <summary>
		/// Counter to find loop in animation.
		/// </summary>
		private static int taskCounter;

		/// <summary>
		/// Print mode
		/// </summary>
		private readonly PrintMode printMode;

		/// <summary>
		/// Cancel source to stop animation task
		/// </summary>
		private CancellationTokenSource cancelSource;
		/// <summary>
		/// Written by the background hide task and read by OnControlMouseEnter to decide whether
		/// the pending hide must be cancelled.
		/// </summary>
		private bool isTaskRunning;

		/// <summary>
		/// The visual container.
		/// </summary>
		private System.Windows.Controls.Panel controlContainer;

		/// <summary>
		/// The current interaction mode.
		/// </summary>
		private TransformMode iteractionMode;

		/// <summary>
		/// The previous position.
		/// </summary>
		private Point? previousPosition;

		/// <summary>
		/// Default 1; set while a scaling drag is in progress and reported through Changed on
		/// release.
		/// </summary>
		public static readonly DependencyProperty ScaleProperty=DependencyProperty.Register("Scale",typeof(double),typeof(TransformInteraction),new PropertyMetadata((double)1));

		/// <summary>
		/// Held in degrees: GetDeltaRotation converts radians to degrees, and the context menu sets
		/// 0, 90, 180 or 270.
		/// </summary>
		public static readonly DependencyProperty RotationProperty=DependencyProperty.Register("Rotation",typeof(double),typeof(TransformInteraction),new PropertyMetadata((double)0));

		/// <summary>
		/// An offset that builds up during a move or left-edge sizing drag; on release it is added
		/// to Canvas.Left and reset to 0.
		/// </summary>
		public static readonly DependencyProperty XProperty=DependencyProperty.Register("X",typeof(double),typeof(TransformInteraction),new PropertyMetadata((double)0));

		public static readonly DependencyProperty YProperty=DependencyProperty.Register("Y",typeof(double),typeof(TransformInteraction),new PropertyMetadata((double)0));

		#endregion -------------------- members --------------------

		#region -------------------- Events --------------------

		/// <summary>
		/// The two doubles depend on the mode: Moving gives left and top, Scaling gives Scale and
		/// NaN, Rotating gives Rotation and NaN, Sizing gives width and NaN, and SizingLeft gives
		/// width and the new left.
		/// </summary>
		public event EventHandler<EventArgs<TransformMode,double, double>> Changed;

		/// <summary>
		/// Carries true when the handle container is shown and false when it is collapsed.
		/// </summary>
		public event EventHandler<EventArgs<bool>> VisibilityChanged;

		#endregion -------------------- Events --------------------

		#region -------------------- construction --------------------

		static TransformInteraction()
		{
			// Makes WPF look up a default style keyed by this type, and that style's template must
			// supply the PART_ panels that OnApplyTemplate requires.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TransformInteraction),new FrameworkPropertyMetadata(typeof(TransformInteraction)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TransformInteraction"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="kind">The kind.</param>
		/// <param name="mode">PrintDialog mode</param>
		public TransformInteraction(TransformKind kind, Guid id, PrintMode mode)
		{
			// Wires the mouse handlers that drive the whole drag, show and hide cycle; the handle
			// panels themselves are wired later, in OnApplyTemplate.
			MouseEnter+=OnControlMouseEnter;
			MouseLeave+=OnControlMouseLeave;
			MouseMove+=OnControlMouseMove;
			MouseLeftButtonUp+=OnControlMouseLeftButtonUp;
			MouseRightButtonDown+=OnControlMouseRightButtonDown;
			Id=id;
			MinWidth=68;
			Kind=kind;
			printMode=mode;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="TransformInteraction"/> class.
		/// </summary>
		/// <param name="kind">The kind.</param>
		/// <param name="mode">PrintDialog mode</param>
		public TransformInteraction(TransformKind kind, PrintMode mode)
		{
			// Id stays Guid.Empty here, so the delete entry is never offered, and a
			// SingleShapeInternal instance is not registered as the active interaction.
			MouseEnter+=OnControlMouseEnter;
			MouseLeave+=OnControlMouseLeave;
			MouseMove+=OnControlMouseMove;
			MouseLeftButtonUp+=OnControlMouseLeftButtonUp;
			MouseRightButtonDown+=OnControlMouseRightButtonDown;
			Kind=kind;
			printMode=mode;
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// Only the source of the latest hide task is released; a later mouse leave creates a
			// new one.
			if(cancelSource!=null)
			{
				cancelSource.Dispose();
				cancelSource=null;
			}
		}
		public Guid Id { get; set; }

		public double Scale
		{
			get
			{
				return((double)GetValue(ScaleProperty));
			}
			set
			{
				SetValue(ScaleProperty,value);
			}
		}

		public double Rotation
		{
			get
			{
				return((double)GetValue(RotationProperty));
			}
			set
			{
				SetValue(RotationProperty,value);
			}
		}

		public double X
		{
			get
			{
				return((double)GetValue(XProperty));
			}
			set
			{
				SetValue(XProperty,value);
			}
		}

		public double Y
		{
			get
			{
				return((double)GetValue(YProperty));
			}
			set
			{
				SetValue(YProperty,value);
			}
		}

		internal bool IsContainerVisible
		{
			get
			{
				// controlContainer is assigned only in OnApplyTemplate, so reading this before the
				// template is applied throws a NullReferenceException.
				return controlContainer.Visibility==Visibility.Visible;
			}
		}

		#endregion -------------------- construction --------------------

		#region -------------------- methods --------------------
		
		/// <summary>
		/// Sets Canvas.Left directly instead of going through X. Changed reports the full position,
		/// and Canvas.GetTop returns NaN if Top was never set.
		/// </summary>
		public void MoveHorizontal(double left)
		{
			Canvas.SetLeft(this,left);
			if (Changed!=null)
			{
				var l=Canvas.GetLeft(this);
				var t=Canvas.GetTop(this);
				Changed(this,new EventArgs<TransformMode,double,double>(TransformMode.Moving, l, t));
			}
		}

		public void MoveVertical(double top)
		{
			Canvas.SetTop(this,top);
			if (Changed!=null)
			{
				var l=Canvas.GetLeft(this);
				var t=Canvas.GetTop(this);
				Changed(this,new EventArgs<TransformMode,double,double>(TransformMode.Moving, l, t));
			}
		}
		#endregion -------------------- methods --------------------

		#region -------------------- properties --------------------

		internal TransformKind Kind { get; }

		#endregion -------------------- properties --------------------

		#region -------------------- event handler --------------------

		/// <summary>
		/// Each handle panel must exist, or an exception is thrown. Which handlers are attached
		/// depends on Kind: rotation only for Image, sizing hidden for single shapes, DataGrid and
		/// Image, and scaling hidden for single shapes when IsTrueScaling is set.
		/// </summary>
		public override void OnApplyTemplate()
		{
			var moveControls=GetTemplateChild("PART_MoveControls") as Panel;
			if(moveControls==null)
			{
				throw(new NullReferenceException("Could not find templated part: PART_ClickControls."));
			}
			// Moving handler
			moveControls.MouseLeftButtonDown +=OnMoveControlsMouseLeftButtonDown;
			// Rotation
			var rotateControls=GetTemplateChild("PART_RotateControls") as Panel;
			if(rotateControls==null)
			{
				throw(new NullReferenceException("Could not find templated part: PART_RotateControls."));
			}
			if (Kind==TransformKind.Image)
			{
				rotateControls.MouseLeftButtonDown +=OnRotateControlsMouseLeftButtonDown;
			}
			else
			{
				rotateControls.Visibility=Visibility.Collapsed;
			}

			// Sizing
			var sizingControls=GetTemplateChild("PART_SizingControls") as Panel;
			if(sizingControls==null)
			{
				throw(new NullReferenceException("Could not find templated part: PART_SizingControls."));
			}
			// dont want stroke shapesize to be changed
			if(Kind==TransformKind.SingleShape
				||(Kind==TransformKind.SingleShapeInternal)
				||Kind==TransformKind.DataGrid
				||Kind==TransformKind.Image
				)
			{
				sizingControls.Visibility=Visibility.Collapsed;
			}
			else
			{
				sizingControls.MouseLeftButtonDown +=OnSizingControlsMouseLeftButtonDown;
			}
			var scaleControls=GetTemplateChild("PART_ScaleControls") as Panel;
			if(scaleControls==null)
			{
				throw(new NullReferenceException("Could not find templated part: PART_ScaleControls."));
			}

			// Scaling
			if((Kind==TransformKind.SingleShape)
				||(Kind==TransformKind.SingleShapeInternal))
			{
				if (OutlinesOrderingPanel.IsTrueScaling)
				{
					scaleControls.Visibility=Visibility.Collapsed;
				}
				else
				{
					scaleControls.MouseLeftButtonDown +=OnScaleControlsMouseLeftButtonDown;
				}

			}
			else
			{
				scaleControls.MouseLeftButtonDown +=OnScaleControlsMouseLeftButtonDown;
			}

			controlContainer=GetTemplateChild("PART_ControlContainer") as Panel;
			if(controlContainer==null)
			{
				throw(new NullReferenceException("Could not find templated part: PART_ControlContainer."));
			}
			base.OnApplyTemplate();
		}

		#endregion -------------------- event handler --------------------

		/// <summary>
		/// Measures how far the pointer lies from the centre, in units of half the width and half
		/// the height. With a 200x100 control, X=Y=0 and the pointer at (200,50): px=1, py=0, and
		/// the result is 1-0.2=0.8. The centre itself gives -0.2.
		/// </summary>
		private double GetScale(Point currentPosition)
		{
			var c_hW=ActualWidth/2;
			var c_hH=ActualHeight/2;
			var px=((currentPosition.X-(X+c_hW))/(c_hW));
			var py=((currentPosition.Y-(Y+c_hH))/(c_hH));
			var dl=Math.Sqrt(Math.Pow(px,2)+Math.Pow(py,2));
			return dl-0.2;
		}
		/// <summary>
		/// Measures the angle swept between the previous point and the current point around (X,Y),
		/// then multiplies by 57.2957 (180/π) to get degrees. For example, previous (10,0) and
		/// current (0,10) with X=Y=0 give about 90.
		/// </summary>
		private double GetDeltaRotation(Point currentPosition)
		{
			if(!previousPosition.HasValue)
			{
				previousPosition=new Point(X,Y);
			}
			var pp=new Point(previousPosition.Value.X-X,previousPosition.Value.Y-Y);
			currentPosition.X-=X;
			currentPosition.Y-=Y;
			var angle2=Math.Atan2(pp.Y,pp.X);
			var angle1=Math.Atan2(currentPosition.Y, currentPosition.X);
			return((angle1-angle2)*57.2957);
		}

		private void Rotate(double deltaAngle)
		{
			Rotation+=deltaAngle;
		}
		private void Move(double deltaX, double deltaY)
		{
			X+=deltaX;
			Y+=deltaY;
		}
		private void ScaleXY(double newScale)
		{
			Scale=newScale;
		}

		/// <summary>
		/// Does nothing unless a handle press has set a mode. Opacity drops to 0.3 during the drag
		/// and returns to 1 on release. previousPosition is reset after every case, so each event
		/// applies only the change since the last one.
		/// </summary>
		private void OnControlMouseMove(object sender, MouseEventArgs e)
		{
			if(iteractionMode!=TransformMode.None)
			{
				controlContainer.Opacity=.3; // deactivate Shape
				var p=e.GetPosition(this);
				switch(iteractionMode)
				{
						case TransformMode.Moving:
							if(!previousPosition.HasValue)
							{
								previousPosition=p;
							}
							Move(p.X-previousPosition.Value.X, p.Y-previousPosition.Value.Y);
							break;
						case TransformMode.Sizing:
							if(!previousPosition.HasValue)
							{
								previousPosition=p;
							}
							else
							{
								// The width follows the horizontal pointer change and is applied
								// only if it stays above 20. Width 100 with a move of -85 would
								// give 15, so it is skipped. If Width is NaN (not set), the
								// comparison is false and nothing changes.
								var density=p.X-previousPosition.Value.X;
								if((((FrameworkElement)Content).Width+density)>20)
								{
									((FrameworkElement)Content).Width+=density;
								}
							}
							break;
						case TransformMode.SizingLeft:
							if(!previousPosition.HasValue)
							{
								previousPosition=p;
							}
							else
							{
								// The width shrinks by the pointer change while X shifts by the
								// same amount, so the right edge stays in place as the left handle
								// is dragged.
								var density=p.X-previousPosition.Value.X;
								if((((FrameworkElement)Content).Width-density)>20)
								{
									((FrameworkElement)Content).Width-=density;
								}
								Move(density,0);
							}
							break;
						case TransformMode.Rotating:
							var dr=GetDeltaRotation(p);
							Rotate(dr);
							break;
						// Scale values of 0.4 or less are ignored, which keeps the content from
						// shrinking below that factor.
						case TransformMode.Scaling:
							var dl=GetScale(p);
						if(dl>0.4)
						{
							ScaleXY(dl);
						}
							break;
				}
				previousPosition=p;
			}
		}

		/// <summary>
		/// Setting previousPosition at the press makes the first move measure from the press point,
		/// not from a stale point.
		/// </summary>
		private void OnRotateControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			previousPosition=e.GetPosition(this);
			CaptureMouse();
			iteractionMode=TransformMode.Rotating;
		}
		private void OnSizingControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Determine if left handle or right handle is moved
			previousPosition=e.GetPosition(this);
			// A press within 30 px of the control's left edge resizes from the left; anywhere else
			// resizes from the right.
			iteractionMode=(previousPosition.Value.X<30)
			               	? TransformMode.SizingLeft
			               	: TransformMode.Sizing;
			CaptureMouse();
		}
		private void OnScaleControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			previousPosition=e.GetPosition(this);
			CaptureMouse();
			iteractionMode=TransformMode.Scaling;
		}
		private void OnMoveControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			previousPosition=e.GetPosition(this);
			CaptureMouse();
			iteractionMode=TransformMode.Moving;
		}
		/// <summary>
		/// Runs on any left button release. Without a drag the mode is None, so no event is raised,
		/// but opacity is restored and mouse capture is released.
		/// </summary>
		private void OnControlMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			controlContainer.Opacity=1.0; // activate Shape
			switch(iteractionMode)
			{
				case TransformMode.Scaling:
					Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(TransformMode.Scaling,Scale,double.NaN));
					break;
				case TransformMode.Rotating:
					Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(TransformMode.Rotating,Rotation,double.NaN));
					break;
				// Folds the drag offset into the Canvas position. An unset Canvas.Left is NaN and
				// counts as 0, so Left NaN with X=15 becomes Left 15, X 0. double.Equals treats
				// NaN as equal to NaN, unlike ==.
				case TransformMode.Moving:
					// Move
					if(!X.Equals(0))
					{
						var x=Canvas.GetLeft(this);
						if(x.Equals(double.NaN))
						{
							x=0;
						}
						x+=X;
						Canvas.SetLeft(this,x);
						X=0;
					}
					if(!Y.Equals(0))
					{
						var y=Canvas.GetTop(this);
						if(y.Equals(double.NaN))
						{
							y=0;
						}
						y+=Y;
						Canvas.SetTop(this,y);
						Y=0;
					}
					if(Changed!=null)
					{
						var l=Canvas.GetLeft(this);
						var t=Canvas.GetTop(this);
						Changed(this,new EventArgs<TransformMode,double,double>(TransformMode.Moving, l, t));
					}
					break;
				case TransformMode.Sizing:
					Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(iteractionMode, ((FrameworkElement)Content).Width, Double.NaN));
					break;
				// Only the horizontal offset is folded, because left-edge sizing never changes Y.
				case TransformMode.SizingLeft:
					// Move
					if(!X.Equals(0))
					{
						var x=Canvas.GetLeft(this);
						if(x.Equals(double.NaN))
						{
							x=0;
						}
						x+=X;
						Canvas.SetLeft(this,x);
						X=0;
					}
					if(Changed!=null)
					{
						var l=Canvas.GetLeft(this);
						Changed(this,new EventArgs<TransformMode,double,double>(iteractionMode, ((FrameworkElement)Content).Width,l));
					}
					break;
			}
			iteractionMode=TransformMode.None;
			Mouse.Capture(null);
		}

		/// <summary>
		/// The wait loop checks for cancellation every 100 ms. Collapsing goes through the
		/// Dispatcher because the task runs off the UI thread and may not touch the element
		/// directly.
		/// </summary>
		private void OnControlMouseLeave(object sender, MouseEventArgs e)
		{
			if(taskCounter<MAX_TASK_COUNTER)
			{
				cancelSource=new CancellationTokenSource();
				Task.Factory.StartNew(()=>
				                      	{
				                      		try
				                      		{
				                      			isTaskRunning=true;
				                      			Interlocked.Increment(ref taskCounter);
				                      			for(var i=0; i<4; i++)
				                      			{
				                      				Task.Delay(ANIMATION_DELAY).Wait();
				                      				if(cancelSource.IsCancellationRequested)
				                      				{
				                      					return;
				                      				}
				                      			}
				                      			if(!cancelSource.IsCancellationRequested)
				                      			{
				                      				controlContainer.Dispatcher.Invoke(new Action(()=>
				                      				                                                   	{
				                      				                                                   			controlContainer.Visibility=Visibility.Collapsed;
				                      				                                                   			// Raise Event
				                      				                                                   			VisibilityChanged?.Invoke(this,new EventArgs<bool>(false));
				                      				                                                   	}));
				                      			}
				                      		}
				                      		catch(OperationCanceledException)
				                      		{
				                      		}
				                      		finally
				                      		{
				                      			isTaskRunning=false;
				                      			Interlocked.Decrement(ref taskCounter);
				                      		}
				                      	},cancelSource.Token);
			}
			else
			{
				// With too many hide tasks counted, the container hides at once with no delay.
				controlContainer.Visibility=Visibility.Collapsed;
				VisibilityChanged?.Invoke(this,new EventArgs<bool>(false));
			}
		}

		/// <summary>
		/// Has no effect outside edit mode. Cancels any pending hide, so moving quickly back over
		/// the control keeps the handles visible.
		/// </summary>
		private void OnControlMouseEnter(object sender, MouseEventArgs e)
		{

			if(!OutlinesOrderingPanel.IsEditMode)
			{
				return;
			}
			if(isTaskRunning)
			{
				cancelSource.Cancel();
			}
			if(this.Kind==TransformKind.SingleShape)
			{
				// Hier kann es zu Problemen kommen, wenn mal etwas anderes als ein GraphicOutLine drauf ist
				var children=((Panel)this.Content).Children.Count;
				if((children==1))
				{
					return;
				}
			}
			controlContainer.Visibility=Visibility.Visible;
			if(!(Kind==TransformKind.SingleShapeInternal && Id==Guid.Empty))
			{
				PrintViewModelViewBase.ActiveTransformInteraction=this;
			}
			// Parent must be a Panel. Text interactions get z-index 2, and the hovered canvas gets
			// 1 over other canvases at 0, so text always stays on top.
			foreach(var interaction in ((Panel)Parent).Children.OfType<TransformInteraction>())
			{
				if(interaction.Content is TextBlock)
				{
					System.Windows.Controls.Panel.SetZIndex(interaction, 2);
				}
				else if (interaction.Content is Canvas)
				{
					System.Windows.Controls.Panel.SetZIndex(interaction,Equals(interaction,this)?1:0);
				}
			}
			VisibilityChanged?.Invoke(this,new EventArgs<bool>(true));

		}

		/// <summary>
		/// Builds a new menu on every right click and attaches it to the handle container rather
		/// than to this control.
		/// </summary>
		private void OnControlMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			var contextMenu=new ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu();
			var submenu=new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu();
			contextMenu.Items.Add(submenu);
			// The rotation entries set an absolute angle, not a delta, and report it through
			// Changed just like a rotation drag.
			if(Kind!=TransformKind.SingleShape)
			{
				var popupButton=new PopupButton();
				popupButton.Label=TranslationManager.Translation["Printing_ContextMenuRotation"].ToString();
				var popupMenu=new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu();
				var zero=new Button();
				zero.Label="0°";
				zero.Click+=(o, args)=>
				            	{
				            		Rotation=0;
				            		if(Changed!=null)
				            		{
				            			Changed(this,new EventArgs<TransformMode,double,double>(
				            				TransformMode.Rotating, Rotation, Double.NaN));
				            		}
				            	};
				popupMenu.Items.Add(zero);
				var ninety=new Button();
				ninety.Label="90°";
				ninety.Click+=(o, args)=>
				              	{
				              		Rotation=90;
				              		Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(TransformMode.Rotating, Rotation, Double.NaN));
				              	};
				popupMenu.Items.Add(ninety);
				var oneEighty=new Button();
				oneEighty.Label="180°";
				oneEighty.Click+=(o, args)=>
				                 	{
				                 		Rotation=180;
				                 		Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(TransformMode.Rotating, Rotation, Double.NaN));
				                 	};
				popupMenu.Items.Add(oneEighty);
				var twoSeventy=new Button();
				twoSeventy.Label="270°";
				twoSeventy.Click+=(o, args)=>
				                  	{
				                  		Rotation=270;
				                  		Changed?.Invoke(this,new EventArgs<TransformMode,double,double>(TransformMode.Rotating, Rotation, Double.NaN));
				                  	};
				popupMenu.Items.Add(twoSeventy);
				popupButton.PopupContent=popupMenu;
				submenu.Items.Add(popupButton);
			}

			// Delete is offered only for a non-empty Id, and only for kinds other than SingleShape
			// unless the mode is Order. DataContext must be a PrintViewModelViewBase.
			if((Kind!=TransformKind.SingleShape)||printMode==PrintMode.Order)
			{
				if(Id!=Guid.Empty)
				{
					submenu.Items.Add(new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
					submenu.Items.Add(new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button(((PrintViewModelViewBase)DataContext).DeleteCommand));
				}
			}
			// The submenu holds items only when the rotation or delete branch ran. Otherwise no
			// menu is attached and the click keeps routing.
			if(submenu.Items.Count>0)
			{
				// Es ist Ein Element im ContextMenu
				controlContainer.ContextMenu=
				contextMenu;
				e.Handled=true;
			}
		}
	}
}
