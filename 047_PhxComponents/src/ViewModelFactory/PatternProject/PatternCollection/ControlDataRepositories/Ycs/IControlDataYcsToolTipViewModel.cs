namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs
{
    using System.Collections.ObjectModel;
    using Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a yarn carrier list ViewModel.
    /// </summary>
    public interface IControlDataYcsToolTipViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Gets the control data yarn carriers.
        /// </summary>
        IControlDataYcs ControlDataYcs { get; }

        /// <summary>
        /// Gets the yarn carrier item ViewModels.
        /// </summary>
        ReadOnlyCollection<IControlDataItemYcsToolTipViewModel> YcsToolTipItems { get; }
    }
}
