namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    using ControlDataEnums = Data.PatternData.State.IControlDataEnums;

    /// <summary>
    /// Defines a machines plush attribute ViewModel interface
    /// </summary>
    public interface IMachinePlushViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<PlushProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribPlush DataAttribute { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is available.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the system1.
        /// </summary>
        ControlDataEnums.KnittingSystem System1 { get; }

        /// <summary>
        /// Gets the system2.
        /// </summary>
        ControlDataEnums.KnittingSystem System2 { get; }

        /// <summary>
        /// Gets the tandem system1.
        /// </summary>
        ControlDataEnums.KnittingSystem TandemSystem1 { get; }
        
        /// <summary>
        /// <para>Gets the tandem system2.</para>
        /// </summary>
        ControlDataEnums.KnittingSystem TandemSystem2 { get; }
    }
}
