namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines cam function attribute ViewModel interface
    /// </summary>
    public interface IMachineCamFunctionViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribCamFunction DataAttribute { get; }
    }
}
