namespace Phx.Components.Infrastructure;

using System;

/// <inheritdoc />
public class NativeException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NativeException"/> class.
    /// </summary>
    public NativeException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NativeException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public NativeException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NativeException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The inner exception.</param>
    public NativeException(string message, Exception innerException)
    : base(message, innerException)
    {
    }
}
