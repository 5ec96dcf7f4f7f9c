namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs
{
    using Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

    /// <summary>
    /// Defines a yarn carrier properties ViewModel.
    /// </summary>
    public interface IControlDataItemYcsToolTipViewModel : IRepositoryItem
    {
        /// <summary>
        /// Gets the control data.
        /// </summary>
        IControlDataYc ControlDataYc { get; }

        /// <summary>
        /// Gets the YC table item ViewModel.
        /// </summary>
        ITableItemYcViewModel YcTableItemViewModel { get; }

        /// <summary>
        /// Gets the plating yarn carrier control data item ViewModel.
        /// </summary>
        ITableItemPlatingYarnCarrierViewModel TableItemPlatingYarnCarrierViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether to show YPI1 as start.
        /// </summary>
        bool ShowYpi1 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi2 as stop.
        /// </summary>
        bool ShowYpi2 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi3 as borderline.
        /// </summary>
        bool ShowYpi3 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi4 as reset.
        /// </summary>
        bool ShowYpi4 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi5 as dubbing.
        /// </summary>
        bool ShowYpi5 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi6 as auxiliary thread holding.
        /// </summary>
        bool ShowYpi6 { get; }

        /// <summary>
        /// Gets a value indicating whether to show ypi7 as attractor.
        /// </summary>
        bool ShowYpi7 { get; }
        
        /// <summary>
        /// Gets a value indicating whether to show ypi8 as tension control.
        /// </summary>
        bool ShowYpi8 { get; }

        /// <inheritdoc cref="ControlDataYcs.LastUsedRow"/>
        IRowData LastUsedRow { get; }

        /// <inheritdoc cref="StartNeedle"/>
        int StartNeedle { get; }

        /// <inheritdoc cref="EndNeedle"/>
        int EndNeedle { get; }

        /// <summary>
        /// Gets a value indicating whether pattern ends behind the specific mesh column.
        /// </summary>
        bool MoveToRight { get; }

        /// <summary>
        /// Gets a value indicating whether pattern ends before the specific mesh column.
        /// </summary>
        bool MoveToLeft { get; }

        /// <summary>
        /// Gets the correction value for the left side in Dezi Nic.
        /// </summary>
        double CorrectionLeftDeziNic { get; }

        /// <summary>
        /// Gets the correction value for the right side in Dezi Nic.
        /// </summary>
        double CorrectionRightDeziNic { get; }

        /// <summary>
        /// Gets the optimized border position for the left side in Dezi Nic.
        /// </summary>
        double YdOptimizeLeftDeziNic { get; }

        /// <summary>
        /// Gets the optimized border position for the right side in Dezi Nic.
        /// </summary>
        double YdOptimizeRightDeziNic { get; }

        /// <summary>
        /// Gets the border position for the left side in Dezi Nic.
        /// </summary>
        double YcLeft { get; }

        /// <summary>
        /// Gets the border position for the right side in Dezi Nic.
        /// </summary>
        double YcRight { get; }

        /// <summary>
        /// Gets the border representation.
        /// </summary>
        string BorderPos { get; }

        /// <summary>
        /// Gets the clamp representation.
        /// </summary>
        string Clamp { get; }
    }
}
