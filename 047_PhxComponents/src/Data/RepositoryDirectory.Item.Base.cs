namespace Phx.Components.Data
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Xml.Linq;
	using JetBrains.Annotations;
	using Repository;

	/// <summary>Basis-Klasse der Repository-Items</summary>
	internal abstract class RepositoryItemBase : IRepositoryItemBase
	{
		private RepositoryDirectory directory;
		/// <summary>Id (Guid) des Items im Repository</summary>
		protected Guid itemId;
		/// <summary>Id (Guid) des Parent-Verzeichnisses im Repository</summary>
		protected Guid parentId;
		protected Guid? recycleSourceId;
		protected uint sortDescription, metaData;
		/// <summary>Pfad der verknüpften Datei im Teile-Repository (wenn formverbunden)</summary>
		protected string name = string.Empty, shareFilePath = string.Empty;

		#region Constructor

		/// <summary>Standard-Constructor</summary>
		/// <param name="repositoryItemType">Elementtyp des Eintrags im Repository</param>
		/// <param name="repositoryKind">Repository-Quelle-Typ (Kunde oder Dalranix)</param>
		protected RepositoryItemBase(RepositoryItemType repositoryItemType, RepositoryKind repositoryKind)
		{
			RepositoryItemType = repositoryItemType;
			RepositoryKind = repositoryKind;
		}

		#endregion

		/// <summary>Wert gibt an, ob es sich um ein Element des Dalranix-Repository handelt</summary>
		public bool IsFirmware => RepositoryKind == RepositoryKind.Dalranix;

		/// <summary>Wert gibt an, ob das Standard-Repository überschrieben wurde</summary>
		public bool HasCustomData { get; private set; }

		/// <inheritdoc />
		public Guid ItemId => itemId;

		/// <inheritdoc />
		public bool IsReadOnly { get; set; }

		/// <inheritdoc />
		public bool IsHiddenCps { get; set; }

		/// <inheritdoc />
		public bool IsHiddenCpsLite { get; set; }

		/// <inheritdoc />
		public bool IsHiddenCpsDesign { get; set; }

		/// <summary>Pfad der verknüpften Datei im Teile-Repository</summary>
		internal string ShareFilePath => shareFilePath;

		/// <inheritdoc />
		public RepositoryProviderResult SetShareFilePath([NotNull] string path)
		{
			// Paths below the share root are stored relative to it, for example root "S:\Share\"
			// and "S:\Share\Yarn\A" become "Yarn\A".
			if (path.StartsWith(Provider.ShareRepository.ShareRootDirectory))
			{
				path = path.Replace(Provider.ShareRepository.ShareRootDirectory, string.Empty);
				// Directory paths always end with a backslash so they compare equal with the
				// stored value and can be joined to the root.
				if (RepositoryItemType == RepositoryItemType.Directory && !path.EndsWith("\\"))
					path += "\\";
			}

			// The comparison uses the normalized path, so an absolute and a relative spelling of
			// the same file send no telegram.
			if (shareFilePath == path)
				return RepositoryProviderResult.Ok;

			var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
			{
				[Repository.CommandParameter.ItemId] = itemId.ToString(),
				[RepositoryItemProperties.ShareFilePath] = path
			};

			// This call blocks until the provider answers; calling it on a thread the provider
			// needs to complete would wait forever.
			var task = Provider.ExecuteSingle(RepositoryKind, telegram);
			task.Wait();
			var response = task.Result;

			// A response without a value is treated as a failure; the local field keeps its old
			// value.
			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						// The local value changes only after the repository confirmed it, so a
						// failed request leaves the item and the other processes in step.
						shareFilePath = path;
						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						// Only an AccessDenied reason is reported separately; any other or
						// unparsable reason becomes Error.
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		public virtual RepositoryProviderResult SetReadOnly(bool value)
		{
			if (IsReadOnly == value) return RepositoryProviderResult.Ok;

			// A share repository is written directly in the file system unless a synchronization
			// is running; the index telegram is sent afterwards in both cases.
			if (WritableRepositoryKind == RepositoryKind.Share && !Provider.IsSynchonizeInProgress)
			{
				// switch directly in the file-system for offline share-repository
				Provider.DoCheckShareSynchonizeRequired(out var _);
				if (Provider.IsShareOffline || Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)
					return RepositoryProviderResult.Offline_OutOfSync;

				// shareFilePath is relative to the share root, see SetShareFilePath.
				var filePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
				// A missing file means the local share is behind the index, so it is reported as
				// out of sync rather than as an error.
				if (!File.Exists(filePath))
					return RepositoryProviderResult.Offline_OutOfSync;

				// Each file-system failure is mapped to a provider result instead of being thrown
				// to the caller.
				try
				{
					var attributes = File.GetAttributes(filePath);
					File.SetAttributes(filePath, value ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly);
				}
				catch (UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (ArgumentException) { return RepositoryProviderResult.InvalidName; }
				catch (PathTooLongException) { return RepositoryProviderResult.InvalidName; }
				catch (Exception) { return RepositoryProviderResult.Error; }
			}

			var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
			{
				[Repository.CommandParameter.ItemId] = itemId.ToString(),
				[RepositoryItemProperties.IsReadOnly] = value.ToString()
			};

			var task = Provider.ExecuteSingle(RepositoryKind, telegram);
			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						// The flag is stored locally only after the repository accepted it; the
						// broadcast then tells other processes about the same telegram.
						IsReadOnly = value;
						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		public RepositoryProviderResult SetHiddenCps(bool value)
		{
			// No telegram is sent when the value is unchanged.
			if (IsHiddenCps == value) return RepositoryProviderResult.Ok;

			var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
			{
				[Repository.CommandParameter.ItemId] = itemId.ToString(),
				[RepositoryItemProperties.IsHiddenCps] = value.ToString()
			};

			var task = Provider.ExecuteSingle(RepositoryKind, telegram);
			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						IsHiddenCps = value;
						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		public RepositoryProviderResult SetHiddenCpsDesign(bool value)
		{
			// No telegram is sent when the value is unchanged.
			if (IsHiddenCpsDesign == value) return RepositoryProviderResult.Ok;

			var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
			{
				[Repository.CommandParameter.ItemId] = itemId.ToString(),
				[RepositoryItemProperties.IsHiddenCpsDesign] = value.ToString()
			};

			var task = Provider.ExecuteSingle(RepositoryKind, telegram);
			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						IsHiddenCpsDesign = value;
						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		public RepositoryProviderResult SetHiddenCpsLite(bool value)
		{
			// No telegram is sent when the value is unchanged.
			if (IsHiddenCpsLite == value) return RepositoryProviderResult.Ok;

			var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
			{
				[Repository.CommandParameter.ItemId] = itemId.ToString(),
				[RepositoryItemProperties.IsHiddenCpsLite] = value.ToString()
			};

			var task = Provider.ExecuteSingle(RepositoryKind, telegram);
			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						IsHiddenCpsLite = value;
						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// The setter changes only the local value and sends nothing; use SetSortDescription to
		/// store and broadcast a change.
		/// </summary>
		public uint SortDescription
		{
			get => sortDescription;
			set => sortDescription = value;
		}

		public RepositoryProviderResult SetSortDescription(uint value)
		{
			if (sortDescription == value) return RepositoryProviderResult.Ok;

			Task<Repository.Telegram> task;
			Repository.Telegram telegram;

			// A Dalranix item without custom data has no entry yet in the writable repository, so
			// the first change must add an index entry with the item type; later changes only
			// update that entry.
			if (IsFirmware && !HasCustomData)
				task = Provider.ExecuteSingle(WritableRepository, telegram = new Repository.Telegram(Repository.TelegramCommand.AddIndex, Guid.NewGuid())
				{
					[Repository.CommandParameter.ItemId] = itemId.ToString(),
					[RepositoryDirectoryProperties.RepositoryType] = RepositoryItemType.ToString(),
					[RepositoryItemProperties.SortDescription] = value.ToString()
				});
			else
				task = Provider.ExecuteSingle(WritableRepository, telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
				{
					[Repository.CommandParameter.ItemId] = itemId.ToString(),
					[RepositoryItemProperties.SortDescription] = value.ToString()
				});

			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						sortDescription = value;
						// Only Dalranix items track overrides; after the first successful write,
						// the AddIndex branch is no longer taken for this item.
						if (IsFirmware)
							HasCustomData = true;

						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// The setter changes only the local value and sends nothing; use SetMetaData to store and
		/// broadcast a change.
		/// </summary>
		public uint MetaData
		{
			get => metaData;
			set => metaData = value;
		}

		public RepositoryProviderResult SetMetaData(uint value)
		{
			if (metaData == value) return RepositoryProviderResult.Ok;

			Repository.Telegram telegram;
			Task<Repository.Telegram> task;

			// Same add-then-change rule as in SetSortDescription: the first override of a Dalranix
			// item creates the customer entry.
			if (IsFirmware && !HasCustomData)
				task = Provider.ExecuteSingle(WritableRepository, telegram = new Repository.Telegram(Repository.TelegramCommand.AddIndex, Guid.NewGuid())
				{
					[Repository.CommandParameter.ItemId] = itemId.ToString(),
					[RepositoryDirectoryProperties.RepositoryType] = RepositoryItemType.ToString(),
					[RepositoryItemProperties.MetaData] = value.ToString()
				});
			else
				task = Provider.ExecuteSingle(WritableRepository, telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
				{
					[Repository.CommandParameter.ItemId] = itemId.ToString(),
					[RepositoryItemProperties.MetaData] = value.ToString()
				});

			task.Wait();
			var response = task.Result;

			if (response.Response.HasValue)
				switch (response.Response.Value)
				{
					case Repository.TelegramResponse.Ok:
						metaData = value;
						// Marks the Dalranix item as overridden so later writes send ChangeIndex
						// instead of AddIndex.
						if (IsFirmware)
							HasCustomData = true;

						SendBroadcast(telegram, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					default:
						if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
							return RepositoryProviderResult.AccessDenied;
						return RepositoryProviderResult.Error;
				}

			return RepositoryProviderResult.Error;
		}

		/// <inheritdoc />
		public Guid? RecycleSourceId
		{
			get => recycleSourceId;
			internal set => recycleSourceId = value;
		}

		/// <inheritdoc />
		public RepositoryProviderResult SetRecycleSourceId(Guid? value)
		{
			// No telegram is sent when the value is unchanged.
			if (recycleSourceId != value)
			{
				var task = Provider.ExecuteSingle(RepositoryKind, new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid())
				{
					[Repository.CommandParameter.ItemId] = itemId.ToString(),
					[RepositoryItemProperties.RecycleSourceId] = value.HasValue ? value.ToString() : string.Empty
				});
				task.Wait();
				var response = task.Result;

				if (response.Response.HasValue)
					switch (response.Response.Value)
					{
						// Unlike the other setters, this change is not broadcast to other
						// processes.
						case Repository.TelegramResponse.Ok:
							recycleSourceId = value;
							return RepositoryProviderResult.Ok;
						default:
							if (Enum.TryParse(response[Repository.ErrorParameter.Reason], out Repository.ErrorReason reason) && reason == Repository.ErrorReason.AccessDenied)
								return RepositoryProviderResult.AccessDenied;
							return RepositoryProviderResult.Error;
					}
				return RepositoryProviderResult.Error;
			}

			return RepositoryProviderResult.Ok;
		}

		/// <inheritdoc />
		public RepositoryItemType RepositoryItemType { get; private init; }

		/// <inheritdoc />
		public RepositoryKind RepositoryKind { get; protected set; }

		/// <inheritdoc />
		internal Guid ParentId { get => parentId; set => parentId = value; }

		/// <inheritdoc />
		public IRepositoryDirectory Directory
		{
			get => directory;
			internal set
			{
				if (directory != value)
					directory = (RepositoryDirectory)value;
			}
		}

		internal RepositoryProvider Provider { get; set; }

		/// <summary>
		/// Dalranix items are never written in their own repository; their changes go to the
		/// customer repository.
		/// </summary>
		internal RepositoryKind WritableRepositoryKind => RepositoryKind == RepositoryKind.Dalranix ? RepositoryKind.Customer : RepositoryKind;

		/// <summary>Name of repository item</summary>
		public virtual string Name => name;

		/// <summary>Setzt den Namen des Items im Repository</summary>
		public abstract RepositoryProviderResult SetName(string value);

		/// <inheritdoc />
		public virtual RepositoryProviderResult Move(Guid newParentId)
		{
			// Dalranix items cannot be moved, an item cannot become its own parent, and a move to
			// the current parent is refused; each case returns Error.
			if (!IsFirmware && ItemId != newParentId && Directory != null && newParentId != ParentId)
			{
				var newParent = Provider.GetItem(newParentId) as RepositoryDirectory;
				if (newParent != null)
				{
					// The item is taken out of the old directory before being mounted in the new
					// one; the index telegram is only sent when both steps succeed.
					var success = ((RepositoryDirectory)Directory).UnmountItem(this);
					if (success)
						success = newParent.MountItem(this);

					ParentId = newParentId;
					if (success)
					{
						var telegram = new Repository.Telegram(Repository.TelegramCommand.ChangeIndex, Guid.NewGuid());
						telegram[Repository.CommandParameter.ItemId] = itemId.ToString();
						// Uses the field, which was just set through ParentId, so the telegram
						// carries the new parent.
						telegram[RepositoryItemProperties.ParentId] = parentId.ToString();
						var task = Provider.ExecuteSingle(RepositoryKind, telegram);
						task.Wait();
						if (task.Result.Response == Repository.TelegramResponse.Ok)
						{
							SendBroadcast(telegram, RepositoryItemType);
							return RepositoryProviderResult.Ok;
						}
					}
				}
			}

			return RepositoryProviderResult.Error;
		}

		/// <inheritdoc />
		public virtual RepositoryProviderResult Remove()
		{
			// Dalranix and read-only items are refused before any telegram is sent.
			if (IsFirmware || IsReadOnly)
				return RepositoryProviderResult.AccessDenied;

			var telegram = new Repository.Telegram(Repository.TelegramCommand.RemoveIndex, Guid.NewGuid())
			{
				[RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
			};
			// The removal goes to the writable repository, which for a Dalranix item would be the
			// customer one.
			var task = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
			task.Wait();
			if (task.Result.Response == Repository.TelegramResponse.Ok)
			{
				SendBroadcast(telegram, RepositoryItemType);
				var parent = GetParent();
				// The parent cache is cleared only after the repository confirmed the removal.
				parent?.RemoveItemFromCache(ItemId);

				// all items in the repository are alive, because other means the item is not part of the repository
				DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ItemId);
				return RepositoryProviderResult.Ok;
			}

			return RepositoryProviderResult.Error;
		}

		/// <summary>Setzt das Item auf die Standard-Dalranix-Werte zurück (falls kundenspezifisch überschrieben)</summary>
		public void ResetCustomData()
		{
			// Only Dalranix items with a customer override have anything to reset.
			if (!IsFirmware || !HasCustomData) return;

			// remove custom data from repository
			var telegram = new Repository.Telegram(Repository.TelegramCommand.RemoveIndex, Guid.NewGuid())
			{
				[RepositoryItemProperties.ItemId] = ItemId.ToString()
			};
			// Removing the customer entry restores the Dalranix defaults in the repository; local
			// values are reloaded below.
			var task = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
			task.Wait();
			if (task.Result.Response != Repository.TelegramResponse.Ok)
				return;

			// Cleared before reloading, so a later change creates a new customer entry with
			// AddIndex.
			HasCustomData = false;
			SendBroadcast(telegram, RepositoryItemType);

			// reload default data from firmware repository available
			var taskRead = Provider.ExecuteMany(RepositoryKind.Dalranix, new Repository.Telegram(Repository.TelegramCommand.GetIndex, Guid.NewGuid()));
			taskRead.Wait();
			if (task.Result.Response != Repository.TelegramResponse.Ok)
				return;

			// The full Dalranix index is read and searched for this item; if it is not found the
			// local values stay as they were.
			var reset = taskRead.Result.FirstOrDefault(tg => tg[RepositoryItemProperties.ItemId].Equals(ItemId.ToString()));
			if (reset != null)
			{
				if (uint.TryParse(reset[RepositoryItemProperties.SortDescription], out var ui32))
					sortDescription = ui32;
				if (uint.TryParse(reset[RepositoryItemProperties.MetaData], out var meta))
					metaData = meta;
			}
		}

		/// <summary>Lädt alle gespeicherten Eigenschaften des Items erneut aus dem Repository</summary>
		/// <returns>Operation wurde erfolgreich ausgeführt</returns>
		public virtual bool ReloadRepositoryData()
		{
			// Reads the whole index of this item's repository and reinitializes from the entry
			// with the same id; returns false if none is found or Init fails.
			var task = Provider.ExecuteMany(RepositoryKind, new Repository.Telegram(Repository.TelegramCommand.GetIndex, Guid.NewGuid()));
			task.Wait();
			var read = task.Result.FirstOrDefault(rt => rt[RepositoryItemProperties.ItemId].Equals(ItemId.ToString()));
			return read != null && Init(read);
		}

		/// <summary>Obsolete, please use <see cref="Remove"/></summary>
		[Obsolete]
		internal virtual bool RemoveItemFromRepository()
		{
			var telegram = new Repository.Telegram(Repository.TelegramCommand.RemoveIndex, Guid.NewGuid())
			{
				[RepositoryDirectoryProperties.ItemId] = ItemId.ToString()
			};
			// Sends the removal but leaves caches and links to the caller, and always returns
			// false.
			var task = Provider.ExecuteSingle(WritableRepositoryKind, telegram);
			task.Wait();
			if (task.Result.Response == Repository.TelegramResponse.Ok)
				SendBroadcast(telegram, RepositoryItemType);

			// CALLER MUST REMOVE FOREIGN LINKS CORRECTLY
			return false;
		}

		/// <summary>Loads the specific RepositoryItem from Telegram</summary>
		internal abstract bool Init(Repository.Telegram telegram);

		/// <summary>Loads specific type from network telegram</summary>
		/// <param name="telegram">Telegramm mit Element-Informationen</param>
		/// <param name="provider">Repository-Anbieter auf dem Telegram-Strom</param>
		/// <param name="repositoryKind">Repository-Kind, indem sich dieser {<see cref="RepositoryItemBase"/>} befindet</param>
		/// <returns>Element aus Telegramm</returns>
		internal static RepositoryItemBase CreateFromTelegram(Repository.Telegram telegram, RepositoryProvider provider, RepositoryKind repositoryKind)
		{
			// Only when a share repository is connected may an item's kind differ from the
			// requested one, so the parent is only looked up then.
			if (provider.ShareRootDirectory != null /* share repository is connected */)
			{
				if (Guid.TryParse(telegram[RepositoryItemProperties.ParentId], out var parentId))
				{
					/*
					 * this is a workaround for returning the RepositoryKind.Dalranix, if any, or the requested RepositoryKind otherwise
					 * (this happens, because dalranix-firmware-elements could be stored in the share-repository
					 * (this does ONLY work, because the share-repository does NOT store any new elements! )
					 * Normally the 'repositoryKind' of all elements in the DataStore is applied tothe telegram source-repository from the constructor.
					 * So it is not possible to evaluate the actual RepositoryKind of all Elements in the telegram source-repository
					 * -> since we have no better idea, we evaluate the kind from the parent-element...
					 */
					repositoryKind = provider.GetItem(parentId)?.RepositoryKind ?? repositoryKind;
				}
			}

			// A missing or unknown type string yields null; a parsed type without a case here
			// throws.
			if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType repositoryItemType))
				return null;

			switch (repositoryItemType)
			{
				// A root directory uses the directory class with its type set afterwards through
				// the init-only property.
				case RepositoryItemType.RootDirectory: return new RepositoryDirectory(telegram, provider, repositoryKind) { RepositoryItemType = RepositoryItemType.RootDirectory };
				case RepositoryItemType.Directory: return new RepositoryDirectory(telegram, provider, repositoryKind);
				case RepositoryItemType.Link: return new RepositoryLink(telegram, provider, repositoryKind);
				case RepositoryItemType.KnittingElement: return new RepositoryModule(telegram, provider, repositoryKind);
				case RepositoryItemType.ColorArrangement: return new RepositoryColorArrangement(telegram, provider, repositoryKind);
				case RepositoryItemType.ModuleArrangement: return new RepositoryModuleArrangement(telegram, provider, repositoryKind);
				case RepositoryItemType.PatternElement: return new RepositoryPatternElement(telegram, provider, repositoryKind);
				case RepositoryItemType.Machine: return new RepositoryMachine(telegram, provider, repositoryKind);
				case RepositoryItemType.NeedleAction: return new RepositoryNeedleAction(telegram, provider, repositoryKind);
				case RepositoryItemType.YarnType: return new RepositoryYarnType(telegram, provider, repositoryKind);
				case RepositoryItemType.YarnTexture: return new RepositoryYarnTexture(telegram, provider, repositoryKind);
				case RepositoryItemType.LineShape: return new RepositoryLineShape(telegram, provider, repositoryKind);
				case RepositoryItemType.GradingShape: return new RepositoryGradingShape(telegram, provider, repositoryKind);
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>Loads specific type from network telegram and tries not to modify any state of all loaded objects</summary>
		/// <param name="telegram">Telegramm mit Element-Informationen</param>
		/// <param name="provider">Repository-Anbieter auf dem Telegram-Strom</param>
		/// <param name="repositoryKind">Repository-Kind, indem sich dieser {<see cref="RepositoryItemBase"/>} befindet</param>
		/// <returns>Element aus Telegramm</returns>
		internal static RepositoryItemBase CreateFromTelegramForUpdate(Repository.Telegram telegram, RepositoryProvider provider, RepositoryKind repositoryKind)
		{
			// Same parent lookup as in CreateFromTelegram, but a None kind is mapped to Customer.
			if (provider.ShareRootDirectory != null /* share repository is connected */)
				if (Guid.TryParse(telegram[RepositoryItemProperties.ParentId], out var parentId))
				{
					/*
					 * this is a workaround for returning the RepositoryKind.Dalranix, if any, or the requested RepositoryKind otherwise
					 * (this happens, because dalranix-firmware-elements could be stored in the share-repository
					 * (this does ONLY work, because the share-repository does NOT store any new elements! )
					 * Normally the 'repositoryKind' of all elements in the DataStore is applied tothe telegram source-repository from the constructor.
					 * So it is not possible to evaluate the actual RepositoryKind of all Elements in the telegram source-repository
					 * -> since we have no better idea, we evaluate the kind from the parent-element...
					 */
					repositoryKind = provider.GetItem(parentId)?.RepositoryKind ?? repositoryKind;
					// A parent with kind None would give the new item an unusable kind, so it is
					// treated as a customer item.
					if (repositoryKind == RepositoryKind.None) repositoryKind = RepositoryKind.Customer;
					// Stop the mess! A RepositoryKind of 'None' does not make any sense, therefore we needto have a clean expectation about data coming from 'Storage'-parameter!
				}

			if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType repositoryItemType))
				return null;

			switch (repositoryItemType)
			{
				case RepositoryItemType.RootDirectory: return new RepositoryDirectory(telegram, provider, repositoryKind) { RepositoryItemType = RepositoryItemType.RootDirectory };
				case RepositoryItemType.Directory: return new RepositoryDirectory(telegram, provider, repositoryKind);
				case RepositoryItemType.Link: return new RepositoryLink(telegram, provider, repositoryKind);
				case RepositoryItemType.KnittingElement: return new RepositoryModule(telegram, provider, repositoryKind);
				case RepositoryItemType.ColorArrangement: return new RepositoryColorArrangement(telegram, provider, repositoryKind);
				case RepositoryItemType.ModuleArrangement: return new RepositoryModuleArrangement(telegram, provider, repositoryKind);
				case RepositoryItemType.PatternElement: return new RepositoryPatternElement(telegram, provider, repositoryKind);
				case RepositoryItemType.Machine: return new RepositoryMachine(telegram, provider, repositoryKind);
				case RepositoryItemType.LineShape: return new RepositoryLineShape(telegram, provider, repositoryKind);
				case RepositoryItemType.GradingShape: return new RepositoryGradingShape(telegram, provider, repositoryKind);
				case RepositoryItemType.NeedleAction: return new RepositoryNeedleAction(telegram, provider, repositoryKind);
				case RepositoryItemType.YarnType: return new RepositoryYarnType(telegram, provider, repositoryKind);
				case RepositoryItemType.YarnTexture: return new RepositoryYarnTexture(telegram, provider, repositoryKind);
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>gibt true zurück wenn das Element durch dieses oder ein anderes Element überschrieben wurde</summary>
		[CanBeNull]
		internal RepositoryItemBase Merge(RepositoryItemBase other)
		{
			// determine common item
			var common = RepositoryKind == RepositoryKind.Dalranix ? this : other.RepositoryKind == RepositoryKind.Dalranix ? other : null;

			// determine customer item
			var customer = RepositoryKind != RepositoryKind.Dalranix ? this : other.RepositoryKind != RepositoryKind.Dalranix ? other : null;

			// Values are only merged when exactly one side is a Dalranix item and the other is
			// not; two items of the same kind leave common or customer null and nothing is
			// changed.
			if (common != null && customer != null)
			{
				if (common.SortDescription != customer.SortDescription)
				{
					// For each of index, property and direction, the other item's part wins when
					// this item is the common one and that part is non-zero; otherwise this item's
					// part is kept, so a zero part in the other item never overrides.
					var sortIndex = (common != other && other.SortDescription.SortIndex() != 0 ? other.SortDescription : SortDescription).SortIndex();
					var sortProperty = common != other && other.SortDescription.SortProperty() != 0 ? other.SortDescription.SortProperty() : SortDescription.SortProperty();
					var sortDirection = common != other && other.SortDescription.SortDirection() != 0 ? other.SortDescription.SortDirection() : SortDescription.SortDirection();

					var sortDescription = Repository.SortDescriptionExtension.SortDescription(sortIndex, sortProperty, sortDirection);
					if (common.SortDescription != sortDescription)
					{
						common.SortDescription = sortDescription;
						// HasCustomData is set on the common item, even when it is the other one.
						common.HasCustomData = true;
					}
				}

				if (common.MetaData != customer.MetaData)
				{
					// MetaData is taken from the customer item as a whole, unlike the sort
					// description, which is merged part by part.
					common.MetaData = customer.MetaData;
					common.HasCustomData = true;
				}
			}

			// Returns null when neither item is a Dalranix item; the caller then has no common
			// item to keep.
			return common;
		}

		/// <summary>ermittle das ggw. beschreibbare Repository</summary>
		protected RepositoryKind WritableRepository => RepositoryKind == RepositoryKind.Dalranix ? RepositoryKind.Customer : RepositoryKind;

		/// <summary>Sendet einen IPC-Broadcast mit den übergebenen Informationen</summary>
		/// <param name="telegram">Telegramm mit Element-Informationen</param>
		/// <param name="repositoryItemType">Typ des Elements</param>
		protected static void SendBroadcast(Repository.Telegram telegram, RepositoryItemType repositoryItemType)
		{
			// A null telegram is ignored so callers may pass a missing one.
			if (telegram == null)
				return;

			// The item type is added to the telegram itself before it is sent, so the caller's
			// telegram is changed.
			telegram[RepositoryItemProperties.RepositoryType] = repositoryItemType.ToString();
			DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryDataChanged(telegram.GetXml());
		}

		protected static string Serialize(PatternData.KnittingElements.IModuleData deserializedModule)
		{
			// The latest schema is loaded before each save so the data is always written in the
			// current format.
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedModule.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					// Rewinding does not affect ToArray, which copies only the written bytes.
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			// An empty string means the save failed; callers cannot tell it from empty data.
			return string.Empty;
		}

		protected static string Serialize(PatternData.KnittingElements.IColorArrangementData deserializedCa)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedCa.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.Yarn.Elements.IYarnBaseElementData deserializedYarnTexture)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedYarnTexture.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.KnittingElements.IModuleArrangementData deserializedKa)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedKa.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.KnittingElements.IPatternElementData deserializedPatternElement)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedPatternElement.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.Shape.IShapeCollection deserializedShape)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedShape.SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.Shape.IShapeCollectionGrading deserializedShape)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			// The grading collection is saved through the plain shape collection interface.
			using (var memStream = new MemoryStream())
				if (((PatternData.Shape.IShapeCollection)deserializedShape).SaveAsFileStream(storageSchema, memStream, true, Infrastructure.ApplicationSettings.ApplicationKind != Infrastructure.ApplicationKind.BoardPattern))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		protected static string Serialize(PatternData.Machine.IMachineData deserializedMachine)
		{
			var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
			storageSchema.LoadLatestSchema();
			using (var memStream = new MemoryStream())
				if (deserializedMachine.SaveAsFileStream(storageSchema, memStream, true))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					return Convert.ToBase64String(memStream.ToArray());
				}

			return string.Empty;
		}

		private static bool IsBufferZip([NotNull] byte[] buffer)
		{
			// check whether buffer contains zip-signature (see: https://en.wikipedia.org/wiki/List_of_file_signatures)
			byte[] signatureZip = { 0x50, 0x4B, 0x03, 0x04 };
			// Buffers shorter than the four signature bytes are never treated as zip data.
			if (buffer.Length < 4)
				return false;

			for (var i = 0; i < 4; i++)
				if (buffer[i] != signatureZip[i])
					return false;

			return true;
		}

		protected static bool Deserialize(string toDeserialize, PatternData.Shape.IShapeCollection deserializedShape)
		{
			// Throws FormatException when the text is not valid Base64; this is not caught here.
			byte[] buffer = Convert.FromBase64String(toDeserialize);
			using (var memStream = new MemoryStream(buffer))
			{
				var ok = false;
				// Zip data is loaded through the file-stream loader; anything else is read as XML
				// of the older format.
				if (IsBufferZip(buffer))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					// Any exception while loading zip data is swallowed and reported as false.
					try
					{
						ok = deserializedShape.LoadFromFileStream(memStream);
					}
#pragma warning disable RCS1075
					catch
					{ }
#pragma warning restore RCS1075 
				}
				else
				{
					// try legacy mode (EMB repository data)
					var document = XDocument.Load(memStream);
					ok = ((PatternData.IDataContract)deserializedShape).Load(new YElement(document.Root));
				}

				return ok;
			}
		}

		protected static bool Deserialize(string toDeserialize, PatternData.Shape.IShapeCollectionGrading deserializedShape)
		{
			byte[] buffer = Convert.FromBase64String(toDeserialize);
			using (var memStream = new MemoryStream(buffer))
			{
				var ok = false;
				if (IsBufferZip(buffer))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					try
					{
						// The grading collection is loaded through the plain shape collection
						// interface.
						ok = ((PatternData.Shape.IShapeCollection)deserializedShape).LoadFromFileStream(memStream);
					}
#pragma warning disable RCS1075
					catch
					{ }
#pragma warning restore RCS1075 
				}
				else
				{
					// try legacy mode (EMB repository data)
					var document = XDocument.Load(memStream);
					ok = ((PatternData.IDataContract)deserializedShape).Load(new YElement(document.Root));
				}

				return ok;
			}
		}

		protected static bool Deserialize(string toDeserialize, PatternData.KnittingElements.IKnittingElementBaseData deserializedKe)
		{
			byte[] buffer = Convert.FromBase64String(toDeserialize);
			using (var memStream = new MemoryStream(buffer))
			{
				var ok = false;
				if (IsBufferZip(buffer))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					try
					{
						ok = deserializedKe.LoadFromFileStream(memStream);
					}
#pragma warning disable RCS1075
					catch
					{ }
#pragma warning restore RCS1075 
				}
				else
				{
					// try legacy mode (EMB repository data)
					var document = XDocument.Load(memStream);
					ok = ((PatternData.IDataContract)deserializedKe).Load(new YElement(document.Root));
				}

				return ok;
			}
		}

		protected static bool Deserialize(string toDeserialize, PatternData.Machine.IMachineData deserializedMachine)
		{
			byte[] buffer = Convert.FromBase64String(toDeserialize);
			using (var memStream = new MemoryStream(buffer))
			{
				var ok = false;
				if (IsBufferZip(buffer))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					try
					{
						ok = deserializedMachine.LoadFromFileStream(memStream);
					}
#pragma warning disable RCS1075
					catch
					{ }
#pragma warning restore RCS1075 
				}
				else
				{
					// try legacy mode (EMB repository data)
					var document = XDocument.Load(memStream);
					// Machine data is loaded through its own Load method, without the
					// data-contract cast used for shapes and knitting elements.
					ok = deserializedMachine.Load(new YElement(document.Root));
				}

				return ok;
			}
		}

		protected static bool Deserialize(string toDeserialize, PatternData.Yarn.Elements.IYarnBaseElementData deserializedElement)
		{
			byte[] buffer = Convert.FromBase64String(toDeserialize);
			using (var memStream = new MemoryStream(buffer))
			{
				var ok = false;
				if (IsBufferZip(buffer))
				{
					memStream.Seek(0L, SeekOrigin.Begin); // rewind memory stream for reading
					try
					{
						ok = deserializedElement.LoadFromFileStream(memStream);
					}
#pragma warning disable RCS1075
					catch
					{ }
#pragma warning restore RCS1075 
				}
				else
				{
					// try legacy mode (EMB repository data)
					var document = XDocument.Load(memStream);
					ok = deserializedElement.Load(new YElement(document.Root));
				}

				return ok;
			}
		}

		/// <summary>
		/// Returns null for an item without a parent id or when the parent is not a loaded
		/// directory.
		/// </summary>
		[CanBeNull]
		protected RepositoryDirectory GetParent()
			=> parentId != Guid.Empty ? Provider.GetItem(parentId) as RepositoryDirectory : null;
	}
}
