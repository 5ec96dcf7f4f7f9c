using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data
{
    /// <summary>
    /// Gives access to the knitting element repositories: the Dalranix (firmware, read only) and
    /// customer repositories make up the local depot, the team repository lives on a repository
    /// server, and the share repository is a network folder with a local index copy. Commands
    /// are sent as telegrams to the repository of the item's kind; the items of each repository
    /// are read once from its index into a tree of directories below the fixed root ids.
    /// </summary>
    public class RepositoryProvider : IRepositoryProvider
    {
        private readonly Dictionary<RepositoryKind, IKnitRepositoryBase> repositories = new Dictionary<RepositoryKind, IKnitRepositoryBase>();

        private RepositoryDirectory localDepotRoot;
        private RepositoryDirectory shareRootDirectory;
        private RepositoryDirectory teamDepotRoot;
        private bool isShareOffline;

        public RepositoryProvider()
            : this(ApplicationSettings.Directories.DalranixRepositoryDirectory, ApplicationSettings.Directories.CustomerRepositoryDirectory)
        {
            var teamDepotNetworkPath = DependencyInjectionFactory.GetInstance<IInterProcessData>()?.GetTeamDepotNetworkPath();
            if (!string.IsNullOrEmpty(teamDepotNetworkPath))
            {
                this.ReInitShareRepository(teamDepotNetworkPath);
            }

            this.UpdateTeamDepotConfiguration();
        }

        /// <summary>
        /// A provider over the Dalranix and customer repositories in the given folders (the
        /// customer folder is created when missing).
        /// </summary>
        internal RepositoryProvider(string dalranixRepositoryDirectory, string customerRepositoryDirectory)
        {
            var dalranixRepository = new FileRepository { Kind = FileRepositoryKind.Dalranix };
            if (dalranixRepository.Init(dalranixRepositoryDirectory))
            {
                dalranixRepository.IsReadonly = true;
                this.repositories[RepositoryKind.Dalranix] = dalranixRepository;
            }

            this.InitCustomerRepository(customerRepositoryDirectory);
            this.LoadLocalDepot();
        }

        public event EventHandler<EventArgs<string>> SynchonizeShareMessage;

        public event EventHandler ShareStatusChanged;

        /// <summary>The share repository, or null when no share is connected.</summary>
        internal IShareRepository ShareRepository { get; private set; }

        /// <summary>True while DoWorkSynchonizeShareRepository rebuilds the local share index.</summary>
        internal bool IsSynchonizeInProgress { get; private set; }

        public IRepositoryDirectory LocalDepotRoot => this.localDepotRoot;

        public IRepositoryDirectory ShareRootDirectory => this.shareRootDirectory;

        public IRepositoryDirectory TeamDepotRoot => this.teamDepotRoot;

        public bool IsShareOffline => this.ShareRepository == null || this.isShareOffline;

        public bool IsShareSynchonizeRequired { get; private set; }

        /// <summary>
        /// Sends the command to the repository of the given kind; without such a repository the
        /// answer is an error telegram with the reason ServerOffline.
        /// </summary>
        internal Task<Telegram> ExecuteSingle(RepositoryKind repositoryKind, Telegram commandTelegram)
        {
            return this.repositories.TryGetValue(repositoryKind, out var repository)
                ? repository.ExecuteSingle(commandTelegram)
                : Task.FromResult(OfflineAnswer(commandTelegram));
        }

        /// <summary>
        /// Sends the command to the repository of the given kind and returns all answer parts.
        /// </summary>
        internal Task<Telegram[]> ExecuteMany(RepositoryKind repositoryKind, Telegram commandTelegram)
        {
            return this.repositories.TryGetValue(repositoryKind, out var repository)
                ? repository.ExecuteMany(commandTelegram)
                : Task.FromResult(new[] { OfflineAnswer(commandTelegram) });
        }

        /// <summary>
        /// The item of the id in the local depot, the share or the team depot, or null.
        /// </summary>
        public IRepositoryItemBase GetItem(Guid itemId)
        {
            return this.localDepotRoot?.FindItem(itemId)
                   ?? this.shareRootDirectory?.FindItem(itemId)
                   ?? this.teamDepotRoot?.FindItem(itemId);
        }

        /// <summary>
        /// Needle actions have no stored preview image; none is drawn here.
        /// </summary>
        internal ImageSource GetNeedleActionThumbNail(RepositoryNeedleAction needleAction) => null;

        public bool CreateLocalRepositoryRootDirectory(Guid rootId, RepositoryKind repositoryKind)
        {
            if (this.GetItem(rootId) != null)
            {
                return false;
            }

            var telegram = new Telegram(TelegramCommand.AddIndex, Guid.NewGuid())
            {
                [RepositoryDirectoryProperties.ItemId] = rootId.ToString(),
                [RepositoryDirectoryProperties.RepositoryType] = RepositoryItemType.Directory.ToString(),
                [RepositoryDirectoryProperties.Name] = rootId.ToString(),
                [RepositoryDirectoryProperties.ParentId] = ConstantId.RootId.ToString()
            };
            var task = this.ExecuteSingle(repositoryKind, telegram);
            task.Wait();
            if (task.Result?.Response != TelegramResponse.Ok)
            {
                return false;
            }

            var directory = new RepositoryDirectory(telegram, this, repositoryKind);
            return this.localDepotRoot.MountItem(directory);
        }

        public bool ReInitCustomerRepository(string customerRepositoryDirectory)
        {
            if (this.repositories.TryGetValue(RepositoryKind.Customer, out var customerRepository))
            {
                this.repositories.Remove(RepositoryKind.Customer);
                customerRepository.Dispose();
            }

            var result = this.InitCustomerRepository(customerRepositoryDirectory);
            this.LoadLocalDepot();
            return result;
        }

        public bool ReInitShareRepository(string shareDirectory)
        {
            if (this.repositories.TryGetValue(RepositoryKind.Share, out var oldShareRepository))
            {
                this.repositories.Remove(RepositoryKind.Share);
                oldShareRepository.Dispose();
            }

            this.ShareRepository = null;
            this.shareRootDirectory = null;
            this.IsShareSynchonizeRequired = false;
            if (string.IsNullOrEmpty(shareDirectory))
            {
                this.SetShareOffline(true);
                return false;
            }

            var localShareDirectory = ApplicationSettings.Directories.ShareRepositoryDirectory;
            Directory.CreateDirectory(localShareDirectory);
            var shareRepository = DependencyInjectionFactory.GetInstance<IShareRepository>();
            if (shareRepository == null || !shareRepository.Init(shareDirectory, localShareDirectory))
            {
                this.SetShareOffline(true);
                return false;
            }

            this.ShareRepository = shareRepository;
            this.repositories[RepositoryKind.Share] = shareRepository;
            this.shareRootDirectory = this.LoadTree(ConstantId.ShareRootId, RepositoryKind.Share);
            this.DoCheckShareSynchonizeRequired(out _);
            return true;
        }

        /// <summary>
        /// Checks whether the share folder is reachable and whether it changed since the local
        /// index was last synchronised with it; <paramref name="shareChecksum"/> is the share's
        /// current state (0 while offline).
        /// </summary>
        internal bool DoCheckShareSynchonizeRequired(out ulong shareChecksum)
        {
            shareChecksum = 0;
            if (this.ShareRepository == null)
            {
                return false;
            }

            if (!Directory.Exists(this.ShareRepository.ShareRootDirectory))
            {
                this.SetShareOffline(true);
                return false;
            }

            this.SetShareOffline(false);
            shareChecksum = GetShareChecksum(this.ShareRepository.ShareRootDirectory);
            this.IsShareSynchonizeRequired = this.ShareRepository.IsEmptyIndex || shareChecksum != this.ShareRepository.ShareChecksum;
            return this.IsShareSynchonizeRequired;
        }

        /// <summary>
        /// After this program changed the share itself, its new state is taken as synchronised,
        /// so the own change does not ask for a synchronisation.
        /// </summary>
        internal void UpdateSynchonizeShareRepository()
        {
            if (this.ShareRepository == null || this.isShareOffline || this.IsShareSynchonizeRequired)
            {
                return;
            }

            if (Directory.Exists(this.ShareRepository.ShareRootDirectory))
            {
                this.ShareRepository.ShareChecksum = GetShareChecksum(this.ShareRepository.ShareRootDirectory);
            }
        }

        public RepositoryProviderResult DoWorkSynchonizeShareRepository(BackgroundWorker backgroundWorker)
        {
            if (this.ShareRepository == null)
            {
                return RepositoryProviderResult.DirectoryNotFound;
            }

            if (this.IsShareOffline && !this.DoCheckShareSynchonizeRequired(out _) && this.isShareOffline)
            {
                return RepositoryProviderResult.Offline_OutOfSync;
            }

            this.IsSynchonizeInProgress = true;
            try
            {
                this.SynchonizeShareMessage?.Invoke(this, new EventArgs<string>(this.ShareRepository.ShareRootDirectory));
                // The share's own elements are read again from the local index, which the share
                // repository keeps with the share folder.
                this.shareRootDirectory = this.LoadTree(ConstantId.ShareRootId, RepositoryKind.Share);
                if (backgroundWorker?.CancellationPending == true)
                {
                    return RepositoryProviderResult.Canceled;
                }

                this.ShareRepository.ShareChecksum = GetShareChecksum(this.ShareRepository.ShareRootDirectory);
                this.ShareRepository.ShareSyncLastVersion = global::Phx.Version.ReleaseLine;
                this.IsShareSynchonizeRequired = false;
                return RepositoryProviderResult.Ok;
            }
            finally
            {
                this.IsSynchonizeInProgress = false;
            }
        }

        /// <summary>
        /// True when the share was last synchronised by another (newer) release than this one.
        /// </summary>
        public bool IsShareSyncVersionNewer()
        {
            var lastVersion = this.ShareRepository?.ShareSyncLastVersion;
            return !string.IsNullOrEmpty(lastVersion)
                   && System.Version.TryParse(lastVersion, out var shareVersion)
                   && System.Version.TryParse(global::Phx.Version.ReleaseLine, out var ownVersion)
                   && shareVersion > ownVersion;
        }

        public void BuildLostAndFound()
        {
            if (this.repositories.TryGetValue(RepositoryKind.Customer, out var customerRepository) && customerRepository is IFileRepository fileRepository)
            {
                fileRepository.BuildLostAndFound();
                this.LoadLocalDepot();
            }
        }

        /// <summary>
        /// Connects the team repository server that the settings name, or drops the team depot
        /// when none is set.
        /// </summary>
        public void UpdateTeamDepotConfiguration()
        {
            if (this.repositories.TryGetValue(RepositoryKind.Team, out var oldTeamRepository))
            {
                this.repositories.Remove(RepositoryKind.Team);
                oldTeamRepository.Dispose();
            }

            this.teamDepotRoot = null;
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var serverName = interProcessData?.GetKnittingExplorerTeamRepositoryServer();
            if (string.IsNullOrEmpty(serverName))
            {
                return;
            }

            var netRepository = DependencyInjectionFactory.GetInstance<INetRepository>();
            var shadowDirectory = ApplicationSettings.Directories.LocalUserStorage + "team_repository\\";
            Directory.CreateDirectory(shadowDirectory);
            if (netRepository != null
                && netRepository.Init(serverName, interProcessData.GetKnittingExplorerTeamRepositoryServerPort(), shadowDirectory, interProcessData.GetKnittingExplorerTeamRepositoryWriteAccessKey()))
            {
                this.repositories[RepositoryKind.Team] = netRepository;
                this.teamDepotRoot = this.LoadTree(ConstantId.TeamRootId, RepositoryKind.Team);
            }
        }

        private bool InitCustomerRepository(string customerRepositoryDirectory)
        {
            try
            {
                Directory.CreateDirectory(customerRepositoryDirectory);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }

            var customerRepository = new FileRepository { Kind = FileRepositoryKind.Customer };
            if (!customerRepository.Init(customerRepositoryDirectory))
            {
                return false;
            }

            this.repositories[RepositoryKind.Customer] = customerRepository;
            return true;
        }

        /// <summary>
        /// Reads the local depot: the Dalranix items, overlaid by the customer entries of the same
        /// id (which only carry the customer's sort order and meta data), and the customer's own
        /// items.
        /// </summary>
        private void LoadLocalDepot()
        {
            var root = new RepositoryDirectory(ConstantId.RootId, this, RepositoryKind.Customer, RepositoryItemType.RootDirectory);
            var items = new Dictionary<Guid, RepositoryItemBase>();
            foreach (var kind in new[] { RepositoryKind.Dalranix, RepositoryKind.Customer })
            {
                foreach (var item in this.ReadIndex(kind))
                {
                    if (items.TryGetValue(item.ItemId, out var known))
                    {
                        items[item.ItemId] = known.Merge(item) ?? item;
                    }
                    else
                    {
                        items[item.ItemId] = item;
                    }
                }
            }

            this.localDepotRoot = Mount(root, items.Values);
        }

        private RepositoryDirectory LoadTree(Guid rootId, RepositoryKind repositoryKind)
        {
            var root = new RepositoryDirectory(rootId, this, repositoryKind, RepositoryItemType.RootDirectory);
            return Mount(root, this.ReadIndex(repositoryKind).GroupBy(i => i.ItemId).Select(g => g.Last()));
        }

        /// <summary>
        /// Hangs each item below its parent; items whose parent is the root or unknown go to the
        /// root directory itself.
        /// </summary>
        private static RepositoryDirectory Mount(RepositoryDirectory root, IEnumerable<RepositoryItemBase> items)
        {
            var itemList = items.Where(i => i.ItemId != root.ItemId).ToList();
            var directories = itemList.OfType<RepositoryDirectory>().ToDictionary(d => d.ItemId);
            foreach (var item in itemList)
            {
                var parent = directories.TryGetValue(item.ParentId, out var directory) && directory != item ? directory : root;
                parent.MountItem(item);
            }

            return root;
        }

        private IEnumerable<RepositoryItemBase> ReadIndex(RepositoryKind repositoryKind)
        {
            if (!this.repositories.ContainsKey(repositoryKind))
            {
                yield break;
            }

            var task = this.ExecuteMany(repositoryKind, new Telegram(TelegramCommand.GetIndex, Guid.NewGuid()));
            task.Wait();
            foreach (var telegram in task.Result ?? Array.Empty<Telegram>())
            {
                if (telegram?.Response != TelegramResponse.Ok)
                {
                    continue;
                }

                var item = RepositoryItemBase.CreateFromTelegram(telegram, this, repositoryKind);
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        private void SetShareOffline(bool value)
        {
            if (this.isShareOffline != value)
            {
                this.isShareOffline = value;
                this.ShareStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A number that changes whenever a file of the share folder is added, removed, renamed
        /// or written.
        /// </summary>
        private static ulong GetShareChecksum(string shareRootDirectory)
        {
            // FNV-1a over each file's path, length and time of last write, in name order, so the
            // same share gives the same number in every process.
            ulong checksum = 14695981039346656037UL;
            void Add(ulong value)
            {
                checksum = unchecked((checksum ^ value) * 1099511628211UL);
            }

            foreach (var file in Directory.EnumerateFiles(shareRootDirectory, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var info = new FileInfo(file);
                foreach (var character in file.Substring(shareRootDirectory.Length))
                {
                    Add(character);
                }

                Add((ulong)info.Length);
                Add((ulong)info.LastWriteTimeUtc.Ticks);
            }

            return checksum;
        }

        private static Telegram OfflineAnswer(Telegram commandTelegram)
        {
            return new Telegram(TelegramResponse.Error, commandTelegram.Label)
            {
                [ErrorParameter.Reason] = ErrorReason.ServerOffline.ToString()
            };
        }
    }
}
