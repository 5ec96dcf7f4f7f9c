/*
 * Keeps a local file-based shadow copy of a server repository and syncs it in both directions.
 * Callers' commands run against the shadow. Each write that yields a transaction number is
 * appended to an outgoing XML queue in the shadow's root, and the queue is then pushed to the
 * server in order. Update first pulls server changes one transaction number at a time from the
 * shadow's watermark, switches to a full rebuild when the server no longer has a change, and then
 * pushes the queue. Server calls go through base.ExecuteSingle and base.ExecuteMany, which use the
 * network serializer, while the overrides here touch only the shadow.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Phx.Components.Data.Repository
{
    /// <summary>
    /// Repository which uses a Repository Server to store data.
    /// </summary>
    internal class NetRepository : KnitRepositoryBase, INetRepository
    {
        /// <summary>
        /// Local copy that answers all caller requests. It is also the lock object that guards the
        /// outgoing queue file.
        /// </summary>
        private readonly FileRepository shadowRepository = new FileRepository
        {
            Kind = FileRepositoryKind.Shadow
        };
        /// <summary>
        /// Created anew by each Update. Once cancelled, it also stops every later queue push until
        /// the next Update replaces it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Inits the instance.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="port">e.g. 2000</param>
        /// <param name="localRepositoryDirectory">shadow repository root directory</param>
        /// <param name="authentification">authentification string or empty</param>
        public bool Init(string serverName, int port, string localRepositoryDirectory, string authentification)
        {
            // Serializer
            var serializer = new NetRepositorySerializer(this, authentification);
            serializer.Init(serverName, port);
            this.serializer = serializer;

            // shadow repository
            if (this.shadowRepository.Init(localRepositoryDirectory))
            {
                // update
                if (!this.Update())
                {
                    //read-only, ok if there are index and content files. 
                    if (this.shadowRepository.IsEmptyIndex)
                    {
                        // local index empty
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the connection.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="port">The port.</param>
        /// <param name="authentification">The authentification.</param>
        /// <returns>True, if the server can be reached with the given name and port number.</returns>
        public bool CheckConnection(string serverName, int port, string authentification)
        {
            // Serializer
            var serializer = new NetRepositorySerializer(this, authentification);
            serializer.Init(serverName, port);
            this.serializer = serializer;

            var statusRequest = new Telegram(TelegramCommand.GetRepositoryStatus, Guid.NewGuid());
            if (!string.IsNullOrEmpty(authentification))
            {
                // The authentication is placed in the telegram itself as well as being given to
                // the serializer.
                statusRequest[CommandParameter.Authentification] = authentification;
            }

            var status = base.ExecuteSingle(statusRequest);
            status.Wait();
            return status.Result.Response == TelegramResponse.Ok;
        }

        /// <summary>
        /// Casts the serializer, so Init or CheckConnection must have run first.
        /// </summary>
        public bool IsOnline => ((NetRepositorySerializer)this.serializer).IsOnline;

        /// <summary>
        /// Reflects the flag that Update copies from the server status.
        /// </summary>
        public bool IsReadOnly => this.shadowRepository.IsReadonly;

        /// <summary>
        /// Loops in Update and SendOutgoingToServer check this source between telegrams, so work
        /// stops at the next telegram boundary.
        /// </summary>
        public void Cancel()
        {
            this.cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Executes a command. 
        /// Returns a response or error telegram.
        /// </summary>
        /// <param name="commandTelegram">The command telegram.</param>
        /// <returns>The Response Telegram or error message</returns>
        public override Task<Telegram> ExecuteSingle(Telegram commandTelegram)
        {
            // The caller receives the shadow's response as soon as the local command finishes.
            // Queuing and the server push run in a continuation that the returned task does not
            // wait for.
            var responseTask = this.shadowRepository.ExecuteSingle(commandTelegram);
            responseTask.ContinueWith(responseTask =>
            {
                var responseTelegram = responseTask.Result;
                // Only Ok responses with a transaction number above zero are queued; other
                // responses never reach the server.
                if (responseTelegram.Response == TelegramResponse.Ok
                    && responseTelegram.TransactionNumber > 0)
                {
                    // local at first, to avoid that outgoing is empty and a update cannot be delayed
                    this.EnqueueOutgoing(commandTelegram);
                    this.SendOutgoingToServer();
                }
            });

            return responseTask;
        }

        public override Task<Telegram[]> ExecuteMany(Telegram commandTelegram)
        {
            // Multi-telegram requests are answered by the shadow alone and are never queued.
            return this.shadowRepository.ExecuteMany(commandTelegram);
        }

        /// <summary>
        /// Appends the telegram's XML as the last child of the queue root, creating the document
        /// with an empty root on first use. The whole file is read and rewritten on each call. The
        /// lock is the same one SendOutgoingToServer takes, so an append cannot fall between that
        /// method's load and save and be overwritten.
        /// </summary>
        private void EnqueueOutgoing(Telegram telegram)
        {
            lock (this.shadowRepository)
            {
                // open xml-queue
                var queueFile = this.shadowRepository.RootDirectory + OUTGOING_QUEUE_FILE;
                XDocument outgoingQueue;
                if (File.Exists(queueFile))
                {
                    using (var stream = Phx.Components.Infrastructure.SafeIO.File.ReadFile(queueFile))
                    {
                        outgoingQueue = XDocument.Load(stream);
                    }
                }
                else
                {
                    outgoingQueue = new XDocument();
                    outgoingQueue.Add(new XElement("root"));
                }

                if (outgoingQueue.Root != null)
                {
                    // add one telegram to the queue
                    outgoingQueue.Root.Add(telegram.GetXml());
                    outgoingQueue.Save(queueFile);
                }
            }
        }

        /// <summary>
        /// Replays queued telegrams to the server oldest first and removes each one only after the
        /// server answers Ok. It stops at the first failure, offline state or cancellation, so the
        /// remaining telegrams keep their order. Example: with queue A, B, C and B failing, A is
        /// removed, the file is saved holding B and C, and the next call starts at B.
        /// </summary>
        private void SendOutgoingToServer()
        {
            lock (this.shadowRepository)
            {
                // open xml-queue
                var queueFile = this.shadowRepository.RootDirectory + OUTGOING_QUEUE_FILE;
                var fileWasChanged = false;
                if (File.Exists(queueFile))
                {
                    XDocument outgoingQueue;
                    using (var stream = Phx.Components.Infrastructure.SafeIO.File.ReadFile(queueFile))
                    {
                        outgoingQueue = XDocument.Load(stream);
                    }

                    if (outgoingQueue.Root != null)
                    {
                        // process all telegrams in the queue
                        foreach (var telegramXml in outgoingQueue.Root.Elements().ToArray())
                        {
                            if (this.cancellationTokenSource != null && this.cancellationTokenSource.IsCancellationRequested)
                            {
                                if (fileWasChanged)
                                {
                                    outgoingQueue.Save(queueFile);
                                }

                                return;
                            }

                            if (this.IsOnline)
                            {
                                    var telegram = Telegram.LoadTelegram(telegramXml);
                                    if (telegram != null)
                                    {
                                        // A fresh label avoids clashing with an entry still
                                        // registered under the stored label; such a clash would
                                        // make base.ExecuteSingle return an error without sending.
                                        telegram.Label = Guid.NewGuid();
                                        // The base method sends to the server. The override would
                                        // instead write to the shadow again and queue the telegram
                                        // a second time.
                                        var responseTask = base.ExecuteSingle(telegram);
                                        responseTask.Wait();
                                        var responseTelegram = responseTask.Result;
                                        if (responseTelegram.Response != TelegramResponse.Ok)
                                        {
                                            if (fileWasChanged)
                                            {
                                                outgoingQueue.Save(queueFile);
                                            }

                                            return;
                                        }

                                        // Moves the watermark to the server's number for this
                                        // change, so a later Update does not fetch it back as a
                                        // newer transaction.
                                        this.shadowRepository.ShadowSyncChangeNumber = responseTelegram.TransactionNumber;

                                        // telegram was successfully processed, remove from queue
                                        telegramXml.Remove();
                                        fileWasChanged = true;
                                    }
                            }
                            else
                            {
                                // no connection, stop processing
                                if (fileWasChanged)
                                {
                                    outgoingQueue.Save(queueFile);
                                }

                                return;
                            }
                        }

                        if (fileWasChanged)
                        {
                            // save changed file at end
                            outgoingQueue.Save(queueFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pulls server changes into the shadow and then pushes the outgoing queue. It returns
        /// false if the pull fails or is cancelled, and in that case nothing is pushed.
        /// </summary>
        public bool Update()
        {
            // Applies missing server transactions one at a time. Example: with a shadow watermark
            // of 5 and a server counter of 8, changes 6, 7 and 8 are fetched and applied, and the
            // watermark is raised after each. A cancel or failure at 7 leaves the watermark at 6,
            // so the next run resumes at 7.
            bool UpdateShadowByTransactions()
            {
                // Get latest transaction number and check, whether update is necessary.
                var statusRequest = new Telegram(TelegramCommand.GetRepositoryStatus, Guid.NewGuid());
                var statusResponseTask = base.ExecuteSingle(statusRequest);
                statusResponseTask.Wait();
                if (statusResponseTask.Result.Response != TelegramResponse.Ok)
                {
                    return false;
                }

                // store read-only state
                this.shadowRepository.IsReadonly = statusResponseTask.Result[ResponseParameter.StatusIsReadOnly] == "True";

                // compare change numbers
                var changeCounterString = statusResponseTask.Result[ResponseParameter.StatusChangeNumber];
                // A status without a change counter is treated as a failed update.
                if (string.IsNullOrEmpty(changeCounterString))
                {
                    return false;
                }

                // A counter that is not a non-negative integer makes ulong.Parse throw out of
                // Update.
                var statusChangeCounter = ulong.Parse(changeCounterString);
                // An equal or lower server counter means the loop below is skipped and nothing is
                // fetched.
                var needsUpdate = statusChangeCounter > this.shadowRepository.ShadowSyncChangeNumber;
                Console.ForegroundColor = ConsoleColor.Cyan;
                Console.WriteLine("Update required: " + needsUpdate);

                // only if counters differ, collect all changes and update the local repository.
                if (needsUpdate)
                {
                    // handle all changes by transaction number
                    for (var transactionNumber = this.shadowRepository.ShadowSyncChangeNumber + 1;
                         transactionNumber <= statusChangeCounter;
                         transactionNumber++)
                    {
                        if (this.cancellationTokenSource != null && this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return false;
                        }

                        var changeTelegram = new Telegram(TelegramCommand.GetChangeTelegram, Guid.NewGuid());
                        changeTelegram[CommandParameter.ChangeNumber] = transactionNumber.ToString();
                        var changesResponseTask = base.ExecuteSingle(changeTelegram);
                        changesResponseTask.Wait();
                        var changesTelegram = changesResponseTask.Result;
                        if (changesTelegram.Response != TelegramResponse.Ok)
                        {
                            // check, if the ChangeNumber couldn't be found. Otherwise error already logged in EnhancedFile.
                            if (changesTelegram[ErrorParameter.Reason] == "ParameterErrorChangeNumberNotFound")
                            {
                                // The ChangeNumber could not be found. This is typically, if the the ChangeLog was deleted from
                                // the repository. Change to complete update:
                                return UpdateShadowAll();
                            }

                            return false;
                        }

                        // write telegram to local repository
                        var changeResponseTask = this.shadowRepository.ExecuteSingle(changesTelegram);
                        changeResponseTask.Wait();
                        if (changeResponseTask.Result.Response != TelegramResponse.Ok)
                        {
                            return false;
                        }

                        // set new watermark
                        this.shadowRepository.ShadowSyncChangeNumber = transactionNumber;
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        Console.WriteLine("Update watermark set: " + transactionNumber);
                    }
                }

                return true;
            }

            // Rebuilds the shadow from scratch. It empties the shadow and loads the server index,
            // then, for each item listed by GetUpdate, fetches metadata and content separately and
            // adds them locally as one AddElement command. The shadow's counter and watermark are
            // set only after every item has been added, so a failure midway leaves the old
            // watermark with a partly refilled shadow.
            bool UpdateShadowAll()
            {
                // without transactions
                var stopwatch = new Stopwatch();
                this.shadowRepository.MakeEmpty();

                // GetIndex
                var indexTelegramTask = base.ExecuteMany(new Telegram(TelegramCommand.GetIndex, Guid.NewGuid()));
                indexTelegramTask.Wait();
                this.shadowRepository.ExecuteAddIndexInShadow(indexTelegramTask.Result);

                // GetUpdate
                var resultTask = base.ExecuteMany(new Telegram(TelegramCommand.GetUpdate, Guid.NewGuid()));
                resultTask.Wait();
                // The counter comes from the first GetUpdate telegram; an empty result makes
                // First() throw out of Update.
                var changeCounter = ulong.Parse(resultTask.Result.First()[ResponseParameter.StatusChangeNumber]);
                foreach (var response in resultTask.Result)
                {
                    // get metainformation (template)
                    var itemId = Guid.Parse(response[ResponseParameter.ItemId]);
                    stopwatch.Start();
                    var dataSetForContentOnlyTask =
                        base.ExecuteSingle(
                            new Telegram(TelegramCommand.GetElementMetaData, Guid.NewGuid())
                            {
                                [CommandParameter.ItemId] = itemId.ToString()
                            });
                    dataSetForContentOnlyTask.Wait();
                    stopwatch.Stop();
                    stopwatch.Reset();

                    // get content
                    stopwatch.Start();
                    var contentTask =
                        base.ExecuteSingle(
                            new Telegram(TelegramCommand.GetElementContent, Guid.NewGuid())
                            {
                                [CommandParameter.ItemId] = itemId.ToString()
                            });
                    contentTask.Wait();
                    stopwatch.Stop();

                    // The add command carries the content plus every data-set entry of the
                    // metadata response.
                    var addCommandTelegram = new Telegram(TelegramCommand.AddElement, Guid.NewGuid())
                    {
                        [CommandParameter.ItemId] = itemId.ToString(),
                        [CommandParameter.Content] = contentTask.Result[ResponseParameter.Content]
                    };
                    foreach (var keyValuePair in dataSetForContentOnlyTask.Result.DataSetEntries())
                    {
                        addCommandTelegram[keyValuePair.Key] = keyValuePair.Value;
                    }

                    // add locally
                    stopwatch.Reset();
                    stopwatch.Start();
                    // Written straight into the shadow, bypassing the override, so rebuilt items
                    // are not queued.
                    var responseTask = this.shadowRepository.ExecuteSingle(addCommandTelegram);
                    responseTask.Wait();
                    stopwatch.Stop();
                    if (responseTask.Result.Response != TelegramResponse.Ok)
                    {
                        return false;
                    }
                }

                this.shadowRepository.SetChangeCounter(changeCounter);
                this.shadowRepository.ShadowSyncChangeNumber = changeCounter;

                return true;
            }

            // run update by transactions
            this.cancellationTokenSource = new CancellationTokenSource();
            if (!UpdateShadowByTransactions())
            {
                return false;
            }

            // send outgoings, if any
            this.SendOutgoingToServer();
            return true;
        }
    }
}
