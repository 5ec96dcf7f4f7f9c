using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrange;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.StaticRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.ColorArrangeElement;
using Phx.Components.ViewModelFactory.StaticRepositories.ColorArrangeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.ColorEnd;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingArrangeElement;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleArrangeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleEnd;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
    {
    }
}
