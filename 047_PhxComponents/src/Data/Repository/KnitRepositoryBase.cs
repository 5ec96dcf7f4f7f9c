/*
 * Runs repository commands as telegrams. Execute stamps a command with this instance's id and
 * passes it to the serializer handler that matches its command type, and FireResponse files each
 * reply telegram under its label. ExecuteSingle and ExecuteMany turn that exchange into tasks:
 * each registers a ReceiveItem in responseEvents under the command's label, calls Execute, and
 * blocks a pool thread on the item's event for up to 60 seconds. FireResponse gathers replies per
 * label and sets the event when the last one arrives. Subclasses must assign serializer before
 * commands run; the constructor subscribes to inter-process change notices and Dispose removes
 * that subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.Repository
{
    internal abstract class KnitRepositoryBase : IKnitRepositoryBase
    {
        /// <summary>
        /// File name of the persisted queue of outgoing changes; NetRepository appends it directly
        /// to the shadow repository's root directory, with no separator added.
        /// </summary>
        public const string OUTGOING_QUEUE_FILE = "outgoing.xml";

        /// <summary>
        /// Pending requests keyed by telegram label. An entry exists only while an ExecuteSingle or
        /// ExecuteMany call is waiting, so two requests with the same label cannot both be pending
        /// at once.
        /// </summary>
        protected readonly ConcurrentDictionary<Guid, ReceiveItem> responseEvents = new ConcurrentDictionary<Guid, ReceiveItem>();

        protected readonly WeakEvent weakEventIpcRepositoryDataChanged = new WeakEvent();

        /// <summary>
        /// Execute and DaysOfChangeLog use this without a null check, so a subclass must assign it
        /// before either is used; only Dispose allows it to be null.
        /// </summary>
        protected RepositorySerializerBase serializer;

        protected bool isDisposed;

        /// <summary>
        /// Fixed for the life of the instance; Execute copies it into every command as ExecutorId.
        /// </summary>
        public Guid InstanzeId { get; } = Guid.NewGuid();

        protected KnitRepositoryBase()
        {
            // Dispose makes the matching unregister call with the same method.
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.RegisterNotifyRepositoryDataChanged(this.OnIpcRepositoryDataChanged);
        }

        //--- Public, Private and Protected Functions ------------------------------------------------------------------------

        public event EventHandler<EventArgs<Telegram>> IpcRepositoryDataChanged
        {
            add
            {
                this.weakEventIpcRepositoryDataChanged.Add(value);
            }

            remove
            {
                this.weakEventIpcRepositoryDataChanged.Remove(value);
            }
        }

        /// <summary>
        /// A normal reply is appended to the matching ReceiveItem, and the item is completed only
        /// when IsLast is set, so a multi-telegram answer for ExecuteMany is gathered until its
        /// final telegram. A reply whose label has no registered waiter is dropped.
        /// </summary>
        internal void FireResponse(Telegram responseTelegram)
        {
            // An error telegram whose Label equals Guid.Empty takes this branch. It is looked up
            // under that label, completes its entry at once without checking IsLast, and never
            // reaches the delivery path below.
            if (responseTelegram.Response.GetValueOrDefault() == TelegramResponse.Error
                && responseTelegram.Label == Guid.Empty)
            {
                // deliver error to a registered response
                if (!this.responseEvents.IsEmpty)
                {
                    ReceiveItem receiveItem;
                    if (this.responseEvents.TryGetValue(responseTelegram.Label, out receiveItem))
                    {
                        receiveItem.ReceivedTelegrams.Add(responseTelegram);
                        receiveItem.CompletionEvent.Set();
                    }
                }

                // suppressing this multiple return feedback makes code more complex, more ifs. 
                return;
            }

            // deliver to waiting SendS/Set call 
            if (this.responseEvents.TryGetValue(responseTelegram.Label, out ReceiveItem item))
            {
                item.ReceivedTelegrams.Add(responseTelegram);
                if (responseTelegram.IsLast)
                {
                    // complete, if last telegram of many received
                    item.CompletionEvent.Set();
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// Dispose the instance.
        /// </summary>
        /// <seealso cref="M:System.IDisposable.Dispose"/>
        public void Dispose()
        {
            // Unregisters the handler the constructor registered, then disposes the serializer
            // once through Dispose(bool). A second call repeats the unregister but not the
            // serializer disposal.
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.UnregisterNotifyRepositoryDataChanged(this.OnIpcRepositoryDataChanged);
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable

        /// <summary>
        /// Forwarded to the serializer, so it needs serializer to be assigned.
        /// </summary>
        public int? DaysOfChangeLog
        {
            get => serializer.DaysOfChangeLog;
            set => serializer.DaysOfChangeLog = value;
        }

        /// <summary>
        /// Executes a command in its own thread.
        /// Returns a response or error telegram.
        /// </summary>
        /// <param name="commandTelegram">The command telegram.</param>
        /// <returns>The Response Telegram or error message</returns>
        public virtual Task<Telegram> ExecuteSingle(Telegram commandTelegram)
        {
            // Runs on a task so the caller is not blocked while this thread waits. Example: a
            // command labelled L registers an item, Execute sends it, and the first telegram filed
            // for L becomes the result. If nothing arrives within 60 seconds, or L is already
            // pending, the result is an error telegram with reason TelegramLoadFailed.
            return Task.Factory.StartNew(() =>
            {
                var item = new ReceiveItem();
                if (this.responseEvents.TryAdd(commandTelegram.Label, item))
                {
                    this.Execute(commandTelegram);
                    // WaitOne returns after 60000 ms even without a signal, so a missing reply
                    // ends as a timeout. Its return value is ignored; only whether telegrams were
                    // received decides the result.
                    item.CompletionEvent.WaitOne(60000);
                    // Removing the entry after the wait means FireResponse drops any late reply
                    // for this label. TryRemove overwrites item and leaves it null if the entry
                    // was already gone, which the ?. operators below allow for.
                    this.responseEvents.TryRemove(commandTelegram.Label, out item);
                    var response = item?.ReceivedTelegrams.FirstOrDefault() ?? new Telegram(TelegramResponse.Error, commandTelegram.Label)
                    {
                        [ErrorParameter.Reason] = "TelegramLoadFailed"
                    };
                    item?.Dispose();
                    return response;
                }

                // TryAdd failed because another pending call already holds this label, so the
                // command is not executed at all.
                return new Telegram(TelegramResponse.Error, commandTelegram.Label)
                {
                    [ErrorParameter.Reason] = "TelegramLoadFailed"
                };
            });
        }

        /// <summary>
        /// Uses the same registration and wait as ExecuteSingle but returns every telegram filed
        /// for the label, in arrival order. After a timeout the result can be a partial or empty
        /// array rather than an error telegram.
        /// </summary>
        public virtual Task<Telegram[]> ExecuteMany(Telegram commandTelegram)
        {
            return Task.Factory.StartNew(() =>
            {
                var item = new ReceiveItem();
                if (this.responseEvents.TryAdd(commandTelegram.Label, item))
                {
                    this.Execute(commandTelegram);
                    item.CompletionEvent.WaitOne(60000);
                    this.responseEvents.TryRemove(commandTelegram.Label, out item);
                    var response = item?.ReceivedTelegrams.ToArray();
                    item?.Dispose();
                    return response;
                }

                return new []
                {
                    new Telegram(TelegramResponse.Error, commandTelegram.Label)
                    {
                        [ErrorParameter.Reason] = "TelegramLoadFailed"
                    }
                };
            });
        }

        //--- Public, Private and Protected Functions ------------------------------------------------------------------------

        #region disposing implementation

        /// <summary>
        /// Dispose the instance. 
        /// Implementation of the disposing pattern.
        /// </summary>
        /// <param name="disposing">True, if called by Dispose</param>
        private void Dispose(bool disposing)
        {
            // Do disposing only once
            if (!this.isDisposed)
            {
                // The serializer is disposed only on the explicit Dispose path; nothing is
                // released when disposing is false.
                if (disposing)
                {
                    this.serializer?.Dispose();
                }

                // This code shall always be the last code in the if block
                // Do not dispose multiple times
                this.isDisposed = true;
            }
        }

        #endregion disposing implementation

        /// <summary>
        /// Dispatches by command type to the serializer handler of the same name. Nothing is
        /// returned, so results surface only when a telegram for the command's label is filed
        /// through FireResponse. A telegram without a Command does nothing, which leaves an
        /// ExecuteSingle caller waiting out its 60-second timeout.
        /// </summary>
        public void Execute(Telegram commandTelegram)
        {
            // check parameters for validity
            if (commandTelegram.Command.HasValue)
            {
                // Set before dispatch so the handler sees which instance ran the command.
                commandTelegram.ExecutorId = this.InstanzeId;
                switch (commandTelegram.Command.Value)
                {
                    case TelegramCommand.AddIndex:
                        this.serializer.HandleCommandAddIndex(commandTelegram);
                        break;

                    case TelegramCommand.GetIndex:
                        this.serializer.HandleCommandGetIndex(commandTelegram);
                        break;

                    case TelegramCommand.ChangeIndex:
                        this.serializer.HandleCommandChangeIndex(commandTelegram);
                        break;

                    case TelegramCommand.RemoveIndex:
                        this.serializer.HandleCommandRemoveIndex(commandTelegram);
                        break;

                    case TelegramCommand.AddElement:
                        this.serializer.HandleCommandAddElement(commandTelegram);
                        break;

                    case TelegramCommand.GetElementMetaData:
                        this.serializer.HandleCommandGetElementMetaData(commandTelegram);
                        break;

                    case TelegramCommand.GetElementContent:
                        this.serializer.HandleCommandGetElementContent(commandTelegram);
                        break;

                    case TelegramCommand.SetElementMetaData:
                        this.serializer.HandleCommandSetElementMetaData(commandTelegram);
                        break;

                    case TelegramCommand.SetElementContent:
                        this.serializer.HandleCommandSetElementContent(commandTelegram);
                        break;

                    case TelegramCommand.RemoveElement:
                        this.serializer.HandleCommandRemoveElement(commandTelegram);
                        break;

                    case TelegramCommand.GetRepositoryStatus:
                        this.serializer.HandleCommandGetRepositoryStatus(commandTelegram);
                        break;

                    // This command maps to HandleCommandGetChange, the one case where the handler
                    // name differs from the command name.
                    case TelegramCommand.GetChangeTelegram:
                        this.serializer.HandleCommandGetChange(commandTelegram);
                        break;

                    case TelegramCommand.GetUpdate:
                        this.serializer.HandleCommandGetUpdate(commandTelegram);
                        break;

                    default:
                        // Error UnknownCommand
                        var telegramErrorForUnknownCommand = new Telegram(TelegramResponse.Error, commandTelegram.Label)
                        {
                            [ErrorParameter.Reason] = "UnknownCommand"
                        };
                        // The error keeps the command's label, so it goes through the same
                        // delivery as a serializer reply would.
                        this.FireResponse(telegramErrorForUnknownCommand);
                        break;
                }
            }
        }

        /// <summary>
        /// Registered in the constructor as the inter-process change callback. It is empty here,
        /// and subclasses may override it.
        /// </summary>
        protected virtual void OnIpcRepositoryDataChanged(InterProcessDataKey key)
        {
        }
    }
}
