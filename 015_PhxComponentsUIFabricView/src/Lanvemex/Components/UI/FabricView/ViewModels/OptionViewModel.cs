/*
 * Keeps the display and test options of a test fabric view and sends them to its native renderer.
 * Each display toggle stores its field. It then calls UpdateDisplayMode, which sends a full
 * DisplayParameterCpp with every flag to FabricViewCpp and invalidates the DirectX and
 * transformation state. The relaxation and Z-step properties call their own native methods
 * instead. ApplyOptions loads startup values into the fields without notifications or native
 * calls. Test values are read from the native view only when FabricViewIsReady runs, and each
 * TestValue edit sends the whole list back through UpdateTestValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.UI.FabricView.ViewModels;

#region base Fabric

public class TestOptionViewModel : OptionViewModelBase
{
    #region Private Fields

    private bool showForcesPoint;
    private bool showForcesTorsion;
    private bool showForcesFloatLeft;
    private bool showForcesFloatRight;
    private bool showForcesLoopLower;
    private bool showForcesLoopUpper;
    /// <summary>
    /// These density defaults (width 30, height 100, reference 10) reach the native view only once
    /// one of the three density properties actually changes, because no constructor or startup path
    /// calls SetStitchDensityValues.
    /// </summary>
    private float testValueStitchDensityWidth = 30;
    private float testValueStitchDensityHeight = 100;
    private float testValueStitchDensityReference = 10;
    private bool showLines;
    private bool showForces;
    private bool showNormals;
    private bool showYarnTexture;
    private bool showMultisampling;
    private bool showStitches;
    private bool showCrosses;
    /// <summary>
    /// Step values start at 1, 1 and 0 on this side only; nothing is sent to the native view until
    /// a setter sees a different value.
    /// </summary>
    private int relaxedStep = 1;
    private int relaxedStepGpu = 1;
    private int stepZ = 0;
    private bool pullDrawThread;
    private bool showProtectionRows;
    private bool showYarnCarrierColors;
    private bool showKnitOut;
    private bool showKnitIn;
    private StitchDisplayMode displayMode = StitchDisplayMode.Expanded;
    private bool showDroppedStitches;
    private bool showDxfShape;
    private bool showStitchDistortion;
    private Color backgroundColor;

    #endregion

    /// <summary>
    /// All options are written straight to their fields here, so construction raises no property
    /// notifications and touches neither FabricViewCpp nor the DirectX wrapper. TestValues stays
    /// empty until FabricViewIsReady loads it.
    /// </summary>
    public TestOptionViewModel(TestFabricViewViewModel testFabricViewViewModel)
    {
        TestFabricViewViewModel = testFabricViewViewModel;

        TestValues = [];
            
        backgroundColor = Colors.Black;
        showYarnTexture = true;
        showMultisampling = true;
        showStitches = true;
        showCrosses = false;
        showLines = false;
        showForces = false;
        showDxfShape = true;
        showForcesPoint = true;
        showForcesTorsion = true;
        showForcesFloatLeft = true;
        showForcesFloatRight = true;
        showForcesLoopLower = true;
        showForcesLoopUpper = true;
        displayMode = StitchDisplayMode.Expanded;
        showStitchDistortion = true;
    }

    /// <summary>
    /// Only raises a notification when the colour changes. The colour is not part of
    /// DisplayParameterCpp, so setting it does not call UpdateDisplayMode.
    /// </summary>
    public override Color BackgroundColor
    {
        get { return backgroundColor; }
        set
        {
            if (!BackgroundColor.Equals(value))
            {
                backgroundColor = value;
                OnAutoPropertyChanged(nameof(BackgroundColor));
            }
        }
    }


    /// <summary>
    /// Must run once the native view can answer GetTestValues. Each call rebuilds TestValues from
    /// scratch.
    /// </summary>
    internal void FabricViewIsReady()
    {
        LoadTestValues();
    }

    public TestFabricViewViewModel TestFabricViewViewModel { get; }

    /// <summary>
    /// Copies the startup parameters into the backing fields only. It raises no PropertyChanged and
    /// does not call UpdateDisplayMode, so bound controls and the native view pick up these values
    /// only through later refreshes or setter calls. BackgroundColor and the step and density
    /// values are not taken from the parameters.
    /// </summary>
    internal void ApplyOptions(DisplayParameterCpp startupDisplayParameterCpp)
    {
        showYarnTexture = startupDisplayParameterCpp.ShowYarnTexture;
        showMultisampling = startupDisplayParameterCpp.ShowMultisampling;
        displayMode = startupDisplayParameterCpp.DisplayMode;
        showStitchDistortion = startupDisplayParameterCpp.ShowStitchDistortion;
        showStitches = startupDisplayParameterCpp.ShowStitches;
        showDroppedStitches = startupDisplayParameterCpp.ShowDroppedStitches;
        showLines = startupDisplayParameterCpp.ShowLines;
        showCrosses = startupDisplayParameterCpp.ShowCrosses;
        showForces = startupDisplayParameterCpp.ShowForces;
        showNormals = startupDisplayParameterCpp.ShowNormals;
        showDxfShape = startupDisplayParameterCpp.ShowDxfShape;
        showProtectionRows = startupDisplayParameterCpp.ShowProtectionRows;
        showYarnCarrierColors = startupDisplayParameterCpp.ShowYarnCarrierColors;
        showKnitIn = startupDisplayParameterCpp.ShowKnitIn;
        showKnitOut = startupDisplayParameterCpp.ShowKnitOut;
        pullDrawThread = startupDisplayParameterCpp.PullDrawThread;
        showForcesPoint = startupDisplayParameterCpp.ShowForcesPoint;
        showForcesTorsion = startupDisplayParameterCpp.ShowForcesTorsion;
        showForcesFloatLeft = startupDisplayParameterCpp.ShowForcesFloatLeft;
        showForcesFloatRight = startupDisplayParameterCpp.ShowForcesFloatRight;
        showForcesLoopLower = startupDisplayParameterCpp.ShowForcesLoopLower;
        showForcesLoopUpper = startupDisplayParameterCpp.ShowForcesLoopUpper;
    }

    /// <summary>
    /// A change sends the new mode to the native view first, then raises the notification for
    /// DisplayMode and for all three IsDisplayMode*Active flags, so every radio-style binding
    /// re-reads its state.
    /// </summary>
    public StitchDisplayMode DisplayMode
    {
        get { return displayMode; }
        set
        {
            if (DisplayMode != value)
            {
                displayMode = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(DisplayMode));
                OnPropertyChanged(() => IsDisplayModeExpandedActive);
                OnPropertyChanged(() => IsDisplayModeCollapsedActive);
                OnPropertyChanged(() => IsDisplayModeRelaxedActive);
            }
        }
    }

    /// <summary>
    /// Works as one radio-button flag. Setting true switches DisplayMode, for example from
    /// Collapsed to Expanded, which also raises Collapsed and Expanded so both buttons update.
    /// Setting false leaves DisplayMode unchanged, and the getter then still returns true, so only
    /// another mode's flag can clear it.
    /// </summary>
    public bool IsDisplayModeExpandedActive
    {
        get { return DisplayMode == StitchDisplayMode.Expanded; }
        set
        {
            if (IsDisplayModeExpandedActive != value)
            {
                if (value)
                {
                    DisplayMode = StitchDisplayMode.Expanded;
                }

                OnAutoPropertyChanged(nameof(IsDisplayModeExpandedActive));
            }
        }
    }

    public bool IsDisplayModeCollapsedActive
    {
        get { return DisplayMode == StitchDisplayMode.Collapsed; }
        set
        {
            if (IsDisplayModeCollapsedActive != value)
            {
                if (value)
                {
                    DisplayMode = StitchDisplayMode.Collapsed;
                }

                OnAutoPropertyChanged(nameof(IsDisplayModeCollapsedActive));
            }
        }
    }

    public bool IsDisplayModeRelaxedActive
    {
        get { return DisplayMode == StitchDisplayMode.Relaxed; }
        set
        {
            if (IsDisplayModeRelaxedActive != value)
            {
                if (value)
                {
                    DisplayMode = StitchDisplayMode.Relaxed;
                }

                OnAutoPropertyChanged(nameof(IsDisplayModeRelaxedActive));
            }
        }
    }

    /// <summary>
    /// This and the other change-checked Show* setters follow one pattern. The field is stored
    /// first, because UpdateDisplayMode reads the current property values to build its snapshot,
    /// and the notification is raised after the native update.
    /// </summary>
    public bool ShowDroppedStitches
    {
        get { return showDroppedStitches; }
        set
        {
            if (ShowDroppedStitches != value)
            {
                showDroppedStitches = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowDroppedStitches));
            }
        }
    }

    public bool ShowDxfShape
    {
        get { return showDxfShape; }
        set
        {
            if (ShowDxfShape != value)
            {
                showDxfShape = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowDxfShape));
            }
        }
    }

    public bool PullDrawThread
    {
        get { return pullDrawThread; }
        set
        {
            if (PullDrawThread != value)
            {
                pullDrawThread = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(PullDrawThread));
            }
        }
    }

    public bool ShowProtectionRows
    {
        get { return showProtectionRows; }
        set
        {
            if (ShowProtectionRows != value)
            {
                showProtectionRows = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowProtectionRows));
            }
        }
    }

    public bool ShowYarnCarrierColors
    {
        get { return showYarnCarrierColors; }
        set
        {
            if (ShowYarnCarrierColors != value)
            {
                showYarnCarrierColors = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowYarnCarrierColors));
            }
        }
    }

    public bool ShowKnitIn
    {
        get { return showKnitIn; }
        set
        {
            if (ShowKnitIn != value)
            {
                showKnitIn = value;

                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowKnitIn));
            }
        }
    }

    public bool ShowKnitOut
    {
        get { return showKnitOut; }
        set
        {
            if (ShowKnitOut != value)
            {
                showKnitOut = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowKnitOut));
            }
        }
    }

    public bool ShowStitchDistortion
    {
        get { return showStitchDistortion; }
        set
        {
            if (ShowStitchDistortion != value)
            {
                showStitchDistortion = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowStitchDistortion));
            }
        }
    }

    public bool ShowYarnTexture
    {
        get { return showYarnTexture; }
        set
        {
            if (ShowYarnTexture != value)
            {
                showYarnTexture = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowYarnTexture));
            }
        }
    }

    public bool ShowMultisampling
    {
        get { return showMultisampling; }
        set
        {
            if (ShowMultisampling != value)
            {
                showMultisampling = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowMultisampling));
            }
        }
    }

    public bool ShowStitches
    {
        get { return showStitches; }
        set
        {
            if (ShowStitches != value)
            {
                showStitches = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowStitches));
            }
        }
    }


    /// <summary>
    /// Any of the three density properties sends all three current values together, so changing
    /// width from 30 to 40 sends height 100, width 40, reference 10. Comparison uses float Equals,
    /// so a NaN assignment counts as unchanged when the stored value is already NaN.
    /// </summary>
    public float TestValueStitchDensityWidth
    {
        get { return testValueStitchDensityWidth; }
        set
        {
            if (!TestValueStitchDensityWidth.Equals(value))
            {
                testValueStitchDensityWidth = value;
                SetStitchDensityValues();
                OnAutoPropertyChanged(nameof(TestValueStitchDensityWidth));
            }
        }
    }

    public float TestValueStitchDensityHeight
    {
        get { return testValueStitchDensityHeight; }
        set
        {
            if (!TestValueStitchDensityHeight.Equals(value))
            {
                testValueStitchDensityHeight = value;
                SetStitchDensityValues();
                OnAutoPropertyChanged(nameof(TestValueStitchDensityHeight));
            }
        }
    }

    public float TestValueStitchDensityReference
    {
        get { return testValueStitchDensityReference; }
        set
        {
            if (!TestValueStitchDensityReference.Equals(value))
            {
                testValueStitchDensityReference = value;
                SetStitchDensityValues();
                OnAutoPropertyChanged(nameof(TestValueStitchDensityReference));
            }
        }
    }

    public bool ShowLines
    {
        get { return showLines; }
        set
        {
            if (ShowLines != value)
            {
                showLines = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowLines));
            }
        }
    }

    public bool ShowForces
    {
        get { return showForces; }
        set
        {
            if (ShowForces != value)
            {
                showForces = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowForces));
            }
        }
    }

    public bool ShowNormals
    {
        get { return showNormals; }
        set
        {
            if (ShowNormals != value)
            {
                showNormals = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowNormals));
            }
        }
    }

    /// <summary>
    /// Unlike the other toggles, the six ShowForces* setters have no change check, so every
    /// assignment, even of the current value, triggers a native update, invalidation and
    /// notification.
    /// </summary>
    public bool ShowForcesPoint
    {
        get => showForcesPoint;
        set 
        {
            showForcesPoint = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesPoint));
        }
    }

    public bool ShowForcesTorsion
    {
        get => showForcesTorsion;
        set
        {
            showForcesTorsion = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesTorsion));
        }
    }
    public bool ShowForcesFloatLeft
    {
        get => showForcesFloatLeft;
        set
        {
            showForcesFloatLeft = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesFloatLeft));
        }
    }
    public bool ShowForcesFloatRight
    {
        get => showForcesFloatRight;
        set
        {
            showForcesFloatRight = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesFloatRight));
        }
    }
    public bool ShowForcesLoopLower
    {
        get => showForcesLoopLower;
        set
        {
            showForcesLoopLower = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesLoopLower));
        }
    }
    public bool ShowForcesLoopUpper
    {
        get => showForcesLoopUpper;
        set
        {
            showForcesLoopUpper = value;
            UpdateDisplayMode();
            OnAutoPropertyChanged(nameof(ShowForcesLoopUpper));
        }
    }

   
    public bool ShowCrosses
    {
        get { return showCrosses; }
        set
        {
            if (ShowCrosses != value)
            {
                showCrosses = value;
                UpdateDisplayMode();
                OnAutoPropertyChanged(nameof(ShowCrosses));
            }
        }
    }


    /// <summary>
    /// Tells the native view which relaxation step to show. The false flag separates this from
    /// RelaxedStepGpu, which makes the same call with true. After the call the rendering is
    /// invalidated and the tooltip is reset so it does not describe the previous step.
    /// </summary>
    public int RelaxedStep
    {
        get { return relaxedStep; }
        set
        {
            if (RelaxedStep != value)
            {
                relaxedStep = value;
                TestFabricViewViewModel.FabricViewCpp.ShowRelaxationStep(value, false);
                TestFabricViewViewModel.DirectXWrapper.InvalidateAll();
                TestFabricViewViewModel.MouseHandler.InvalidToolTip();
                OnAutoPropertyChanged(nameof(RelaxedStep));
            }
        }
    }
    /// <summary>
    /// Same sequence as RelaxedStep, but passes true to ShowRelaxationStep. The two step values are
    /// stored separately, so switching between them keeps each one's last value here.
    /// </summary>
    public int RelaxedStepGpu
    {
        get { return relaxedStepGpu; }
        set
        {
            if (RelaxedStepGpu != value)
            {
                relaxedStepGpu = value;
                TestFabricViewViewModel.FabricViewCpp.ShowRelaxationStep(value, true);

                TestFabricViewViewModel.DirectXWrapper.InvalidateAll();
                TestFabricViewViewModel.MouseHandler.InvalidToolTip();
                OnAutoPropertyChanged(nameof(RelaxedStepGpu));
            }
        }
    }

    /// <summary>
    /// Sends the Z step to the native view, then repaints and clears the tooltip in the same order
    /// as the relaxation steps.
    /// </summary>
    public int StepZ
    {
        get { return stepZ; }
        set
        {
            if (StepZ != value)
            {
                stepZ = value;
                TestFabricViewViewModel.FabricViewCpp.ShowStepZToDisplay(value);
                TestFabricViewViewModel.DirectXWrapper.InvalidateAll();                
                TestFabricViewViewModel.MouseHandler.InvalidToolTip();
                OnAutoPropertyChanged(nameof(StepZ));
            }
        }
    }


    /// <summary>
    /// Filled only by LoadTestValues, and every TestValue in it points back to this view model, so
    /// editing one item sends the whole collection to the native side.
    /// </summary>
    public ObservableCollection<TestValue> TestValues { get; }

    /// <summary>
    /// The native call takes height before width, the reverse of the property declaration order.
    /// The transformation handler is invalidated along with the DirectX wrapper because density
    /// changes the stitch geometry.
    /// </summary>
    private void SetStitchDensityValues()
    {
        TestFabricViewViewModel.FabricViewCpp.SetTestValuesStitchDensity(TestValueStitchDensityHeight, TestValueStitchDensityWidth, TestValueStitchDensityReference);
        TestFabricViewViewModel.DirectXWrapper.InvalidateAll();
        TestFabricViewViewModel.TransformationHandler.InvalidateAll();
    }

    /// <summary>
    /// Clears before adding, so repeated calls replace the list instead of appending duplicates.
    /// Each item keeps the native name, range and LogicInteger flag.
    /// </summary>
    private void LoadTestValues()
    {
        var allTestValues = TestFabricViewViewModel.FabricViewCpp.GetTestValues();
        TestValues.Clear();
        foreach (var testValueCpp in allTestValues)
        {
            TestValues.Add(new TestValue(this, testValueCpp.Value, testValueCpp.Name, testValueCpp.MinValue,
                testValueCpp.MaxValue, testValueCpp.LogicInteger));
        }
    }


    /// <summary>
    /// Builds a full snapshot of every display flag on each call rather than only the changed one,
    /// so the native side always gets a consistent set. DisplayParameterCpp members not listed
    /// here, such as SwitchTessellationFactorAndDensity, keep the value a new instance has. The
    /// cast routes the call to the IFabricViewCppBase member.
    /// </summary>
    private void UpdateDisplayMode()
    {

        DisplayParameterCpp displayModeCpp = new DisplayParameterCpp()
        {
            ShowYarnTexture = this.ShowYarnTexture,
            ShowMultisampling = this.ShowMultisampling,
            DisplayMode = this.DisplayMode,
            ShowStitchDistortion = this.ShowStitchDistortion,

            ShowStitches = this.ShowStitches,
            ShowDroppedStitches = this.ShowDroppedStitches,
            ShowYarnCarrierColors = this.ShowYarnCarrierColors,
            ShowLines = this.ShowLines,
            ShowCrosses = this.ShowCrosses,
            ShowForces = this.ShowForces,
            ShowNormals = ShowNormals,
            ShowDxfShape = ShowDxfShape,
            ShowForcesPoint = ShowForcesPoint,
            ShowForcesTorsion = ShowForcesTorsion,
            ShowForcesFloatLeft = ShowForcesFloatLeft,
            ShowForcesFloatRight = ShowForcesFloatRight,
            ShowForcesLoopLower = ShowForcesLoopLower,
            ShowForcesLoopUpper = ShowForcesLoopUpper,
            PullDrawThread = PullDrawThread,
            ShowProtectionRows = ShowProtectionRows,
            ShowKnitIn = ShowKnitIn,
            ShowKnitOut = ShowKnitOut,
        };
        ((IFabricViewCppBase)TestFabricViewViewModel.FabricViewCpp).UpdateDisplayMode(displayModeCpp);

        // The invalidations come after the native update so that the repaint uses the new
        // parameters.
        TestFabricViewViewModel.DirectXWrapper.InvalidateAll();
        TestFabricViewViewModel.TransformationHandler.InvalidateAll();

        // Timing data is read back only after the update, so it reflects the parameters just
        // applied.
        TestFabricViewViewModel.DirectXWrapper.DistortionTimingInformation = TestFabricViewViewModel.FabricViewCpp.GetDistortionTimingInformation();
    }
        
    /// <summary>
    /// Sends a fresh list with the value, range and name of every entry, in collection order, even
    /// when only one entry changed. Only the DirectX wrapper is invalidated here, not the
    /// transformation handler.
    /// </summary>
    internal void UpdateTestValues()
    {
        var newTestValues = new List<TestValueCli>();
        foreach (var testValue in TestValues)
        {
            newTestValues.Add(new TestValueCli()
            {
                Value = testValue.Value,
                MinValue = testValue.MinValue,
                MaxValue = testValue.MaxValue,
                Name = testValue.Name
            });
        }

        TestFabricViewViewModel.FabricViewCpp.SetTestValues(newTestValues);
        TestFabricViewViewModel.DirectXWrapper.InvalidateAll();
    }
}
#endregion

/// <summary>
/// One named, bounded test parameter read from the native view. Its Value setter pushes the whole
/// owning collection back through the option view model.
/// </summary>
public class TestValue : BindingBase
{
    private float value;
    private float minValue;
    private float maxValue;

    /// <summary>
    /// The fields are assigned directly, so creating an item neither notifies nor calls
    /// UpdateTestValues.
    /// </summary>
    public TestValue(TestOptionViewModel optionViewModel, float initValue, string name, float minValue, float maxValue, bool logicInteger)
    {
        LogicInteger = logicInteger;
        this.value = initValue;
        this.Name = name;
        this.minValue = minValue;
        this.maxValue = maxValue;
        this.OptionViewModel = optionViewModel;
    }

    public bool LogicInteger { get; }
    public string Name { get; }
    public TestOptionViewModel OptionViewModel { get; }
    /// <summary>
    /// The new value is sent to the native side before the notifications. ValueAsInt is notified
    /// too, because it is derived from the same field.
    /// </summary>
    public float Value
    {
        get { return value; }
        set
        {
            if (!Value.Equals(value))
            {
                this.value = value;
                OptionViewModel.UpdateTestValues();
                OnAutoPropertyChanged(nameof(Value));
                OnPropertyChanged(() => ValueAsInt);
            }
        }
    }

    /// <summary>
    /// The cast truncates toward zero, so 2.7 reads as 2 and -2.7 as -2. Setting an int goes
    /// through Value, which widens it to float and keeps the change check and native update.
    /// </summary>
    public int ValueAsInt
    {
        get
        {
            return (int)this.value;
        }
        set {Value = value;}
    }

    /// <summary>
    /// Changing MinValue or MaxValue only notifies. Value is not clamped to the new range, and the
    /// native side receives the new bounds only with the next Value change.
    /// </summary>
    public float MinValue
    {
        get { return minValue; }
        set
        {
            if (!MinValue.Equals(value))
            {
                minValue = value;
                OnAutoPropertyChanged(nameof(MinValue));
            }
        }
    }

    public float MaxValue
    {
        get { return maxValue; }
        set
        {
            if (!MaxValue.Equals(value))
            {
                maxValue = value;
                OnAutoPropertyChanged(nameof(MaxValue));
            }
        }
    }
}
