/*
 * Builds, imports and rearranges line-shape pattern collections on top of ShapingBase. The
 * constructor puts a line-shape helper into each business slot of the base class. Typed `new`
 * properties and interface properties then hand out those same objects. Creating a shape runs a
 * fixed chain: make the data container, name it from a shared counter, apply default options, load
 * templates and the parameter table, add and select a size "M", wrap the project in view models,
 * and create the first single shape through the fabric-piece helper. Importing first converts the
 * source shapes to line-shape form, then localizes them into the target collection.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Business.SingleShapeBusiness;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Business
{
  /// <summary>
  /// Line-shape flavour of the shaping business; all per-area logic is delegated to the helper
  /// objects stored in the base class slots.
  /// </summary>
  internal sealed class ShapingLineShape
    : ShapingBase,
      IShapingLineShape
  {

    /// <summary>
    /// Each helper receives this instance as its owner. The assignments go through the typed `new`
    /// properties below, whose setters store into the base slots, so base-class code and this class
    /// share one helper object per area.
    /// </summary>
    public ShapingLineShape()
    {
      KnittingRangePlacementBusinessInternal = new KnittingRangePlacementBusinessForLineShape(this);
      FabricPieceBusinessBaseInternal = new FabricPieceBusinessForLineShape(this);
      ControlDimensioningBusinessInternal = new ControlDimensionBusinessForLineShape(this);
      GradingPointBusinessInternal = new GradingPointBusinessForLineShape(this);
      GradingPropertiesBusinessInternal = new GradingPropertiesBusinessForLineShape(this);
      KnittingRangeBusinessInternal = new KnittingRangeBusinessForLineShape(this);
      RearrangeBusinessInternal = new RearrangeBusinessForLineShape(this);
      ShapeLineBusinessInternal = new ShapeLineBusinessForLineShape(this);
      ShapeMarkBusinessInternal = new ShapeMarkBusinessForLineShape(this);
      ShapeSizeBusinessInternal = new ShapeSizeBusinessForLineShape(this);
      SingleShapeBusinessBaseInternal = new Phx.Components.Business.SingleShapeBusiness.SingleShapeBusinessForLineShape(this);
      SteppingInfoBusinessBaseInternal = new SteppingInfoBusinessForLineShape(this);
      StitchDensityBusinessInternal = new StitchDensityBusinessForLineShape(this);
    }

    /// <summary>
    /// The getter reads the base slot and casts it with `as`. If the slot is ever set to a helper
    /// of another type, the getter yields null instead of throwing, and so does the matching
    /// interface property below. The other typed properties follow the same pattern.
    /// </summary>
    public new KnittingRangePlacementBusinessForLineShape KnittingRangePlacementBusinessInternal
    {
      get => base.KnittingRangePlacementBusinessInternal as KnittingRangePlacementBusinessForLineShape;
      set => base.KnittingRangePlacementBusinessInternal = value;
    }

    public new FabricPieceBusinessForLineShape FabricPieceBusinessBaseInternal
    {
      get => base.FabricPieceBusinessBaseInternal as FabricPieceBusinessForLineShape;
      set => base.FabricPieceBusinessBaseInternal = value;
    }

    public new ControlDimensionBusinessForLineShape ControlDimensioningBusinessInternal
    {
      get => base.ControlDimensioningBusinessInternal as ControlDimensionBusinessForLineShape;
      set => base.ControlDimensioningBusinessInternal = value;
    }

    public new GradingPointBusinessForLineShape GradingPointBusinessInternal
    {
      get => base.GradingPointBusinessInternal as GradingPointBusinessForLineShape;
      set => base.GradingPointBusinessInternal = value;
    }

    public new GradingPropertiesBusinessForLineShape GradingPropertiesBusinessInternal
    {
      get => base.GradingPropertiesBusinessInternal as GradingPropertiesBusinessForLineShape;
      set => base.GradingPropertiesBusinessInternal = value;
    }

    public new KnittingRangeBusinessForLineShape KnittingRangeBusinessInternal
    {
      get => base.KnittingRangeBusinessInternal as KnittingRangeBusinessForLineShape;
      set => base.KnittingRangeBusinessInternal = value;
    }

    public new RearrangeBusinessForLineShape RearrangeBusinessInternal
    {
      get => base.RearrangeBusinessInternal as RearrangeBusinessForLineShape;
      set => base.RearrangeBusinessInternal = value;
    }

    public new ShapeLineBusinessForLineShape ShapeLineBusinessInternal
    {
      get => base.ShapeLineBusinessInternal as ShapeLineBusinessForLineShape;
      set => base.ShapeLineBusinessInternal = value;
    }

    public new ShapeMarkBusinessForLineShape ShapeMarkBusinessInternal
    {
      get => base.ShapeMarkBusinessInternal as ShapeMarkBusinessForLineShape;
      set => base.ShapeMarkBusinessInternal = value;
    }

    public new ShapeSizeBusinessForLineShape ShapeSizeBusinessInternal
    {
      get => base.ShapeSizeBusinessInternal as ShapeSizeBusinessForLineShape;
      set => base.ShapeSizeBusinessInternal = value;
    }

    /// <summary>
    /// The helper type is written fully qualified here, pinning it to the SingleShapeBusiness
    /// namespace among the several imported namespaces.
    /// </summary>
    public new Phx.Components.Business.SingleShapeBusiness.SingleShapeBusinessForLineShape SingleShapeBusinessBaseInternal
    {
      get => base.SingleShapeBusinessBaseInternal as Phx.Components.Business.SingleShapeBusiness.SingleShapeBusinessForLineShape;
      set => base.SingleShapeBusinessBaseInternal = value;
    }

    public new SteppingInfoBusinessForLineShape SteppingInfoBusinessBaseInternal
    {
      get => base.SteppingInfoBusinessBaseInternal as SteppingInfoBusinessForLineShape;
      set => base.SteppingInfoBusinessBaseInternal = value;
    }

    public new StitchDensityBusinessForLineShape StitchDensityBusinessInternal
    {
      get => base.StitchDensityBusinessInternal as StitchDensityBusinessForLineShape;
      set => base.StitchDensityBusinessInternal = value;
    }

    /// <summary>
    /// The public interface properties return the same objects as the typed Internal properties, so
    /// callers and this class work on one shared helper per area.
    /// </summary>
    public IControlDimensionBusinessForLineShape ControlDimensioningBusiness => ControlDimensioningBusinessInternal;
    public IFabricPieceBusinessForLineShape FabricPieceBusiness => FabricPieceBusinessBaseInternal;
    public IGradingPointBusinessForLineShape GradingPointBusiness => GradingPointBusinessInternal;
    public IShapeLineBusinessForLineShape ShapeLineBusiness => ShapeLineBusinessInternal;
    public IKnittingRangePlacementBusinessForLineShape KnittingRangePlacementBusiness => KnittingRangePlacementBusinessInternal;
    public IRearrangeBusinessForLineShape RearrangeBusiness => RearrangeBusinessInternal;
    public IGradingPropertiesBusinessForLineShape GradingPropertiesBusiness => GradingPropertiesBusinessInternal;
    public IKnittingRangeBusinessForLineShape KnittingRangeBusiness => KnittingRangeBusinessInternal;
    public IShapeMarkBusinessForLineShape ShapeMarkBusiness => ShapeMarkBusinessInternal;
    public IShapeSizeBusinessForLineShape ShapeSizeBusiness => ShapeSizeBusinessInternal;
    public ISingleShapeBusinessForLineShape SingleShapeBusiness => SingleShapeBusinessBaseInternal;
    public ISteppingInfoBusinessForLineShape SteppingInfoBusiness => SteppingInfoBusinessBaseInternal;
    public IStitchDensityBusinessForLineShape StitchDensityBusiness => StitchDensityBusinessInternal;

    /// <summary>
    /// Creates a fresh collection with one size and one single shape and returns its view model.
    /// Default options are applied before the templates are loaded. The parameter table is read
    /// from the setup template file for this collection kind. The size is created and selected
    /// before the project is wrapped, so the wrapper's size collection already contains it.
    /// </summary>
    public IShapeCollectionViewModel CreateNewLineShape(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic, bool createLines = false)
    {
      IShapeCollection shapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
      IShapeCollectionMetaData metaData = shapeData.MetaData;
      string defaultName = "Noname";
      // The number returned by the shared inter-process counter is appended to the default name;
      // for example 7 gives "Noname7".
      int increasedNextShapeNumber = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextShapeNumber();
      metaData.Name = defaultName + increasedNextShapeNumber.ToString();
      ITemplateManager instance1 = DependencyInjectionFactory.GetInstance<ITemplateManager>();
      LoadDefaultOptions(shapeData);
      instance1.LoadTemplates(shapeData);
      DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(shapeData.PatternProject, DependencyInjectionFactory.GetInstance<IInterProcessData>().GetSelectedSetupTemplateFileFullyFashion(), false);
      // The new size is named "M" and placed at the start display index given by the shape-size
      // helper.
      NewShapeSizeParameter shapeSizeParameter = new NewShapeSizeParameter() { Name = "M" };
      IShapeSizeData shapeSizeData = shapeData.CreateShapeSize(shapeSizeParameter.Name);
      shapeSizeData.SortIndex = ShapeSizeBusinessInternal.ShapeSizeStartDisplayIndex;
      Guid toSelect = shapeSizeData.Id;
      // The new size's Id is stored as the selected size; the same Id is then used to find its
      // view model after wrapping.
      shapeData.Grading.SelectedShapeSizeId = toSelect;
      IPatternProjectDataViewModel wrapPatternProject = ViewModel.Factory.GetPatternProjectDataViewModel(shapeData.PatternProject);
      // First throws if no size view model carries the new Id; the size was just added to the
      // wrapped project, so one is expected.
      IShapeSizeDataViewModel shapeSizeViewModel = wrapPatternProject.ShapeCollectionViewModel.ShapeSizeCollection.First(size => size.Id == toSelect);
      var singleShapeViewModel = FabricPieceBusiness.CreateNewSingleShapeForLineShape(shapeInputType, shapeInputUnit, shapeSizeViewModel, createLines);
      // The hand-knitting flag is true only when the input type is HandKnitting; both grading
      // properties are set after the single shape exists.
      shapeData.Grading.GradingProperties.IsHandKnittingMethod = shapeInputType.Equals(ShapeInputType.HandKnitting);
      shapeData.Grading.GradingProperties.FirstWideningAfterStartSteppingLogic = firstWideningAfterStartSteppingLogic;
      // The single shape's X and Y stitch density are taken from the fabric piece's stitch density
      // pattern: needles become X and rows become Y.
      singleShapeViewModel.StitchDensityX = singleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles;
      singleShapeViewModel.StitchDensityY = singleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
      return wrapPatternProject.ShapeCollectionViewModel;
    }

    /// <summary>
    /// Same steps as CreateNewLineShape, except for three things: it uses the Kw data container,
    /// applies LoadDefaultOptionsKw, and reads the parameter table from the Kw setup template file.
    /// </summary>
    public IShapeCollectionViewModel CreateNewLineShapeKw(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic, bool createLines = false)
    {
      IShapeCollectionKw shapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
      IShapeCollectionMetaData metaData = shapeData.MetaData;
      string defaultName = "Noname";
      int increasedNextShapeNumber = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextShapeNumber();
      metaData.Name = defaultName + increasedNextShapeNumber.ToString();
      ITemplateManager instance1 = DependencyInjectionFactory.GetInstance<ITemplateManager>();
      LoadDefaultOptionsKw(shapeData);
      instance1.LoadTemplates(shapeData);
      DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(shapeData.PatternProject, DependencyInjectionFactory.GetInstance<IInterProcessData>().GetSelectedSetupTemplateFileKw(), false);
      NewShapeSizeParameter shapeSizeParameter = new NewShapeSizeParameter() { Name = "M" };
      IShapeSizeData shapeSizeData = shapeData.CreateShapeSize(shapeSizeParameter.Name);
      shapeSizeData.SortIndex = ShapeSizeBusinessInternal.ShapeSizeStartDisplayIndex;
      Guid toSelect = shapeSizeData.Id;
      shapeData.Grading.SelectedShapeSizeId = toSelect;
      IPatternProjectDataViewModel wrapPatternProject =
          ViewModel.Factory.GetPatternProjectDataViewModel(shapeData.PatternProject);
      IShapeSizeDataViewModel shapeSizeViewModel =
          wrapPatternProject.ShapeCollectionViewModel.ShapeSizeCollection.First(
              size => size.Id == toSelect);
      var singleShapeViewModel = FabricPieceBusiness.CreateNewSingleShapeForLineShape(shapeInputType, shapeInputUnit, shapeSizeViewModel, createLines);
      shapeData.Grading.GradingProperties.IsHandKnittingMethod = shapeInputType.Equals(ShapeInputType.HandKnitting);
      shapeData.Grading.GradingProperties.FirstWideningAfterStartSteppingLogic = firstWideningAfterStartSteppingLogic;
      singleShapeViewModel.StitchDensityX = singleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles;
      singleShapeViewModel.StitchDensityY = singleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
      return wrapPatternProject.ShapeCollectionViewModel;
    }

    /// <summary>
    /// While FileConversionInternal runs, updates are suppressed for both calculation and
    /// rasterizing. Whatever the conversion returns, IgnoreUpdate is back at None when this method
    /// ends.
    /// </summary>
    public void FileConversionLineShape(IShapeCollectionViewModel shapeCollectionViewModel)
    {
      IgnoreUpdate = Ignore.CalculationAndRasterize;
      bool isRasterzationRunning = FileConversionInternal(shapeCollectionViewModel);
      IgnoreUpdate = isRasterzationRunning
          ? Ignore.None
          : Ignore.Calculation;
      IgnoreUpdate = Ignore.None;
    }

    /// <summary>
    /// Default options go through a separately resolved grading properties object. That object gets
    /// the common stitch density and unit, plus the fully-fashion shape line defaults when settings
    /// exist. Its values are then copied into the collection's own grading properties.
    /// </summary>
    public void LoadDefaultOptions(IShapeCollection shapeData)
    {
      IGradingPropertiesData gradingPropertiesData =
        DependencyInjectionFactory.GetInstance<IGradingPropertiesData>();
      IInterProcessData instance = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      double commonStitchDensitySetting = instance.GetCommonStitchDensitySetting();
      bool commonIsUserInputCmSetting = instance.GetCommonIsUserInputCmSetting();
      XElement shapingSettings = instance.GetFullyFashionShapeSettings();
      gradingPropertiesData.StitchDensityTo = commonStitchDensitySetting;
      // A true cm setting selects cm; anything else selects inch.
      gradingPropertiesData.UserInputUnit = commonIsUserInputCmSetting
                                                ? ShapeInputUnit.cm
                                                : ShapeInputUnit.inch;
      // Without stored settings, the collection keeps whatever default shape line values it
      // already has.
      if (shapingSettings != null)
      {
        try
        {
          // The settings element is turned into text and re-parsed as a YElement, the form that
          // the default shape line values load from.
          YElement input = YElement.Parse(shapingSettings.ToString());
          gradingPropertiesData.DefaultShapeLineValues.Load(input);
          // Any exception from parsing, loading or copying is swallowed. The collection then keeps
          // the values it held before, or only the part copied before the failure.
          gradingPropertiesData.DefaultShapeLineValues.CopyTo(shapeData.Grading.GradingProperties.DefaultShapeLineValues);
        }
        catch
        {
        }
      }

      // These two assignments sit outside the try, so stitch density and unit are applied even
      // when the settings are missing or fail to load.
      shapeData.Grading.GradingProperties.StitchDensityTo = gradingPropertiesData.StitchDensityTo;
      shapeData.Grading.GradingProperties.UserInputUnit = gradingPropertiesData.UserInputUnit;
    }

    /// <summary>
    /// Same as LoadDefaultOptions, but the shape line defaults come from the KW shape settings.
    /// </summary>
    public void LoadDefaultOptionsKw(IShapeCollection shapeData)
    {
      IGradingPropertiesData gradingPropertiesData =
        DependencyInjectionFactory.GetInstance<IGradingPropertiesData>();
      IInterProcessData instance = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      double commonStitchDensitySetting = instance.GetCommonStitchDensitySetting();
      bool commonIsUserInputCmSetting = instance.GetCommonIsUserInputCmSetting();
      XElement shapingSettings = instance.GetKWShapeSettings();
      gradingPropertiesData.StitchDensityTo = commonStitchDensitySetting;
      gradingPropertiesData.UserInputUnit = commonIsUserInputCmSetting
                                                ? ShapeInputUnit.cm
                                                : ShapeInputUnit.inch;
      if (shapingSettings != null)
      {
        try
        {
          YElement input = YElement.Parse(shapingSettings.ToString());
          gradingPropertiesData.DefaultShapeLineValues.Load(input);
          gradingPropertiesData.DefaultShapeLineValues.CopyTo(shapeData.Grading.GradingProperties.DefaultShapeLineValues);
        }
        catch
        {
        }
      }

      shapeData.Grading.GradingProperties.StitchDensityTo = gradingPropertiesData.StitchDensityTo;
      shapeData.Grading.GradingProperties.UserInputUnit = gradingPropertiesData.UserInputUnit;
    }

    /// <summary>
    /// Does nothing for an empty input. The first shape's input type chooses the branch for the
    /// whole input, and the source collection is always taken from the first shape. Grading shapes
    /// are converted to a line shape and matched back by key. All other shapes go through
    /// line-shape file conversion and are localized directly.
    /// </summary>
    public void ImportShape(ICollection<ISingleShapeData> singleShapesToImport, IShapeCollection targetShapeData)
    {
      ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
      if (!singleShapesToImport.Any())
      {
        return;
      }
      ISingleShapeData firstShape = singleShapesToImport.First();
      if (firstShape.ShapeInputType == ShapeInputType.Grading)
      {
        // A first shape without a collection ends the import before anything is converted.
        var shapeData = singleShapesToImport.FirstOrDefault()?.ShapeCollection;
        if (shapeData == null)
        {
          return;
        }

        var shapingGradingToConvert = DependencyInjectionFactory.GetInstance<IShapingGrading>();
        // The source project is wrapped in a temporary view model only for the conversion. The
        // converted collection is read back from the wrapper, and then the wrapper is removed from
        // the factory.
        IPatternProjectDataViewModel wrapPatternProject = ViewModel.Factory.GetTemporaryPatternProjectViewModel(shapeData.PatternProject);
        shapingGradingToConvert.FileConversion(wrapPatternProject.ShapeCollectionViewModel);
        shapeData = wrapPatternProject.ShapeCollectionViewModel.ShapeCollection;
        ViewModel.Factory.RemoveViewModel(wrapPatternProject);
        var convertGradingToLineShape = DependencyInjectionFactory.GetInstance<IConvertGradingToLineShape>();

        var convertedLineShape = convertGradingToLineShape.ConvertToLineShape(shapeData);
        // If the conversion yields nothing, nothing is imported.
        if (convertedLineShape == null)
        {
          return;
        }

        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(convertedLineShape);

        List<Key16> createdShapeKeys = [];

        // Converted shapes are visited by size SortIndex, then by shape SortIndex within each
        // size, so localized copies are created in that order.
        foreach (var singleShape in convertedLineShape.ShapeSizes.OrderBy(itm => itm.SortIndex).SelectMany(shapeSize => shapeSize.SingleShapes.OrderBy(itm => itm.SortIndex)))
        {
          // The double negation means "some input shape has this key". For example, if the
          // converted collection holds keys A, B, C and the input holds A and C, only A and C are
          // localized.
          if (!singleShapesToImport.All(s => !s.Key.Equals(singleShape.Key)))
          {
            var createdSingleShape = localizer.LocalizeShape(singleShape, targetShapeData);
            // The keys of the created copies are recorded, because only those are recalculated
            // below.
            createdShapeKeys.Add(createdSingleShape.Key);
          }
        }

        //ensure, that the calculation is updated for the created ShapeSizes and SingleShapes
        foreach (var singleShapeViewModel in ViewModel.Factory.GetPatternProjectDataViewModel(targetShapeData.PatternProject).ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(size => size.SingleShapeCollection))
        {
          // Matching uses the keys returned by LocalizeShape, not the source keys. Target shapes
          // that existed before the import are therefore not recalculated.
          if (createdShapeKeys.Contains(singleShapeViewModel.Key))
          {
            SingleShapeBusinessBaseInternal.UpdateSingeShapeForLineShape(singleShapeViewModel);
          }
        }
      }
      else
      {
        // Same guard as in the grading branch: no source collection, no import.
        var shapeData = singleShapesToImport.FirstOrDefault()?.ShapeCollection;
        if (shapeData == null)
        {
          return;
        }

        IPatternProjectDataViewModel wrapPatternProject = ViewModel.Factory.GetTemporaryPatternProjectViewModel(shapeData.PatternProject);
        // Conversion goes through the IShapingLineShape instance resolved from the container
        // rather than through this object. The temporary wrapper is removed afterwards.
        DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(wrapPatternProject.ShapeCollectionViewModel);
        shapeData = wrapPatternProject.ShapeCollectionViewModel.ShapeCollection;
        ViewModel.Factory.RemoveViewModel(wrapPatternProject);

        // Each input shape's own collection gets templates before the shape is localized, in input
        // order. Unlike the grading branch, no recalculation is triggered here.
        foreach (var singleShape in singleShapesToImport)
        {
          DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(singleShape.ShapeCollection);
          localizer.LocalizeShape(singleShape, targetShapeData);
        }
      }
    }

    /// <summary>
    /// Moves a single shape between sizes at the data level, then renumbers the view models and
    /// updates control dimensioning. Both collections are renumbered from 1 in their current
    /// collection order. For example, with three shapes left in the target and two in the source,
    /// the indices become 1, 2, 3 and 1, 2.
    /// </summary>
    public void MoveSingleShape(
            IShapeSizeDataViewModel sourceShapeSize,
            IShapeSizeDataViewModel targetShapeSize,
            ISingleShapeDataViewModel singleShapeDataViewModel)
    {
      sourceShapeSize.ShapeSize.MoveSingleShape(
              singleShapeDataViewModel.SingleShape,
              targetShapeSize.ShapeSize);
      // The counter is UInt16, so it wraps past 65535 shapes in one size.
      UInt16 sortIndex = 1;
      foreach (var singleShape in targetShapeSize.SingleShapeCollection)
      {
        singleShape.SortIndex = sortIndex;
        ++sortIndex;
      }

      // The source is renumbered as well, closing the gap left by the moved shape.
      sortIndex = 1;
      foreach (var singleShape in sourceShapeSize.SingleShapeCollection)
      {
        singleShape.SortIndex = sortIndex;
        ++sortIndex;
      }

      // Control dimensioning is updated last, after both sizes carry their final sort indices.
      ControlDimensioningBusinessInternal.UpdateAfterSizeMove(singleShapeDataViewModel, sourceShapeSize, targetShapeSize);
    }
  }
}
