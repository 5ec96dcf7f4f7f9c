namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines a machines clamp attribute ViewModel interface
    /// </summary>
    public interface IMachineClampViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<ClampProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribClamp DataAttribute { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is clamp delay.
        /// </summary>
        bool IsClampDelay { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is clamp possible.
        /// </summary>
        bool IsClampPossible { get; }

        /// <summary>
        /// Gets the possible configurations.
        /// </summary>
        IEnumerable<IMcAttribClampItem> PossibleConfigurations { get; }

        /// <summary>
        /// Gets the used configuration.
        /// </summary>
        IMcAttribClampItem UsedConfig { get; }

        /// <summary>
        /// Gets or sets the used configuration identifier.
        /// </summary>
        int UsedConfigId { get; set; }
    }
}
