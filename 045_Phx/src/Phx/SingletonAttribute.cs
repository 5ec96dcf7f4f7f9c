using System;

namespace Phx;

/// <summary>
/// Attribute for Dependency Injection container
/// </summary>
/// <remarks>
/// Specified <see langword="interface" />s implemented by any class are global singetons for the whole application</remarks>
[AttributeUsage(AttributeTargets.Interface)]
public sealed class SingletonAttribute : Attribute
{
}
