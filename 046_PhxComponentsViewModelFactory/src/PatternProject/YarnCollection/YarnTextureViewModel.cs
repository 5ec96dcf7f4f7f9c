/*
 * Wraps an IYarnTextureData in a view model that shows its settings in the UI, writes changes back
 * inside a transaction and rebuilds the yarn bitmap when a visual setting changes. A setter
 * compares the new value with the current one and then runs the assignment through UpdateYarn
 * inside a SetYarnElementTransaction. The data object then raises Changed, and
 * OnYarnTextureChanged turns that into property notifications, a bitmap rebuild and a forwarded
 * Changed event. The constructor builds child view models for stitch geometry, yarn colors and
 * color references, which report back through their own events or the internal FireChangeEvent
 * overloads. Cleanup detaches the handlers on the stitch geometry, the yarn colors and the data's
 * Changed event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
  /// <summary>
  /// Most public properties read straight from YarnTextureData, so the data object is the single
  /// source of truth and this class holds no copy of the values.
  /// </summary>
  public class YarnTextureViewModel : YarnElementViewModel, IYarnTextureViewModel
  {
    /// <summary>
    /// Each UiWeakEvent below backs exactly one public event through custom add/remove accessors,
    /// and the matching FireEvent call raises it.
    /// </summary>
    private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();
    private readonly UiWeakEvent bitmapChanged = new UiWeakEvent();
    private readonly UiWeakEvent colorReferenceChanged = new UiWeakEvent();
    private readonly UiWeakEvent colorReferencePointChanged = new UiWeakEvent();
    private readonly UiWeakEvent colorReferencePointCollectionChanged = new UiWeakEvent();

    /// <summary>
    /// The order matters: ColorReferenceItems must exist before the loop at the end fills it, and
    /// the read-only wrapper is built over that same instance so that later adds and removes show
    /// through it.
    /// </summary>
    public YarnTextureViewModel(YarnElementCollectionViewModel parentViewModel, IYarnTextureData yarnTexture)
      : base(parentViewModel, yarnTexture)
    {
      YarnTextureData = yarnTexture;

      // These subscriptions are what keep the view model in sync with the data. Property changes
      // reach OnYarnTextureChanged and reference list changes reach
      // OnColorReferencesCollectionChanged.
      YarnTextureData.Changed += OnYarnTextureChanged;
      YarnTextureData.ColorReferencesCollectionChanged += OnColorReferencesCollectionChanged;

      // The stitch geometry child gets both the parent collection and this texture. Its Changed
      // event is detached again in Cleanup.
      StitchGeometryViewModel = new StitchGeometryViewModel(parentViewModel, this, YarnTextureData.StitchGeometryData);
      StitchGeometryViewModel.Changed += OnStitchGeometryChanged;

      // The concrete YarnColorCollectionViewModel is kept so that Cleanup can call its Cleanup and
      // detach YarnColorCollectionChanged. Any change in the color collection causes a bitmap
      // rebuild.
      YarnColorCollectionViewModelInternal = new YarnColorCollectionViewModel(ParentViewModel,
                                                                              this,
                                                                              YarnTextureData.YarnColorCollectionData);
      YarnColorCollectionViewModelInternal.YarnColorCollectionChanged += OnYarnColorCollectionChanged;

      ColorReferenceItems = new ObservableCollection<IYarnTextureColorReferenceViewModel>();
      ColorReferenceCollection = new ReadOnlyObservableCollection<IYarnTextureColorReferenceViewModel>(ColorReferenceItems);

      // Seeds one color reference view model for each reference already present in the data. Later
      // additions and removals are mirrored by OnColorReferencesCollectionChanged.
      foreach (var referencePoints in ReferencePoints)
      {
        ColorReferenceItems.Add(new YarnTextureColorReferenceViewModel(this, referencePoints));
      }
    }

    public IStitchGeometryViewModel StitchGeometryViewModel { get; }
    /// <summary>
    /// Mutable backing list for ColorReferenceCollection. It changes only in the constructor and in
    /// OnColorReferencesCollectionChanged, so it always mirrors the data's reference list.
    /// </summary>
    internal ObservableCollection<IYarnTextureColorReferenceViewModel> ColorReferenceItems { get; }

    public YarnColorCollectionViewModel YarnColorCollectionViewModelInternal { get; }

    public IYarnColorCollectionViewModel YarnColorCollectionViewModel => YarnColorCollectionViewModelInternal;

    /// <summary>
    /// Read-only wrapper over ColorReferenceItems. Consumers see its changes but cannot add or
    /// remove items themselves.
    /// </summary>
    public ReadOnlyObservableCollection<IYarnTextureColorReferenceViewModel> ColorReferenceCollection { get; }

    public IYarnTextureData YarnTextureData { get; }

    /// <summary>
    /// Live view of the data's reference list, not a snapshot, so each read returns the data's
    /// current list.
    /// </summary>
    public IReadOnlyList<IYarnTextureColorReferenceData> ReferencePoints => YarnTextureData.ColorReferences;

    public event EventHandler<EventArgs<YarnTextureDataProperties>> Changed
    {
      add => changedUiWeakEvent.Add(value);
      remove => changedUiWeakEvent.Remove(value);
    }

    public event EventHandler<EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataProperties>>
      YarnTextureColorReferenceChanged
    {
      add => colorReferenceChanged.Add(value);
      remove => colorReferenceChanged.Remove(value);
    }

    public event EventHandler<EventArgs<IYarnTextureColorReferencePointViewModel, YarnTextureColorReferencePointDataProperties>>
      YarnTextureColorReferencePointChanged
    {
      add => colorReferencePointChanged.Add(value);
      remove => colorReferencePointChanged.Remove(value);
    }

    public event EventHandler<Phx.EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>>
      ColorReferencePointCollectionChanged
    {
      add => colorReferencePointCollectionChanged.Add(value);
      remove => colorReferencePointCollectionChanged.Remove(value);
    }

    public event EventHandler<EventArgs> BitmapChanged
    {
      add => bitmapChanged.Add(value);
      remove => bitmapChanged.Remove(value);
    }

    /// <summary>
    /// Every setter in this class follows the same pattern. An unchanged value returns early so no
    /// empty transaction is opened. Otherwise the assignment is handed to UpdateYarn as an action
    /// and runs inside a SetYarnElementTransaction. The property notification does not come from
    /// the setter; it arrives later through the data's Changed event and OnYarnTextureChanged.
    /// </summary>
    public float TextureScaleX
    {
      get => YarnTextureData.TextureScaleX;
      set
      {
        if (TextureScaleX.Equals(value))
        {
          return;
        }
        
        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,    
                                                                      () => UpdateYarn(() => YarnTextureData.TextureScaleX = value));
      }
    }

    public float TextureScaleY
    {
      get => YarnTextureData.TextureScaleY;
      set
      {
        if (TextureScaleY.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.TextureScaleY = value));
      }
    }


    public float BrightnessLimit
    {
      get => YarnTextureData.BrightnessLimit;
      set
      {
        if (BrightnessLimit.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.BrightnessLimit = value));
      }
    }

    public float YarnWidth
    {
      get => YarnTextureData.YarnWidth;
      set
      {
        if (YarnWidth.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.YarnWidth = value));
      }
    }

    public float MaxBrightnessLimit
    {
      get => YarnTextureData.MaxBrightnessLimit;
      set
      {
        if (MaxBrightnessLimit.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.MaxBrightnessLimit = value));
      }
    }

    /// <summary>
    /// Percentage view of YarnWidth. For example, a stored width of 0.5 reads as 50, and setting 75
    /// stores 0.75. A change to YarnWidth raises notifications for both properties.
    /// </summary>
    public float YarnWidthInPercent
    {
      get => YarnTextureData.YarnWidth * 100;
      set
      {
        if (YarnWidthInPercent.Equals(value))
        {
          return;
        }

        // The conversion happens outside the lambda, so the transaction assigns the value that has
        // already been divided.
        var newValue = value / 100;

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.YarnWidth = newValue));
      }
    }

    public float StitchLength
    {
      get => YarnTextureData.StitchLength;
      set
      {
        if (StitchLength.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.StitchLength = value));
      }
    }

    public float Smoothen
    {
      get => YarnTextureData.Smoothen;
      set
      {
        if (Smoothen.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Smoothen = value));
      }
    }

    public float Straighten
    {
      get => YarnTextureData.Straighten;
      set
      {
        if (Straighten.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Straighten = value));
      }
    }

    public float Indentation
    {
      get => YarnTextureData.Indentation;
      set
      {
        if (Indentation.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Indentation = value));
      }
    }

    public float Transparency
    {
      get => YarnTextureData.Transparency;
      set
      {
        if (Transparency.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Transparency = value));
      }
    }

    public float Denoise
    {
      get => YarnTextureData.Denoise;
      set
      {
        if (Denoise.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Denoise = value));
      }
    }

    public bool Invert
    {
      get => YarnTextureData.Invert;
      set
      {
        if (Invert.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Invert = value));
      }
    }

    public bool SupressMoirePattern
    {
      get => YarnTextureData.SupressMoirePattern;
      set
      {
        if (SupressMoirePattern.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.SupressMoirePattern = value));
      }
    }

    public bool ColorAnalysis
    {
      get => YarnTextureData.ColorAnalysis;
      set
      {
        if (ColorAnalysis.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.ColorAnalysis = value));
      }
    }

    public ColorDefinitionMode ColorDefinitionMode
    {
      get => YarnTextureData.ColorDefinitionMode;
      set
      {
        if (ColorDefinitionMode.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.ColorDefinitionMode = value));
      }
    }

    public float YarnBitmapLenghtInCentimeter
    {
      get => YarnTextureData.YarnBitmapLenghtInCentimeter;
      set
      {
        if (YarnBitmapLenghtInCentimeter.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.YarnBitmapLenghtInCentimeter = value));
      }
    }

    public bool FindBackgroundColor
    {
      get => YarnTextureData.FindBackgroundColor;
      set
      {
        if (FindBackgroundColor.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.FindBackgroundColor = value));
      }
    }

    /// <summary>
    /// Equals on an array compares references, so only assigning the same array instance returns
    /// early, and a new array with equal contents still opens a transaction.
    /// </summary>
    public float[] HueValues
    {
      get => YarnTextureData.HueValues;
      set
      {
        if (HueValues.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.HueValues = value));
      }
    }

    public float[] SaturationValues
    {
      get => YarnTextureData.SaturationValues;
      set
      {
        if (SaturationValues.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.SaturationValues = value));
      }
    }

    /// <summary>
    /// Assigning a new value triggers a bitmap rebuild through OnYarnTextureChanged, like any other
    /// visual setting.
    /// </summary>
    public int ForceUpdate
    {
      get => YarnTextureData.ForceUpdate;
      set
      {
        if (ForceUpdate.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.ForceUpdate = value));
      }
    }

    public float TransparencyThreshold
    {
      get => YarnTextureData.TransparencyThreshold;
      set
      {
        if (TransparencyThreshold.Equals(value))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.TransparencyThreshold = value));
      }
    }

    /// <summary>
    /// Read-only. When the data reports a new width or height, the property notification is raised
    /// and the bitmap is rebuilt.
    /// </summary>
    public uint OriginalBitmapWidth => YarnTextureData.OriginalBitmapWidth;

    public uint OriginalBitmapHeight => YarnTextureData.OriginalBitmapHeight;

    public YarnQualityUnit WeightUnit
    {
      get => YarnTextureData.WeightUnit;
      set
      {
        // Enum values are compared with == here, while the other setters use Equals. Both skip the
        // transaction when nothing changes.
        if (WeightUnit == value)
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.WeightUnit = value));
      }
    }

    public double Weight
    {
      get => YarnTextureData.Weight;
      set
      {
        // Only a difference larger than double.Epsilon counts as a change, so equal values return
        // without opening a transaction.
        if (!(Math.Abs(Weight - value) > double.Epsilon))
        {
          return;
        }

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.Weight = value));
      }
    }

    /// <summary>
    /// Exposed in percent while the data stores a fraction. For example, a stored 0.25 reads as 25,
    /// and setting 40 stores 0.4. The epsilon check compares the percent values before the
    /// division.
    /// </summary>
    public float CoreRadius
    {
      get => YarnTextureData.CoreRadius * 100;
      set
      {
        if (!(Math.Abs(CoreRadius - value) > float.Epsilon))
        {
          return;
        }

        var newValue = value / 100;

        TransactionManagerHelper.UseTransaction(TransactionId.SetYarnElementTransaction,
                                                                      () => UpdateYarn(() => YarnTextureData.CoreRadius = newValue));
      }
    }

    /// <summary>
    /// Builds a new bitmap on every read rather than caching one.
    /// </summary>
    public override BitmapSource LargePreview => LargeThumbnailGenerator.CreateBitmapSource(YarnTextureData, -1);

    public override void Cleanup()
    {
      // The child view model is cast to its concrete type because Cleanup is not part of the
      // interface.
      if (StitchGeometryViewModel != null)
      {
        ((StitchGeometryViewModel)StitchGeometryViewModel)?.Cleanup();
        StitchGeometryViewModel.Changed -= OnStitchGeometryChanged;
      }

      if (YarnColorCollectionViewModel != null)
      {
        ((YarnColorCollectionViewModel)YarnColorCollectionViewModel).YarnColorCollectionChanged -= OnYarnColorCollectionChanged;
        ((YarnColorCollectionViewModel)YarnColorCollectionViewModel).Cleanup();
      }

      // Only the data's Changed handler is detached here. After Cleanup, property changes no
      // longer reach this view model.
      YarnTextureData.Changed -= OnYarnTextureChanged;
    }

    /// <summary>
    /// The helper runs the given assignment, handles the transaction and returns the keys of the
    /// yarns that changed. With a parent, the parent refreshes the bitmaps for all of those yarns
    /// and this method stops there. Without a parent, only this yarn's preview is refreshed, and
    /// only when its YarnKey is among the changed yarns.
    /// </summary>
    internal override void UpdateYarn(Action action)
    {
      var yarns = YarnTextureHelper.HandleTransactionAndGetChangedYarns(YarnTextureCoordinator, action);

      if (ParentViewModel != null)
      {
        ParentViewModel.UpdateYarnBitmaps(yarns);
        return;
      }

      // A null result or a result without this yarn's key means this texture did not change, so
      // the preview is left as it is.
      if (yarns == null || !yarns.Contains(YarnKey))
      {
        return;
      }

      UpdatePreview();
    }

    /// <summary>
    /// Called by a color reference child view model. The event is raised with this texture as
    /// sender and the child as the first argument, so listeners subscribe once here instead of on
    /// each child.
    /// </summary>
    internal void FireChangeEvent(YarnTextureColorReferenceViewModel yarnTextureColorReferenceViewModel,
                                  YarnTextureColorReferenceDataProperties eArgument)
    {
      colorReferenceChanged.FireEvent(this,
                                      new EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataProperties>(
                                        yarnTextureColorReferenceViewModel, eArgument));
    }

    /// <summary>
    /// Forwards changes to the reference point list of one color reference: which reference, what
    /// kind of change and which point.
    /// </summary>
    internal void FireChangeEvent(YarnTextureColorReferenceViewModel x,
                                  YarnTextureColorReferenceDataReferencePointsCollectionChangeType y,
                                  IYarnTextureColorReferencePointData z)
    {
      colorReferencePointCollectionChanged.FireEvent(this,
                                                     new Phx.EventArgs<IYarnTextureColorReferenceViewModel, YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>(
                                                       x, y, z));
    }

    /// <summary>
    /// Forwards a property change of a single reference point, again with this texture as sender.
    /// </summary>
    internal void FireChangeEvent(YarnTextureColorReferencePointViewModel yarnTextureColorReferenceViewModel,
                                  YarnTextureColorReferencePointDataProperties eArgument)
    {
      colorReferencePointChanged.FireEvent(this,
                                           new EventArgs<IYarnTextureColorReferencePointViewModel, YarnTextureColorReferencePointDataProperties>(
                                             yarnTextureColorReferenceViewModel, eArgument));
    }

    /// <summary>
    /// Exchanging data needs nothing beyond a bitmap rebuild.
    /// </summary>
    internal void ExchangeData()
    {
      UpdateBitmap();
    }

    /// <summary>
    /// Central rebuild path used by every handler in this class. The coordinator's cached texture
    /// is invalidated before either event fires, so listeners of this view model and of the parent
    /// run after the invalidation.
    /// </summary>
    internal void UpdateBitmap()
    {
      YarnTextureCoordinator.InvalidateYarnTexture(this); 
      bitmapChanged.FireEvent(this, EventArgs.Empty);
      ParentViewModel?.FireBitmapChangedEvent(this);
    }

    private void OnYarnColorCollectionChanged(object sender, EventArgs e)
    {
      UpdateBitmap();
    }

    /// <summary>
    /// Keeps ColorReferenceItems in step with the data's reference list. Change types other than
    /// Added and Removed are ignored.
    /// </summary>
    private void OnColorReferencesCollectionChanged(object sender,
                                                    EventArgs<YarnTextureDataColorReferencesCollectionChangeType,
                                                      IYarnTextureColorReferenceData> e)
    {
      switch (e.FirstArgument)
      {
        // No duplicate check is made, so each Added notification creates a new child view model.
        case YarnTextureDataColorReferencesCollectionChangeType.Added:
          {
            var colorReferenceViewModel = new YarnTextureColorReferenceViewModel(this, e.SecondArgument);

            ColorReferenceItems.Add(colorReferenceViewModel);
            break;
          }
        case YarnTextureDataColorReferencesCollectionChangeType.Removed:
          {
            // The match is found by reference equality on the data object, and only the first
            // match is removed. An unknown reference leaves the list unchanged.
            var itemToRemove = ColorReferenceItems.FirstOrDefault(itm => itm.YarnTextureColorReferenceData == e.SecondArgument);

            if (itemToRemove != null)
            {
              ((YarnTextureColorReferenceViewModel)itemToRemove).Cleanup();

              ColorReferenceItems.Remove(itemToRemove);
            }

            break;
          }
      }
    }

    /// <summary>
    /// Maps each data property to its view-model property notification. Most cases also rebuild the
    /// bitmap. WeightUnit, Weight, MaxBrightnessLimit and FindBackgroundColor only notify.
    /// </summary>
    private void OnYarnTextureChanged(object sender, EventArgs<YarnTextureDataProperties> e)
    {
      switch (e.Argument)
      {
        case YarnTextureDataProperties.OriginalBitmapWidth:
          OnPropertyChanged(() => OriginalBitmapWidth);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.OriginalBitmapHeight:
          OnPropertyChanged(() => OriginalBitmapHeight);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.TextureScaleX:
          OnPropertyChanged(() => TextureScaleX);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.TextureScaleY:
          OnPropertyChanged(() => TextureScaleY);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.CoreRadius:
          OnPropertyChanged(() => CoreRadius);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.WeightUnit:
          OnPropertyChanged(() => WeightUnit);
          break;
        case YarnTextureDataProperties.Weight:
          OnPropertyChanged(() => Weight);
          break;
        case YarnTextureDataProperties.BrightnessLimit:
          OnPropertyChanged(() => BrightnessLimit);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Smoothen:
          OnPropertyChanged(() => Smoothen);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Straighten:
          OnPropertyChanged(() => Straighten);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Indentation:
          OnPropertyChanged(() => Indentation);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Transparency:
          OnPropertyChanged(() => Transparency);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Invert:
          OnPropertyChanged(() => Invert);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.SupressMoirePattern:
          OnPropertyChanged(() => SupressMoirePattern);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.ColorAnalysis:
          OnPropertyChanged(() => ColorAnalysis);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.ColorDefinitionMode:
          OnPropertyChanged(() => ColorDefinitionMode);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.Denoise:
          OnPropertyChanged(() => Denoise);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.YarnBitmapLenghtInCentimeter:
          OnPropertyChanged(() => YarnBitmapLenghtInCentimeter);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.MaxBrightnessLimit:
          OnPropertyChanged(() => MaxBrightnessLimit);
          break;
        case YarnTextureDataProperties.StitchLength:
          OnPropertyChanged(() => StitchLength);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.SaturationValues:
          OnPropertyChanged(() => SaturationValues);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.HueValues:
          OnPropertyChanged(() => HueValues);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.ForceUpdate:
          OnPropertyChanged(() => ForceUpdate);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.FindBackgroundColor:
          OnPropertyChanged(() => FindBackgroundColor);
          break;
        // One stored width backs two view properties, so both are notified.
        case YarnTextureDataProperties.YarnWidth:
          OnPropertyChanged(() => YarnWidth);
          OnPropertyChanged(() => YarnWidthInPercent);
          UpdateBitmap();
          break;
        case YarnTextureDataProperties.TransparencyThreshold:
          OnPropertyChanged(() => TransparencyThreshold);
          UpdateBitmap();
          break;
      }

      // Runs for every property, including any not listed in the switch, so Changed subscribers
      // see each data change after the notifications and rebuild.
      changedUiWeakEvent.FireEvent(this, new EventArgs<YarnTextureDataProperties>(e.Argument));
    }

    /// <summary>
    /// Subscribed in the constructor and detached in Cleanup.
    /// </summary>
    private void OnStitchGeometryChanged(object sender, EventArgs<StitchGeometryDataProperties> e)
    {
      switch (e.Argument)
      {
        // case StitchGeometryDataProperties.ModelSize: (other version)
        // case StitchGeometryDataProperties.ModelShape:
        // case StitchGeometryDataProperties.CustomShapeModel:
        // case StitchGeometryDataProperties.ModelPose:
        // case StitchGeometryDataProperties.GenerateSmoothBottom:
        // case StitchGeometryDataProperties.GenerateSmoothTop:
        // case StitchGeometryDataProperties.CustomShape:
        //   UpdateBitmap();
        //   break;
        // The parent is told about this change first so it can react before this texture's bitmap
        // is rebuilt.
        // case StitchGeometryDataProperties.ModelIsHalfHidden: (other version)
        //   ParentViewModel?.FireStitchGeometryModelChangedEvent(this);
        //   UpdateBitmap();
        //   break;
      }
    }
  }
}
