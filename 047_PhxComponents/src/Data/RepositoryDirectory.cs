/*
 * Manages one folder node of the repository tree: a cache of its direct children, plus the
 * operations that add, find, rename, move and remove entries under it. The file-backed Add methods
 * share one path. They reject an id the provider already knows. For the Share kind, when no
 * synchronization is running, they check that the share is online and in sync and save the data as
 * a file in this folder's share path. They then build the repository item, send an AddIndex
 * telegram to the Provider and block until the reply arrives. Only on an Ok reply do they store
 * the item in children, broadcast the command and signal inter-process listeners. The children
 * dictionary is the shared state; most accesses lock on the dictionary itself, and the list
 * properties return copies taken under that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.Repository;

#pragma warning disable 618

namespace Phx.Components.Data
{
#region RepositoryDirectory
	[System.Diagnostics.DebuggerDisplay("RepositoryDirectory: {Name}, ({ItemId})")]
	internal partial class RepositoryDirectory : RepositoryItemBase, IRepositoryDirectory
	#region IRepositoryDirectory implementation
	{
		/// <summary>
		/// Sort description passed by every overload that takes no explicit sortdescription
		/// argument; as a UInt32 it is 65535, and it reaches the AddIndex telegram as the string
		/// "65535".
		/// </summary>
		private const UInt32 SORTINDEXMINUS1 = 0xffff;

		/// <summary>
		/// Explicit interface overload that adds with the default sort value and throws away the
		/// created item, so callers learn only the result code.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddColorArrangement(IColorArrangementData ca)
		{
			RepositoryColorArrangement repositoryItem;
			// The out item is required by the core overload even though this caller discards it.
			return AddColorArrangement(ca, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload that returns the created item typed as the interface; the concrete
		/// item is assigned even when the result is not Ok, in which case it is null.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddColorArrangement(IColorArrangementData ca, out IRepositoryColorArrangement repositoryItem)
		{
			RepositoryColorArrangement repositoryColorArrangement;
			RepositoryProviderResult repositoryProviderResult = AddColorArrangement(ca, SORTINDEXMINUS1, out repositoryColorArrangement);
			// Widens the concrete RepositoryColorArrangement to the interface type the caller
			// asked for; it is null unless the add succeeded.
			repositoryItem = repositoryColorArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload for callers inside the assembly that need the concrete item type and
		/// accept the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddColorArrangement(IColorArrangementData ca, out RepositoryColorArrangement repositoryItem)
		{
			RepositoryColorArrangement repositoryColorArrangement;
			RepositoryProviderResult repositoryProviderResult = AddColorArrangement(ca, SORTINDEXMINUS1, out repositoryColorArrangement);
			repositoryItem = repositoryColorArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value; it forwards to the core method and
		/// converts the concrete out item to the interface.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddColorArrangement(IColorArrangementData ca, UInt32 sortdescription, out IRepositoryColorArrangement repositoryItem)
		{
			RepositoryColorArrangement repositoryColorArrangement;
			RepositoryProviderResult repositoryProviderResult = AddColorArrangement(ca, sortdescription, out repositoryColorArrangement);
			repositoryItem = repositoryColorArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core add for a color arrangement. The steps run in a fixed order: duplicate check, share
		/// file write, storing the data through the new item, the index telegram, and then local
		/// registration. Each step returns early on failure, so the item is mounted in children
		/// only after the provider has acknowledged the AddIndex command.
		/// </summary>
		internal RepositoryProviderResult AddColorArrangement(IColorArrangementData ca, UInt32 sortdescription, out RepositoryColorArrangement repositoryItem)
		{
			// The Share kind takes the file-system path; any other writable kind only touches the
			// index.
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			// Stays empty unless the share branch below writes a file, so when a synchronization
			// is in progress SetShareFilePath later receives an empty string.
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// The duplicate check asks the whole Provider, not just this directory, so an id that
			// exists in any folder is refused.
			if (Provider.GetItem(ca.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Outside the share, a file path carried in from elsewhere is cleared so that it is
			// not stored with the local item.
			if (!IsSharePath) { ca.MetaData.FilePath = String.Empty; }
			// While a synchronization is running the file write is skipped entirely and only the
			// index entry is created.
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				// Refreshes the provider's offline and sync-required flags; the returned update
				// count is not used here.
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Refuses the add when the share is offline, or when it needs synchronizing and
				// the in-progress flag, read again after the check above, is still false.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				// Folder on disk that corresponds to this directory: share root plus this
				// directory's ShareFilePath.
				var CurrentDirectory = GetSharePath(this);
				// Keeps only the file name part of the path the data already carries, so the file
				// lands in this directory whatever folder it came from.
				var targetFilename = System.IO.Path.GetFileName(ca.MetaData.FilePath);
				// With no usable name, a fresh GUID string becomes the base name, so a new
				// arrangement still gets a unique file such as "<guid>.shca".
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// A name in the older extension is renamed to the share extension, for example
				// "Red.scaf" becomes "Red.shca".
				if (targetFilename.EndsWith(".scaf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".scaf", ".shca");
				// Any other name gets the share extension appended: "Red" becomes "Red.shca",
				// while "Red.shca" is left as it is.
				if (!targetFilename.EndsWith(".shca", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shca";

				// The storage schema comes from the dependency-injection container, and its latest
				// version is loaded before the save writes with it.
				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				// Exceptions from building the path or saving are mapped to result codes:
				// UnauthorizedAccessException gives AccessDenied, ArgumentException and
				// PathTooLongException give InvalidName, and anything else gives Error.
				try 
				{
					// Plain string concatenation, so the share path returned by GetSharePath has
					// to end in a separator for the result to be a file inside that folder.
					FilePath                  = CurrentDirectory + targetFilename;
					// The caller's own data object is updated to the share path before the save,
					// so the saved clone carries that path too.
					ca.MetaData.FilePath      = FilePath;
					// Saves a PhxClone rather than the caller's object; a false return from
					// SaveFile is reported as Error before any index work is done.
					if (!ca.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			// The repository item reuses the data's Id, so the index entry and the data share one
			// key; ParentId ties it to this directory.
			var rci   = new RepositoryColorArrangement(ca.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the data through the new item before the index is told about it; any result
			// other than Ok is passed straight back to the caller.
			var repositoryItemProviderResult   = rci.SetColorArrangementInRepository(ca, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			// Describes the new entry as string properties keyed by enum values; Booleans become
			// "True" or "False" and SortDescription its decimal form.
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryColorArrangementProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryColorArrangementProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Sent to the writable repository kind, the same kind the item was created for.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			// Blocks the calling thread until the provider answers; a fault inside the task
			// surfaces here as an AggregateException rather than as a result code.
			executeTask.Wait();
			var response = executeTask.Result;
			// A missing response and any response other than Ok both end in Error at the bottom of
			// the method.
			if (response.Response != null)
			{
				if (response.Response.Value == TelegramResponse.Ok)
				{
					// Back-link from the item to its containing directory, set before it becomes
					// visible in children.
					rci.Directory          = this;
					// The indexer assignment would replace an existing entry with the same key
					// instead of throwing.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Announces the same AddIndex command to others, tagged as a color
					// arrangement.
					SendBroadcast(command, RepositoryItemType.ColorArrangement);
					// Share bookkeeping happens only after the index accepted the entry.
					if (IsSharePath)
					{
						// Records the full path built above; it is empty when the file write was
						// skipped during a synchronization.
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Notifies other processes through the shared inter-process data that the
					// element with this id changed.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ca.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Public shortcut that adds a subdirectory with the default sort value and discards the
		/// created directory.
		/// </summary>
		public RepositoryProviderResult AddDirectory(Guid directoryId)
		{
			RepositoryDirectory repositoryItem;
			return AddDirectory(directoryId, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new directory as IRepositoryDirectory; it is null
		/// unless the result is Ok.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddDirectory(Guid directoryId, out IRepositoryDirectory repositoryItem)
		{
			RepositoryDirectory repositoryDirectory;
			RepositoryProviderResult repositoryProviderResult = AddDirectory(directoryId, SORTINDEXMINUS1, out repositoryDirectory);
			repositoryItem = repositoryDirectory;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete directory type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddDirectory(Guid directoryId, out RepositoryDirectory repositoryItem)
		{
			return AddDirectory(directoryId, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload with an explicit sort value, forwarding to the core AddDirectory.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddDirectory(Guid directoryId, UInt32 sortdescription, out IRepositoryDirectory repositoryItem)
		{
			RepositoryDirectory repositoryDirectory;
			RepositoryProviderResult repositoryProviderResult = AddDirectory(directoryId, sortdescription, out repositoryDirectory);
			repositoryItem = repositoryDirectory;
			return repositoryProviderResult;
		}
		
		/// <summary>
		/// Core subdirectory add. Unlike the file-backed adds, it checks for duplicates only among
		/// this folder's direct children and refuses when this folder is read-only. On the share it
		/// only probes whether a folder can be created; it writes no share file path and does not
		/// update share synchronization afterwards.
		/// </summary>
		internal RepositoryProviderResult AddDirectory(Guid directoryId, UInt32 sortdescription, out RepositoryDirectory repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			repositoryItem = null;
			// Read outside the children lock; only direct children are checked, so the same id may
			// exist deeper in the tree.
			if (children.ContainsKey(directoryId)) return RepositoryProviderResult.GuidAlreadyExists;
			// The read-only flag tested is this parent's, not the new directory's.
			if (IsReadOnly) return RepositoryProviderResult.AccessDenied;
			// On the share, outside a synchronization, the online and sync state is checked the
			// same way as in the item adds.
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				// test whether a folder may be created here
				try 
				{
					// A folder is created and removed at once; exceptions from either call map to
					// the same result codes as the file saves.
					System.IO.Directory.CreateDirectory(CurrentDirectory + "{directoryId}");
					System.IO.Directory.Delete(CurrentDirectory + "{directoryId}");
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
                }
			
			// No name is set on the new directory, and the telegram below carries no Name entry.
			var dir   = new RepositoryDirectory(directoryId, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };

			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryDirectoryProperties.ItemId] = dir.ItemId.ToString(),
				  [(Enum)RepositoryDirectoryProperties.RepositoryType]   = dir.RepositoryItemType.ToString(),
				  [(Enum)RepositoryDirectoryProperties.ParentId]         = dir.ParentId.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsReadOnly]       = dir.IsReadOnly.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCps]      = dir.IsHiddenCps.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCpsDesign]= dir.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCpsLite]  = dir.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryDirectoryProperties.SortDescription]  = dir.SortDescription.ToString()
				} ;

			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				// Only an Ok reply mounts the new directory and broadcasts the command.
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					dir.Directory          = this;
					lock (children) { children[dir.ItemId]   = dir; }
					repositoryItem = dir;
					SendBroadcast(command, RepositoryItemType.Directory);
					return RepositoryProviderResult.Ok;
				}
				// On a non-Ok reply the reason text is parsed as an ErrorReason; only AccessDenied
				// gets its own result, and every other or unparsable reason is reported as Error.
				if (Enum.TryParse (response[Repository.ErrorParameter.Reason], out ErrorReason errorReason))
				{
					if (errorReason == ErrorReason.AccessDenied)
					{
						return RepositoryProviderResult.AccessDenied;
					}
				}
				return RepositoryProviderResult.Error;
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Creates a read-only directory whose name is its own id. On the share it ensures a folder
		/// named after that id exists, without the offline or sync checks that the other adds make.
		/// </summary>
		public RepositoryProviderResult AddInitialDirectory(Guid directoryId, String directoryName, out RepositoryDirectory repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			repositoryItem = null;
			// Same direct-children duplicate check and parent read-only check as AddDirectory.
			if (children.ContainsKey(directoryId)) return RepositoryProviderResult.GuidAlreadyExists;
			if (IsReadOnly) return RepositoryProviderResult.AccessDenied;
			if (IsSharePath) 
			{
				var CurrentDirectory = GetSharePath(this);
				// test for invalid characters in name
				try 
				{
					// Existing folders are reused, so repeating the call for the same id does not
					// fail on the file system.
					if (!System.IO.Directory.Exists(CurrentDirectory + directoryId.ToString()))
					{
						System.IO.Directory.CreateDirectory(CurrentDirectory + directoryId.ToString());
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			
			// Passes the directory item type explicitly and marks the new directory read-only, so
			// a later SetName or Remove on it returns AccessDenied.
			var dir   = new RepositoryDirectory(directoryId, Provider, WritableRepositoryKind, RepositoryItemType.Directory) { ParentId = ItemId, IsReadOnly = true };

			// Unlike AddDirectory, this telegram includes a Name entry set to the id string.
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryDirectoryProperties.ItemId]           = dir.ItemId.ToString(),
				  [(Enum)RepositoryDirectoryProperties.RepositoryType]   = dir.RepositoryItemType.ToString(),
				  [(Enum)RepositoryDirectoryProperties.Name]             = directoryId.ToString(),
				  [(Enum)RepositoryDirectoryProperties.ParentId]         = dir.ParentId.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsReadOnly]       = dir.IsReadOnly.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCps]      = dir.IsHiddenCps.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCpsDesign]= dir.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryDirectoryProperties.IsHiddenCpsLite]  = dir.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryDirectoryProperties.SortDescription]  = dir.SortDescription.ToString()
				} ;

			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				// On Ok the directory is returned to the caller but is not stored in children here
				// and its Directory link is not set.
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					UInt64 serverUpdateCount;
					// Refreshes the provider's share sync state after the add; the update count is
					// ignored.
					Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
					SendBroadcast(command, RepositoryItemType.Directory);
					repositoryItem = dir;
					return RepositoryProviderResult.Ok;
				}
				// Error reasons are mapped as in AddDirectory: AccessDenied is recognised,
				// everything else becomes Error.
				if (Enum.TryParse (response[Repository.ErrorParameter.Reason], out ErrorReason errorReason))
				{
					if (errorReason == ErrorReason.AccessDenied)
					{
						return RepositoryProviderResult.AccessDenied;
					}
				}
				return RepositoryProviderResult.Error;
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Interface overload adding a grading shape with the default sort value and no returned
		/// item.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddGradingShape(IShapeCollectionGrading shape)
		{
			RepositoryGradingShape repositoryItem;
			return AddGradingShape(shape, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the created grading shape as IRepositoryGradingShape; it is
		/// null on failure.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddGradingShape(IShapeCollectionGrading shape, out IRepositoryGradingShape repositoryItem)
		{
			RepositoryGradingShape repositoryGradingShape;
			RepositoryProviderResult repositoryProviderResult = AddGradingShape(shape, SORTINDEXMINUS1, out repositoryGradingShape);
			repositoryItem = repositoryGradingShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload keeping the concrete RepositoryGradingShape type with the default sort
		/// value.
		/// </summary>
		internal RepositoryProviderResult AddGradingShape(IShapeCollectionGrading shape, out RepositoryGradingShape repositoryItem)
		{
			RepositoryGradingShape repositoryGradingShape;
			RepositoryProviderResult repositoryProviderResult = AddGradingShape(shape, SORTINDEXMINUS1, out repositoryGradingShape);
			repositoryItem = repositoryGradingShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddGradingShape(IShapeCollectionGrading shape, UInt32 sortdescription, out IRepositoryGradingShape repositoryItem)
		{
			RepositoryGradingShape repositoryGradingShape;
			RepositoryProviderResult repositoryProviderResult = AddGradingShape(shape, sortdescription, out repositoryGradingShape);
			repositoryItem = repositoryGradingShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core grading-shape add. It follows the same order as AddColorArrangement, with its own
		/// file extensions and a two-argument SaveFile call.
		/// </summary>
		internal RepositoryProviderResult AddGradingShape(IShapeCollectionGrading shape, UInt32 sortdescription, out RepositoryGradingShape repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Provider-wide duplicate check, as for the other file-backed items.
			if (Provider.GetItem(shape.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Clears a foreign file path outside the share.
			if (!IsSharePath) { shape.MetaData.FilePath = String.Empty; }
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Same offline and out-of-sync refusal as the other share writes.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				// Only the file name of any existing path is kept.
				var targetFilename = System.IO.Path.GetFileName(shape.MetaData.FilePath);
				// A nameless shape is given a new GUID as its base name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Front.sgsf" becomes "Front.shsg".
				if (targetFilename.EndsWith(".sgsf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".sgsf", ".shsg");
				// A name without the share extension gets ".shsg" appended, so "Front" becomes
				// "Front.shsg".
				if (!targetFilename.EndsWith(".shsg", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shsg";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					// Target path inside this directory's share folder.
					FilePath                  = CurrentDirectory + targetFilename;
					shape.MetaData.FilePath   = FilePath;
					// Saves a clone with the loaded schema; a false result is reported as Error.
					if (!shape.PhxClone().SaveFile(FilePath, StorageSchema))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			// The item id equals the shape id; the item is parented to this directory.
			var rci   = new RepositoryGradingShape(shape.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the shape through the item first; a non-Ok result ends the add without
			// sending a telegram.
			var repositoryItemProviderResult   = rci.SetGradingShapeInRepository(shape, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryGradingShapeProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryGradingShapeProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Synchronous wait on the provider, as in the other adds.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Mounted only after an Ok reply, under the children lock.
					lock (children) { children[rci.ItemId] = rci; }
					repositoryItem = rci;
					// Broadcast is tagged with the GradingShape item type.
					SendBroadcast(command, RepositoryItemType.GradingShape);
					if (IsSharePath)
					{
						// The share path and sync update follow only a successful index add.
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Signals other processes that the shape's id changed.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shape.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Interface overload adding a line shape with the default sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddLineShape(IShapeCollection shape)
		{
			RepositoryLineShape repositoryItem;
			return AddLineShape(shape, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new line shape as IRepositoryLineShape.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddLineShape(IShapeCollection shape, out IRepositoryLineShape repositoryItem)
		{
			RepositoryLineShape repositoryLineShape;
			RepositoryProviderResult repositoryProviderResult = AddLineShape(shape, SORTINDEXMINUS1, out repositoryLineShape);
			repositoryItem = repositoryLineShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete RepositoryLineShape and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddLineShape(IShapeCollection shape, out RepositoryLineShape repositoryItem)
		{
			RepositoryLineShape repositoryLineShape;
			RepositoryProviderResult repositoryProviderResult = AddLineShape(shape, SORTINDEXMINUS1, out repositoryLineShape);
			repositoryItem = repositoryLineShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddLineShape(IShapeCollection shape, UInt32 sortdescription, out IRepositoryLineShape repositoryItem)
		{
			RepositoryLineShape repositoryLineShape;
			RepositoryProviderResult repositoryProviderResult = AddLineShape(shape, sortdescription, out repositoryLineShape);
			repositoryItem = repositoryLineShape;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core line-shape add; same steps and failure codes as AddGradingShape, with the
		/// line-shape extensions.
		/// </summary>
		internal RepositoryProviderResult AddLineShape(IShapeCollection shape, UInt32 sortdescription, out RepositoryLineShape repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Rejects ids already known anywhere in the provider.
			if (Provider.GetItem(shape.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			if (!IsSharePath) { shape.MetaData.FilePath = String.Empty; }
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Refuses share writes while offline or out of sync.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(shape.MetaData.FilePath);
				// Falls back to a GUID base name when no file name is available.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Collar.slsf" becomes "Collar.shsl".
				if (targetFilename.EndsWith(".slsf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".slsf", ".shsl");
				// Appends ".shsl" when the name lacks it, so "Collar" becomes "Collar.shsl".
				if (!targetFilename.EndsWith(".shsl", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shsl";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					shape.MetaData.FilePath   = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!shape.PhxClone().SaveFile(FilePath, StorageSchema))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci   = new RepositoryLineShape(shape.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the shape data before the index is touched.
			var repositoryItemProviderResult   = rci.SetLineShapeInRepository(shape, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryLineShapeProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryLineShapeProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryLineShapeProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryLineShapeProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryLineShapeProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryLineShapeProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryLineShapeProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryLineShapeProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Blocks for the provider reply.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Added to the cache only after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as LineShape.
					SendBroadcast(command, RepositoryItemType.LineShape);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Inter-process change signal for the shape id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(shape.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Adds a link entry pointing at targetItemId, with the default sort value, discarding the
		/// created link.
		/// </summary>
		public RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool isFolderLink)
		{
			IRepositoryLink repositoryItem;
			return AddLink(linkId, targetItemId, isFolderLink, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Same as the three-argument form, but returns the created link.
		/// </summary>
		public RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool isFolderLink, out IRepositoryLink repositoryItem)
		{
			return AddLink(linkId, targetItemId, isFolderLink, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Creates a link to another item; only the index entry is written, with no file and no
		/// data storage. The target id is stored without checking that the target exists.
		/// </summary>
		public RepositoryProviderResult AddLink(Guid linkId, Guid targetItemId, bool isFolderLink, UInt32 sortdescription, out IRepositoryLink repositoryItem)
		{
			repositoryItem = null;
			// Duplicate check against direct children only, read outside the lock.
			if (children.ContainsKey(linkId)) return RepositoryProviderResult.GuidAlreadyExists;
			
			// one may not write links to the shared repository
			if (WritableRepositoryKind == RepositoryKind.Share) return RepositoryProviderResult.NotSupported;

			// TargetId and IsFolderLink are set on the item and also sent in the telegram below.
			var repositoryLink   = new RepositoryLink(linkId, Provider, WritableRepositoryKind) { ParentId = ItemId, TargetId = targetItemId, IsFolderLink = isFolderLink, SortDescription = sortdescription };

			// In addition to the common properties, the telegram carries the IsFolderLink flag and
			// the target id.
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryLinkProperties.ItemId]           = repositoryLink.ItemId.ToString(),
				  [(Enum)RepositoryLinkProperties.RepositoryType]   = repositoryLink.RepositoryItemType.ToString(),
				  [(Enum)RepositoryLinkProperties.ParentId]         = repositoryLink.ParentId.ToString(),
				  [(Enum)RepositoryLinkProperties.IsReadOnly]       = repositoryLink.IsReadOnly.ToString(),
				  [(Enum)RepositoryLinkProperties.IsHiddenCps]      = repositoryLink.IsHiddenCps.ToString(),
				  [(Enum)RepositoryLinkProperties.IsHiddenCpsDesign]= repositoryLink.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryLinkProperties.IsHiddenCpsLite]  = repositoryLink.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryLinkProperties.SortDescription]  = repositoryLink.SortDescription.ToString(),
				  [(Enum)RepositoryLinkProperties.IsFolderLink]  = repositoryLink.IsFolderLink.ToString(),
				  [(Enum)RepositoryLinkProperties.TargetId]  = repositoryLink.TargetId.ToString()
				} ;
			// Synchronous execution against the writable kind, which cannot be Share here.
			var executeTask = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					repositoryLink.Directory           = this;
					// Mounted in children after the provider accepted the entry.
					lock (children) { children[repositoryLink.ItemId] = repositoryLink; }
					repositoryItem = repositoryLink;
					SendBroadcast(command, RepositoryItemType.Link);
					return RepositoryProviderResult.Ok;
				}
				// Only an AccessDenied reason is distinguished; other failures return Error.
				if (Enum.TryParse (response[Repository.ErrorParameter.Reason], out ErrorReason errorReason))
				{
					if (errorReason == ErrorReason.AccessDenied)
					{
						return RepositoryProviderResult.AccessDenied;
					}
				}
				return RepositoryProviderResult.Error;
			}
			return RepositoryProviderResult.Error;		
		}

		/// <summary>
		/// Public shortcut adding a machine with the default sort value.
		/// </summary>
		public RepositoryProviderResult AddMachine(IMachineData machine)
		{
			RepositoryMachine repositoryItem;
			return AddMachine(machine, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the created machine as IRepositoryMachine.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddMachine(IMachineData machine, out IRepositoryMachine repositoryItem)
		{
			RepositoryMachine repositoryMachine;
			RepositoryProviderResult repositoryProviderResult = AddMachine(machine, SORTINDEXMINUS1, out repositoryMachine);
			repositoryItem = repositoryMachine;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete machine type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddMachine(IMachineData machine, out RepositoryMachine repositoryItem)
		{
			RepositoryMachine repositoryMachine;
			RepositoryProviderResult repositoryProviderResult = AddMachine(machine, SORTINDEXMINUS1, out repositoryMachine);
			repositoryItem = repositoryMachine;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddMachine(IMachineData machine, UInt32 sortdescription, out IRepositoryMachine repositoryItem)
		{
			RepositoryMachine repositoryMachine;
			RepositoryProviderResult repositoryProviderResult = AddMachine(machine, sortdescription, out repositoryMachine);
			repositoryItem = repositoryMachine;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core machine add. Unlike the other file-backed adds, it names the file after the
		/// machine's type name and calls the machine's own SaveFile with the path alone; it does
		/// not clone the machine or touch its metadata file path.
		/// </summary>
		internal RepositoryProviderResult AddMachine(IMachineData machine, UInt32 sortdescription, out RepositoryMachine repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Duplicate check across the whole provider.
			if (Provider.GetItem(machine.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// No file path is cleared for non-share kinds here; machine data is saved without a
			// metadata path.
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				// The base name is the file-name part of the machine's type name, passed through
				// MakeWindowsFileSystemCompatibleFilename.
				var targetFilename = System.StringExtensions.MakeWindowsFileSystemCompatibleFilename(System.IO.Path.GetFileName(machine.Attrib.BaseData.TypeName));
				// Example: "Model.smd" becomes "Model.shmc".
				if (targetFilename.EndsWith(".smd", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".smd", ".shmc");
				// A name without ".shmc" gets it appended.
				if (!targetFilename.EndsWith(".shmc", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shmc";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					// Target path inside this directory's share folder.
					FilePath                  = CurrentDirectory + targetFilename;
					// The caller's machine object saves itself; a false result is reported as
					// Error.
					if (!machine.SaveFile(FilePath))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			// The item id equals the machine id.
			var rci   = new RepositoryMachine(machine.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the machine data through the item before sending the index command.
			var repositoryItemProviderResult   = rci.SetMachineInRepository(machine, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryMachineProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryMachineProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryMachineProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryMachineProperties.SortDescription]  = rci.SortDescription.ToString(),
				  [(Enum)RepositoryMachineProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryMachineProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryMachineProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryMachineProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString()
				} ;

			// Blocks until the provider replies.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached only on an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as Machine.
					SendBroadcast(command, RepositoryItemType.Machine);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Inter-process change signal keyed by the machine id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(machine.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Interface overload adding a module with the default sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddModule(IModuleData module)
		{
			RepositoryModule repositoryItem;
			return AddModule(module, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new module as IRepositoryModule.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddModule(IModuleData module, out IRepositoryModule repositoryItem)
		{
			RepositoryModule repositoryModule;
			RepositoryProviderResult repositoryProviderResult = AddModule(module, SORTINDEXMINUS1, out repositoryModule);
			repositoryItem = repositoryModule;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete RepositoryModule and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddModule(IModuleData module, out RepositoryModule repositoryItem)
		{
			RepositoryModule repositoryModule;
			RepositoryProviderResult repositoryProviderResult = AddModule(module, SORTINDEXMINUS1, out repositoryModule);
			repositoryItem = repositoryModule;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddModule(IModuleData module, UInt32 sortdescription, out IRepositoryModule repositoryItem)
		{
			RepositoryModule repositoryModule;
			RepositoryProviderResult repositoryProviderResult = AddModule(module, sortdescription, out repositoryModule);
			repositoryItem = repositoryModule;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core module add; same sequence as AddColorArrangement, using the module extensions and a
		/// KnittingElement-typed broadcast.
		/// </summary>
		internal RepositoryProviderResult AddModule(IModuleData module, UInt32 sortdescription, out RepositoryModule repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Rejects ids already present anywhere in the provider.
			if (Provider.GetItem(module.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Clears the metadata file path outside the share.
			if (!IsSharePath) { module.MetaData.FilePath = String.Empty; }
			if (IsSharePath && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Same offline and out-of-sync refusal as the other share writes.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(module.MetaData.FilePath);
				// A GUID base name is used when the data has no file name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Rib.smf" becomes "Rib.shmo".
				if (targetFilename.EndsWith(".smf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".smf", ".shmo");
				// Names lacking ".shmo" get it appended.
				if (!targetFilename.EndsWith(".shmo", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shmo";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					// The caller's module keeps the share path even if the save below fails.
					module.MetaData.FilePath      = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!module.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci   = new RepositoryModule(module.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the module data before the index entry is created.
			var repositoryItemProviderResult   = rci.SetModuleInRepository(module, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryModuleProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryModuleProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryModuleProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryModuleProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryModuleProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryModuleProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryModuleProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryModuleProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Synchronous wait for the provider.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// The broadcast type here is KnittingElement, not a module-specific type.
					SendBroadcast(command, RepositoryItemType.KnittingElement);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Inter-process change signal for the module id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(module.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Public shortcut adding a module arrangement with the default sort value.
		/// </summary>
		public RepositoryProviderResult AddModuleArrangement(IModuleArrangementData ma)
		{
			RepositoryModuleArrangement repositoryItem;
			return AddModuleArrangement(ma, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new arrangement as IRepositoryModuleArrangement.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddModuleArrangement(IModuleArrangementData ma, out IRepositoryModuleArrangement repositoryItem)
		{
			RepositoryModuleArrangement repositoryModuleArrangement;
			RepositoryProviderResult repositoryProviderResult = AddModuleArrangement(ma, SORTINDEXMINUS1, out repositoryModuleArrangement);
			repositoryItem = repositoryModuleArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddModuleArrangement(IModuleArrangementData ma, out RepositoryModuleArrangement repositoryItem)
		{
			RepositoryModuleArrangement repositoryModuleArrangement;
			RepositoryProviderResult repositoryProviderResult = AddModuleArrangement(ma, SORTINDEXMINUS1, out repositoryModuleArrangement);
			repositoryItem = repositoryModuleArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddModuleArrangement(IModuleArrangementData ma, UInt32 sortdescription, out IRepositoryModuleArrangement repositoryItem)
		{
			RepositoryModuleArrangement repositoryModuleArrangement;
			RepositoryProviderResult repositoryProviderResult = AddModuleArrangement(ma, sortdescription, out repositoryModuleArrangement);
			repositoryItem = repositoryModuleArrangement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core module-arrangement add; same order of checks, file save, storage, telegram and
		/// registration as the other data-backed adds.
		/// </summary>
		internal RepositoryProviderResult AddModuleArrangement(IModuleArrangementData ma, UInt32 sortdescription, out RepositoryModuleArrangement repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Provider-wide duplicate check.
			if (Provider.GetItem(ma.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			if (!IsSharePath) { ma.MetaData.FilePath = String.Empty; }
			// Same test as IsSharePath, written out in full.
			if ((WritableRepositoryKind == RepositoryKind.Share) && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Refuses while the share is offline or out of sync.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(ma.MetaData.FilePath);
				// GUID fallback for a missing file name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Layout.smaf" becomes "Layout.shma".
				if (targetFilename.EndsWith(".smaf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".smaf", ".shma");
				// Appends ".shma" where it is missing.
				if (!targetFilename.EndsWith(".shma", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shma";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					ma.MetaData.FilePath      = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!ma.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci   = new RepositoryModuleArrangement(ma.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the arrangement data first; a non-Ok result stops the add.
			var repositoryItemProviderResult   = rci.SetModuleArrangementInRepository(ma, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			// Property keys come from RepositoryModuleArrangeElementProperties.
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryModuleArrangeElementProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryModuleArrangeElementProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Blocks for the provider reply.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as ModuleArrangement.
					SendBroadcast(command, RepositoryItemType.ModuleArrangement);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Inter-process change signal for the arrangement id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(ma.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Adds a needle action with the default sort value and discards the created item.
		/// </summary>
		public RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction)
		{
			IRepositoryNeedleAction repositoryItem;
			return AddNeedleAction(needleActionId, frontNeedleAction, rearNeedleAction, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Same as above, but returns the created needle action.
		/// </summary>
		public RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction, out IRepositoryNeedleAction repositoryItem)
		{
			return AddNeedleAction(needleActionId, frontNeedleAction, rearNeedleAction, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Creates an index-only entry holding a front and a rear needle action; no file or data
		/// storage is involved.
		/// </summary>
		public RepositoryProviderResult AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction, UInt32 sortdescription, out IRepositoryNeedleAction repositoryItem)
		{
			repositoryItem = null;
			// Direct-children duplicate check, read outside the lock.
			if (children.ContainsKey(needleActionId)) return RepositoryProviderResult.GuidAlreadyExists;
			
			// one may not write NeedleActions to the shared repository
			if (WritableRepositoryKind == RepositoryKind.Share) return RepositoryProviderResult.NotSupported;

			// Both needle actions are stored on the item and also sent as strings in the telegram.
			var repositoryNeedleAction   = new RepositoryNeedleAction(needleActionId, Provider, WritableRepositoryKind) { ParentId = ItemId, FrontNeedleAction = frontNeedleAction, RearNeedleAction = rearNeedleAction , SortDescription = sortdescription };

			// Besides the common keys, the telegram carries both needle actions in their ToString
			// form.
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryNeedleActionProperties.ItemId]           = repositoryNeedleAction.ItemId.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.RepositoryType]   = repositoryNeedleAction.RepositoryItemType.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.ParentId]         = repositoryNeedleAction.ParentId.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.IsReadOnly]       = repositoryNeedleAction.IsReadOnly.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.IsHiddenCps]      = repositoryNeedleAction.IsHiddenCps.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.IsHiddenCpsDesign]= repositoryNeedleAction.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.IsHiddenCpsLite]  = repositoryNeedleAction.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.SortDescription]  = repositoryNeedleAction.SortDescription.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.FrontNeedleAction]  = repositoryNeedleAction.FrontNeedleAction.ToString(),
				  [(Enum)RepositoryNeedleActionProperties.RearNeedleAction]  = repositoryNeedleAction.RearNeedleAction.ToString()
				} ;
			// Synchronous execution; Share was already refused above.
			var executeTask = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					repositoryNeedleAction.Directory           = this;
					// Cached after the provider accepted the entry.
					lock (children) { children[repositoryNeedleAction.ItemId] = repositoryNeedleAction; }
					repositoryItem = repositoryNeedleAction;
					SendBroadcast(command, RepositoryItemType.NeedleAction);
					return RepositoryProviderResult.Ok;
				}
				// Only an AccessDenied reason is distinguished; other failures give Error.
				if (Enum.TryParse (response[Repository.ErrorParameter.Reason], out ErrorReason errorReason))
				{
					if (errorReason == ErrorReason.AccessDenied)
					{
						return RepositoryProviderResult.AccessDenied;
					}
				}
				return RepositoryProviderResult.Error;
			}
			return RepositoryProviderResult.Error;			
		}

		/// <summary>
		/// Public shortcut adding a pattern element with the default sort value.
		/// </summary>
		public RepositoryProviderResult AddPatternElement(IPatternElementData patternElement)
		{
			RepositoryPatternElement repositoryItem;
			return AddPatternElement(patternElement, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new element as IRepositoryPatternElement.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddPatternElement(IPatternElementData patternElement, out IRepositoryPatternElement repositoryItem)
		{
			RepositoryPatternElement repositoryPatternElement;
			RepositoryProviderResult repositoryProviderResult = AddPatternElement(patternElement, SORTINDEXMINUS1, out repositoryPatternElement);
			repositoryItem = repositoryPatternElement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddPatternElement(IPatternElementData patternElement, out RepositoryPatternElement repositoryItem)
		{
			RepositoryPatternElement repositoryPatternElement;
			RepositoryProviderResult repositoryProviderResult = AddPatternElement(patternElement, SORTINDEXMINUS1, out repositoryPatternElement);
			repositoryItem = repositoryPatternElement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddPatternElement(IPatternElementData patternElement, UInt32 sortdescription, out IRepositoryPatternElement repositoryItem)
		{
			RepositoryPatternElement repositoryPatternElement;
			RepositoryProviderResult repositoryProviderResult = AddPatternElement(patternElement, sortdescription, out repositoryPatternElement);
			repositoryItem = repositoryPatternElement;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core pattern-element add, following the same steps as the other data-backed adds.
		/// </summary>
		internal RepositoryProviderResult AddPatternElement(IPatternElementData patternElement, UInt32 sortdescription, out RepositoryPatternElement repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Rejects ids already known to the provider.
			if (Provider.GetItem(patternElement.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Clears the metadata path outside the share.
			if (!IsSharePath) { patternElement.MetaData.FilePath = String.Empty; }
			if ((WritableRepositoryKind == RepositoryKind.Share) && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Offline or out-of-sync share writes are refused.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(patternElement.MetaData.FilePath);
				// GUID fallback for a missing file name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Cable.spef" becomes "Cable.shpe".
				if (targetFilename.EndsWith(".spef", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".spef", ".shpe");
				// Appends ".shpe" when it is missing.
				if (!targetFilename.EndsWith(".shpe", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shpe";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					patternElement.MetaData.FilePath      = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!patternElement.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci   = new RepositoryPatternElement(patternElement.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the element data before the index entry is created.
			var repositoryItemProviderResult   = rci.SetPatternElementInRepository(patternElement, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryPatternElementProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryPatternElementProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryPatternElementProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryPatternElementProperties.SortDescription]  = rci.SortDescription.ToString(),
				  [(Enum)RepositoryPatternElementProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryPatternElementProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryPatternElementProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryPatternElementProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString()
				} ;

			// Blocks for the provider reply.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as PatternElement.
					SendBroadcast(command, RepositoryItemType.PatternElement);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Inter-process change signal for the element id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(patternElement.Id);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Public shortcut adding a yarn texture with the default sort value.
		/// </summary>
		public RepositoryProviderResult AddYarnTexture(IYarnTextureData yarnTextureData)
		{
			RepositoryYarnTexture repositoryItem;
			return AddYarnTexture(yarnTextureData, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new texture as IRepositoryYarnTexture.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddYarnTexture(IYarnTextureData yarnTextureData, out IRepositoryYarnTexture repositoryItem)
		{
			RepositoryYarnTexture repositoryYarnTexture;
			RepositoryProviderResult repositoryProviderResult = AddYarnTexture(yarnTextureData, SORTINDEXMINUS1, out repositoryYarnTexture);
			repositoryItem = repositoryYarnTexture;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddYarnTexture(IYarnTextureData yarnTextureData, out RepositoryYarnTexture repositoryItem)
		{
			RepositoryYarnTexture repositoryYarnTexture;
			RepositoryProviderResult repositoryProviderResult = AddYarnTexture(yarnTextureData, SORTINDEXMINUS1, out repositoryYarnTexture);
			repositoryItem = repositoryYarnTexture;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddYarnTexture(IYarnTextureData yarnTextureData, UInt32 sortdescription, out IRepositoryYarnTexture repositoryItem)
		{
			RepositoryYarnTexture repositoryYarnTexture;
			RepositoryProviderResult repositoryProviderResult = AddYarnTexture(yarnTextureData, sortdescription, out repositoryYarnTexture);
			repositoryItem = repositoryYarnTexture;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core yarn-texture add; same pipeline as the other data-backed adds, but on success it
		/// raises both a yarn and a knitting change signal.
		/// </summary>
		public RepositoryProviderResult AddYarnTexture(IYarnTextureData yarnTextureData, UInt32 sortdescription, out RepositoryYarnTexture repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Provider-wide duplicate check.
			if (Provider.GetItem(yarnTextureData.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Clears the metadata path outside the share.
			if (!IsSharePath) { yarnTextureData.MetaData.FilePath = String.Empty; }
			if ((WritableRepositoryKind == RepositoryKind.Share) && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Refuses share writes while offline or out of sync.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(yarnTextureData.MetaData.FilePath);
				// GUID fallback for a missing file name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Wool.sytf" becomes "Wool.shtf".
				if (targetFilename.EndsWith(".sytf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".sytf", ".shtf");
				// Appends ".shtf" when it is missing.
				if (!targetFilename.EndsWith(".shtf", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shtf";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					yarnTextureData.MetaData.FilePath      = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!yarnTextureData.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci   = new RepositoryYarnTexture(yarnTextureData.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the texture data before the telegram is sent.
			var repositoryItemProviderResult   = rci.SetYarnTextureInRepository(yarnTextureData, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryYarnTextureProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryYarnTextureProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Blocks for the provider reply.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as YarnTexture.
					SendBroadcast(command, RepositoryItemType.YarnTexture);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// The yarn-element signal comes first; rci.ItemId equals the texture data's
					// Id, so both signals name the same entry.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(rci.ItemId);
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(rci.ItemId);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Public shortcut adding a yarn type with the default sort value.
		/// </summary>
		public RepositoryProviderResult AddYarnType(IYarnTypeData yarnTypeData)
		{
			RepositoryYarnType repositoryItem;
			return AddYarnType(yarnTypeData, SORTINDEXMINUS1, out repositoryItem);
		}

		/// <summary>
		/// Interface overload returning the new yarn type as IRepositoryYarnType.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddYarnType(IYarnTypeData yarnTypeData, out IRepositoryYarnType repositoryItem)
		{
			RepositoryYarnType repositoryYarnType;
			RepositoryProviderResult repositoryProviderResult = AddYarnType(yarnTypeData, SORTINDEXMINUS1, out repositoryYarnType);
			repositoryItem = repositoryYarnType;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Internal overload with the concrete type and the default sort value.
		/// </summary>
		internal RepositoryProviderResult AddYarnType(IYarnTypeData yarnTypeData, out RepositoryYarnType repositoryItem)
		{
			RepositoryYarnType repositoryYarnType;
			RepositoryProviderResult repositoryProviderResult = AddYarnType(yarnTypeData, SORTINDEXMINUS1, out repositoryYarnType);
			repositoryItem = repositoryYarnType;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Interface overload with an explicit sort value.
		/// </summary>
		RepositoryProviderResult IRepositoryDirectory.AddYarnType(IYarnTypeData yarnTypeData, UInt32 sortdescription, out IRepositoryYarnType repositoryItem)
		{
			RepositoryYarnType repositoryYarnType;
			RepositoryProviderResult repositoryProviderResult = AddYarnType(yarnTypeData, sortdescription, out repositoryYarnType);
			repositoryItem = repositoryYarnType;
			return repositoryProviderResult;
		}

		/// <summary>
		/// Core yarn-type add; same pipeline as AddYarnTexture, including the two inter-process
		/// signals.
		/// </summary>
		public RepositoryProviderResult AddYarnType(IYarnTypeData yarnTypeData, UInt32 sortdescription, out RepositoryYarnType repositoryItem)
		{
			Boolean           IsSharePath       = (WritableRepositoryKind == RepositoryKind.Share);
			String            FilePath          = String.Empty;
			repositoryItem = null;
			// Rejects ids already present in the provider.
			if (Provider.GetItem(yarnTypeData.Id) != null) return RepositoryProviderResult.GuidAlreadyExists;
			// Clears the metadata path outside the share.
			if (!IsSharePath) { yarnTypeData.MetaData.FilePath = String.Empty; }
			if ((WritableRepositoryKind == RepositoryKind.Share) && !Provider.IsSynchonizeInProgress)
			{
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				// Offline or out-of-sync share writes are refused.
				if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
				var CurrentDirectory = GetSharePath(this);
				var targetFilename = System.IO.Path.GetFileName(yarnTypeData.MetaData.FilePath);
				// GUID fallback for a missing file name.
				if (String.IsNullOrEmpty(targetFilename))
				{
					var TempPath = Guid.NewGuid();
					targetFilename = TempPath.ToString(); 
				}
				// Example: "Cotton.syf" becomes "Cotton.shyf".
				if (targetFilename.EndsWith(".syf", StringComparison.OrdinalIgnoreCase)) targetFilename = targetFilename.Replace(".syf", ".shyf");
				// Appends ".shyf" when it is missing.
				if (!targetFilename.EndsWith(".shyf", StringComparison.OrdinalIgnoreCase)) targetFilename += ".shyf";

				var StorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				StorageSchema.LoadLatestSchema();
				try 
				{
					FilePath                  = CurrentDirectory + targetFilename;
					yarnTypeData.MetaData.FilePath      = FilePath;
					// Saves a clone with the latest schema; false becomes Error.
					if (!yarnTypeData.PhxClone().SaveFile(FilePath, StorageSchema, false))
					{
						return RepositoryProviderResult.Error;
					}
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }
			}
			var rci = new RepositoryYarnType(yarnTypeData.Id, Provider, WritableRepositoryKind) { ParentId = ItemId, SortDescription = sortdescription };
			// Stores the yarn type data first; a non-Ok result ends the add.
			var repositoryItemProviderResult = rci.SetYarnTypeInRepository(yarnTypeData, true);
			if (repositoryItemProviderResult != RepositoryProviderResult.Ok) return repositoryItemProviderResult;
			var command = new Repository.Telegram(TelegramCommand.AddIndex, Guid.NewGuid()) 
				{ [(Enum)RepositoryYarnTypeProperties.ItemId]           = rci.ItemId.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.RepositoryType]   = rci.RepositoryItemType.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.ParentId]         = rci.ParentId.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.IsReadOnly]       = rci.IsReadOnly.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.IsHiddenCps]      = rci.IsHiddenCps.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.IsHiddenCpsDesign]= rci.IsHiddenCpsDesign.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.IsHiddenCpsLite]  = rci.IsHiddenCpsLite.ToString(),
				  [(Enum)RepositoryYarnTypeProperties.SortDescription]  = rci.SortDescription.ToString()
				} ;

			// Blocks for the provider reply.
			var executeTask  = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			var response = executeTask.Result;
			if (response.Response != null)
			{
				if (response.Response.Value == Repository.TelegramResponse.Ok)
				{
					rci.Directory          = this;
					// Cached after an Ok reply.
					lock (children) { children[rci.ItemId]   = rci; }
					repositoryItem = rci;
					// Broadcast is tagged as YarnType.
					SendBroadcast(command, RepositoryItemType.YarnType);
					if (IsSharePath)
					{
						rci.SetShareFilePath(FilePath);
						Provider.UpdateSynchonizeShareRepository();
					}
					// Raises the yarn change and then the knitting change signal for the same id.
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryYarnElementChanged(rci.ItemId);
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRepositoryKnittingElementChanged(rci.ItemId);
					return RepositoryProviderResult.Ok;
				}
			}
			return RepositoryProviderResult.Error;
		}
	}
	#endregion

	// ReSharper disable once PartialTypeWithSinglePart
	partial class RepositoryDirectory
	#region Construction
	{
		/// <summary>
		/// Cache of the direct children, keyed by ItemId. Every access goes through lock(children).
		/// </summary>
		private readonly Dictionary<Guid, RepositoryItemBase> children 
			= new Dictionary<Guid, RepositoryItemBase>();

		/// <summary>
		/// Builds a directory from a stored telegram. Provider is assigned before parsing so that
		/// it is already set while the fields are filled.
		/// </summary>
		internal RepositoryDirectory(Repository.Telegram telegram,
			RepositoryProvider provider, RepositoryKind kind)
			: base(RepositoryItemType.Directory, kind)
		{
			Provider = provider;
			// The parse result is ignored; a telegram of another type leaves the fields at their
			// defaults.
			InitInternal(telegram);
		}

		/// <summary>
		/// Builds an empty directory with a known id; the optional type lets callers pass an item
		/// type other than Directory.
		/// </summary>
		internal RepositoryDirectory(Guid directoryId, RepositoryProvider provider
			, RepositoryKind kind, RepositoryItemType directoryType = RepositoryItemType.Directory) : base(directoryType, kind)
		{
			Provider = provider;
			itemId = directoryId;
		}
	}
	#endregion
	#region Serialization/Deserialization

	// ReSharper disable once PartialTypeWithSinglePart
	partial class RepositoryDirectory
	{
		/// <summary>
		/// Re-initialises an existing directory through the same parser the telegram constructor
		/// uses, so it returns InitInternal's result.
		/// </summary>
		internal override Boolean Init(Repository.Telegram telegram)
		{
			return InitInternal(telegram);
		}

		/// <summary>
		/// Reads only telegrams of type Directory or RootDirectory. Any other type, or a missing type,
		/// leaves every field unchanged. The method always returns false.
		/// </summary>
		private bool InitInternal(Repository.Telegram telegram)
		{
			// The telegram's RepositoryType must parse as a RepositoryItemType before anything is
			// read.
			if (Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType repositoryType))
			{
				if ((repositoryType == RepositoryItemType.Directory) || (repositoryType == RepositoryItemType.RootDirectory))
				{
					// Walks every defined property key and skips those the telegram does not
					// contain, so a partial telegram updates only the keys it carries.
					foreach (RepositoryDirectoryProperties prop in Enum.GetValues(typeof(RepositoryDirectoryProperties)))
					{
						if (telegram[prop] != null)
						{
							switch (prop)
							{
								case RepositoryDirectoryProperties.ItemId:
									// Guid.TryParse writes its out argument even on failure, so an
									// unparsable ItemId text replaces itemId with the default
									// Guid.
									if (Guid.TryParse(telegram[RepositoryDirectoryProperties.ItemId], out itemId))
									{
									}
									break;
								case RepositoryDirectoryProperties.ParentId:
									// The same rule holds for ParentId: a malformed value resets
									// parentId to its default.
									if (Guid.TryParse(telegram[RepositoryDirectoryProperties.ParentId], out parentId))
									{
									}
									break;
								case RepositoryDirectoryProperties.ShareFilePath:
									// Stored as given, including an empty string.
									shareFilePath = telegram[RepositoryDirectoryProperties.ShareFilePath];
									break;
								case RepositoryDirectoryProperties.RecycleSourceId:
									// Empty or malformed recycle source ids leave the previous
									// value in place.
									if (!String.IsNullOrEmpty(telegram[RepositoryDirectoryProperties.RecycleSourceId]))
									{
										if (Guid.TryParse(telegram[RepositoryDirectoryProperties.RecycleSourceId], out Guid outValue))
										{
											recycleSourceId = outValue;
										}
									}
									break;
								case RepositoryDirectoryProperties.Name:
									name = telegram[RepositoryDirectoryProperties.Name];
									break;
								case RepositoryDirectoryProperties.SortDescription:
									// A value that is not a valid UInt32, such as "-1", leaves
									// sortDescription unchanged.
									if (UInt32.TryParse(telegram[RepositoryDirectoryProperties.SortDescription], out UInt32 sortnumber))
									{
										sortDescription = sortnumber;
									}
									break;
								case RepositoryDirectoryProperties.MetaData:
									// MetaData is held as a UInt32; unparsable text leaves it
									// unchanged.
									if (UInt32.TryParse(telegram[RepositoryDirectoryProperties.MetaData], out UInt32 meta))
									{
										metaData = meta;
									}
									break;
								case RepositoryDirectoryProperties.IsHiddenCps:
									// Boolean.TryParse accepts "True" or "true"; any other text
									// yields false, which is then assigned, so a malformed flag
									// clears IsHiddenCps.
									Boolean.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCps], out Boolean isHiddenCps);
									IsHiddenCps = isHiddenCps;
									break;
								case RepositoryDirectoryProperties.IsHiddenCpsDesign:
									// A malformed value clears IsHiddenCpsDesign, as above.
									Boolean.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCpsDesign], out Boolean isHiddenCpsDesign);
									IsHiddenCpsDesign = isHiddenCpsDesign;
									break;
                                case RepositoryDirectoryProperties.IsHiddenCpsLite:
                                    // A malformed value clears IsHiddenCpsLite.
                                    Boolean.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCpsLite], out Boolean isHiddenCpsLite);
                                    IsHiddenCpsLite = isHiddenCpsLite;
                                    break;
                                case RepositoryDirectoryProperties.IsKnitAndWear:
									// A malformed value clears IsKnitAndWear.
									Boolean.TryParse(telegram[RepositoryDirectoryProperties.IsKnitAndWear], out Boolean isKnitAndWear);
									IsKnitAndWear = isKnitAndWear;
									break;
								case RepositoryDirectoryProperties.IsReadOnly:
									// A malformed value clears IsReadOnly.
									Boolean.TryParse(telegram[RepositoryDirectoryProperties.IsReadOnly], out Boolean isReadOnly);
									IsReadOnly = isReadOnly;
									break;
							}
						}
					}
				}
			}
			return false;
		}
	}
	#endregion
	#region public features

	// ReSharper disable once PartialTypeWithSinglePart
	partial class RepositoryDirectory
	{
		#region cached data providers

		/// <summary>
		/// Interface view of all direct children as a copy taken under the lock; later adds or
		/// removals do not change a list already returned.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryItemBase>
			IRepositoryDirectory.Items 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.ToList();
				}
			}
		}
		
		/// <summary>
		/// Internal copy of all direct children, typed as RepositoryItemBase.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryItemBase> 
			Items 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.ToList();
				}
			}
		}

		/// <summary>
		/// Subdirectories only, selected by runtime type through OfType.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryDirectory>
			IRepositoryDirectory.Directories
		{
			get
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryDirectory>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete subdirectory snapshot; FindItem recurses over this list after the lock has been
		/// released.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryDirectory> 
			Directories 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryDirectory>().ToList();
				}
			}
		}

		/// <summary>
		/// Children whose runtime type implements IRepositoryModule.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryModule> 
			IRepositoryDirectory.Modules 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryModule>().ToList();
				}
			}
		}

		/// <summary>
		/// This internal view is named KnittingElements but yields the RepositoryModule children.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryModule> 
			KnittingElements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryModule>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the color arrangement children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryColorArrangement> 
			IRepositoryDirectory.ColorArrangements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryColorArrangement>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete color arrangement snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryColorArrangement> 
			ColorArrangements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryColorArrangement>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the module arrangement children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryModuleArrangement> 
			IRepositoryDirectory.ModuleArrangements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryModuleArrangement>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete module arrangement snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryModuleArrangement> 
			ModuleArrangements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryModuleArrangement>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the pattern element children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryPatternElement> 
			IRepositoryDirectory.PatternElements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryPatternElement>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete pattern element snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryPatternElement> 
			PatternElements 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryPatternElement>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the machine children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryMachine> 
			IRepositoryDirectory.Machines 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryMachine>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete machine snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryMachine> 
			Machines 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryMachine>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the line shape children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryLineShape> 
			IRepositoryDirectory.LineShapes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryLineShape>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete line shape snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryLineShape> 
			LineShapes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryLineShape>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the grading shape children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryGradingShape> 
			IRepositoryDirectory.GradingShapes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryGradingShape>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete grading shape snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryGradingShape> 
			GradingShapes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryGradingShape>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the yarn type children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryYarnType> 
			IRepositoryDirectory.YarnTypes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryYarnType>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete yarn type snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryYarnType> 
			YarnTypes 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryYarnType>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the yarn texture children, typed as the interface.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryYarnTexture> 
			IRepositoryDirectory.YarnTextures 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryYarnTexture>().ToList();
				}
			}
		}

		/// <summary>
		/// Concrete yarn texture snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryYarnTexture> 
			YarnTextures 
		{ 
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryYarnTexture>().ToList();
				}
			}
		}

		/// <summary>
		/// Snapshot of the link children, typed as the interface; the links themselves are not
		/// resolved.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<IRepositoryLink> 
			IRepositoryDirectory.Links 
		{
			get 
			{
				lock (children)
				{
					return children.Values.OfType<IRepositoryLink>().ToList();
				}
			}
		}
		
		/// <summary>
		/// Concrete link snapshot.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<RepositoryLink> 
			Links 
		{
			get 
			{
				lock (children)
				{
					return children.Values.OfType<RepositoryLink>().ToList();
				}
			}
		}

		/// <summary>
		/// Runs the synchronous search on a thread-pool thread; the result is the same as calling
		/// FindItem.
		/// </summary>
		internal Task<RepositoryItemBase> FindItemAsync(Guid id)
		{
			return Task.Run(() => { return FindItem(id); });
		}

		/// <summary>
		/// Depth-first search: this directory first, then its direct children, then each
		/// subdirectory in turn. For example, with A containing B and B containing C,
		/// A.FindItem(C's id) misses in A's children, recurses into B and returns C. It returns
		/// null when nothing matches, and links are not followed.
		/// </summary>
		internal RepositoryItemBase FindItem(Guid id)
		{
			if (ItemId == id)
			{
				return this;
			}

			// The lock covers only the direct lookup and is released before the recursion, so no
			// chain of nested directory locks is held.
			lock (children)
			{
				if (children.TryGetValue(id, out RepositoryItemBase item))
				{
					return item;
				}
			}

			// Directories returns a copy, so subdirectories added or removed during the search do
			// not disturb the loop.
			foreach (var z in Directories)
			{
				var content = z.FindItem(id);
				if (content != null)
				{
					return content;
				}
			}
			return null;
		}

		/// <summary>
		/// Attaches an existing item to this directory. It returns false and leaves the item
		/// untouched if the id is already cached; otherwise it sets the back-link and stores the
		/// item.
		/// </summary>
		internal bool MountItem(RepositoryItemBase item)
		{
			lock (children)
			{
				if (children.ContainsKey(item.ItemId))
				{
					return false;
				}
				// The back-link is set inside the lock, together with the dictionary insert.
				item.Directory = this;
				children[item.ItemId] = item;
			}
			return true;
		}

		/// <summary>
		/// Detaches an item by id. It returns false if the id is not cached here; otherwise it
		/// clears the item's Directory link and removes the entry.
		/// </summary>
		internal bool UnmountItem(RepositoryItemBase item)
		{
			lock (children)
			{
				if (!children.ContainsKey(item.ItemId))
				{
					return false;
				}
				item.Directory = null;
				children.Remove(item.ItemId);
			}
			return true;
		}

		/// <summary>
		/// Drops every cached child without clearing their Directory links, and returns true in
		/// every case.
		/// </summary>
		internal bool UnmountAll()
		{
			lock (children)
			{
				children.Clear();
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Set from a loaded telegram or by SetKnitAndWear after the provider confirms the change.
		/// </summary>
		public bool IsKnitAndWear { get; internal set; }

		/// <summary>
		/// Changes the knit-and-wear flag through a ChangeIndex telegram. An unchanged value
		/// returns Ok without any check. Share returns NotSupported, and firmware or read-only
		/// directories return AccessDenied.
		/// </summary>
		public RepositoryProviderResult SetKnitAndWear(bool value)
		{
			if (IsKnitAndWear != value)
			{
				if (WritableRepositoryKind == RepositoryKind.Share)
				{
					return RepositoryProviderResult.NotSupported;
				}
				if (IsFirmware || IsReadOnly)
				{
					return RepositoryProviderResult.AccessDenied;
				}

				// The telegram carries only the item id and the new flag.
				var command = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid ())
					{ [CommandParameter.ItemId] = this.itemId.ToString(),
					  [RepositoryItemProperties.IsKnitAndWear]   = value.ToString ()
					};

				// This uses RepositoryKind rather than WritableRepositoryKind, which the Add
				// methods use.
				var executeTask = Provider.ExecuteSingle(this.RepositoryKind, command);
				executeTask.Wait();
				var response = executeTask.Result;
				if (response.Response != null)
				{
					if (response.Response.Value == Repository.TelegramResponse.Ok)
					{
						// The local flag changes only after the provider has confirmed the change.
						IsKnitAndWear = value;
						SendBroadcast(command, RepositoryItemType);
						return RepositoryProviderResult.Ok;
					}
				}
				return RepositoryProviderResult.Error;		    
			}
			// no change. no action
			return RepositoryProviderResult.Ok;
		}

		/// <summary>
		/// Renames the directory. Order of checks: access, name validity, duplicates among
		/// siblings, then, on the share outside a synchronization, renaming or creating the folder
		/// on disk before the index is changed. A value equal to the current name returns Ok once
		/// the checks pass.
		/// </summary>
		public override RepositoryProviderResult SetName(String value)
		{
			var IsSharePath = WritableRepositoryKind == RepositoryKind.Share;
			var Filename = System.String.Empty;
			if (IsFirmware || IsReadOnly)
			{
				return RepositoryProviderResult.AccessDenied;
			}
			// On the share, a name that MakeWindowsFileSystemCompatibleFilename would alter is
			// refused, so "a:b" fails there if that helper changes the colon, while other kinds
			// accept it.
			if (String.IsNullOrEmpty(value) || (IsSharePath && value != System.StringExtensions.MakeWindowsFileSystemCompatibleFilename(value)))
			{
				// contains invalid characters, no change
				return RepositoryProviderResult.InvalidName;
			}
			// Compares with == against every item in the parent directory except this one, so the
			// check is exact and case-sensitive.
			if (this.Directory.Items.Any(item => item.ItemId != itemId && item.Name == value))
			{
				// a sibling has the same name
				return RepositoryProviderResult.DuplicateName;
			}
			if (name != value)
			{
				if (IsSharePath && !Provider.IsSynchonizeInProgress)
				{
					UInt64 serverUpdateCount;
					Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
					// Offline or out-of-sync shares refuse the rename.
					if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
					// The folder being renamed lives in the parent's share path, so a directory
					// without a parent cannot be renamed on the share.
					var Parent = GetParent();
					if (Parent == null) return RepositoryProviderResult.Error;
					var CurrentDirectory = GetSharePath(Parent);
					// Example: with the parent path "Root\Parent\", name "Old" and value "New",
					// the folder "Root\Parent\Old" moves to "Root\Parent\New".
					var SourcePath = CurrentDirectory + name;
					Filename = CurrentDirectory + value;
					var DestinationPath = Filename;
					// A directory that has no name yet has no folder to move, so the target folder
					// is created if it is missing.
					if (name == String.Empty) 
					{
						if (!System.IO.Directory.Exists(DestinationPath))
						{
							try 
							{
								System.IO.Directory.CreateDirectory(DestinationPath);
							}
							catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
							catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
							catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
							catch (Exception)                          { return RepositoryProviderResult.Error; }
						}
					}
					else
					{
						try 
						{
							// A missing source folder surfaces as DirectoryNotFoundException and
							// is reported as InvalidName.
							System.IO.Directory.Move(SourcePath, DestinationPath);
						}
						catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
						catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
						catch (System.IO.DirectoryNotFoundException){ return RepositoryProviderResult.InvalidName; }
						catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
						catch (Exception)                          { return RepositoryProviderResult.Error; }
					}
				}

				// The index change carries only the item id and the new name.
				var command = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid ())
					{ [CommandParameter.ItemId] = this.itemId.ToString(),
					  [RepositoryItemProperties.Name]   = value
					};

				var executeTask = Provider.ExecuteSingle(this.RepositoryKind, command);
				executeTask.Wait();
				var response = executeTask.Result;
				if (response.Response != null)
				{
					if (response.Response.Value == Repository.TelegramResponse.Ok)
					{
						// The cached name changes only after the provider confirms the change.
						name = value;
						SendBroadcast(command, RepositoryItemType);
						if (IsSharePath)
						{
							// Stores the full destination path built above; it stays empty when
							// the folder step was skipped during a synchronization.
							SetShareFilePath(Filename);
							Provider.UpdateSynchonizeShareRepository();
						}
						return RepositoryProviderResult.Ok;
					}
				}
				return RepositoryProviderResult.Error;
			}
			// no change. no action
			return RepositoryProviderResult.Ok;
		}

		/// <summary>
		/// Directories on the share cannot have their read-only flag changed; other kinds defer to
		/// the base implementation.
		/// </summary>
		public override RepositoryProviderResult SetReadOnly(bool value)
		{
			if (WritableRepositoryKind == RepositoryKind.Share)
			{
				return RepositoryProviderResult.NotSupported;
			}
			return base.SetReadOnly(value);
		}

		/// <summary>
		/// Moves the directory under another parent. Non-share kinds use the base implementation.
		/// On the share the folder is moved on disk first, unless a synchronization is running, and
		/// then the cache and index are updated.
		/// </summary>
		public override RepositoryProviderResult Move(Guid newParentId)
		{
			var IsSharePath = WritableRepositoryKind == RepositoryKind.Share;
			if (!IsSharePath)
			{
				return base.Move(newParentId);
			}

			// shared repository special case
			if (IsFirmware || IsReadOnly)
			{
				return RepositoryProviderResult.AccessDenied;
			}
			// Moving to the current parent is a no-op that succeeds.
			if (newParentId == ParentId)
			{
				return RepositoryProviderResult.Ok;
			}
			if (!Provider.IsSynchonizeInProgress)
			{
				// Unlike the other share operations, the offline flag is tested before the sync
				// check is refreshed.
				if (Provider.IsShareOffline) return RepositoryProviderResult.Offline_OutOfSync;
				UInt64 serverUpdateCount;
				Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
				if (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress) return RepositoryProviderResult.Offline_OutOfSync;
				// The target must be a directory known to the provider; any other item or an
				// unknown id gives DirectoryNotFound.
				var sharePath = Provider.GetItem(newParentId) as RepositoryDirectory;
				if (sharePath == null) return RepositoryProviderResult.DirectoryNotFound;
				// Source folder is share root plus this directory's stored relative path, with
				// trailing backslashes removed.
				var SourcePath = Provider.ShareRepository.ShareRootDirectory + shareFilePath;
				SourcePath = SourcePath.TrimEnd("\\".ToCharArray());
				var DestinationFilename = shareFilePath.TrimEnd("\\".ToCharArray());
				// Keeps the last path segment as the folder name. Example: "A\B\Dir\" trims to
				// "A\B\Dir", and the segment is "Dir", which is appended to the new parent's share
				// path.
				DestinationFilename = DestinationFilename.Substring(DestinationFilename.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
				var DestinationPath = sharePath.GetSharePath(sharePath) + DestinationFilename;
				try 
				{
					System.IO.Directory.Move(SourcePath, DestinationPath);
					// Stores the new path relative to the share root by removing every occurrence
					// of the root text from the destination path.
					shareFilePath = DestinationPath.Replace(Provider.ShareRepository.ShareRootDirectory, String.Empty);
				}
				catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
				catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
				catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
				catch (Exception)                          { return RepositoryProviderResult.Error; }

			}

			// remove from current folder
			var newDir = Provider.GetItem(newParentId) as RepositoryDirectory;
			// An unknown target id falls through to Error without changing the cache.
			if (newDir != null)
			{
				// Cache update order: unmount from the old parent, then mount in the new one only
				// if the unmount succeeded.
				var res = ((RepositoryDirectory)Directory).UnmountItem(this);
				if (res) res = newDir.MountItem(this);
				// ParentId is assigned even when unmounting or mounting failed.
				ParentId = newParentId;
				if (res)
				{
					// Sends the already updated parentId to the provider.
					var command = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid ())
						{ [CommandParameter.ItemId] = this.itemId.ToString(),
						  [RepositoryItemProperties.ParentId]   = this.parentId.ToString()
						};

					var executeTask = Provider.ExecuteSingle(this.RepositoryKind, command);
					executeTask.Wait();
					// Compares the nullable response directly with Ok, so a missing response
					// counts as failure.
					if (executeTask.Result.Response == TelegramResponse.Ok)
					{
						SendBroadcast(command, RepositoryItemType);
						if (IsSharePath)
						{
							Provider.UpdateSynchonizeShareRepository();
						}
						return RepositoryProviderResult.Ok;
					}
				}
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Removes an empty directory. Non-empty folders, the recycle bin and read-only directories
		/// are refused in that order. On the share, outside a synchronization, the folder is
		/// deleted from disk before the base removal, and the directory is then unmounted from its
		/// parent.
		/// </summary>
		public override RepositoryProviderResult Remove()
		{
			// The emptiness test looks only at the cached children.
			lock (children)
			{
				// there are items
				if (children.Count > 0)
				{
					return RepositoryProviderResult.FolderNotEmpty;
				}
			}
			if (ItemId == ConstantId.RecycleBinId)
			{
				// recycle.bin may not be removed
				return RepositoryProviderResult.AccessDenied;
			}
			if (IsReadOnly)
			{
				return RepositoryProviderResult.AccessDenied;
			}
			if (WritableRepositoryKind == RepositoryKind.Share)
			{
				if (!Provider.IsSynchonizeInProgress)
				{
					UInt64 serverUpdateCount;
					Provider.DoCheckShareSynchonizeRequired(out serverUpdateCount);
					if (Provider.IsShareOffline || (Provider.IsShareSynchonizeRequired && !Provider.IsSynchonizeInProgress)) return RepositoryProviderResult.Offline_OutOfSync;
					// This directory's own folder on the share.
					var sharePath = GetSharePath(this);
					if (System.IO.Directory.Exists(sharePath))
					{
						try 
						{
							// Recursive delete, so any files still in the folder are removed with
							// it.
							System.IO.Directory.Delete(sharePath, true);
						}
						catch (System.UnauthorizedAccessException) { return RepositoryProviderResult.AccessDenied; }
						catch (System.ArgumentException)           { return RepositoryProviderResult.InvalidName; }
						catch (System.IO.PathTooLongException)     { return RepositoryProviderResult.InvalidName; }
						catch (Exception)                          { return RepositoryProviderResult.Error; }
					}
				}				
			}
			// The base removal decides the outcome; only when it succeeds is the directory
			// unmounted from its parent.
			if (base.Remove() == RepositoryProviderResult.Ok)
			{
				var DeleteParent = GetParent();
				// Without a parent the result is Error, even though the base removal already
				// succeeded.
				if (DeleteParent != null) DeleteParent.UnmountItem(this);
				else return RepositoryProviderResult.Error;
				if (WritableRepositoryKind == RepositoryKind.Share)
				{
					Provider.UpdateSynchonizeShareRepository();
				}
				return RepositoryProviderResult.Ok;
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Removes the index entry directly with a RemoveIndex telegram. It skips the emptiness,
		/// read-only and share-folder steps of Remove; only the recycle bin is protected.
		/// </summary>
		public RepositoryProviderResult RemoveInternal()
		{
			if (ItemId == ConstantId.RecycleBinId)
			{
				// recycle.bin may not be removed
				return RepositoryProviderResult.AccessDenied;
			}

			// Remove it immediately, no restore possible.
			var command = new Repository.Telegram(TelegramCommand.RemoveIndex, Guid.NewGuid ())
				{ [RepositoryDirectoryProperties.ItemId] = ItemId.ToString ()
				};

			var executeTask = Provider.ExecuteSingle(WritableRepositoryKind, command);
			executeTask.Wait();
			// Compares the nullable response directly with Ok; a missing response gives Error.
			if (executeTask.Result.Response == TelegramResponse.Ok)
			{
				SendBroadcast(command, RepositoryItemType);
				// remove from current directory
				var parent = GetParent();
				// After the index removal the directory is detached from its parent; a missing
				// parent turns the result into Error.
				if (parent != null) parent.UnmountItem(this);
				else return RepositoryProviderResult.Error;
				if (WritableRepositoryKind == RepositoryKind.Share)
				{
					Provider.UpdateSynchonizeShareRepository();
				}
				return RepositoryProviderResult.Ok;
			}
			return RepositoryProviderResult.Error;
		}

		/// <summary>
		/// Removes this subtree bottom-up: subdirectories recurse first, other children are removed
		/// and dropped from the cache, and this directory removes itself last. Results of the
		/// individual removals are not checked.
		/// </summary>
		internal void RemoveRecursive()
		{
			// The lock stays held across the recursion; C# lock is reentrant on the same thread,
			// so a nested unmount that reaches this dictionary on the same thread does not
			// deadlock.
			lock (children)
			{
				// Enumerates a copy so that entries can be removed from the dictionary inside the
				// loop.
				foreach (var z in children.ToList())
				{
					// Only children whose type is exactly Directory recurse; any other type goes
					// through its own Remove.
					if (z.Value.RepositoryItemType == RepositoryItemType.Directory)
					{
						((RepositoryDirectory)z.Value).RemoveRecursive();
					}
					else
					{
						z.Value.Remove();
						// The cache entry is dropped whatever Remove returned.
						children.Remove(z.Key);
					}
				}
			}
			// If any child remained cached, Remove returns FolderNotEmpty here, and that result is
			// ignored.
			this.Remove();
		}

		/// <summary>
		/// Drops a cached entry by id; an unknown id is a no-op.
		/// </summary>
		internal void RemoveItemFromCache (Guid id)
		{
			lock (children)
			{
				children.Remove(id);
			}
		}

		#endregion
		/// <summary>
		/// Absolute share folder for the given directory: the provider's share root plus that
		/// directory's ShareFilePath. Callers append names directly, so the stored path is expected
		/// to end with a separator.
		/// </summary>
		internal String GetSharePath([NotNull] RepositoryDirectory currentDirectory)
		{
			return Provider.ShareRepository.ShareRootDirectory + currentDirectory.ShareFilePath;
		}
	}
	#endregion
}
