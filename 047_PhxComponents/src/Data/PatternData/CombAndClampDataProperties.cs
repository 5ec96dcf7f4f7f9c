namespace Phx.Components.Data.PatternData;

/// <summary>
/// Property Kind used for <see cref="ICombAndClampData.Changed" /> event
/// </summary>
public enum CombAndClampDataProperties
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so IsCombthreadModule is 0 and
    /// UseClamp is 3. Inserting or reordering members shifts the values that handlers of
    /// ICombAndClampData.Changed receive.
    /// </summary>
    IsCombthreadModule,
    IsClampingAtCastOff,
    PickupAfterPressOffModule,
    UseClamp
}
