/*
 * Models a text drawing tool that holds text, font, alignment, size, rotation and stitch-density
 * options, and turns them into a pattern element. Most options have setters that ignore unchanged
 * values and otherwise raise binding and drawing-kind notifications. Two graspers span the text
 * box. The desired-size setters move the second grasper relative to the first, and fewer than two
 * graspers means preview mode. In preview mode the element comes from the preview cloud of points;
 * with both graspers placed it comes from a hit-point matrix of the box normalized to the origin,
 * and it is stored in PreviewPatternElement. Global status events rebuild that element only while
 * this drawing is the active one, and Dispose releases the preview resources and unhooks those
 * events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using Phx;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Native.Drawing
{
	public partial class Drawing2Text : Drawing2, IDrawing2Text
	{
		#region Default values
		
		/// <summary>
		/// Defaults read by the constructor and by ResetOptions. Default_DesiredWidth and
		/// Default_DesiredHeight also seed the four result sizes, so a new instance reports 0 by 0
		/// until something sets them.
		/// </summary>
		private System.Windows.TextAlignment Default_HorizontalTextAlignment = System.Windows.TextAlignment.Center;
		private StartpointType Default_StartOn = StartpointType.Corner;
		private string Default_Text = "my text";
		private bool Default_IsDoublingWidth = false;
		private bool Default_IsKeepAspectRatio = true;
		private Phx.Components.Data.Dimension<int> Default_Offset = new Phx.Components.Data.Dimension<int>( 0, 0 );
		/// <summary>
		/// Used only by ResetOptions. The constructor builds its font specification from the
		/// literal family name instead, so changing this default alters reset behaviour but not the
		/// initial font.
		/// </summary>
		private string Default_TextFontFamily = "Arial";
		private double Default_FontSize = 12;
		private bool Default_UseDesiredWidth = false;
		private bool Default_UseDesiredHeight = false;
		private ushort Default_DesiredWidth = 0;
		private ushort Default_DesiredHeight = 0;
		private double Default_ScaleFactorY = 1.0;
		private int Default_Angle = 0;
		#endregion 
		
		#region protected Context Graphics Members
		
		/// <summary>
		/// Font specification shared with TextFontFamily, whose getter and setter go through its
		/// Font. Its OnNotifyChange event is wired in the constructor.
		/// </summary>
		private FontSpecification fontSpecificationProp;
		/// <summary>
		/// Typeface built from the specification's font at construction and in ResetOptions. The
		/// TextFontFamily setter does not rebuild it.
		/// </summary>
		private System.Windows.Media.Typeface fontTypeFace;
		#endregion 
		
		#region Protected & Private Members

		private System.Windows.TextAlignment horizontalTextAlignment;
		private StartpointType startOn;
		private string text;
		private bool isDoublingWidth;
		private bool isKeepAspectRatio;
		private Phx.Components.Data.Dimension<int> offset;
		
		private double fontSize;
		
		private bool useDesiredWidth;
		private bool useDesiredHeight;
		private ushort desiredWidth;
		private ushort desiredHeight;
		
		/// <summary>
		/// Sizes reported back for the rendered text. SetResultWidthAndHeightInternal writes only
		/// the rotated pair; the pair without rotation changes only through its public setters.
		/// </summary>
		private ushort resultWidth;
		private ushort resultHeight;
		
		private ushort resultWidthWithoutRotation;
		private ushort resultHeightWithoutRotation;
		
		private double scaleFactorY;
		
		private int angle;
		
		/// <summary>
		/// Stitch density switch and the table item it refers to; both only notify when their value
		/// actually changes.
		/// </summary>
		private bool isConsiderStitchDensity;
		private Phx.Components.Data.PatternData.Tables.ITableItemRefStitchDensity stitchDensityItem;
		
		private int isDebugMode;
		private int renderMode;
		
		/// <summary>
		/// Preview state. The preview cloud feeds UpdatesPreviewPatternElement in preview mode, and
		/// the echo business object turns hit points into a pattern element. All three are disposed
		/// and nulled by FinalizerSerializedObject.
		/// </summary>
		private CloudOfPointsInformation cloudOfPointsPreview;
		private CloudOfPointsInformation cloudOfPointsPreviewWithoutRotation;
		private IRasterImageEchoBusinessNdArea rasterImageEchoBusinessPreview;
		
		/// <summary>
		/// Last element built by UpdatesPreviewPatternElement. CreatePatternElement hands it back
		/// unchanged while in preview mode.
		/// </summary>
		private IPatternElementData previewPatternElement;

		/// <summary>
		/// Resolved once at construction. Its three events are subscribed in the constructor and
		/// unsubscribed in FinalizerSerializedObject.
		/// </summary>
		private Phx.Components.Business.IGlobalStatus globalStatus;
		#endregion 

		#region Constructors

		/// <summary>
		/// Copies the defaults into the fields, resolves the preview echo and global status from
		/// the dependency injection factory, then builds the font objects and subscribes events. If
		/// any step inside the try throws, the base is disposed before the exception is rethrown,
		/// so base resources are released for the half-built instance.
		/// </summary>
		public Drawing2Text() :
			base( DrawingToolKind.Text )
		{
			// Init of members
			// 
			horizontalTextAlignment = Default_HorizontalTextAlignment;
			startOn = Default_StartOn;
			text = Default_Text;
			isDoublingWidth = Default_IsDoublingWidth;
			isKeepAspectRatio = Default_IsKeepAspectRatio;;
			offset = Default_Offset;
			fontSize = Default_FontSize;
			useDesiredWidth = Default_UseDesiredWidth;
			useDesiredHeight = Default_UseDesiredHeight;
			desiredWidth = Default_DesiredWidth;
			desiredHeight = Default_DesiredHeight;
			resultWidth = Default_DesiredWidth;
			resultHeight = Default_DesiredHeight;
			resultWidthWithoutRotation = Default_DesiredWidth;
			resultHeightWithoutRotation = Default_DesiredHeight;
			scaleFactorY = Default_ScaleFactorY;
			angle = Default_Angle;
			
			isDebugMode = 0;
			renderMode = 0;
			
			cloudOfPointsPreview = new CloudOfPointsInformation();
			cloudOfPointsPreviewWithoutRotation = new CloudOfPointsInformation();
			
			// PreviewingOfPatternElement
			rasterImageEchoBusinessPreview = Phx.DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>();
			
			globalStatus = Phx.DependencyInjectionFactory.GetInstance<IGlobalStatus>();
			
			// style init

			try
			{
				// Context
				// 
				fontSpecificationProp = new FontSpecification( new System.Windows.Media.FontFamily( "Arial" ) );
				// Forwards changes made inside the specification, as opposed to replacing it, as
				// the same two notifications the FontSpecificationProp setter raises.
				FontSpecificationProp.OnNotifyChange += new NotifyDrawingText( FontSpecification_OnNotifyChange );
				
				fontTypeFace = new System.Windows.Media.Typeface( FontSpecificationProp.Font
				                                                  , System.Windows.FontStyles.Normal
				                                                  , System.Windows.FontWeights.Normal
				                                                  , System.Windows.FontStretches.Normal );
				
				// now, register event handlers after all protected and private members were initialized!
				globalStatus.DrawingAttributes.Changed += this.GlobalStatus_DrawingAttributesChanged;
				globalStatus.DrawingAttributeInsertMode.Changed += this.GlobalStatus_DrawingAttributeInsertModeChanged;
				globalStatus.CurrentDrawingNdAreaViewModelChanged += this.GlobalStatus_CurrentDrawingChanged;
			}
			catch
			{
				base.Dispose( true );
				throw;
			}
		}
		
		/// <summary>
		/// Each disposable is copied to a local, disposed, and its field nulled, so a second call
		/// skips the ones already released. Removing the handlers means globalStatus no longer
		/// holds delegates pointing at this instance.
		/// </summary>
		private void FinalizerSerializedObject()
		{
			// disconnect all other pointers and stuff
			CloudOfPointsInformation temp_cloudOfPointsPreview = cloudOfPointsPreview;
			if( temp_cloudOfPointsPreview != null )
			{
				temp_cloudOfPointsPreview.Dispose();
				cloudOfPointsPreview = null;
			}
			
			CloudOfPointsInformation temp_cloudOfPointsPreviewWithoutRotation = cloudOfPointsPreviewWithoutRotation;
			if( temp_cloudOfPointsPreviewWithoutRotation != null )
			{
				temp_cloudOfPointsPreviewWithoutRotation.Dispose();
				cloudOfPointsPreviewWithoutRotation = null;
			}
			
			IRasterImageEchoBusinessNdArea temp_rasterImageEchoBusinessPreview = rasterImageEchoBusinessPreview;
			if( temp_rasterImageEchoBusinessPreview != null )
			{
				( (IDisposable)temp_rasterImageEchoBusinessPreview ).Dispose();
				rasterImageEchoBusinessPreview = null;
			}
			
			// here we overwrite base an undo the registered global status event handlers
			globalStatus.DrawingAttributes.Changed -= this.GlobalStatus_DrawingAttributesChanged;
			globalStatus.DrawingAttributeInsertMode.Changed -= this.GlobalStatus_DrawingAttributeInsertModeChanged;
			globalStatus.CurrentDrawingNdAreaViewModelChanged -= this.GlobalStatus_CurrentDrawingChanged;
		}
		#endregion 

		#region Public Properties

		public virtual FontSpecification FontSpecificationProp
		{
			get
			{
				return this.fontSpecificationProp;
			}
			set
			{
				// This setter and most below follow one pattern: an equal value is ignored;
				// otherwise the field is stored and both the binding notification and the
				// drawing-kind notification are raised.
				if( this.fontSpecificationProp != value )
				{
					this.fontSpecificationProp = value;
					OnPropertyChanged( "FontSpecificationProp" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_FontSpecification );
				}
			}
		}

		public virtual System.Windows.Media.Typeface FontTypeFace
		{
			get
			{
				return this.fontTypeFace;
			}
			set
			{
				if( this.fontTypeFace != value )
				{
					this.fontTypeFace = value;
					OnPropertyChanged( "FontTypeFace" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_FontTypeFace );
				}
			}
		}

		public virtual double FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				if( this.fontSize != value )
				{
					this.fontSize = value;
					OnPropertyChanged( "FontSize" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_FontSize );
				}
			}
		}

		public virtual System.Windows.TextAlignment HorizontalTextAlignment
		{
			get
			{
				return this.horizontalTextAlignment;
			}
			set
			{
				if( this.horizontalTextAlignment != value )
				{
					this.horizontalTextAlignment = value;
					OnPropertyChanged( "HorizontalTextAlignment" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_HorizontalTextAlignment );
				}
			}
		}

		public virtual StartpointType StartOn
		{
			get
			{
				return this.startOn;
			}
			set
			{
				if( this.startOn != value )
				{
					this.startOn = value;
					OnPropertyChanged( "StartOn" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_StartOn );
				}
			}
		}

		public virtual string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				if( this.text != value )
				{
					this.text = value;
					OnPropertyChanged( "Text" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_Text );
				}
			}
		}

		public virtual bool IsDoublingWidth
		{
			get
			{
				return this.isDoublingWidth;
			}
			set
			{
				if( this.isDoublingWidth != value )
				{
					this.isDoublingWidth = value;
					OnPropertyChanged( "IsDoublingWidth" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_IsDoublingWidth );
				}
			}
		}

		public virtual bool IsKeepAspectRatio
		{
			get
			{
				return this.isKeepAspectRatio;
			}
			set
			{
				if( this.isKeepAspectRatio != value )
				{
					this.isKeepAspectRatio = value;
					OnPropertyChanged( "IsKeepAspectRatio" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_IsKeepAspectRatio );
				}
			}
		}

		public virtual Phx.Components.Data.Dimension<int> Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				if( this.offset != value )
				{
					this.offset = value;
					OnPropertyChanged( "Offset" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_Offset );
				}
			}
		}

		public virtual string TextFontFamily
		{
			get
			{
				// No own field: the family lives in the shared font specification, and the getter
				// returns its string form.
				return FontSpecificationProp.Font.ToString();
			}
			set
			{
				// Replaces only the specification's font; FontTypeFace keeps the typeface built
				// from the previous family.
				FontSpecificationProp.Font = new System.Windows.Media.FontFamily( value );
			}
		}

		public virtual bool UseDesiredWidth
		{
			get
			{
				return this.useDesiredWidth;
			}
			set
			{
				if( this.useDesiredWidth != value )
				{
					this.useDesiredWidth = value;
					OnPropertyChanged( "UseDesiredWidth" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_UseDesiredWidth );
				}
			}
		}

		public virtual bool UseDesiredHeight
		{
			get
			{
				return this.useDesiredHeight;
			}
			set
			{
				if( this.useDesiredHeight != value )
				{
					this.useDesiredHeight = value;
					OnPropertyChanged( "UseDesiredHeight" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_UseDesiredHeight );
				}
			}
		}

		public virtual ushort DesiredWidth
		{
			get
			{
				return this.desiredWidth;
			}
			set
			{
				if( this.desiredWidth != value )
				{
					// Opens an init bracket only if none is active yet, so a caller such as
					// ResetOptions that already called BeginInit keeps control of when EndInit
					// runs.
					bool wasInitModeActive = isInitModeActive;
					if( !wasInitModeActive )
					{
						BeginInit();
					}

					// Clamps to at least 1, so setting 0 stores 1.
					this.desiredWidth = Math.Max( (ushort)1, value );
					// if you want to change something, don't forget to look also at Offset stuff!!!
					OnPropertyChanged( "DesiredWidth" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_DesiredWidth );

					// With both graspers present, the second grasper moves to the first plus size
					// minus one. For example, width 10 and height 5 put it at (x+9, y+4). A
					// desired height still at its default 0 gives Math.Max(0, -1) = 0.
					if( graspers.Count > 1 )
					{
						UpdateSecondGrasperPosition( Math.Max( 0, this.desiredWidth - 1 ), Math.Max( 0, this.desiredHeight - 1 ) );
					}

					if( !wasInitModeActive )
					{
						EndInit();
					}
				}
			}
		}

		public virtual ushort DesiredHeight
		{
			get
			{
				return this.desiredHeight;
			}
			set
			{
				if( this.desiredHeight != value )
				{
					bool wasInitModeActive = isInitModeActive;
					if( !wasInitModeActive )
					{
						BeginInit();
					}

					// Same clamp and grasper update as DesiredWidth. Both setters pass both
					// dimensions, so the box matches the current pair whichever one changed.
					this.desiredHeight = Math.Max( (ushort)1, value );
					// if you want to change something, don't forget to look also at Offset stuff!!!
					OnPropertyChanged( "DesiredHeight" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_DesiredHeight );

					if( graspers.Count > 1 )
					{
						UpdateSecondGrasperPosition( Math.Max( 0, this.desiredWidth - 1 ), Math.Max( 0, this.desiredHeight - 1 ) );
					}

					if( !wasInitModeActive )
					{
						EndInit();
					}
				}
			}
		}

		/// <summary>
		/// The four result setters raise only the drawing-kind notification, not OnPropertyChanged.
		/// </summary>
		public virtual ushort ResultWidth
		{
			get
			{
				return this.resultWidth;
			}
			set
			{
				if( this.resultWidth != value )
				{
					this.resultWidth = value;
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultWidth );
				}
			}
		}

		public virtual ushort ResultHeight
		{
			get
			{
				return this.resultHeight;
			}
			set
			{
				if( this.resultHeight != value )
				{
					this.resultHeight = value;
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultHeight );
				}
			}
		}

		public virtual ushort ResultWidthWithoutRotation
		{
			get
			{
				return this.resultWidthWithoutRotation;
			}
			set
			{
				if( this.resultWidthWithoutRotation != value )
				{
					this.resultWidthWithoutRotation = value;
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultWidthWithoutRotation );
				}
			}
		}

		public virtual ushort ResultHeightWithoutRotation
		{
			get
			{
				return this.resultHeightWithoutRotation;
			}
			set
			{
				if( this.resultHeightWithoutRotation != value )
				{
					this.resultHeightWithoutRotation = value;
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultHeightWithoutRotation );
				}
			}
		}

		/// <summary>
		/// Raises only OnPropertyChanged; no drawing-kind notification is fired for this value.
		/// </summary>
		public virtual double ScaleFactorY
		{
			get
			{
				return this.scaleFactorY;
			}
			set
			{
				if( this.scaleFactorY != value )
				{
					this.scaleFactorY = value;
					OnPropertyChanged( "ScaleFactorY" );
				}
			}
		}

		public virtual int Angle
		{
			get
			{
				return this.angle;
			}
			set
			{
				if( this.angle != value )
				{
					// Negative angles get 360 added before the modulo, so -90 becomes 270 and 450
					// becomes 90. The equality check compares the raw value: setting 360 while the
					// angle is 0 stores 0 again and still raises both notifications.
					if( value < 0 )
					{
						value = value + 360;
					}

					this.angle = value % 360;
					OnPropertyChanged( "Angle" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_Angle );
				}
			}
		}

		public virtual bool IsConsiderStitchDensity
		{
			get
			{
				return this.isConsiderStitchDensity;
			}
			set
			{
				if( this.isConsiderStitchDensity != value )
				{
					this.isConsiderStitchDensity = value;
					OnPropertyChanged( "IsConsiderStitchDensity" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_IsConsiderStitchDensity );
				}
			}
		}

		public virtual Phx.Components.Data.PatternData.Tables.ITableItemRefStitchDensity StitchDensityItem
		{
			get
			{
				return this.stitchDensityItem;
			}
			set
			{
				if( this.stitchDensityItem != value )
				{
					this.stitchDensityItem = value;
					OnPropertyChanged( "StitchDensityItem" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_StitchDensityItem );
				}
			}
		}

		/// <summary>
		/// True until the second grasper exists. CreatePatternElement and
		/// UpdatesPreviewPatternElement branch on this.
		/// </summary>
		public virtual bool IsPreviewMode
		{
			get
			{
				return graspers.Count < 2;
			}
		}

		public virtual int IsDebugMode
		{
			get
			{
				return this.isDebugMode;
			}
			set
			{
				// Stored without any notification.
				if( this.isDebugMode != value )
				{
					this.isDebugMode = value;
				}
			}
		}

		public virtual int RenderMode
		{
			get
			{
				return this.renderMode;
			}
			set
			{
				if( this.renderMode != value )
				{
					this.renderMode = value;
					OnPropertyChanged( "RenderMode" );
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_RenderMode );
				}
			}
		}

		/// <summary>
		/// Raises only the drawing-kind notification; UpdatesPreviewPatternElement is the setter's
		/// caller here.
		/// </summary>
		public virtual IPatternElementData PreviewPatternElement
		{
			get
			{
				return this.previewPatternElement;
			}
			set
			{
				if( this.previewPatternElement != value )
				{
					this.previewPatternElement = value;
					FireDrawingPropertyChanged( Drawing2PropertyKind.Text_PreviewPatternElement );
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Restores layout and font options inside one init bracket. Text, the desired sizes,
		/// ScaleFactorY, RenderMode, IsDebugMode and the stitch density settings keep their current
		/// values.
		/// </summary>
		public override void ResetOptions()
		{
			BeginInit();
			HorizontalTextAlignment = Default_HorizontalTextAlignment;
			Offset = Default_Offset;
			StartOn = Default_StartOn;
			IsDoublingWidth = Default_IsDoublingWidth;
			IsKeepAspectRatio = Default_IsKeepAspectRatio;
			TextFontFamily = Default_TextFontFamily;
			// Rebuilt right after TextFontFamily, because the typeface was made from the previous
			// font and the family setter does not touch it.
			FontTypeFace = new System.Windows.Media.Typeface( FontSpecificationProp.Font
			                                                  , System.Windows.FontStyles.Normal
			                                                  , System.Windows.FontWeights.Normal
			                                                  , System.Windows.FontStretches.Normal );
			UseDesiredWidth = Default_UseDesiredWidth;
			UseDesiredHeight = Default_UseDesiredHeight;
			Angle = Default_Angle;
			FontSize = Default_FontSize;
			EndInit();
		}

		/// <summary>
		/// In preview mode, returns the stored element without rebuilding. Otherwise it copies this
		/// drawing into a wrapper whose graspers start at the origin, builds a hit-point matrix
		/// from it using the current Offset, and renders that through the preview echo. For
		/// example, graspers (10,20) and (4,30) become (0,0) and (6,10).
		/// </summary>
		public virtual unsafe IPatternElementData CreatePatternElement()
		{
			if( this.IsPreviewMode == true )
			{
				return this.PreviewPatternElement;
			}

			// Temporary cloud owned by this call; it is disposed as soon as the pattern element
			// has been created from it.
			CloudOfPointsInformation cloudOfPoints = new CloudOfPointsInformation();

			// the drawing is normalized to start at the origin
			Drawing2Wrapper drawingWrapper = new Drawing2Wrapper();
			drawingWrapper.Init( this );

			List<Phx.Components.Data.Position<int>> normalizedGraspers = new List<Phx.Components.Data.Position<int>>();
			normalizedGraspers.Add( new Phx.Components.Data.Position<int>( 0, 0 ) );
			// Absolute differences make the size independent of which corner each grasper sits on.
			// graspers[1] exists here because preview mode was ruled out above.
			int width = Math.Abs( graspers[0].X - graspers[1].X );
			int height = Math.Abs( graspers[0].Y - graspers[1].Y );
			normalizedGraspers.Add( new Phx.Components.Data.Position<int>( width, height ) );
			drawingWrapper.SetGrasperPure( normalizedGraspers );

			cloudOfPoints.HitPoints = Drawing2Helper.CreateHitPointMatrix( drawingWrapper, this.ade, this.Offset, false );

			IPatternElementData patternElement = this.CreatePreviewPatternElement( cloudOfPoints );
			cloudOfPoints.Dispose();
			return patternElement;
		}
		#endregion

		#region Protected & private Methods

		/// <summary>
		/// The pattern element that the drawing engine renders from the hit points of the cloud
		/// through the preview echo; null when it renders none.
		/// </summary>
		protected IPatternElementData CreatePreviewPatternElement( CloudOfPointsInformation cloudOfPointsForElement )
		{
			// The same preview echo instance renders both preview-mode elements and full elements.
			return Drawing2Helper.CreatePatternElement( cloudOfPointsForElement, this.rasterImageEchoBusinessPreview );
		}

		/// <summary>
		/// Refreshes PreviewPatternElement. With fewer than two graspers it uses the maintained
		/// preview cloud; otherwise it runs a full CreatePatternElement pass.
		/// </summary>
		protected void UpdatesPreviewPatternElement()
		{
			if( this.IsPreviewMode == true )
			{
				this.PreviewPatternElement = this.CreatePreviewPatternElement( this.cloudOfPointsPreview );
				return;
			}

			this.PreviewPatternElement = this.CreatePatternElement();
		}
		
		#region Text specific stuff
		protected void FontSpecification_OnNotifyChange()
		{
			OnPropertyChanged( "FontSpecificationProp" );
			FireDrawingPropertyChanged( Drawing2PropertyKind.Text_FontSpecification );
		}
		#endregion
		
		/// <summary>
		/// Puts the second grasper at the given distance from the first one.
		/// </summary>
		protected void UpdateSecondGrasperPosition( int distanceX, int distanceY )
		{
			// Reads the first grasper, adds the distances and moves grasper 1 there through
			// MoveGrasper. It needs at least two graspers, which both setters that call it check
			// first.
			Phx.Components.Data.Position<int> position = graspers[0];
			position.X += distanceX;
			position.Y += distanceY;
			MoveGrasper( 1, ref position );
		}

		#region Resultwidth & ResultHeight stuff
		/// <summary>
		/// Internal counterpart of the result setters. It takes ints and narrows them with a ushort
		/// cast that keeps the low 16 bits, so 70000 becomes 4464. It raises no OnPropertyChanged
		/// and fires one drawing notification per changed dimension.
		/// </summary>
		protected void SetResultWidthAndHeightInternal( int width, int height )
		{
			if( this.resultWidth != width )
			{
				this.resultWidth = (ushort)width;
				FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultWidth );
			}

			if( this.resultHeight != height )
			{
				this.resultHeight = (ushort)height;
				FireDrawingPropertyChanged( Drawing2PropertyKind.Text_ResultHeight );
			}
		}
		#endregion

		#region DesiredWidth & DesiredHeight stuff
		/// <summary>
		/// Unlike the public desired-size setters, this applies no minimum of 1, opens no init
		/// bracket, raises no OnPropertyChanged and leaves the graspers in place. Values are
		/// narrowed with a ushort cast.
		/// </summary>
		protected void SetDesiredWidthAndHeightInternal( int width, int height )
		{
			if( this.desiredWidth != width )
			{
				this.desiredWidth = (ushort)width;
				// if you want to change something, don't forget to look also at Offset stuff!!!
				FireDrawingPropertyChanged( Drawing2PropertyKind.Text_DesiredWidth );
			}

			if( this.desiredHeight != height )
			{
				this.desiredHeight = (ushort)height;
				// if you want to change something, don't forget to look also at Offset stuff!!!
				FireDrawingPropertyChanged( Drawing2PropertyKind.Text_DesiredHeight );
			}
		}
		#endregion

		
		
		#region GlobalStatusHander stuff
		protected void GlobalStatus_DrawingAttributesChanged( object sender, System.EventArgs<Phx.Components.Business.DrawingAttributeKind> e )
		{
			// All three global status handlers rebuild the preview element only when the active
			// drawing view model shows this instance, so inactive text drawings ignore these
			// events.
			if( globalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing == this )
			{
				this.UpdatesPreviewPatternElement();
			}
		}
		
		protected void GlobalStatus_DrawingAttributeInsertModeChanged( object sender, System.EventArgs<Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.GlobalStatusInsertMode> e )
		{
			if( globalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing == this )
			{
				this.UpdatesPreviewPatternElement();
			}
		}

		protected void GlobalStatus_CurrentDrawingChanged( object sender, System.EventArgs<Phx.Components.ViewModelFactory.Drawing.IDrawingNdAreaBaseViewModel> event_args )
		{
			if( globalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing == this )
			{
				this.UpdatesPreviewPatternElement();
			}
		}
		#endregion

		#region Interfaces for Drawing2 (abstract)
		/// <summary>
		/// Maximum Number of Graspers.
		/// </summary>
		public override int MaxGraspers
		{
			get
			{
				// Two graspers span the text box; CreatePatternElement reads exactly indices 0 and
				// 1.
				return 2;
			}
		}

		/// <summary>
		/// Info.
		/// </summary>
		public override bool HasFixedNumberOfGraspers
		{
			get
			{
				return true;
			}
		}
		#endregion


		protected override void Dispose( bool disposing )
		{
			// The disposing path runs the managed cleanup, then disposes the base in a finally, so
			// the base is disposed even if a preview resource or handler removal throws.
			if( disposing == true )
			{
				try
				{
					FinalizerSerializedObject();
				}
				finally
				{
					base.Dispose( true );
				}
				return;
			}

			try
			{
				// looks like that there is a use after free!
				// Here is a temporary workaround!
				// if TextDrawing is really unloaded, we do not need any POEs in previewmode!
				if( this.cloudOfPointsPreview != null )
				{
					( (IDisposable)this ).Dispose();
				}
			}
			finally
			{
				// The base finalization path runs whichever way the block above ends.
				base.Dispose( false );
			}
		}
		#endregion
	}
}
