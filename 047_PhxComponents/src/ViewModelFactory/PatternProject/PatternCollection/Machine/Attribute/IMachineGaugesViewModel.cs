namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    using System;
    using System.Collections.Generic;
    using Data.PatternData.Machine;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Defines a machines gauges attribute ViewModel interface
    /// </summary>
    public interface IMachineGaugesViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when [attribute changed].
        /// </summary>
        event EventHandler<EventArgs<GaugeProperties>> AttributeChanged;

        /// <summary>
        /// Gets the data attribute.
        /// </summary>
        IMcAttribGauges DataAttribute { get; }

        /// <summary>
        /// Gets the density.
        /// </summary>
        double Density { get; }

        /// <summary>
        /// Gets the gauge.
        /// </summary>
        string Gauge { get; }

        /// <summary>
        /// Gets or sets the gauge identifier.
        /// </summary>
        byte GaugeId { get; set; }

        /// <summary>
        /// Gets the gauges list.
        /// </summary>
        IEnumerable<IMcAttribGaugesItem> GaugesList { get; }

        /// <summary>
        /// Gets the number of needles.
        /// </summary>
        int NeedleCount { get; }

        /// <summary>
        /// Gets or sets the needle hook gauge identifier.
        /// </summary>
        int NeedleHookGaugeId { get; set; }

        /// <summary>
        /// Gets the np resolution.
        /// </summary>
        double NPResolution { get; }

        /// <summary>
        /// Gets the possible gauge ids of the machine
        /// </summary>
        IEnumerable<int> PossibleGaugeIds { get; }

        /// <summary>
        /// Gets the needle hook gauge ids matching the <see cref="GaugeId"/>
        /// </summary>
        /// <returns>Returns the needle hook gauge ids of the current gauge</returns>
        IEnumerable<int> NeedleHookGaugeIds();

        /// <summary>
        /// Gets the needle hook gauge ids matching the given gauge
        /// </summary>
        /// <param name="gaugeId">Is the <see cref="GaugeId"/> used to determine the needle hook gauge ids</param>
        /// <returns>Returns the needle hook gauge ids matching the given gauge.</returns>
        IEnumerable<int> NeedleHookGaugeIds(int gaugeId);
    }
}
