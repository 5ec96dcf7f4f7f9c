/*
 * Wraps a FileRepositorySerializer that does the file and index work, and exposes it through the
 * repository base class. Init creates the serializer for a directory and keeps it only when the
 * serializer's own Init succeeds, so a failed call leaves the previous serializer in place.
 * IsReadonly and ShadowSyncChangeNumber tolerate a missing serializer. The other pass-through
 * members cast and call it directly, so they need a successful Init first. Change notifications
 * from other processes arrive in OnIpcRepositoryDataChanged and are passed on to listeners as
 * telegrams.
 */
namespace Phx.Components.Data.Repository
{
    /// <summary>
    /// FileRepository to control and access to common repository as a file subsystem.
    /// </summary>
    /// <remarks>
    /// The FileRepository handles a filesystem structure with an index mechanism.
    /// </remarks>
    internal class FileRepository : KnitRepositoryBase, IFileRepository
    {
        #region IFileRepository implementation

        public FileRepositoryKind Kind { get; set; }

        #endregion


        public bool Init(string repositoryDirectory)
        {
            var fileRepositorySerializer = new FileRepositorySerializer(this);
            if (fileRepositorySerializer.Init(repositoryDirectory))
            {
                serializer = fileRepositorySerializer;
                return true;
            }

            return false;
        }

        public void BuildLostAndFound() => ((FileRepositorySerializer)serializer).BuildLostAndFound();

        #region Shadow Synchronizer Tools

        public bool IsReadonly
        {
            // Without a serializer the getter gives false and the setter does nothing;
            // ShadowSyncChangeNumber behaves the same way but gives 0.
            get => ((FileRepositorySerializer)serializer)?.IsReadOnly ?? false;
            set
            {
                if (serializer != null)
                    ((FileRepositorySerializer)serializer).IsReadOnly = value;
            }
        }

        internal ulong ShadowSyncChangeNumber
        {
            get => ((FileRepositorySerializer)serializer)?.ShadowSyncChangeNumber ?? 0;
            set
            {
                if (serializer != null)
                    ((FileRepositorySerializer)serializer).ShadowSyncChangeNumber = value;
            }
        }

        internal string RootDirectory => ((FileRepositorySerializer)serializer).RootDirectory;

        internal bool IsEmptyIndex => ((FileRepositorySerializer)serializer).IsEmptyIndex;

        internal void MakeEmpty() => ((FileRepositorySerializer)serializer).MakeEmpty();

        internal void SetChangeCounter(ulong statusNumber) => ((FileRepositorySerializer)serializer).SetChangeCounter(statusNumber);

        internal void ExecuteAddIndexInShadow(Telegram[] queryResultResult) => ((FileRepositorySerializer)serializer).ExecuteAddIndexInShadow(queryResultResult);

        #endregion

        protected override void OnIpcRepositoryDataChanged(InterProcessDataKey key)
        {
            // The changed data is read as bytes from the shared inter-process store and decoded
            // with Telegram.LoadTelegram. A missing, unterminated or malformed message gives null,
            // and then no event is fired.
            var informationData = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRepositoryDataChanged();
            if (informationData != null)
            {
                var telegram = Telegram.LoadTelegram(informationData);
                if (telegram != null)
                {
                    if (telegram.ExecutorId != this.InstanzeId)     // Otherwise a reload would break critical processes in the receiving instance
                        ((FileRepositorySerializer)serializer).ReleaseDocument();

                    // Stamps this repository's root directory into the telegram's data sets before
                    // listeners see it, overwriting any REPOSITORYPATH that is already there.
                    telegram["REPOSITORYPATH"] = this.RootDirectory;
                    weakEventIpcRepositoryDataChanged.FireEvent(this, new EventArgs<Telegram>(telegram));
                }
            }
        }
    }
}
