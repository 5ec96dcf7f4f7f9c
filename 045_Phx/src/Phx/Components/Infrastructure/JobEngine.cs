using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Job
  /// </summary>
  internal class Job {

    /// <summary>
    /// Initializes a new instance of the <see cref="Job"/> class.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="arguments">The arguments.</param>
    public Job(Delegate action, params object[] arguments) {
      Target = action;
      Arguments = arguments;
    }

    /// <summary>
    /// Method to invoke
    /// </summary>
    public Delegate Target {
      get;
    }

    /// <summary>
    /// Arguments to pass to Target
    /// </summary>
    public object[] Arguments {
      get;
    }
  }

  /// <summary>
  /// Job, that can be postponed
  /// </summary>
  internal class RetriggerJob {

    /// <summary>
    /// Initializes a new instance of the <see cref="RetriggerJob"/> class.
    /// </summary>
    /// <param name="delayTime">The delay time.</param>
    /// <param name="action">The action.</param>
    /// <param name="arguments">The arguments.</param>
    public RetriggerJob(int delayTime, Delegate action, params object[] arguments) {
      Target = action;
      Arguments = arguments;
      // With AutoReset false the timer fires once per Start.
      timer.AutoReset = false;
      timer.Elapsed += TimerOnElapsed;
      // The delay is in milliseconds and must be positive, because Timer.Interval rejects zero or
      // less.
      timer.Interval = delayTime;
    }

    /// <summary>
    /// Fires if the job is to be triggers.
    /// </summary>
    public event EventHandler Trigger;

    /// <summary>
    /// Private variables for postponable jobs.
    /// </summary>
    private readonly System.Timers.Timer timer = new System.Timers.Timer();

    /// <summary>
    /// Triggered, if the timer elapsed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="elapsedEventArgs">The <see cref="System.Timers.ElapsedEventArgs" /> instance containing the event data.</param>
    private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs) {
      timer.Stop();
      // Trigger is raised on a thread-pool thread, not the UI thread.
      Trigger?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Method to invoke
    /// </summary>
    public Delegate Target {
      get;
    }

    /// <summary>
    /// Name
    /// </summary>
    /// <value>The name.</value>
    public string Name {
      get;
      set;
    }

    /// <summary>
    /// Arguments to pass to Target
    /// </summary>
    public object[] Arguments {
      get;
    }

    /// <summary>
    /// Restarts the task.
    /// </summary>
    public void Restart() {
      // Stop then Start begins the countdown again from zero. With a 500 ms delay, calls 100 ms
      // apart fire once, 500 ms after the last call.
      timer.Stop();
      timer.Start();
    }

    /// <summary>
    /// Cancels the task.
    /// </summary>
    public void Cancel() {
      timer.Stop();
    }
  }

  /// <summary>
  /// Background single threaded JobEngine
  /// </summary>
  public static class JobEngine {

    /// <summary>
    /// Queue holding the jobs.
    /// </summary>
    private static readonly ConcurrentQueue<Job> jobQueue;

    /// <summary>
    /// Informs about new jobs to be done.
    /// </summary>
    private static readonly ManualResetEvent jobAddedEvent;

    /// <summary>
    /// Queue holding the jobs.
    /// </summary>
    private static readonly Dictionary<string, RetriggerJob> retriggerJobQueue;

    /// <summary>
    /// Initializes the <see cref="JobEngine" /> class.
    /// </summary>
    static JobEngine() {
      jobQueue = new ConcurrentQueue<Job>();
      jobAddedEvent = new ManualResetEvent(false);
      retriggerJobQueue = new Dictionary<string, RetriggerJob>();

      // A single background thread keeps jobs in queue order and does not keep the process alive
      // on exit. The work itself runs on the UI dispatcher.
      var worker = new Thread(Run) {
        Name = "JobEngine",
        IsBackground = true,
        Priority = ThreadPriority.BelowNormal
      };

      worker.Start();
    }

    /// <summary>
    /// Adds the specified action to the job queue.
    /// </summary>
    /// <param name="action">The action.</param>
    public static void Add(Delegate action) {
      // Unlike the overload with arguments, this one enqueues regardless of whether a UI
      // dispatcher exists.
      var job = new Job(action);
      jobQueue.Enqueue(job);
      _ = jobAddedEvent.Set();
    }

    /// <summary>
    /// Adds the specified action to the job queue.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="arguments">The arguments.</param>
    public static void Add(Delegate action, params object[] arguments) {
      // Jobs with arguments are dropped silently when there is no UI dispatcher.
      if (ApplicationSettings.UIDispatcher != null) {
        var job = new Job(action, arguments);
        jobQueue.Enqueue(job);
        _ = jobAddedEvent.Set();
      }
    }

    /// <summary>
    /// Runs this worker thread.
    /// </summary>
    private static void Run() {
      try {
        while (true) {
          // The one-second timeout only repeats the wait. The loop ends only through an exception.
          if (jobAddedEvent.WaitOne(1000)) {
            _ = jobAddedEvent.Reset();

            while (jobQueue.TryDequeue(out var job)) {
              // Invoke blocks the worker until the UI thread has run the job, so queued jobs never
              // overlap. The arguments must match the delegate's parameters in count and type.
              try {
                _ = ApplicationSettings.UIDispatcher.Invoke(job.Target, job.Arguments);
              }
              catch (Exception) {
                // A failing job must not stop the processing of later jobs.
              }
            }
          }
        }
      }
      catch (ThreadAbortException) {
        // Somebody killed us -- we are sorry
      }
    }

    /// <summary>
    /// Adds the retrigger.
    /// </summary>
    /// <param name="name">The name of the job.</param>
    /// <param name="delayTime">The delay time.</param>
    /// <param name="action">The action.</param>
    /// <param name="arguments">The arguments.</param>
    public static void AddRetrigger(string name, int delayTime, Delegate action, params object[] arguments) {
      lock (retriggerJobQueue) {
        // For an existing name, only the delay restarts. The first action and arguments stay, and
        // the new ones are ignored.
        if (retriggerJobQueue.TryGetValue(name, out var job)) {
          // retrigger job already exists
          job.Restart();
          return;
        }

        job = new RetriggerJob(delayTime, action, arguments) { Name = name };
        job.Trigger += JobOnTrigger;
        retriggerJobQueue.Add(name, job);
        // For a new job, Restart is its first start.
        job.Restart();
      }
    }

    /// <summary>
    /// Cancels the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    public static void Cancel(string name) {
      lock (retriggerJobQueue) {
        if (retriggerJobQueue.TryGetValue(name, out var job)) {
          job.Cancel();
          // Cancelling an unknown or already fired name does nothing.
          _ = retriggerJobQueue.Remove(job.Name);
        }
      }
    }

    /// <summary>
    /// Handles the Trigger event of the Job control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
    private static void JobOnTrigger(object sender, EventArgs eventArgs) {
      var evnt = (RetriggerJob)sender;
      // The action is only queued on the UI thread. The name is freed right away, so the same name
      // can schedule a new job before this one has run.
      _ = ApplicationSettings.UIDispatcher.BeginInvoke(evnt.Target, evnt.Arguments);
      lock (retriggerJobQueue) {
        _ = retriggerJobQueue.Remove(evnt.Name);
      }
    }
  }

}
