namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines comb attribute ViewModel interface
    /// </summary>
    public interface IMachineCombViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<CombProperties>> AttributeChanged;

        /// <summary>
        /// The compatible comb is used, if the comb in the original machine attribute is not existing
        /// </summary>
        bool Check { get; }

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribComb DataAttribute { get; }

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
        CombType TypeId { get; }
    }
}
