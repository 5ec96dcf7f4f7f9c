using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips
{
  /// <summary>
  /// One row of a configurable tooltip. The configuration item's Category picks which update path
  /// runs (needle, drawing or control data), and its Type is cast to the enum of that category.
  /// Results go to DisplayString, DisplayData, IconResource, TableItemNodeViewModel and
  /// ContainerCollection. Most branches that find nothing set DisplayString to empty and leave
  /// DisplayData as it was, so an empty DisplayString is the signal that no value is shown.
  /// </summary>
  public class NeedleDataToolTipItemViewModel : BindingBase, ICleanup
  {
    // Parts of the ViewModel:
    //   Needle data
    //   Drawing data
    //   Control data

    #region Fields

    private INotifyPropertyChanged displayData;
    private string displayString;
    private string iconResource;
    private INotifyPropertyChanged tableItemNodeViewModel;
    private IList<NeedleDataToolTipContainer> containerCollection;
    private bool isVisible;

    #endregion

    #region .ctor

    public NeedleDataToolTipItemViewModel(NeedleDataToolTipViewModel parentViewModel, IToolTipConfigurationViewModel toolTipConfigurationViewModel,
                                          IToolTipConfigurationItemViewModel toolTipConfigurationItemViewModel)
    {
      ParentViewModel = parentViewModel;
      ToolTipConfigurationViewModel = toolTipConfigurationViewModel;
      ToolTipConfigurationItemViewModel = toolTipConfigurationItemViewModel;
    }

    #endregion

    #region  Properties

    // Accessing Underlying Controller instance
    public NeedleDataToolTipViewModel ParentViewModel { get; }

    [CanBeNull] // Only used for Parts-Designs
    public ISinglePatternDataViewModel SinglePatternDataViewModel => ParentViewModel.SinglePatternDataViewModel;

    public IList<NeedleDataToolTipContainer> ContainerCollection
    {
      get => containerCollection;
      set
      {
        containerCollection = value;
        OnAutoPropertyChanged();
      }
    }

    // Convenience Properties
    public MouseOverStateDataViewModel MouseOverStateDataViewModel => ParentViewModel.MouseOverStateDataViewModel;
    public IPatternProjectDataViewModel PatternProjectDataViewModel => MouseOverStateDataViewModel.PatternProjectDataViewModel;
    public Position<int> StateCoordinate => ParentViewModel.StateCoordinate.GetValueOrDefault();
    public IRowData CurrentRowData => ParentViewModel.CurrentRowData;

    /// <summary>
    /// The setters skip the notification when the value is unchanged. Because the updates rewrite
    /// the same values on every mouse move, this keeps the bindings quiet. ContainerCollection has
    /// no such check and always notifies.
    /// </summary>
    public INotifyPropertyChanged DisplayData
    {
      get => displayData;
      set
      {
        if (!Equals(DisplayData, value))
        {
          displayData = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public string DisplayString
    {
      get => displayString;
      set
      {
        if (DisplayString != value)
        {
          displayString = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsVisible
    {
      get => isVisible;
      set
      {
        if (IsVisible != value)
        {
          isVisible = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public string IconResource
    {
      get => iconResource;
      set
      {
        if (IconResource != value)
        {
          iconResource = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// In imperial mode, "mm" in the configured indicator text of length-type drawing items is
    /// replaced by the translated inch unit. The debug needle item always shows "D". The list of
    /// drawing types here lacks NeedleActualPositionFormatDimension, which ShortDisplayText does
    /// convert.
    /// </summary>
    public string IndicatorText
    {
      get
      {
        if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Imperial)
        {
          // we need to convert "mm" to "inches" or "in"
          string inchUnitText = Translation[@"InchesImageImportDialogUnitItem"].ToString();
          if (ToolTipConfigurationItemViewModel.Category == ToolTipConfigurationCategory.Drawing)
          {
            switch ((ToolTipConfigurationDrawingType)ToolTipConfigurationItemViewModel.Type)
            {
              // case ToolTipConfigurationDrawingType.NdAreaHeight: (other version)
              // case ToolTipConfigurationDrawingType.DrawLineLength: (other version)
              // case ToolTipConfigurationDrawingType.SelectionHeight: (other version)
              // case ToolTipConfigurationDrawingType.DrawPolygonLength: (other version)
              // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimensionActualValue: (other version)
              // case ToolTipConfigurationDrawingType.NumberOfNumerics: (other version)
                // // Replace is case-sensitive and acts on every "mm" in the text.
                // return ToolTipConfigurationItemViewModel.TypeViewModel.IndicatorText.Replace(@"mm", inchUnitText);
            }
          }
        }

        if (IsDebugItem)
          return "D";
        return ToolTipConfigurationItemViewModel.TypeViewModel.IndicatorText;
      }
    }

    public bool IsDebugItem => ToolTipConfigurationItemViewModel.Category == ToolTipConfigurationCategory.NeedleData && (ToolTipConfigurationNeedleKind)ToolTipConfigurationItemViewModel.Type == ToolTipConfigurationNeedleKind.DebugInfo;

    public bool IsShapeNameItem => ToolTipConfigurationItemViewModel.Category == ToolTipConfigurationCategory.NeedleData && (ToolTipConfigurationNeedleKind)ToolTipConfigurationItemViewModel.Type == ToolTipConfigurationNeedleKind.ShapeName;

    /// <summary>
    /// Same unit substitution as IndicatorText, applied to the short text, with the extra
    /// NeedleActualPositionFormatDimension case.
    /// </summary>
    public string ShortDisplayText
    {
      get
      {
        if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Imperial)
        {
          // we need to convert "mm" to "inches" or "in"
          string inchUnitText = Translation[@"InchesImageImportDialogUnitItem"].ToString();
          if (ToolTipConfigurationItemViewModel.Category == ToolTipConfigurationCategory.Drawing)
          {
            switch ((ToolTipConfigurationDrawingType)ToolTipConfigurationItemViewModel.Type)
            {
              // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimension: (other version)
              // case ToolTipConfigurationDrawingType.NdAreaHeight: (other version)
              // case ToolTipConfigurationDrawingType.DrawLineLength: (other version)
              // case ToolTipConfigurationDrawingType.SelectionHeight: (other version)
              // case ToolTipConfigurationDrawingType.DrawPolygonLength: (other version)
              // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimensionActualValue: (other version)
              // case ToolTipConfigurationDrawingType.NumberOfNumerics: (other version)
                // return ToolTipConfigurationItemViewModel.TypeViewModel.ShortDisplayText.Replace(@"mm", inchUnitText);
            }
          }
        }

        if (IsDebugItem)
          return "D";

        return ToolTipConfigurationItemViewModel.TypeViewModel.ShortDisplayText;
      }
    }

    public INotifyPropertyChanged TableItemNodeViewModel
    {
      get => tableItemNodeViewModel;
      set
      {
        if (!Equals(TableItemNodeViewModel, value))
        {
          tableItemNodeViewModel = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public IToolTipConfigurationItemViewModel ToolTipConfigurationItemViewModel { get; }
    public IToolTipConfigurationViewModel ToolTipConfigurationViewModel { get; }

    /// <summary>
    /// Resolved from the container on every access rather than cached.
    /// </summary>
    public IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    #endregion

    #region Methods

    /// <summary>
    /// IndicatorText and ShortDisplayText are built from translated strings, so they have to be
    /// re-raised explicitly when the language changes.
    /// </summary>
    public void OnLanguageChanged()
    {
      OnPropertyChanged(() => IndicatorText);
      OnPropertyChanged(() => ShortDisplayText);
      OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// Control data belongs to a row, so it is recomputed only when the Y position changed. Needle
    /// and drawing values depend on X as well and are refreshed on every call. Unknown categories
    /// do nothing.
    /// </summary>
    public void Update(bool yPositionChanged)
    {
      switch (ToolTipConfigurationItemViewModel.Category)
      {
        case ToolTipConfigurationCategory.NeedleData:
          UpdateNeedleData();
          break;
        case ToolTipConfigurationCategory.ControlData:
          if (yPositionChanged)
            UpdateControlData();
          break;
        case ToolTipConfigurationCategory.Drawing:
          UpdateDrawing();
          break;
      }
    }

    /// <summary>
    /// Turns a needle/row coordinate into a length: position / density * 100, rounded to two
    /// decimals with midpoints away from zero. Example: X 25 at needle density 5 gives 25 / 5 * 100
    /// = 500. If the density is stored in inches, it is first divided by 1.016: 5 / 1.016 = 4.9212…,
    /// and 25 / 4.9212… * 100 = 508. A density of 0, which is what an
    /// unhandled StateKind leaves behind, makes the double division yield infinity (or NaN for
    /// position 0) instead of throwing.
    /// </summary>
    private static Position<double> GetMetricValue(IRowData rowData, int positionX, int positionY)
    {
      /////////////////////////////////////////////////////////////////////////////////
      // Now calculate the value in Inches or  Millimeters based on the given coordinate

      GetStitchDensityProperties(rowData.State, out double stitchDensityNeedles, out double stitchDensityRows, out bool isStitchDensityInInch);

      // Invert the conversation factor (Mm/Inches) in case the pattern IsStitchDensityInInch
      if (isStitchDensityInInch)
      {
        stitchDensityNeedles /= 1.016;
        stitchDensityRows /= 1.016;
      }

      // The density is scaled before the division, so the two branches differ only in the factor
      // applied to the divisor.
      double lengthX = positionX / stitchDensityNeedles * 10.0 * 10.0;
      double lengthY = positionY / stitchDensityRows * 10.0 * 10.0;
      double roundedLengthX = Math.Round(lengthX, 2, MidpointRounding.AwayFromZero);
      lengthY = Math.Round(lengthY, 2, MidpointRounding.AwayFromZero);
      return new Position<double>(roundedLengthX, lengthY);
    }

    /// <summary>
    /// Finds the stitch density that belongs to the row's state. Basic reads it from the state
    /// itself. Expanded, Technic and Yarn read the owning single pattern's DesignState. Any other
    /// StateKind leaves all three outputs at 0 and false.
    /// </summary>
    private static void GetStitchDensityProperties(IStateDataBase stateData, out double stitchDensityNeedles, out double stitchDensityRows, out bool isStitchDensityInInch)
    {
      stitchDensityNeedles = 0;
      stitchDensityRows = 0;
      isStitchDensityInInch = false;
      switch (stateData.StateKind)
      {
        case StateKind.Design:
          stitchDensityNeedles = stateData.StitchDensityNeedles;
          stitchDensityRows = stateData.StitchDensityRows;
          isStitchDensityInInch = stateData.IsStitchDensityInInch;
          break;

        case StateKind.Expanded:
          IExpandedStateData expandedStateData = (IExpandedStateData)stateData;
          stitchDensityNeedles = expandedStateData.SinglePattern.DesignState.StitchDensityNeedles;
          stitchDensityRows = expandedStateData.SinglePattern.DesignState.StitchDensityRows;
          isStitchDensityInInch = expandedStateData.SinglePattern.DesignState.IsStitchDensityInInch;
          break;

        case StateKind.Technic:
          ITechnicStateData technicStateData = (ITechnicStateData)stateData;
          stitchDensityNeedles = technicStateData.SinglePattern.DesignState.StitchDensityNeedles;
          stitchDensityRows = technicStateData.SinglePattern.DesignState.StitchDensityRows;
          isStitchDensityInInch = technicStateData.SinglePattern.DesignState.IsStitchDensityInInch;
          break;

        // For modules, the first single pattern of the first order is the default, and only for
        // Basic or Item projects that have a pattern collection. That lookup indexes [0] without
        // checking the count. If the module has MetaData, its own density overrides the default,
        // so the MetaData block must stay after the project block.
        case StateKind.KnittingElement:
          IModuleStateData moduleStateData = (IModuleStateData)stateData;
          IPatternProjectData patternProject = moduleStateData.PatternProject;
          if (false /* patternProject.ProjectKind == PatternProjectKind.Basic || patternProject.ProjectKind == PatternProjectKind.Item (other version) */)
          {
            if (patternProject.PatternCollection != null)
            {
              stitchDensityNeedles = patternProject.PatternCollection.Orders[0].SinglePatterns[0].DesignState.StitchDensityNeedles;
              stitchDensityRows = patternProject.PatternCollection.Orders[0].SinglePatterns[0].DesignState.StitchDensityRows;
              isStitchDensityInInch = patternProject.PatternCollection.Orders[0].SinglePatterns[0].DesignState.IsStitchDensityInInch;
            }
          }

          if (moduleStateData.MetaData != null)
          {
            stitchDensityNeedles = moduleStateData.StitchDensityNeedles;
            stitchDensityRows = moduleStateData.StitchDensityRows;
            isStitchDensityInInch = moduleStateData.IsStitchDensityInInch;
          }

          break;

        // Same precedence as the Module case: project default first, then the element's own values
        // when MetaData is present.
        case StateKind.PatternElement:
          IPatternElementStateData patternElementStateData = (IPatternElementStateData)stateData;
          IPatternProjectData patternProject2 = patternElementStateData.PatternProject;
          if (false /* patternProject2.ProjectKind == PatternProjectKind.Basic || patternProject2.ProjectKind == PatternProjectKind.Item (other version) */)
          {
            if (patternProject2.PatternCollection != null)
            {
              stitchDensityNeedles = patternProject2.PatternCollection.Orders[0].SinglePatterns[0].DesignState.StitchDensityNeedles;
              stitchDensityRows = patternProject2.PatternCollection.Orders[0].SinglePatterns[0].DesignState.StitchDensityRows;
              isStitchDensityInInch = patternProject2.PatternCollection.Orders[0].SinglePatterns[0].DesignState.IsStitchDensityInInch;
            }
          }

          if (patternElementStateData.MetaData != null)
          {
            stitchDensityNeedles = patternElementStateData.StitchDensityNeedles;
            stitchDensityRows = patternElementStateData.StitchDensityRows;
            isStitchDensityInInch = patternElementStateData.IsStitchDensityInInch;
          }

          break;

        case StateKind.YarnCarrier:
          IYcStateData ycStateData = (IYcStateData)stateData;
          {
            stitchDensityNeedles = ycStateData.SinglePattern.DesignState.StitchDensityNeedles;
            stitchDensityRows = ycStateData.SinglePattern.DesignState.StitchDensityRows;
            isStitchDensityInInch = ycStateData.SinglePattern.DesignState.IsStitchDensityInInch;
          }
          break;
      }
    }

    /// <summary>
    /// Imperial version of GetMetricValue: position / density, rounded to two decimals. A metric
    /// density is scaled by 0.254: density 5 becomes 1.27, and X 25 gives 19.685, which rounds to
    /// 19.69. An inch density is divided by 4: 5 becomes 1.25, and X 25 gives 20. The same
    /// zero-density rule applies as in GetMetricValue.
    /// </summary>
    private static Position<double> GetImperialValue(IRowData rowData, int positionX, int positionY)
    {
      /////////////////////////////////////////////////////////////////////////////////
      // Now calculate the value in Inches base on the given coordinate
      GetStitchDensityProperties(rowData.State, out double stitchDensityNeedles, out double stitchDensityRows, out bool isStitchDensityInInch);

      // As StitchDensityInke is 1/4 of an Inch, when using Inches it must be translated
      if (!isStitchDensityInInch)
      {
        stitchDensityNeedles *= 0.254;
        stitchDensityRows *= 0.254;
      }
      else
      {
        stitchDensityNeedles /= 4.0;
        stitchDensityRows /= 4.0;
      }

      double lengthX = (positionX / stitchDensityNeedles);
      double lengthY = (positionY / stitchDensityRows);
      double roundedLengthX = Math.Round(lengthX, 2, MidpointRounding.AwayFromZero);
      lengthY = Math.Round(lengthY, 2, MidpointRounding.AwayFromZero);
      return new Position<double>(roundedLengthX, lengthY);
    }

    /// <summary>
    /// Replaces ContainerCollection only when the new list differs, so bindings are not refreshed
    /// on every mouse move. Containers are compared by index, using Equals on DisplayString,
    /// DisplayData and SinglePatternViewModel. DisplayColorBrush is not compared, so a change of
    /// colour alone is not published. A null current list combined with an empty new list counts as
    /// "no change", and the property stays null.
    /// </summary>
    private void CheckAndUpdateContainerCollection(List<NeedleDataToolTipContainer> newCollection)
    {
      bool changeProperty = false;
      if (ContainerCollection == null && newCollection.Any())
      {
        changeProperty = true;
      }
      else if (ContainerCollection != null && ContainerCollection.Count == newCollection.Count)
      {
        for (int i = 0; i < ContainerCollection.Count; i++)
        {
          NeedleDataToolTipContainer oldContainer = ContainerCollection[i];
          NeedleDataToolTipContainer newContainer = newCollection[i];
          if (!Equals(oldContainer.DisplayString, newContainer.DisplayString) || !Equals(oldContainer.DisplayData, newContainer.DisplayData) || !Equals(oldContainer.SinglePatternViewModel, newContainer.SinglePatternViewModel))
          {
            changeProperty = true;
            break;
          }
        }
      }
      else
      {
        // A different count, or a non-null current list when the new list is empty, always
        // replaces the list.
        changeProperty = true;
      }

      if (changeProperty)
        ContainerCollection = newCollection;
    }

    /// <summary>
    /// Releases references without raising PropertyChanged, unlike Reset.
    /// containerCollection?.Clear() empties the list object in place. That list is the one handed
    /// over by CheckAndUpdateContainerCollection, and clearing it raises no ContainerCollection
    /// notification.
    /// </summary>
    public void Cleanup()
    {
      displayData = null;
      displayString = null;
      iconResource = null;
      tableItemNodeViewModel = null;
      containerCollection?.Clear();
    }

    /// <summary>
    /// Goes through the setters, so bound views receive change notifications. DisplayString becomes
    /// empty rather than null.
    /// </summary>
    public void Reset()
    {
      DisplayData = null;
      DisplayString = string.Empty;
      IconResource = null;
      TableItemNodeViewModel = null;
      containerCollection?.Clear();
    }

    #endregion

    #region Update Drawing

    /// <summary>
    /// Drawing entries need an active drawing area. Without one, nothing is updated and the
    /// previous values stay. currentDrawingInfo may still be null, and in that case boundsInNd is
    /// Int32Rect.Empty, whose zero width and height fail the size checks below.
    /// </summary>
    private void UpdateDrawing()
    {
      var type = (ToolTipConfigurationDrawingType)ToolTipConfigurationItemViewModel.Type;

      if (GlobalStatus?.CurrentActiveDrawingNdAreaViewModel == null)
        return;

      IDrawing2 currentDrawingInfo = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing;
      var boundsInNd = currentDrawingInfo?.HitPointsBoundingRectangle ?? Int32Rect.Empty;

      switch (type)
      {
        // The tool is detected by the drawing's runtime interface, tested in the order listed. An
        // object implementing several of these interfaces matches the first case. Unknown tools
        // clear both the text and the icon.
        // case ToolTipConfigurationDrawingType.ToolMode: (other version)
          // // Using Icon for type and Type&name for displaytext because these tooltips were and are NOT dynamic!
          // switch (currentDrawingInfo)
          // {
            // case IDrawing2Circle:
              // DisplayString = Translation[@"DrawEllipseStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Ellipse16";
              // break;

            // case IDrawing2Line:
              // DisplayString = Translation[@"DrawLineStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Line16";
              // break;

            // case IDrawing2MultiCopy:
              // DisplayString = Translation[@"MultiCopyStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Multicopy16";
              // break;

            // case IDrawing2Pencil:
              // DisplayString = Translation[@"DrawPencilStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Pencil16";
              // break;

            // case IDrawing2Polygon:
              // DisplayString = Translation[@"DrawPolygonStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "PolylineOpenToolOption16";
              // break;

            // case IDrawing2Rectangle:
              // DisplayString = Translation[@"DrawRectangleStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Rectangle16";
              // break;

            // case IDrawing2Spline:
              // DisplayString = Translation[@"DrawSplineStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "Spline16";
              // break;

            // case IDrawing2Text:
              // DisplayString = Translation[@"DrawTextStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "TextTool16";
              // break;

            // case IDrawing2InsertRows:
              // DisplayString = Translation[@"InsertRow_StartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "InsertRow16";
              // break;

            // case IDrawing2InsertNeedles:
              // DisplayString = Translation[@"InsertColumn_StartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "InsertColumn16";
              // break;

            // case IDrawing2DeleteRows:
              // DisplayString = Translation[@"DeleteRow_StartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "DeleteRow16";
              // break;

            // case IDrawing2DeleteNeedles:
              // DisplayString = Translation[@"DeleteColumn_StartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "DeleteColumn16";
              // break;

            // case IDrawing2Move:
              // DisplayString = Translation[@"DrawingToolMoveTooltipHeader"].ToString();
              // IconResource = "MoveWithKeyboardKeys16";
              // break;

            // case IDrawing2MoveShape:
              // DisplayString = Translation[@"DrawingToolMoveShapeTooltipHeader"].ToString();
              // IconResource = "Shape16";
              // break;

            // case IDrawing2Filling:
            // case IDrawing2FillingLine:
              // DisplayString = Translation[@"DrawFillingStartRibbonCommandTooltipHeader"].ToString();
              // IconResource = "DrawMagicWand16";
              // break;

            // default:
              // DisplayString = string.Empty;
              // IconResource = string.Empty;
              // break;
          // }

          // break;

        // X is shown 1-based (StateCoordinate.X + 1). Y is the visual row number, not the state
        // row index.
        // case ToolTipConfigurationDrawingType.NeedleActualPositionX: (other version)
          // DisplayString = $"> {StateCoordinate.X + 1} ^ {CurrentRowData.VisualRowNumber} D";
          // break;

        // Only Technic and Basic states show the raw state row, 1-based, with the "T" suffix.
        // Other states show nothing.
        // case ToolTipConfigurationDrawingType.NeedleActualPositionY: (other version)
          // if (CurrentRowData.State.StateKind == StateKind.Technic || CurrentRowData.State.StateKind == StateKind.Design)
            // DisplayString = $"> {StateCoordinate.X + 1} ^ {StateCoordinate.Y + 1} T";
          // else
            // DisplayString = string.Empty;
          // break;

        // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimension: (other version)
          // {
            // Position<double> value;

            // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
            // {
              // // X is made 1-based before the conversion, so needle 0 already has a non-zero
              // // length. Y uses the visual row number, as in NeedleActualPositionX.
              // value = GetMetricValue(CurrentRowData, StateCoordinate.X + 1, CurrentRowData.VisualRowNumber);
            // }
            // else
            // {
              // value = GetImperialValue(CurrentRowData, StateCoordinate.X + 1, CurrentRowData.VisualRowNumber);
            // }

            // DisplayString = $"X {value.X}\tY {value.Y}";
          // }
          // break;

        // In Technic states the Y offset is an index into the module's own rows, and the visual
        // row number of that module row is shown. If the module or row cannot be found, an error
        // text is shown. Key 0 means no knitting element is under the mouse.
        // case ToolTipConfigurationDrawingType.NeedleActualPositionKnittingElement: (other version)
          // {
            // KeKey16 moduleKeKey = MouseOverStateDataViewModel.KnittingElementKey;
            // if (CurrentRowData.State.StateKind == StateKind.Technic)
            // {
              // if (moduleKeKey.Key != 0)
              // {
                // ushort kex = MouseOverStateDataViewModel.KnittingElementOffsetX;
                // ushort kex2 = MouseOverStateDataViewModel.KnittingElementOffsetY;

                // // Find the corresponding RowData
                // IRowData targetRowData = CurrentRowData.State.FindModulesDataPresenter().GetModuleRegionHost(moduleKeKey.UnFlaggedKey)?.Module.StateData.GetRowByIndex(kex2);
                // if (targetRowData != null)
                  // DisplayString = $"X {kex + 1}\tY {targetRowData.VisualRowNumber}";
                // else
                  // DisplayString = "ERROR: Module Offset is out of Range";
              // }
              // else
              // {
                // DisplayString = string.Empty;
              // }
            // }
            // else
            // {
              // if (moduleKeKey.Key != 0)
              // {
                // ushort kex = MouseOverStateDataViewModel.KnittingElementOffsetX;
                // ushort kex2 = MouseOverStateDataViewModel.KnittingElementOffsetY;
                // DisplayString = $"X {kex + 1}\tY {kex2 + 1}";
              // }
              // else
              // {
                // DisplayString = string.Empty;
              // }
            // }
          // }
          // break;

        // case ToolTipConfigurationDrawingType.NeedleActualPositionModuleValue: (other version)
          // {
            // // The key comes from the row's KeKeys needle data at the cursor X. The text is shown
            // // only in Technic states when that key is non-zero, using the mouse-over offsets.
            // KeKey16 backKeKeys = CurrentRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)[StateCoordinate.X];
            // if (CurrentRowData.State.StateKind == StateKind.Technic)
            // {
              // if (backKeKeys.Key != 0)
              // {
                // ushort kex = MouseOverStateDataViewModel.KnittingElementOffsetX;
                // ushort kex2 = MouseOverStateDataViewModel.KnittingElementOffsetY;
                // DisplayString = $"X {kex + 1}\tY {kex2 + 1}";
              // }
              // else
              // {
                // DisplayString = string.Empty;
              // }
            // }
            // else
            // {
              // DisplayString = string.Empty;
            // }
          // }
          // break;

        // Distance from the cursor needle to the needle bed centre column. A positive result means
        // the centre lies to the right and is shown as "n <I"; a negative one is shown as "I> n"
        // with its absolute value. Example: centre 100, cursor 97 gives "3 <I". If no column is
        // flagged as centre, DisplayString keeps its previous value.
        // case ToolTipConfigurationDrawingType.NeedleActualPositionCenter2: (other version)
          // {
            // IColumnData center = CurrentRowData.State.Columns.FirstOrDefault(column => column.IsNeedleBedCenter);
            // if (center == null) break;
            // int xDist = center.ColumnNumber - StateCoordinate.X;
            // if (xDist > 0)
              // DisplayString = $"{xDist} <I";
            // else if (xDist < 0)
            // {
              // xDist = Math.Abs(xDist);
              // DisplayString = $"I> {xDist}";
            // }
            // else
              // DisplayString = "|||x|||";
          // }
          // break;

        // case ToolTipConfigurationDrawingType.NdAreaHeight: (other version)
        // case ToolTipConfigurationDrawingType.NdAreaWidth: (other version)
          // // Bounds in 1-based terms. Example: X 4, Width 3 gives left 5 and right 8; Y 2, Height 5
          // // gives top 3 and bottom 7. So bottom is the inclusive last row, while right is one past
          // // the last needle. The Width type shows these raw numbers, and the Height type shows
          // // both corners converted to lengths.
          // if (currentDrawingInfo != null && boundsInNd.Width > 0 && boundsInNd.Height > 0)
          // {
            // int top = boundsInNd.Y + 1;
            // int bottom = boundsInNd.Y + boundsInNd.Height;
            // int left = boundsInNd.X + 1;
            // int right = left + boundsInNd.Width;
            // if (false /* type == ToolTipConfigurationDrawingType.NdAreaHeight (other version) */)
            // {
              // Position<double> tightPos;
              // Position<double> loosePos;
              // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
              // {
                // tightPos = GetMetricValue(CurrentRowData, left, top);
                // loosePos = GetMetricValue(CurrentRowData, right, bottom);
              // }
              // else
              // {
                // tightPos = GetImperialValue(CurrentRowData, left, top);
                // loosePos = GetImperialValue(CurrentRowData, right, bottom);
              // }

              // DisplayString = $"{tightPos.X}\t/\t{tightPos.Y}" + Environment.NewLine;
              // DisplayString += $"{loosePos.X}\t/\t{loosePos.Y} ";
            // }
            // else
            // {
              // DisplayString = $"{left}\t/\t{top}" + Environment.NewLine;
              // DisplayString += $"{right}\t/\t{bottom} ";
            // }
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;

        // case ToolTipConfigurationDrawingType.DrawLineLength: (other version)
        // case ToolTipConfigurationDrawingType.DrawPolygonLength: (other version)
          // // Sums the straight segments between consecutive graspers, each converted to a length
          // // first. A single grasper, or coincident points, gives 0 and an empty text. Example with
          // // metric density 1 on both axes: graspers (0,0) and (3,4) convert to (0,0) and
          // // (300,400), giving 500.
          // if (currentDrawingInfo is IDrawing2Line
              // || currentDrawingInfo is IDrawing2Polygon
             // )
          // {
            // if (currentDrawingInfo.Graspers.Any())
            // {
              // double distance = 0;
              // Position<int>? from = null;
              // Position<int>? to = null;

              // foreach (Position<int> coordinate in currentDrawingInfo.Graspers)
              // {
                // // The first point only seeds "from". The second fills "to". Each later point
                // // shifts the pair forward, so every segment is measured exactly once.
                // if (!from.HasValue)
                // {
                  // from = coordinate;
                // }
                // else
                // {
                  // if (to.HasValue)
                  // {
                    // from = to;
                    // to = coordinate;
                  // }
                  // if (!to.HasValue)
                    // to = coordinate;
                  // Position<double> fromPos;
                  // Position<double> toPos;
                  // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
                  // {
                    // fromPos = GetMetricValue(CurrentRowData, from.Value.X, from.Value.Y);
                    // toPos = GetMetricValue(CurrentRowData, to.Value.X, to.Value.Y);
                  // }
                  // else
                  // {
                    // fromPos = GetImperialValue(CurrentRowData, from.Value.X, from.Value.Y);
                    // toPos = GetImperialValue(CurrentRowData, to.Value.X, to.Value.Y);
                  // }

                  // // Min/max subtraction yields absolute deltas, so the direction of the segment
                  // // does not matter.
                  // double xMin = Math.Min(fromPos.X, toPos.X);
                  // double xMax = Math.Max(fromPos.X, toPos.X);
                  // double yMin = Math.Min(fromPos.Y, toPos.Y);
                  // double yMax = Math.Max(fromPos.Y, toPos.Y);

                  // xMax -= xMin;
                  // yMax -= yMin;

                  // distance += Math.Sqrt(xMax * xMax + yMax * yMax);
                // }
              // }

              // if (distance > 0.0)
              // {
                // distance = Math.Round(distance, 2, MidpointRounding.AwayFromZero);
                // DisplayString = $"{distance}";
              // }
              // else
              // {
                // DisplayString = string.Empty;
              // }
            // }
            // else
            // {
              // DisplayString = string.Empty;
            // }
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;

        // case ToolTipConfigurationDrawingType.SelectionHeight: (other version)
        // case ToolTipConfigurationDrawingType.SelectionWidth: (other version)
          // // Converts the bounds to inclusive counts. bottom becomes Height (example: 7 - 3 + 1 =
          // // 5). right becomes Width + 1 (example: Width 3 gives 4), because right was already one
          // // past the last needle. The Height type converts these counts to lengths.
          // if (currentDrawingInfo != null && boundsInNd.Width > 0 && boundsInNd.Height > 0)
          // {
            // int top = boundsInNd.Y + 1;
            // int bottom = boundsInNd.Y + boundsInNd.Height;
            // int left = boundsInNd.X + 1;
            // int right = left + boundsInNd.Width;
            // right -= left;
            // bottom -= top;
            // right++;
            // bottom++;
            // if (false /* type == ToolTipConfigurationDrawingType.SelectionHeight (other version) */)
            // {
              // Position<double> value;
              // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
              // {
                // value = GetMetricValue(CurrentRowData, right, bottom);
              // }
              // else
              // {
                // value = GetImperialValue(CurrentRowData, right, bottom);
              // }

              // DisplayString = $"{value.X}\t/\t{value.Y} ";
            // }
            // else
            // {
              // DisplayString = $"{right}\t/\t{bottom} ";
            // }
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;

        // case ToolTipConfigurationDrawingType.SelectionNumberOfActiveNeedles: (other version)
          // DisplayString = " ";
          // break;

        // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimensionSelection: (other version)
        // case ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimensionActualValue: (other version)
          // // Only shown while a selection with positive size exists. The offset is cursor minus
          // // selection start, which is why the sign is flipped after subtracting. Example: start
          // // 10, cursor 14 gives 4. Coordinates are truncated to int before the subtraction is
          // // negated.
          // if (ParentViewModel.SelectionSizeHeight > 0.0 && ParentViewModel.SelectionSizeWidth > 0.0)
          // {
            // // Fist get the scroll offset, then the mouse-position (for measurement purpose and nd-offset
            // int mouseX = (int)(ParentViewModel.SelectionStartPointX - StateCoordinate.X);
            // int mouseY = (int)(ParentViewModel.SelectionStartPointY - StateCoordinate.Y);
            // mouseX *= -1;
            // mouseY *= -1;
            // if (false /* type == ToolTipConfigurationDrawingType.NeedleActualPositionFormatDimensionActualValue (other version) */)
            // {
              // Position<double> value;
              // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
              // {
                // value = GetMetricValue(CurrentRowData, mouseX, mouseY);
              // }
              // else
              // {
                // value = GetImperialValue(CurrentRowData, mouseX, mouseY);
              // }

              // DisplayString = $"{value.X}\t{value.Y}";
            // }
            // else
            // {
              // DisplayString = $"{mouseX}\t{mouseY}";
            // }
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;

        // Compares the selection width, counted as Width + 1 as in SelectionWidth, against the
        // configured stitch threshold, and shows only the relation to the threshold.
        // case ToolTipConfigurationDrawingType.NumberOfStitches: (other version)
          // if (currentDrawingInfo?.CountOfHitPoints > 0)
          // {
            // ushort threshold = ToolTipConfigurationViewModel.ThresholdStitch;
            // int left = boundsInNd.X + 1;
            // int right = left + boundsInNd.Width;
            // right -= left;
            // right++;

            // if (right < threshold)
              // DisplayString = $"< {threshold}";
            // else if (right > threshold)
              // DisplayString = $"> {threshold}";
            // else
              // DisplayString = $"= {threshold}";
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;

        // In NeedleSpacing mode, the needle count (right) is compared against threshold * machine
        // gauge density. Example: threshold 2 at density 7 gives 14 needles. Otherwise the
        // converted X length is compared to the threshold. With no pattern collection view model,
        // NeedleSpacing mode leaves DisplayString unchanged.
        // case ToolTipConfigurationDrawingType.NumberOfNumerics: (other version)
        // case ToolTipConfigurationDrawingType.NumberOfNumericsMm: (other version)
          // if (currentDrawingInfo?.CountOfHitPoints > 0)
          // {
            // double threshold = ToolTipConfigurationViewModel.ThresholdNumeric;
            // int left = boundsInNd.X + 1;
            // int right = left + boundsInNd.Width;
            // right -= left;
            // right++;

            // Position<double> value;
            // if (ToolTipConfigurationViewModel.Unit == ToolTipConfigurationUnit.Metric)
            // {
              // // Y is 0 because only the width is converted for this comparison.
              // value = GetMetricValue(CurrentRowData, right, 0);
            // }
            // else
            // {
              // value = GetImperialValue(CurrentRowData, right, 0);
            // }

            // if (ToolTipConfigurationViewModel.ThresholdReferenceType == ToolTipConfigurationThresholdType.Gauge)
            // {
              // // recalculate the threshold:
              // // * calculate the threshold to stitching needle distance
              // // * Recalculate the threshold
              // if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
              // {
                // double needleSize = threshold * PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.Density;
                // if (right < needleSize)
                  // DisplayString = $"< {threshold}";
                // else if (right > needleSize)
                  // DisplayString = $"> {threshold}";
                // else
                  // DisplayString = $"= {threshold}";
              // }
            // }
            // else
            // {
              // if (value.X < threshold)
                // DisplayString = $"< {threshold}";
              // else if (value.X > threshold)
                // DisplayString = $"> {threshold}";
              // else
                // DisplayString = $"= {threshold}";
            // }
          // }
          // else
          // {
            // DisplayString = string.Empty;
          // }

          // break;
      }
    }

    /// <summary>
    /// All control data is resolved through the mouse-over state, so it always refers to the row
    /// under the cursor.
    /// </summary>
    private T GetValidControlData<T>(ControlDataKind controlDataKind) where T : IControlDataBase
    {
      return MouseOverStateDataViewModel.GetValidControlData<T>(controlDataKind);
    }

    /// <summary>
    /// Both kinds start as NotSetInProject, so the two checks always pass and both values are
    /// always read from the row's needle data at the cursor X.
    /// </summary>
    private static void GetValidStitchLengthSecond(Position<int> cursorPosition, IRowData row, out StitchLengthSecondKind stitchLengthSecondKindFront,
                                                   out StitchLengthSecondKind stitchLengthSecondKindRear)
    {
      stitchLengthSecondKindFront = StitchLengthSecondKind.Empty;
      stitchLengthSecondKindRear = StitchLengthSecondKind.Empty;
      if (stitchLengthSecondKindFront == StitchLengthSecondKind.Empty)
      {
        stitchLengthSecondKindFront = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetAt(cursorPosition.X);
      }

      if (stitchLengthSecondKindRear == StitchLengthSecondKind.Empty)
      {
        stitchLengthSecondKindRear = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetAt(cursorPosition.X);
      }
    }

    #endregion

    #region Update NeedleData

    /// <summary>
    /// Needle entries are recomputed on every update. Branches that find no data clear
    /// DisplayString but mostly keep the previous DisplayData.
    /// </summary>
    private void UpdateNeedleData()
    {
      var type = (ToolTipConfigurationNeedleKind)ToolTipConfigurationItemViewModel.Type;
      switch (type)
      {
        case ToolTipConfigurationNeedleKind.WarpRotation:
          {
            // The racking flag from the data source decides which needle is read for X.
            var currentWarpRotation = CurrentRowData.GetNeedleDataAt<WarpRotationKind>(NeedleDataKind.WarpRotation, StateCoordinate.X,
                                                                                       MouseOverStateDataViewModel.MouseOverStateDataDataSource.GetShowRacking());
            // CRITICAL!! When Controls and Technic are switched on II & STS at the same time you can get a different row!
            if (true /* currentWarpRotation != WarpRotationKind.NotSetInProject (other version) */)
            {
              // The unsigned cast folds the range check into one comparison: only values 1 to 4
              // pass. 0 wraps to a large number and is rejected. For rejected values the break
              // leaves all displayed properties as they were.
              if ((uint)((int)currentWarpRotation - 1) > 3u)
              {
                break;
              }
            }
            else
            {
              DisplayString = string.Empty;
              break;
            }

            ISymbolItemViewModel value = ViewModel.Factory.GetSymbolViewModel().GetSymbol(currentWarpRotation);
            DisplayData = value;
            DisplayString = value.DisplayText;
          }

          break;
        case ToolTipConfigurationNeedleKind.WarpYcColorKey:
          {
            var warpYcColor = CurrentRowData.GetNeedleDataAt<Key16>(NeedleDataKind.WarpYcColorKey, StateCoordinate.X, MouseOverStateDataViewModel.MouseOverStateDataDataSource.GetShowRacking());
            if (!warpYcColor.Equals(Key16.Empty))
            {
              // When no colour item has this key, the text is empty and DisplayData is cleared.
              // This is the only branch that also clears DisplayData when there is no value.
              ITableItemColorViewModel colorViewModel = PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(warpYcColor));
              DisplayData = colorViewModel;
              DisplayString = colorViewModel?.IndicatorText ?? string.Empty;
            }
            else
            {
              DisplayString = string.Empty;
              DisplayData = null;
            }
          }
          break;
        case ToolTipConfigurationNeedleKind.Color:
          // A single space, rather than empty, keeps the entry shown while the content comes from
          // DisplayData.
          if (MouseOverStateDataViewModel.TableItemColorViewModel != null)
          {
            DisplayData = MouseOverStateDataViewModel;
            DisplayString = " ";
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.NeedleAction:
          if (MouseOverStateDataViewModel.NeedleActionItemViewModel != null)
          {
            DisplayData = MouseOverStateDataViewModel.NeedleActionItemViewModel;
            DisplayString = MouseOverStateDataViewModel.NeedleActionItemViewModel.DisplayText;
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.NeedleRangeMark:
          if (MouseOverStateDataViewModel.NeedleRangeMarkViewModel != null)
          {
            DisplayData = MouseOverStateDataViewModel.NeedleRangeMarkViewModel;
            DisplayString = MouseOverStateDataViewModel.NeedleRangeMarkViewModel.DisplayText;
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.Symbol:
          if (MouseOverStateDataViewModel.SymbolItemViewModel != null)
          {
            DisplayData = MouseOverStateDataViewModel.SymbolItemViewModel;
            DisplayString = MouseOverStateDataViewModel.SymbolItemViewModel.DisplayText;
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.StitchLengthRear:
          if (MouseOverStateDataViewModel.StitchLengthRearItemViewModel != null)
          {
            ITableItemStitchLengthViewModel tableItemYcViewModel = MouseOverStateDataViewModel.StitchLengthRearItemViewModel;
            DisplayData = tableItemYcViewModel;
            DisplayString = tableItemYcViewModel.IndicatorText;
            if (SinglePatternDataViewModel != null)
            {
              // The per-pattern table node is looked up only when a single pattern is available,
              // which the attribute marks as Parts-Designs only. Otherwise TableItemNodeViewModel
              // keeps its previous value.
              TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.StitchLengthFront:
          if (MouseOverStateDataViewModel.StitchLengthFrontItemViewModel != null)
          {
            ITableItemStitchLengthViewModel tableItemYcViewModel = MouseOverStateDataViewModel.StitchLengthFrontItemViewModel;
            DisplayData = tableItemYcViewModel;
            DisplayString = tableItemYcViewModel.IndicatorText;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.StitchLengthSecondFront:
          GetValidStitchLengthSecond(StateCoordinate, CurrentRowData, out StitchLengthSecondKind stitchLengthSecondFront, out var _);
          // The second stitch length is shown only where the needle is marked Collar. The control
          // data key then selects the table item.
          if (stitchLengthSecondFront == StitchLengthSecondKind.Valid)
          {
            IControlDataStitchLengthSecondFront stitchLengthSecondFrontValue = GetValidControlData<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
            var stitchLengthSecondFrontKey = stitchLengthSecondFrontValue.Key;
            if (stitchLengthSecondFrontKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            // A key with no table item leaves the text empty, as in the matching control-data
            // branch below.
            ITableItemStitchLengthSecondViewModel tableItemYcViewModel = PatternProjectDataViewModel.TableStitchLengthSecondViewModel.Items.FirstOrDefault(itm =>
              {
                var key = itm.Key;
                return key.Equals(stitchLengthSecondFrontValue.Key.Value);
              });
            if (tableItemYcViewModel == null)
            {
              DisplayString = string.Empty;
              break;
            }
            DisplayString = tableItemYcViewModel.IndicatorText;
            DisplayData = tableItemYcViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
        case ToolTipConfigurationNeedleKind.StitchLengthSecondRear:
          {
            GetValidStitchLengthSecond(StateCoordinate, CurrentRowData, out var _, out var stitchLengthSecondRear);
            if (stitchLengthSecondRear == StitchLengthSecondKind.Valid)
            {
              IControlDataStitchLengthSecondRear stitchLengthSecondRearValue = GetValidControlData<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
              var stitchLengthSecondRearKey = stitchLengthSecondRearValue.Key;
              if (stitchLengthSecondRearKey == null)
              {
                DisplayString = string.Empty;
                break;
              }

              ITableItemStitchLengthSecondViewModel tableItemYcViewModel = PatternProjectDataViewModel.TableStitchLengthSecondViewModel.Items.FirstOrDefault(itm =>
                {
                  var key = itm.Key;
                  return key.Equals(stitchLengthSecondRearValue.Key.Value);
                });
              if (tableItemYcViewModel == null)
              {
                DisplayString = string.Empty;
                break;
              }
              DisplayString = tableItemYcViewModel.IndicatorText;
              DisplayData = tableItemYcViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }
          break;
        // Builds up to two containers, the form-module action first and the knitting-element
        // module second, and publishes them through CheckAndUpdateContainerCollection. If neither
        // exists, an empty list is passed, which clears a previous collection.
        case ToolTipConfigurationNeedleKind.KnittingElementName:
          {
            KeKey16 knittingElementKey = MouseOverStateDataViewModel.KnittingElementKey;
            KeKey16 formModuleKey = MouseOverStateDataViewModel.FormModuleKey;

            IModuleLocalViewModel currentKeKeModuleViewModel = MouseOverStateDataViewModel.ModuleLocalViewModel;
            IModuleLocalViewModel currentKeKeModuleActionViewModel = MouseOverStateDataViewModel.FormModuleActionItemViewModel;

            if (currentKeKeModuleViewModel == null && currentKeKeModuleActionViewModel == null)
              DisplayString = string.Empty;

            List<NeedleDataToolTipContainer> tempCollection = new List<NeedleDataToolTipContainer>();
            var knittingTechnologyViewModel = ViewModel.Factory.GetKnittingTechnologyViewModel();
            var mirrorKindViewModel = ViewModel.Factory.GetMirrorKindViewModel();
            // innerColor is not reset between the two blocks. If the second module has no matching
            // region, its container gets the brush chosen for the first one.
            SolidColorBrush innerColor = Brushes.Transparent;

            if (currentKeKeModuleActionViewModel != null)
            {
              var moduleRegionKind = formModuleKey.ModuleRegionKind;

              var regionViewModel = currentKeKeModuleActionViewModel.RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == moduleRegionKind);
              if (regionViewModel != null)
              {
                innerColor = regionViewModel.DataColor.Brush;
              }

              string regionType = string.Empty;
              // Region labels use translated enum texts. First throws if the mirror or technology
              // list lacks that value. NotSet and unlisted kinds get no label.
              switch (moduleRegionKind)
              {
                // case ModuleRegionKind.MutterRing: (other version)
                  // regionType = "(" + mirrorKindViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == MirrorKind.LeftMirror (other version) */).DisplayText + ")";
                  // break;

                // case ModuleRegionKind.Clouding: (other version)
                  // regionType = "(" + knittingTechnologyViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == KnittingTechnology.Linear (other version) */).DisplayText + ")";
                  // break;

                // case ModuleRegionKind.CloudingClone: (other version)
                  // regionType = $"({knittingTechnologyViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == KnittingTechnology.Linear (other version) */).DisplayText} {mirrorKindViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == MirrorKind.LeftMirror (other version) */).DisplayText})";
                  // break;

                // case ModuleRegionKind.NotSet: (other version)
                  // break;
              }

              tempCollection.Add(new NeedleDataToolTipContainer
              {
                DisplayData = currentKeKeModuleActionViewModel,
                SinglePatternViewModel = regionViewModel,
                DisplayString = regionType,
                DisplayColorBrush = innerColor
              });
              DisplayString = " ";
            }

            if (currentKeKeModuleViewModel != null)
            {
              var moduleRegionKind = knittingElementKey.ModuleRegionKind;

              var regionViewModel = currentKeKeModuleViewModel.RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == moduleRegionKind);
              if (regionViewModel != null)
              {
                innerColor = regionViewModel.DataColor.Brush;
              }

              string regionType = string.Empty;
              switch (moduleRegionKind)
              {
                // case ModuleRegionKind.MutterRing: (other version)
                  // regionType = "(" + mirrorKindViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == MirrorKind.LeftMirror (other version) */).DisplayText + ")";
                  // break;

                // case ModuleRegionKind.Clouding: (other version)
                  // regionType = "(" + knittingTechnologyViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == KnittingTechnology.Linear (other version) */).DisplayText + ")";
                  // break;

                // case ModuleRegionKind.CloudingClone: (other version)
                  // regionType = $"({knittingTechnologyViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == KnittingTechnology.Linear (other version) */).DisplayText} {mirrorKindViewModel.Items.First(itm => false /* itm.Value.GetValueOrDefault() == MirrorKind.LeftMirror (other version) */).DisplayText})";
                  // break;

                // case ModuleRegionKind.NotSet: (other version)
                  // break;
              }

              tempCollection.Add(new NeedleDataToolTipContainer
              {
                DisplayData = currentKeKeModuleViewModel,
                SinglePatternViewModel = regionViewModel,
                DisplayString = regionType,
                DisplayColorBrush = innerColor
              });
              DisplayString = " ";
            }

            CheckAndUpdateContainerCollection(tempCollection);
          }

          break;
        case ToolTipConfigurationNeedleKind.ShapeName:
          if (MouseOverStateDataViewModel.CurrentPendingFormViewModel != null)
          {
            // changed DisplayData to the ShapeViewModel (same as FormItemViewModel) because of WI 7348
            DisplayData = MouseOverStateDataViewModel.CurrentPendingFormViewModel.SingleShapeDataViewModel;
            DisplayString = " ";
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;
                // The jacquard key is used with its flags removed. Key 0, or a key with no table
                // item, leaves the text empty but keeps the previous DisplayData.
                case ToolTipConfigurationNeedleKind.Jacquard:
                {
                    var jacquardKey = MouseOverStateDataViewModel.JacquardKey.UnFlaggedKey;
                    DisplayString = string.Empty;
                    if (jacquardKey.Key != 0)
                    {
                        ITableItemJacquardViewModel itmJacq = PatternProjectDataViewModel.TableJacquardViewModel.Items.FirstOrDefault(itm => itm.Key.Key == jacquardKey.Key);
                        if (itmJacq != null)
                        {
                            DisplayData = itmJacq;
                            DisplayString = " ";
                        }

                    }
                }
            break;
      }
    }

    #endregion

    #region Update ControlData

    /// <summary>
    /// Control data is read for the row under the cursor. IsAuto values show nothing, and the
    /// remaining values are matched to the parent's item lists or the project tables.
    /// </summary>
    private void UpdateControlData()
    {
      var type = (ToolTipConfigurationControlKind)ToolTipConfigurationItemViewModel.Type;

      switch (type)
      {
        case ToolTipConfigurationControlKind.SintralRowNo:
          var currentSintralRowNumber = GetValidControlData<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo).Number;
          // 0 or negative numbers mean not set and are shown as empty.
          DisplayString = currentSintralRowNumber > 0 ? currentSintralRowNumber.ToString() : string.Empty;
          break;

        case ToolTipConfigurationControlKind.StrokeNumber:
          var strokeNumber = GetValidControlData<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number;
          DisplayString = strokeNumber > 0 ? strokeNumber.ToString() : string.Empty;
          break;

        case ToolTipConfigurationControlKind.CarriageDirection:
          var carriageDirectionValue = GetValidControlData<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
          if (carriageDirectionValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemCarriageDirectionViewModel currentControlDataTableItem;
            currentControlDataTableItem =
              ParentViewModel.GetControlDataCarriageDirectionViewModelItems()
                .FirstOrDefault(itm => itm.CarriageDirectionInstruction == carriageDirectionValue.CarriageDirectionInstruction);
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.KnittingSystem:
          var knittingSystemValue = GetValidControlData<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
          if (knittingSystemValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemKnittingSystemViewModel currentControlDataTableItem;
            currentControlDataTableItem =
              ParentViewModel.GetControlDataKnittingSystemViewModelItems()
                .FirstOrDefault(itm => itm.KnittingSystemInstruction == knittingSystemValue.KnittingSystemInstruction);

            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.HoldDownRear:
          var holdDownRearValue = GetValidControlData<IControlDataHoldDownRear>(ControlDataKind.HoldDownRear);
          if (holdDownRearValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemHoldDownRearViewModel currentControlDataTableItem =
              ParentViewModel.GetControlDataHoldDownRearViewModelItems()
                .FirstOrDefault(itm => itm.Value == holdDownRearValue.Value);
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.HoldDownFront:
          var holdDownFrontValue = GetValidControlData<IControlDataHoldDownFront>(ControlDataKind.HoldDownFront);
          if (holdDownFrontValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemHoldDownFrontViewModel currentControlDataTableItem =
              ParentViewModel.GetControlDataHoldDownFrontViewModelItems()
                .FirstOrDefault(itm => itm.Value == holdDownFrontValue.Value);
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.PresserFootE:
          var presserFootESpecValue = GetValidControlData<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
          if (presserFootESpecValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            // A new item view model is created on every update from a writable copy of the value,
            // instead of being looked up in a list.
            IControlDataItemPresserFootEViewModel currentControlDataTableItem =
              PatternProjectDataViewModel.ControlDataPresserFootEViewModel.CreateNewItem(presserFootESpecValue.GetWriteable());
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.PresserFootW:
          var presserFootWSpecValue = GetValidControlData<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
          if (presserFootWSpecValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemPresserFootWViewModel currentControlDataTableItem =
              PatternProjectDataViewModel.ControlDataPresserFootWViewModel.CreateNewItem(presserFootWSpecValue.GetWriteable());
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.PresserFootS:
          var presserFootSSpecValue = GetValidControlData<IControlDataPresserFootS>(ControlDataKind.PresserFootS);
          if (presserFootSSpecValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            // Takes the first item of the list whatever the control value is. Only IsAuto changes
            // the result.
            IControlDataItemPresserFootSViewModel currentControlDataTableItem =
              ParentViewModel.GetControlDataPresserFootSViewModelItems().FirstOrDefault();
            if (currentControlDataTableItem != null)
            {
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.TakeDownMain:
          ITableItemTakeDownMainViewModel tableItemTakeDownMainViewModel = MouseOverStateDataViewModel.TableItemTakeDownMainViewModel;

          if (tableItemTakeDownMainViewModel != null)
          {
            DisplayString = tableItemTakeDownMainViewModel.IndicatorText;
            DisplayData = tableItemTakeDownMainViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel =
                tableItemTakeDownMainViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }
          break;

        case ToolTipConfigurationControlKind.TakeDownMainOpen:
          var takeDownMainOpenValue = GetValidControlData<IControlDataTakeDownMainOpen>(ControlDataKind.TakeDownMainOpen);
          if (takeDownMainOpenValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemTakeDownMainOpenViewModel currentControlDataTableItem =
              ParentViewModel.GetControlDataTakeDownMainOpenViewModelItems().FirstOrDefault(itm => itm.TakeDownMainOpenInstruction == takeDownMainOpenValue.TakeDownMainOpenInstruction);
            if (currentControlDataTableItem != null)
            {
              // Writes the row's closing delay into the shared list item before showing it, so
              // that item always carries the value of the last row hovered.
              currentControlDataTableItem.ClosingDelayTime = takeDownMainOpenValue.ClosingDelayTime;
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.TakeDownAuxiliary:
          ITableItemTakeDownAuxiliaryViewModel tableItemTakeDownAuxiliaryViewModel = MouseOverStateDataViewModel.TableItemTakeDownAuxiliaryViewModel;

          if (tableItemTakeDownAuxiliaryViewModel != null)
          {
            DisplayString = tableItemTakeDownAuxiliaryViewModel.IndicatorText;
            DisplayData = tableItemTakeDownAuxiliaryViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel =
                tableItemTakeDownAuxiliaryViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }
          break;

        case ToolTipConfigurationControlKind.Comb:
          var combValue = GetValidControlData<IControlDataComb>(ControlDataKind.Comb);
          if (combValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            IControlDataItemCombViewModel currentControlDataTableItem =
              ParentViewModel.GetControlDataCombViewModelItems().FirstOrDefault(itm => itm.CombInstruction == combValue.CombInstruction);
            if (currentControlDataTableItem != null)
            {
              // Same as for take-down: the shared comb item is updated with this row's top
              // position.
              currentControlDataTableItem.TopPosition = combValue.TopPosition;
              DisplayString = currentControlDataTableItem.IndicatorText;
              DisplayData = currentControlDataTableItem;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.CarriageSpeed:
          ITableItemCarriageSpeedViewModel tableItemCarriageSpeedViewModel = MouseOverStateDataViewModel.TableItemCarriageSpeedViewModel;

          if (tableItemCarriageSpeedViewModel != null)
          {
            DisplayString = tableItemCarriageSpeedViewModel.IndicatorText;
            DisplayData = tableItemCarriageSpeedViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel =
                tableItemCarriageSpeedViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }
          break;

        case ToolTipConfigurationControlKind.StitchLengthRear:
          ITableItemStitchLengthViewModel tableItemStitchLengthRearViewModel = MouseOverStateDataViewModel.StitchLengthRearItemViewModel;

          if (tableItemStitchLengthRearViewModel != null)
          {
            DisplayString = tableItemStitchLengthRearViewModel.IndicatorText;
            DisplayData = tableItemStitchLengthRearViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel = tableItemStitchLengthRearViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }
          break;

        case ToolTipConfigurationControlKind.StitchLengthFront:
          ITableItemStitchLengthViewModel tableItemStitchLengthFrontViewModel = MouseOverStateDataViewModel.StitchLengthFrontItemViewModel;

          if (tableItemStitchLengthFrontViewModel != null)
          {
            DisplayString = tableItemStitchLengthFrontViewModel.IndicatorText;
            DisplayData = tableItemStitchLengthFrontViewModel;
            if (SinglePatternDataViewModel != null)
            {
              TableItemNodeViewModel = tableItemStitchLengthFrontViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
            }
          }
          else
          {
            DisplayString = string.Empty;
          }

          break;

        case ToolTipConfigurationControlKind.StitchLengthSecondFront:
          {
            IControlDataStitchLengthSecondFront stitchLengthSecondFrontValue = GetValidControlData<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
            var stitchLengthSecondFrontKey = stitchLengthSecondFrontValue.Key;
            if (stitchLengthSecondFrontKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemStitchLengthSecondViewModel tableItemYcViewModel =
              PatternProjectDataViewModel.TableStitchLengthSecondViewModel.Items.FirstOrDefault(itm =>
                                                                                                  itm.Key.Key == stitchLengthSecondFrontValue.Key.Value.Key);
            if (tableItemYcViewModel != null)
            {
              DisplayString = tableItemYcViewModel.IndicatorText;
              DisplayData = tableItemYcViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }
          break;

        case ToolTipConfigurationControlKind.StitchLengthSecondRear:
          {
            IControlDataStitchLengthSecondRear stitchLengthSecondRearValue = GetValidControlData<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
            var stitchLengthSecondRearKey = stitchLengthSecondRearValue.Key;
            if (stitchLengthSecondRearKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemStitchLengthSecondViewModel tableItemYcViewModel =
              PatternProjectDataViewModel.TableStitchLengthSecondViewModel.Items.FirstOrDefault(itm =>
                                                                                                  itm.Key.Key == stitchLengthSecondRearValue.Key.Value.Key);
            if (tableItemYcViewModel != null)
            {
              DisplayString = tableItemYcViewModel.IndicatorText;
              DisplayData = tableItemYcViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableItemYcViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }
          break;

        case ToolTipConfigurationControlKind.ReclaimingFront:
          {
            IControlDataReclaimingFront reclaimingFrontValue = GetValidControlData<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
            var reclaimingFrontKey = reclaimingFrontValue.Key;
            if (reclaimingFrontKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemReclaimingViewModel tableReclaimingViewModel = PatternProjectDataViewModel.TableReclaimingViewModel.Items.FirstOrDefault(itm =>
              {
                var key = itm.Key;
                return key.Key == reclaimingFrontValue.Key.Value.Key;
              });
            if (tableReclaimingViewModel != null)
            {
              DisplayString = tableReclaimingViewModel.IndicatorText;
              DisplayData = tableReclaimingViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableReclaimingViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.ReclaimingRear:
          {
            IControlDataReclaimingRear reclaimingRearValue = GetValidControlData<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
            var reclaimingRearKey = reclaimingRearValue.Key;
            if (reclaimingRearKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemReclaimingViewModel tableReclaimingViewModel = PatternProjectDataViewModel.TableReclaimingViewModel.Items.FirstOrDefault(itm =>
              {
                var key = itm.Key;
                return key.Key == reclaimingRearValue.Key.Value.Key;
              });
            if (tableReclaimingViewModel != null)
            {
              DisplayString = tableReclaimingViewModel.IndicatorText;
              DisplayData = tableReclaimingViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableReclaimingViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.Cycles:
          var cyclesValue = GetValidControlData<IControlDataCycles>(ControlDataKind.Cycles);
          if (cyclesValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            // One container is added per cycle, and the texts are joined with new lines, with the
            // trailing break trimmed. DisplayData and TableItemNodeViewModel end up holding the
            // last cycle. An empty list gives an empty text and an empty container list.
            List<NeedleDataToolTipContainer> tempCollection = new List<NeedleDataToolTipContainer>();
            string displayText = string.Empty;
            if (MouseOverStateDataViewModel.TableItemCycleViewModels.Any())
            {
              foreach (ITableItemCycleViewModel tableItemCycleViewModel in MouseOverStateDataViewModel.TableItemCycleViewModels)
              {
                displayText = displayText + tableItemCycleViewModel.IndicatorText + Environment.NewLine;
                DisplayData = tableItemCycleViewModel;

                if (SinglePatternDataViewModel != null)
                {
                  TableItemNodeViewModel =
                    tableItemCycleViewModel.NodeCollection
                      .FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);

                  tempCollection.Add(new NeedleDataToolTipContainer
                  {
                    DisplayData = tableItemCycleViewModel,
                    SinglePatternViewModel = TableItemNodeViewModel
                  });
                }
                else
                  tempCollection.Add(new NeedleDataToolTipContainer
                  {
                    DisplayData = tableItemCycleViewModel,
                  });
              }
            }
            else
            {
              DisplayString = string.Empty;
            }

            CheckAndUpdateContainerCollection(tempCollection);
            displayText = displayText.TrimEnd(Environment.NewLine.ToCharArray());
            DisplayString = displayText;
          }

          break;

        case ToolTipConfigurationControlKind.RackingCorrection:
          {
            IControlDataRackingCorrection rackingCorrectionValue = GetValidControlData<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
            var rackingCorrectionKey = rackingCorrectionValue.Key;
            if (rackingCorrectionKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel =
              PatternProjectDataViewModel.TableRackingCorrectionViewModel.Items
                .FirstOrDefault(itm => itm.Key.Key == rackingCorrectionValue.Key.Value.Key);
            if (tableItemRackingCorrectionViewModel != null)
            {
              DisplayString = tableItemRackingCorrectionViewModel.IndicatorText;
              DisplayData = tableItemRackingCorrectionViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel =
                  tableItemRackingCorrectionViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.RackingCorrectionAdditionalRear:
          {
            bool addOperation = true;
            // Skipped only when a single pattern is known and its additional bed is not divisible.
            // Without a single pattern, the value is always shown.
            if (SinglePatternDataViewModel != null && !SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineNeedleBedViewModel
                  .IsAdditionalBedDivisible)
            {
              DisplayString = string.Empty;
              addOperation = false;
            }

            if (addOperation)
            {
              IControlDataRackingCorrection rackingCorrectionRearValue = GetValidControlData<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
              var rackingCorrectionRearKey = rackingCorrectionRearValue.Key;
              if (rackingCorrectionRearKey == null)
              {
                DisplayString = string.Empty;
                break;
              }

              ITableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel =
                PatternProjectDataViewModel.TableRackingCorrectionViewModel.Items
                  .FirstOrDefault(itm => itm.Key.Key == rackingCorrectionRearValue.Key.Value.Key);
              if (tableItemRackingCorrectionViewModel != null)
              {
                DisplayString = tableItemRackingCorrectionViewModel.IndicatorText;
                DisplayData = tableItemRackingCorrectionViewModel;
                if (SinglePatternDataViewModel != null)
                {
                  TableItemNodeViewModel =
                    tableItemRackingCorrectionViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
                }
              }
              else
              {
                DisplayString = string.Empty;
              }
            }
          }

          break;

        case ToolTipConfigurationControlKind.RackingCorrectionAdditionalFront:
          {
            bool addOperation = true;
            if (SinglePatternDataViewModel != null && !SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineNeedleBedViewModel
                  .IsAdditionalBedDivisible)
            {
              DisplayString = string.Empty;
              addOperation = false;
            }

            if (addOperation)
            {
              IControlDataRackingCorrection rackingCorrectionAdditionalFrontValue =
                GetValidControlData<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
              var rackingCorrectionAdditionalFrontKey = rackingCorrectionAdditionalFrontValue.Key;
              if (rackingCorrectionAdditionalFrontKey == null)
              {
                DisplayString = string.Empty;
                break;
              }

              ITableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel =
                PatternProjectDataViewModel.TableRackingCorrectionViewModel.Items
                  .FirstOrDefault(itm => itm.Key.Key == rackingCorrectionAdditionalFrontValue.Key.Value.Key);
              if (tableItemRackingCorrectionViewModel != null)
              {
                DisplayString = tableItemRackingCorrectionViewModel.IndicatorText;
                DisplayData = tableItemRackingCorrectionViewModel;
                if (SinglePatternDataViewModel != null)
                {
                  TableItemNodeViewModel =
                    tableItemRackingCorrectionViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
                }
              }
              else
              {
                DisplayString = string.Empty;
              }
            }
          }

          break;

        case ToolTipConfigurationControlKind.RackingAdditionalRearValue:
          {
            IControlDataRackingAdditionalRearValue rackingAdditionalRearValueValue =
              GetValidControlData<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);
            if (rackingAdditionalRearValueValue.IsAuto)
            {
              DisplayString = string.Empty;
              break;
            }

            IControlDataItemRackingAdditionalRearValueViewModel tableItemRackingAdditionalRearValueViewModel =
              ParentViewModel.GetControlDataRackingAdditionalRearValueViewModelItems()
                .FirstOrDefault(itm => itm.Value == rackingAdditionalRearValueValue.Value);
            if (tableItemRackingAdditionalRearValueViewModel != null)
            {
              DisplayString = tableItemRackingAdditionalRearValueViewModel.IndicatorText;
              DisplayData = tableItemRackingAdditionalRearValueViewModel;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.RackingAdditionalFrontValue:
          {
            IControlDataRackingAdditionalFrontValue rackingAdditionalFrontValueValue =
              GetValidControlData<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
            if (rackingAdditionalFrontValueValue.IsAuto)
            {
              DisplayString = string.Empty;
              break;
            }

            IControlDataItemRackingAdditionalFrontValueViewModel tableItemRackingAdditionalFrontValueViewModel =
              ParentViewModel.GetControlDataRackingAdditionalFrontValueViewModelItems()
                .FirstOrDefault(itm => itm.Value == rackingAdditionalFrontValueValue.Value);
            if (tableItemRackingAdditionalFrontValueViewModel != null)
            {
              DisplayString = tableItemRackingAdditionalFrontValueViewModel.IndicatorText;
              DisplayData = tableItemRackingAdditionalFrontValueViewModel;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.Yci:
          {
            Key16? controlDataYciKey = GetValidControlData<IControlDataYci>(ControlDataKind.Yci).Key;
            // Key 0 is treated like a missing key.
            if (controlDataYciKey == null || controlDataYciKey.Value.Key == 0)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemYciViewModel tableItemYciViewModel =
              PatternProjectDataViewModel.TableYciViewModel.Items
                .FirstOrDefault(itm => itm.Key.Key == controlDataYciKey.Value.Key);
            if (tableItemYciViewModel != null)
            {
              DisplayString = tableItemYciViewModel.IndicatorText;
              DisplayData = tableItemYciViewModel;
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.Ypi:
          {
            Key16? ypiValueKey = GetValidControlData<IControlDataYpi>(ControlDataKind.Ypi).Key;
            if (ypiValueKey == null)
            {
              DisplayString = string.Empty;
              break;
            }

            ITableItemYpiViewModel tableItemYpiViewModel =
              PatternProjectDataViewModel.TableYpiViewModel.Items
                .FirstOrDefault(itm => itm.Key.Key == ypiValueKey.Value.Key);
            if (tableItemYpiViewModel != null)
            {
              DisplayString = tableItemYpiViewModel.IndicatorText;
              DisplayData = tableItemYpiViewModel;
              if (SinglePatternDataViewModel != null)
              {
                TableItemNodeViewModel = tableItemYpiViewModel.NodeCollection.FirstOrDefault(itm => itm.SinglePatternKey.Key == SinglePatternDataViewModel.Key.Key);
              }
            }
            else
            {
              DisplayString = string.Empty;
            }
          }

          break;

        case ToolTipConfigurationControlKind.Ycs:
          var ycsValue = GetValidControlData<IControlDataYcs>(ControlDataKind.Ycs);
          if (ycsValue.IsAuto)
          {
            DisplayString = string.Empty;
          }
          else
          {
            // YCS items come only from Technic states. Other states leave the previous display
            // untouched.
            if (ParentViewModel.StateData.StateKind != StateKind.Technic)
              break;

            if (SinglePatternDataViewModel?.TechnicStateViewModel != null)
            {
              List<NeedleDataToolTipContainer> tempCollection = new List<NeedleDataToolTipContainer>();
              foreach (IControlDataItemYcsToolTipViewModel itemYcsToolTipViewModel in SinglePatternDataViewModel.TechnicStateViewModel.GetYcsToolTipViewModel(CurrentRowData).YcsToolTipItems)
              {
                tempCollection.Add(new NeedleDataToolTipContainer
                {
                  DisplayData = itemYcsToolTipViewModel
                });
              }

              DisplayString = " ";
              CheckAndUpdateContainerCollection(tempCollection);
            }
          }

          break;
      }
    }
    #endregion
  }

  /// <summary>
  /// One entry of a multi-part tooltip row, such as module regions, cycles or YCS items. The brush
  /// defaults to transparent when no region colour applies.
  /// </summary>
  public class NeedleDataToolTipContainer
  {
    public string DisplayString { get; set; }
    public SolidColorBrush DisplayColorBrush { get; set; } = Brushes.Transparent;
    public INotifyPropertyChanged DisplayData { get; set; }
    public INotifyPropertyChanged SinglePatternViewModel { get; set; }
  }
}
