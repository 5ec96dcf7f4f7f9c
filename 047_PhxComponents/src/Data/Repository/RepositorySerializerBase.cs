using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.Repository
{
    /// <summary>
    /// Carries out the commands that a repository (KnitRepositoryBase.Execute) hands on, one
    /// Handle method per command, and gives each response back to the repository, which releases
    /// the request waiting under the response's label.
    /// </summary>
    internal abstract class RepositorySerializerBase : IDisposable
    {
        protected readonly KnitRepositoryBase repository;

        protected bool isDisposed;

        protected RepositorySerializerBase(KnitRepositoryBase repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Opens the repository kept in the given place. The base has nothing to open.
        /// </summary>
        public bool Init(string repositoryDirectory) => false;

        public virtual int? DaysOfChangeLog { get; set; }

        public abstract void HandleCommandAddIndex([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetIndex([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandChangeIndex([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandRemoveIndex([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandAddElement([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetElementMetaData([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetElementContent([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandSetElementMetaData([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandSetElementContent([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandRemoveElement([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetRepositoryStatus([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetChange([NotNull] Telegram commandTelegram);

        public abstract void HandleCommandGetUpdate([NotNull] Telegram commandTelegram);

        /// <summary>
        /// Gives a response (or one part of a many-part response) to the repository.
        /// </summary>
        protected void FireResponseEvent([NotNull] Telegram responseTelegram) => this.repository.FireResponse(responseTelegram);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.isDisposed = true;
        }
    }
}
