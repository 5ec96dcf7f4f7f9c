/*
 * Connects the fabric view's options to its rendering. The display-mode flags and background color
 * are read from and written to the injected fabric option view model. Each reported option change
 * that affects drawing rebuilds the native display parameters, pushes them to the fabric view and
 * invalidates the DirectX wrapper and the transformation handler. It also listens to the general
 * tooltip options and forwards the selected tooltip configuration to the fabric view's mouse-over
 * tooltip. Both subscriptions are made in the constructor and removed in Cleanup.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Native.Types;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.UI.FabricView.ViewModels;
public class OptionViewModel : OptionViewModelBase
{
    private bool canActivateShapeAdjust;

    [SuppressMessage("VisionBase - Best Practice", "VisionBase0016:Potential UDE: There is a memory leak because RaisePropertyChanged can only work on objects that derive from ObservableObject", Justification = "<Pending>")]
    public OptionViewModel(FabricViewViewModel fabricViewViewModel, IFabricViewOptionViewModel fabricViewOptionViewModel)
    {
        FabricViewViewModel = fabricViewViewModel;
        FabricViewOptionViewModel = fabricViewOptionViewModel;
        FabricViewOptionViewModel.Changed += OnFabricViewOptionViewModelChanged;
        GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.PropertyChangedEvent += OnOptionViewModelChanged;
        // Applies the current tooltip configuration once at construction by calling the handler as
        // if that property had changed; nothing happens if the tooltip view model does not exist
        // yet.
        OnOptionViewModelChanged(null, SymbolViewToolTipOptionProperties.CurrentToolTipConfiguration);
        // Read once here; after that, the flag changes only through the CanActivateShapeAdjust
        // setter.
        canActivateShapeAdjust = fabricViewViewModel.SinglePatternDataViewModel.HasPendingForms;
    }

    public override void Cleanup()
    {
        // Both handlers are removed before base cleanup, so the option models stop calling into
        // this instance once it is cleaned up.
        FabricViewOptionViewModel.Changed -= OnFabricViewOptionViewModelChanged;
        GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.PropertyChangedEvent -= OnOptionViewModelChanged;
        base.Cleanup();
    }

    #region Colors

    /// <summary>
    /// There is no local field: the color is stored in the fabric option model, and the getter
    /// always reads it from there.
    /// </summary>
    public override Color BackgroundColor
    {
        get => FabricViewOptionViewModel.BackgroundColor;
        set
        {
            if (!BackgroundColor.Equals(value))
            {
                FabricViewOptionViewModel.BackgroundColor = value;
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    public IFabricViewOptionViewModel FabricViewOptionViewModel { get; }
    public FabricViewViewModel FabricViewViewModel { get; }

    #region Display Mode

    /// <summary>
    /// The four display-mode flags act like radio buttons over the single StitchDisplayMode value.
    /// Setting a flag to true switches the mode. Setting it to false changes nothing but still
    /// notifies, so bindings read the unchanged value again. Example: with mode Expanded, setting
    /// IsDisplayModeRelaxedActive to true stores Relaxed, and IsDisplayModeExpandedActive then
    /// reads false; the other flags are re-notified when the option model reports the mode change.
    /// </summary>
    public bool IsDisplayModeExpandedActive
    {
        get
        {
            return FabricViewOptionViewModel.StitchDisplayMode == StitchDisplayMode.Expanded;
        }
        set
        {
            if (IsDisplayModeExpandedActive != value)
            {
                if (value)
                {
                    FabricViewOptionViewModel.StitchDisplayMode = StitchDisplayMode.Expanded;
                }

                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsDisplayModeCollapsedActive
    {
        get
        {
            return FabricViewOptionViewModel.StitchDisplayMode == StitchDisplayMode.Collapsed;
        }
        set
        {
            if (IsDisplayModeCollapsedActive != value)
            {
                if (value)
                {
                    FabricViewOptionViewModel.StitchDisplayMode = StitchDisplayMode.Collapsed;
                }

                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsDisplayModeRelaxedActive
    {
        get
        {
            return FabricViewOptionViewModel.StitchDisplayMode == StitchDisplayMode.Relaxed;
        }
        set
        {
            if (IsDisplayModeRelaxedActive != value)
            {
                if (value)
                {
                    FabricViewOptionViewModel.StitchDisplayMode = StitchDisplayMode.Relaxed;
                }

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Starts from whether the single pattern data had pending forms when this view model was
    /// constructed.
    /// </summary>
    public bool CanActivateShapeAdjust
    {
        get => canActivateShapeAdjust;
        set
        {
            if (value == canActivateShapeAdjust)
            {
                return;
            }

            canActivateShapeAdjust = value;
            OnPropertyChanged(() => CanActivateShapeAdjust);
        }
    }

    public bool IsDisplayModeShapeActive
    {
        get
        {
            return FabricViewOptionViewModel.StitchDisplayMode == StitchDisplayMode.ShapeAdjusted;
        }
        set
        {
            if (IsDisplayModeShapeActive != value)
            {
                if (value)
                {
                    FabricViewOptionViewModel.StitchDisplayMode = StitchDisplayMode.ShapeAdjusted;
                }

                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    /// <summary>
    /// Only yarn texture, display mode, stitch distortion, dropped stitches, yarn carrier colors,
    /// pull draw thread and protection rows follow the options. Multisampling, stitches, knit-in
    /// and knit-out are always on. Lines, crosses, normals, the shape outline and every force
    /// display are always off. The tessellation switch is read from InterProcessData.
    /// </summary>
    internal DisplayParameterCpp GetDisplayParameter()
    {
        var displayParameter = new DisplayParameterCpp
        {
            ShowYarnTexture = FabricViewOptionViewModel.ShowYarnTexture,
            ShowMultisampling = true,
            DisplayMode = FabricViewOptionViewModel.StitchDisplayMode,
            ShowStitchDistortion = FabricViewOptionViewModel.ShowStitchDistortion,
            ShowStitches = true,
            ShowDroppedStitches = FabricViewOptionViewModel.ShowDroppedStitches,
            ShowYarnCarrierColors = FabricViewOptionViewModel.ShowYarnCarrierColors,
            ShowLines = false,
            ShowCrosses = false,
            ShowForces = false,
            ShowNormals = false,
            ShowDxfShape = false,
            ShowForcesPoint = false,
            ShowForcesTorsion = false,
            ShowForcesFloatLeft = false,
            ShowForcesFloatRight = false,
            ShowForcesLoopLower = false,
            ShowForcesLoopUpper = false,
            PullDrawThread = FabricViewOptionViewModel.PullDrawThread,
            ShowProtectionRows = FabricViewOptionViewModel.ShowProtectionRows,
            ShowKnitIn = true,
            ShowKnitOut = true,
            SwitchTessellationFactorAndDensity = InterProcessData.GetAvoidIntelGen12TessellationBug()
        };

        return displayParameter;
    }

    private void OnOptionViewModelChanged(object sender, SymbolViewToolTipOptionProperties e)
    {
        // The tooltip view model is read from the fabric view model on every call; when it is
        // null, the change is ignored.
        var needleDataToolTipViewModel = FabricViewViewModel.MouseOverToolTipViewModel;
        if (needleDataToolTipViewModel == null)
        {
            return;
        }

        switch (e)
        {
            case SymbolViewToolTipOptionProperties.IsSymbolViewToolTipActive:
                // Only activation is handled; when the tooltip becomes inactive, nothing is
                // updated here.
                if (GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive)
                {
                    needleDataToolTipViewModel.UpdateAfterIsActiveChanged();
                }
                break;

            case SymbolViewToolTipOptionProperties.CurrentToolTipConfiguration:
                SetToolTipConfiguration(needleDataToolTipViewModel);
                break;
        }
    }

    private void OnFabricViewOptionViewModelChanged(object sender, EventArgs<FabricViewOptionProperties> e)
    {
        // Options that affect drawing rebuild the display parameters, the background color only
        // notifies, and any other property is ignored.
        switch (e.Argument)
        {
            case FabricViewOptionProperties.ShowYarnTexture:
            case FabricViewOptionProperties.ShowStitchDistortion:
            case FabricViewOptionProperties.ShowDroppedStitches:
            case FabricViewOptionProperties.ShowProtectionRows:
            case FabricViewOptionProperties.PullDrawThread:
            case FabricViewOptionProperties.ShowYarnCarrierColors:
            // case FabricViewOptionProperties.ShowWorkflowYarnCarrierColors: (other version)
                UpdateDisplayMode();
                break;

            // A mode change also re-notifies all four flags, because every one of their getters
            // depends on the same mode value.
            case FabricViewOptionProperties.StitchDisplayMode:
                UpdateDisplayMode();
                OnPropertyChanged(() => IsDisplayModeExpandedActive);
                OnPropertyChanged(() => IsDisplayModeCollapsedActive);
                OnPropertyChanged(() => IsDisplayModeRelaxedActive);
                OnPropertyChanged(() => IsDisplayModeShapeActive);
                break;

            case FabricViewOptionProperties.BackgroundColor:
                // The color is always read from the option model, so only a notification is needed
                // here.
                OnPropertyChanged(() => BackgroundColor);
                break;
        }
    }

    /// <summary>
    /// The native fabric view receives the new parameters before both invalidations, so the next
    /// redraw uses them.
    /// </summary>
    private void UpdateDisplayMode()
    {
        var displayParameter = GetDisplayParameter();
        FabricViewViewModel.FabricViewCpp.UpdateDisplayMode(displayParameter);
        FabricViewViewModel.DirectXWrapper.InvalidateAll();
        FabricViewViewModel.TransformationHandler.InvalidateAll();
    }
}
