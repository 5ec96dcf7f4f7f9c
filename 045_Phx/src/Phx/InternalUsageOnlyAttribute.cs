using System;

namespace Phx;

/// <summary>
/// Indicates this class or method is (temporarily) for internal use only and must not be used externally
/// </summary>
[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Interface)]
public sealed class InternalUsageOnlyAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InternalUsageOnlyAttribute"/> class.
    /// </summary>
    /// <param name="description">The description.</param>
    public InternalUsageOnlyAttribute(string description)
    {
        // The description is stored as given; null is not rejected.
        this.Description = description;
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description { get; }
}
