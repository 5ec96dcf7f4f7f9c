namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines Band take down attribute ViewModel interface
    /// </summary>
    public interface IMachineBandTakeDownViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<BandTakeDownProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribBandTakeDown DataAttribute { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is available.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        int TypeId { get; }
    }
}
