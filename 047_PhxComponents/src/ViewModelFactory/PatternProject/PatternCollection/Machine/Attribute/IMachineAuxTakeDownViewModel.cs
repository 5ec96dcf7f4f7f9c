namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines auxiliary take down attribute ViewModel interface
    /// </summary>
    public interface IMachineAuxTakeDownViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<AuxTakeDownProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribAuxTakeDown DataAttribute { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has take down pressure option.
        /// </summary>
        bool HasTakeDownPressureOption { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        AuxTakeDownType TypeId { get; }
    }
}
