using System;

namespace Phx;

/// <summary>
/// Indicates whether a type, method or property is Thread Safe (can be used simultaneously across threads)
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface)]
public sealed class ThreadSafeAttribute : Attribute
{
}
