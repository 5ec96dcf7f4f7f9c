namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using Data.PatternData.Machine;

    using Base;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines a machines memory upgrade attribute ViewModel interface
    /// </summary>
    public interface IMachineMemoryUpgradeViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<MemoryUpgradeProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribMemoryUpgrade DataAttribute { get; }

        /// <summary>
        /// Gets or sets the memory identifier.
        /// </summary>
        int MemoryID { get; set; }

        /// <summary>
        /// Gets the possible machine memory configurations.
        /// </summary>
        IEnumerable<IMcAttribMemoryUpgradeItem> PossibleMachineMemoryConfigurations { get; }
    }
}
