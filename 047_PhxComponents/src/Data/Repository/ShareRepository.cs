namespace Phx.Components.Data.Repository
{
    /// <summary>
    /// The share repository: element files lie in a shared network folder, their index is kept
    /// in a local repository folder that also remembers the share folder, the share's state at
    /// the last synchronisation and the release that did it.
    /// </summary>
    internal class ShareRepository : KnitRepositoryBase, IShareRepository
    {
        public FileRepositoryKind Kind => FileRepositoryKind.Share;

        private FileRepositorySerializer FileSerializer => (FileRepositorySerializer)serializer;

        public bool Init(string sharePath, string shareRepositoryDirectory)
        {
            var fileRepositorySerializer = new FileRepositorySerializer(this);
            if (!fileRepositorySerializer.Init(shareRepositoryDirectory))
            {
                return false;
            }

            serializer = fileRepositorySerializer;
            fileRepositorySerializer.ShareRootDirectory = sharePath;
            return true;
        }

        public bool IsEmptyIndex => FileSerializer.IsEmptyIndex;

        public bool IsReadonly
        {
            get => FileSerializer?.IsReadOnly ?? false;
            set
            {
                if (serializer != null)
                    FileSerializer.IsReadOnly = value;
            }
        }

        public string ShareRootDirectory => FileSerializer?.ShareRootDirectory;

        public ulong ShareChecksum
        {
            get => FileSerializer.ShareChecksum;
            set => FileSerializer.ShareChecksum = value;
        }

        public string ShareSyncLastVersion
        {
            get => FileSerializer.ShareSyncLastVersion;
            set => FileSerializer.ShareSyncLastVersion = value;
        }

        public void MakeEmpty() => FileSerializer.MakeEmpty();
    }
}
