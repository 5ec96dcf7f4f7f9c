using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Log it, baby
  /// </summary>
  public static class Log {

    /// <summary>
    /// Maximum number of entries to be stored in log buffer
    /// </summary>
    private const int MaxBufferEntries = 50;

    /// <summary>
    /// Numer of entries to be removed from log buffer on cleanup
    /// </summary>
    private const int BufferCleanupEntries = 10;

    /// <summary>
    /// My many traces, to be inserted onto the Trace list
    /// </summary>
    private static readonly LogListener logListener;

    /// <summary>
    /// logs flag for udp target
    /// </summary>
    private static readonly BooleanSwitch udpSwitch;

    /// <summary>
    /// logs flag for file target
    /// </summary>
    private static readonly BooleanSwitch fileSwitch;

    /// <summary>
    /// List of all targets
    /// </summary>
    private static readonly Dictionary<LogTargetTypes, Target> logTarget;

    /// <summary>
    /// Buffers all log lines
    /// </summary>
    private static readonly List<string> buffer;

    /// <summary>
    /// Triggers on the of new log lines.
    /// </summary>
    public static event EventHandler<LogEventArgs> NewLogging;

    /// <summary>
    /// Log target types
    /// </summary>
    private enum LogTargetTypes {
      UDP,
      File
    }

    /// <summary>
    /// Initializes the <see cref="Log"/> class.
    /// </summary>
    static Log() {
      logListener = new LogListener();
      // The switch names are read from the application's trace configuration. A switch left
      // unconfigured is disabled.
      udpSwitch = new BooleanSwitch("TraceTargetUDP", string.Empty);
      fileSwitch = new BooleanSwitch("TraceTargetFile", string.Empty);
      logTarget = new Dictionary<LogTargetTypes, Target>();
      buffer = new List<string>();
      // Adding the listener to Trace.Listeners routes every Trace.Write and Trace.WriteLine in the
      // process to Log.Write below.
      _ = Trace.Listeners.Add(logListener);
    }

    /// <summary>
    /// Gets the content buffer.
    /// </summary>
    /// <returns>The buffered log lines.</returns>
    public static string[] GetContentBuffer() {
      lock (buffer) {
        return buffer.ToArray();
      }
    }

    /// <summary>
    /// Enables the log target udp.
    /// </summary>
    public static void EnableLogTargetUdp() {
      // Dictionary.Add throws ArgumentException if this target is already enabled, so it must be
      // disabled first.
      logTarget.Add(LogTargetTypes.UDP, new TargetUDP());
    }

    /// <summary>
    /// Disables the log target udp.
    /// </summary>
    public static void DisableLogTargetUdp() {
       // This only drops the entry. Dispose is not called here.
       _ = logTarget.Remove(LogTargetTypes.UDP);
    }

    /// <summary>
    /// Enables the log target file.
    /// </summary>
    public static void EnableLogTargetFile() {
      logTarget.Add(LogTargetTypes.File, new TargetFile());
    }

    /// <summary>
    /// Disables the log target file.
    /// </summary>
    public static void DisableLogTargetFile() {
       _ = logTarget.Remove(LogTargetTypes.File);
    }

    /// <summary>
    /// write all log lines
    /// </summary>
    /// <param name="text">The entry.</param>
    internal static void Write(string text) {
      lock (buffer) {
        buffer.Add(text);
        // Trimming happens only past 50 entries. Adding the 51st drops the oldest 10, leaving 41,
        // so the buffer holds at most 50 lines between calls.
        if (buffer.Count > MaxBufferEntries) {
          buffer.RemoveRange(0, BufferCleanupEntries);
        }
      }

      // The targets are enumerated without a lock. Enabling or disabling a target must therefore
      // not run concurrently with Write.
      foreach (var target in logTarget.Values) {
        target.WriteEntry(DateTime.Now, text);
      }

      //Publish the new log line
      NewLogging?.Invoke(null, new LogEventArgs(text));
    }

    /// <summary>
    /// Starts the UDP logging.
    /// </summary>
    internal static void StartUdpLogging() {
      if (udpSwitch.Enabled) {
        logTarget.Add(LogTargetTypes.UDP, new TargetUDP());
      }
    }

    /// <summary>
    /// Starts the file logging.
    /// </summary>
    internal static void StartFileLogging() {
      if (fileSwitch.Enabled) {
        logTarget.Add(LogTargetTypes.File, new TargetFile());
      }
    }
  }

  /// <summary>
  /// Provides event data for the <see cref="Log.NewLogging"/> event
  /// </summary>
  public sealed class LogEventArgs : EventArgs {

    /// <summary>
    /// Initializes a new instance of the <see cref="LogEventArgs"/> class.
    /// </summary>
    /// <param name="text">The text.</param>
    internal LogEventArgs(string text) => Text = text;

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <value>
    /// The text.
    /// </value>
    public string Text { get; private set; }
  }
  /// <summary>
  /// Standard trace listener to route traces to the internal target
  /// </summary>
  internal sealed class LogListener : TraceListener {

    /// <summary>
    /// String builder instance to be used where multiple write entrys are written too one logic message.
    /// </summary>
    private readonly System.Text.StringBuilder multiText = new System.Text.StringBuilder();

    /// <summary>
    /// When overridden in a derived class, writes the specified message to the listener you create in the derived class.
    /// </summary>
    /// <param name="text">A message to write.</param>
    public override void Write(string text) {
      // Fragments accumulate until WriteLine joins them into one entry. For example, Write("a")
      // then WriteLine("b") logs "ab".
      this.multiText.Append(text);
    }

    /// <summary>
    /// When overridden in a derived class, writes the specified message to the listener you create in the derived class, followed by a line terminator.
    /// </summary>
    /// <param name="text">A message to write.</param>
    public override void WriteLine(string text) {
      if (this.multiText.Length > 0) {
        this.multiText.Append(text);
        Log.Write(this.multiText.ToString());
        this.multiText.Clear();
      }
      else {
        Log.Write(text);
      }
    }
  }

  /// <summary>
  /// Transport target of LogEntries
  /// </summary>
  internal abstract class Target : IDisposable {

    /// <summary>
    /// copies the Logentry to the target.
    /// </summary>
    /// <param name="time">Date time</param>
    /// <param name="text">text.</param>
    public abstract void WriteEntry(DateTime time, string text);

    /// <summary>
    /// closes the target
    /// </summary>
    public abstract void Dispose();
  }

  /// <summary>
  /// File target of LogEntries
  /// </summary>
  internal sealed class TargetFile : Target {

    /// <summary>
    /// string constent with filename
    /// </summary>
    private readonly string filename;

    /// <summary>
    /// Initializes a new instance of the <see cref="TargetFile"/> class.
    /// </summary>
    public TargetFile() => filename = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\phx.log";

    /// <summary>
    /// Nothing to close for the file target
    /// </summary>
    public override void Dispose() {
    }

    /// <summary>
    /// Copies the Logentry to a file.
    /// </summary>
    /// <param name="time">Date time</param>
    /// <param name="text">text</param>
    public override void WriteEntry(DateTime time, string text) {
      lock (filename) {
        // AppendAllLines opens and closes the file for every entry. It writes the text and then a
        // line holding only "\n", each with its own line terminator.
        File.AppendAllLines(filename, new string[] { text, "\n" });
      }
    }
  }

  /// <summary>
  /// UDP target of LogEntries
  /// </summary>
  internal sealed class TargetUDP : Target {

    /// <summary>
    /// UDP port number.
    /// </summary>
    private const int TARGETPORT = 9996;

    /// <summary>
    /// UDP server address.
    /// </summary>
    private const string TARGETIP = @"127.0.0.1";

    /// <summary>
    /// Performs an close of the udp client.
    /// </summary>
    public override void Dispose() => udp.Close();

    /// <summary>
    /// Copies the Logentry to a udp target.
    /// </summary>
    /// <param name="time">Date time</param>
    /// <param name="text">text</param>
    public override void WriteEntry(DateTime time, string text) {
      // ASCII encoding turns characters outside ASCII into '?'. Each entry is one datagram holding
      // only the text, with no time.
      var textBuffer = System.Text.Encoding.ASCII.GetBytes(text);
      // Sending goes to loopback only. UDP does not wait for a receiver, so with no receiver
      // entries are simply not received.
      _ = udp.Send(textBuffer, textBuffer.Length, TARGETIP, TARGETPORT);
    }

    /// <summary>The udp instance.
    /// </summary>
    private readonly System.Net.Sockets.UdpClient udp = new System.Net.Sockets.UdpClient();
  }

}
