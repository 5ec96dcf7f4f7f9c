using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// event aggregator
  /// </summary>
  public static class EventAggregator {

    /// <summary>
    /// list of all subscribers
    /// </summary>
    private static readonly List<WeakReference> subscribers;

    /// <summary>
    /// static constructor which initializes the subscribers list and the clean up <see cref="DispatcherTimer" />.
    /// </summary>
    static EventAggregator() {
      // Subscribers are held as WeakReference, so subscribing never keeps an object alive. Dead
      // entries are swept by the timer below.
      subscribers = new List<WeakReference>();

      // SystemIdle priority runs the sweep only when the dispatcher has nothing else to do. The
      // timer ticks on the dispatcher of the thread that first touches this class.
      var timer = new DispatcherTimer(DispatcherPriority.SystemIdle);
      timer.Tick += (sender, args) => {
        lock (subscribers) {
          // ToList copies the dead entries first, because removing from the list while enumerating
          // it through Where would throw.
          subscribers.Where(item => !item.IsAlive).ToList().ForEach(reference => {
            subscribers.Remove(reference);
          });
        }
      };
      // There is one minute between sweeps. Until then dead references stay in the list but yield
      // no handler, because their Target is null.
      timer.Interval = new TimeSpan(0, 1, 0);
      timer.Start();
    }

    /// <summary>
    /// Subscribes the specified subscriber to the event aggregator if it has not been subscribed before and if it implements a consumer interface.
    /// </summary>
    /// <param name="subscriber">The subscriber.</param>
    public static void Subscribe(object subscriber) {
      // Null, and objects that implement no IEventAggregatorConsumer<> interface, are ignored
      // without an error.
      if (subscriber != null && IsConsumerInterfaceImplemented(subscriber)) {
        lock (subscribers) {
          // Targets are compared by reference, so subscribing the same object twice leaves one
          // entry.
          if (!subscribers.Any(weakReference => weakReference.Target == subscriber)) {
            subscribers.Add(new WeakReference(subscriber));
          }
        }
      }
    }

    /// <summary>
    /// Unsubscribes the specified subscriber from the event aggregator.
    /// </summary>
    /// <param name="subscriber">The subscriber.</param>
    public static void Unsubscribe(object subscriber) {
      lock (subscribers) {
        // When nothing matches, FirstOrDefault gives null and Remove(null) just returns false.
        var subscriberToRemove = subscribers.Where(item => item.Target == subscriber).FirstOrDefault();
        subscribers.Remove(subscriberToRemove);
      }
    }

    /// <summary>
    /// Publishes the specified message.
    /// </summary>
    /// <typeparam name="TMessage">The type of the message.</typeparam>
    /// <param name="message">The message.</param>
    /// <param name="waitForCompletion"><c>true</c> if all subscribers must do their job until the function returns; otherwise false.</param>
    /// <param name="propertyName">Name of the property.</param>
    public static void Publish<TMessage>(TMessage message, bool waitForCompletion = false, [CallerMemberName] string propertyName = "") where TMessage : IEventAggregatorMessage {
      IEventAggregatorConsumer<TMessage>[] subscribersList;

      lock (subscribers) {
        // The snapshot is taken under the lock, so handlers may subscribe or unsubscribe during
        // delivery without changing this loop.
        subscribersList = GetAllSubscribersFor<TMessage>().ToArray();
      }

      if (ApplicationSettings.UIDispatcher != null) {
        foreach (var subscriber in subscribersList) {
          var subscriberlocal = subscriber;
          // BeginInvoke queues and returns at once. Invoke blocks until that handler has finished
          // on the UI thread. Either way, handlers start in subscription order.
          if (!waitForCompletion) {
            ApplicationSettings.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
              subscriberlocal.Handle(message);
            }));
          }
          else {
            ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
              subscriberlocal.Handle(message);
            }));
          }
        }
      }
      else {
        // Without a UI dispatcher, handlers run synchronously on the calling thread.
        foreach (var subscriber in subscribersList) {
          var subscriberlocal = subscriber;
          new Action(() => subscriberlocal.Handle(message)).Invoke();
        }
      }
    }

    /// <summary>
    /// Multis the publish with BeginInvoke.
    /// </summary>
    /// <typeparam name="TMessage">The type of the message.</typeparam>
    /// <param name="message">The message.</param>
    public static void MultiPublish<TMessage>(TMessage message) where TMessage : IEventAggregatorMessage {
      IEventAggregatorConsumer<TMessage>[] subscribersList;

      lock (subscribers) {
        subscribersList = GetAllSubscribersFor<TMessage>().ToArray();
      }

      if (ApplicationSettings.UIDispatcher != null) {
        foreach (var subscriber in subscribersList) {
          var subscriberlocal = subscriber;
          ApplicationSettings.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
            subscriberlocal.Handle(message);
          }));
        }
      }
      else {
        foreach (var subscriber in subscribersList) {
          var subscriberlocal = subscriber;
          new Action(() => subscriberlocal.Handle(message)).Invoke();
        }
      }
    }

    /// <summary>
    /// Determines whether the subscriber implements a consumer interface.
    /// </summary>
    /// <param name="subscriber">The subscriber.</param>
    /// <returns><c>true</c> if the subscriber implements a consumer interface; otherwise, <c>false</c>.</returns>
    private static bool IsConsumerInterfaceImplemented(object subscriber) {
      return subscriber.GetType().FindInterfaces((type, criteria) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEventAggregatorConsumer<>), null).Length > 0;
    }

    /// <summary>
    /// Gets all subscribers for the given message.
    /// </summary>
    /// <typeparam name="TMessage">The type of the message.</typeparam>
    /// <returns>All subscribers as an enumerable</returns>
    private static IEnumerable<IEventAggregatorConsumer<TMessage>> GetAllSubscribersFor<TMessage>() where TMessage : IEventAggregatorMessage {
      // The cast keeps only subscribers consuming TMessage. ToList materialises the result while
      // the caller still holds the lock.
      return subscribers.
        Select(subscriber => new { Reference = subscriber, Handler = subscriber.Target as IEventAggregatorConsumer<TMessage> }).
        Where(a => a.Handler != null).
        Select(a => a.Handler).
        ToList();
    }
  }

}
