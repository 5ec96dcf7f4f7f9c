namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Type of all filter functions
/// </summary>
/// <param name="itemData"></param>
/// <typeparam name="T"></typeparam>
/// <returns>True if item is to apply the filter fun</returns>
public delegate bool FilterFunc<in T>(T itemData);
