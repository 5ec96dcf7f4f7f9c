namespace Phx.Components.Infrastructure;

using System;

/// <summary>
/// Provides the standard exceptions.
/// </summary>
public static class StandardExceptions
{
    /// <summary>
    /// Returns a new NullReferenceException for a contract failure.
    /// </summary>
    /// <typeparam name="T">The type for that has no entry.</typeparam>
    /// <returns>The exception.</returns>
    public static System.Exception ContractFailure<T>() =>
        new NullReferenceException("Contract failure: Interface " + typeof(T).Name + " cannot be resolved");

    /// <summary>
    /// Return a new ArgumentException for an invalid number of graspers.
    /// </summary>
    /// <param name="count">The number of graspers missing.</param>
    /// <returns>The exception.</returns>
    public static System.Exception InvalidNumberGraspers(int count) => new ArgumentException($"Invalid number of graspers: There are {count} graspers required");

    /// <summary>
    /// Return a new ArgumentNullException.
    /// </summary>
    /// <param name="parameterName">The parameter missing.</param>
    /// <returns>The exception.</returns>
    public static System.Exception ArgumentNullReference(string parameterName) => new ArgumentNullException(parameterName, "Argument " + parameterName + " must be not null");

    /// <summary>
    /// Returns a new ArgumentException for an argument of wrong type.
    /// </summary>
    /// <param name="parameterName">The parameter with wrong type.</param>
    /// <param name="value">The value that has wrong type.</param>
    /// <typeparam name="T">The type for the argument.</typeparam>
    /// <returns>The exception.</returns>
    public static System.Exception ArgumentWrongType<T>(string parameterName, object value) => new ArgumentException($"Argument {parameterName} must be {typeof(T).Name} but is {value.GetType().Name}");

    /// <summary>
    /// Returns a new ArgumentException.
    /// </summary>
    /// <param name="instance">The instance that missed the help topic.</param>
    /// <returns>The exception.</returns>
    public static System.Exception MissingHelpTopic(object instance) => new ArgumentException("HelpTopic Attribute not set for " + instance.GetType().Name);

    /// <summary>
    /// Returns a new InvalidOperationException for a missing key.
    /// </summary>
    /// <param name="key">The key that cannot be found.</param>
    /// <param name="instance">The instance where the key should be.</param>
    /// <returns>The exception.</returns>
    public static System.Exception KeyNotFound(int key, object instance) => new InvalidOperationException($"Key {key} not found in {instance.GetType().Name}");

    /// <summary>
    /// Returns a new AccessViolationException.
    /// </summary>
    /// <param name="description">The description.</param>
    /// <returns>The exception.</returns>
    public static System.Exception AccessViolation(string description) => new AccessViolationException(description);
}
