namespace Phx.Components.Infrastructure;

using System;
using JetBrains.Annotations;

/// <summary>
/// This class holds the result of a sintral check.
/// </summary>
public class SintralCheckResult
{
    /// <summary>
    /// Gets the result code of the sintral check.
    /// </summary>
    public SintralCheckResultCode ResultCode { get; internal set; }

    /// <summary>
    /// Gets or sets the result code2.
    /// </summary>
    /// <value>
    /// The result code2.
    /// </value>
    public SintralCheck2ResultCode ResultCode2 { get; internal set; }

    /// <summary>
    /// Gets or sets the name of the pipe.
    /// </summary>
    /// <value>
    /// The name of the pipe.
    /// </value>
    internal string PipeName { get; set; } = null!;

    /// <summary>
    ///  Gets the cancel token.
    /// </summary>
    /// <value>
    /// The cancel token.
    /// </value>
    internal System.Threading.CancellationTokenSource CancelToken { get; } = new();
}

/// <summary>
/// The position information to find in the sintral file
/// </summary>
public class SintralCheckPosition
{
    /// <summary>
    /// Gets the sintral line number.
    /// </summary>
    /// <value>
    /// The sintral line number.
    /// </value>
    public int SintralLineNumber { get; internal set; }

    /// <summary>
    /// Gets the jacquard line number.
    /// </summary>
    /// <value>
    /// The jacquard line number.
    /// </value>
    public int JacquardLineNumber { get; internal set; }
    
    /// <summary>
    /// Gets a value indicating whether this instance is error.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is error; otherwise, <c>false</c>.
    /// </value>
    public bool IsError { get; internal set; }
}

/// <summary>
/// Information transferred from the sintral check
/// </summary>
public class SintralCheckInfo
{
    /// <summary>
    /// Gets a value indicating whether this instance is started.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is started; otherwise, <c>false</c>.
    /// </value>
    public bool IsStarted { get; internal set; }

    /// <summary>
    /// Gets the knitting time in seconds.
    /// </summary>
    public int? KnittingTimeInSeconds { get; internal set; }

    /// <summary>
    /// Gets the yarn consumption value
    /// </summary>
    [CanBeNull]
    public string? YarnConsumption { get; internal set; }
}

/// <summary>
/// Interface based on Phalanx knitting check
/// </summary>
public abstract class SintralCheckAppBase
{
    /// <summary>
    /// Occurs when requested to set a position.
    /// </summary>
    public abstract event EventHandler<EventArgs<SintralCheckPosition, string>> PositionNavigationOrError;

    /// <summary>
    /// Occurs when information is received from the sintral check.
    /// </summary>
    public abstract event EventHandler<EventArgs<SintralCheckInfo>> Info;

    /// <summary>
    /// Shows the window.
    /// </summary>
    public abstract void Show();

    /// <summary>
    /// Executes the Sintral Check on the external process and awaits it.
    /// </summary>
    /// <param name="arguments">The arguments to take over to sintral check.</param>
    /// <param name="currentLanguage">The current language - must not be changed during execution.</param>
    /// <returns>The result of the sintral check</returns>
    public abstract System.Threading.Tasks.Task<SintralCheckResult> Execute([NotNull] string arguments, [NotNull] string currentLanguage);
}
