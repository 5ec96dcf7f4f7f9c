using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines data for yarn consumption pre calculation.
/// </summary>
public interface IYarnConsumptionPreCalculationData : IDataContractRef
{
    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<YarnConsumptionPreCalculationProperties>> Changed;

    /// <summary>
    /// Copies the values of this instance to target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] IYarnConsumptionPreCalculationData target);


    /// <summary>
    /// Gets/sets collection of yarn numbers used in yarn consumption.
    /// </summary>
    [NotNull]
    public IReadOnlyCollection<Key16> YarnNumbers { get; }

    /// <summary>
    /// Gets/sets value (percent) for the specified yarn key.
    /// </summary>
    public double this[Key16 yarnKey] { get; set; }

    /// <summary>
    /// Adds the value for yarn key.
    /// </summary>
    /// <param name="yarnKey">The yarn key</param>
    /// <param name="percentValue">The percent value</param>
    public void Add(Key16 yarnKey, double percentValue);

    /// <summary>
    /// Removes the value for specified yarn key.
    /// </summary>
    /// <param name="key">the yarn key</param>
    public void Remove(Key16 key);


    /// <summary>
    /// Gets yarn numbers with percent values.
    /// </summary>
    [NotNull]
    IReadOnlyCollection<KeyValuePair<Key16, double>> YarnNumbersAndValues { get; }

    /// <summary>
    /// Gets/sets the weight.
    /// <para>The unit should be grams (g).</para>
    /// <para>But the unit is not checked.</para>
    /// </summary>
    double Weight { get; set; }

    /// <summary>
    /// Gets / Sets whether the <see cref="Weight"/> is set by user input. This means it does not get updated anymore
    /// from the calculation of this times series but rather with user input in views.
    /// </summary>
    public bool IsWeightSetByUser { get; set; }

    /// <summary>
    /// Gets/sets the stitch count of shape element.
    /// </summary>
    int StitchCount { get; set; }
}
