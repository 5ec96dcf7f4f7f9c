/*
 * Sets up a read-only overview of a single pattern. The constructor resolves an overview-specific
 * native fabric view through dependency injection and initialises it with fixed startup
 * parameters: collapsed stitches, forces and helper lines off, and knit-in, knit-out and
 * protection rows on. The class supplies its own writeable-bitmap DirectX wrapper and typed
 * accessors for the native view and wrapper. Mouse-over, centring, syncing and option saving are
 * left empty, so calls to them have no effect for this view.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.FabricView.ViewModels.Modules;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;


namespace Phx.Components.UI.FabricView.ViewModels;


public class OverviewFabricViewViewModel : SinglePatternFabricViewViewModel
{
    public OverviewFabricViewViewModel(ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel) :
        base(stateData, singlePatternDataViewModel)
    {
        if (false /* StateData.PatternProject.ProjectKind == PatternProjectKind.CpsDesignProject (other version) */)
            IsCpsDesignMode = true;

        // If resolution returns null, a message box is shown and the constructor returns early,
        // leaving the native view uninitialised.
        FabricViewCpp = DependencyInjectionFactory.GetInstance<IOverviewSinglePatternFabricViewCpp>();
        if (FabricViewCpp == null)
        {
            System.Windows.MessageBox.Show("FabricViewCpp could not be created", "Dependency Injection Error", System.Windows.MessageBoxButton.OK);
            return;
        }

        // SwitchTessellationFactorAndDensity is taken from InterProcessData at startup; all other
        // flags are fixed here.
        DisplayParameterCpp startupDisplayParameterCpp = new DisplayParameterCpp()
        {
            DisplayMode = StitchDisplayMode.Collapsed,
            ShowLines = false,
            ShowCrosses = false,
            ShowForces = false,
            ShowNormals = false,

            ShowForcesTorsion = false,

            ShowStitches = true,
            ShowDroppedStitches = false,
            ShowForcesPoint =false,
            ShowForcesFloatLeft = false,
            ShowForcesFloatRight = false,
            ShowForcesLoopLower = false,
            ShowForcesLoopUpper = false,
            ShowMultisampling = true,
            ShowStitchDistortion = true,
            ShowYarnTexture = true,
            PullDrawThread = false,
            ShowProtectionRows = true,
            ShowKnitIn = true,
            ShowKnitOut = true,
            SwitchTessellationFactorAndDensity = InterProcessData.GetAvoidIntelGen12TessellationBug(),
        };
        FabricViewCpp.Init((ISinglePatternStateDataBase)StateData, startupDisplayParameterCpp);
    }

    /// <summary>
    /// The getter assumes base.FabricViewCpp holds an IOverviewSinglePatternFabricViewCpp, which
    /// the constructor assigns. Another object type would make the cast throw InvalidCastException,
    /// while null passes through.
    /// </summary>
    public new IOverviewSinglePatternFabricViewCpp FabricViewCpp
    {
        get { return (IOverviewSinglePatternFabricViewCpp)base.FabricViewCpp; }
        set { base.FabricViewCpp = value; }
    }


    /// <summary>
    /// Factory override that gives this view its own wrapper type, which the DirectXWrapper
    /// property below casts back to.
    /// </summary>
    protected override DirectXWrapperBase GetDirectXWrapper()
    {
        return new DirectXWrapperOverviewWriteableBitmap(this);
    }

    public new DirectXWrapperOverviewWriteableBitmap DirectXWrapper => (DirectXWrapperOverviewWriteableBitmap)base.DirectXWrapper;


    /// <summary>
    /// Runs the base start-up first, then forces a full redraw so the overview renders as soon as
    /// DirectX is available.
    /// </summary>
    public override void DirectXIsStarted()
    {
        base.DirectXIsStarted();
        DirectXWrapper.InvalidateAll();
    }

    internal override void UpdateMouseOverState()
    {
    }

    public override void SaveOptions()
    {
    }

    public override void CenterView(uint rowId, int columnIndex)
    {
        
    }
    public override void SyncMousePosition(int columnIndex, uint rowId)
    {
    }

    /// <summary>
    /// Always reports no mouse-over position, returning column 0 and row 0 with false.
    /// </summary>
    public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
    {
        rowId = 0u;
        columnIndex = 0;
        return false;
    }
}
