/*
 * Builds and maintains a tree of knitting-action folder and element view models for a pattern
 * project. The tree combines the local depot repository, an optional share root and the project's
 * own local items. The constructor loads repository folders, folder links, elements and element
 * links in that order. It then creates the fixed local folders and wires the four project
 * collections, so that their adds and removes are mirrored into those folders. Every view model
 * also sits in one of two flat lists, Elements and Folders, which the lookups search by Id, key,
 * type or directory. Repository messages from the event aggregator add, remove, move or reload
 * entries and then rebuild the cached breadcrumb XML, which a team depot path change also
 * rebuilds.
 */
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Extensions;
using Phx.Framework;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection
{
    /// <summary>
    /// Keeps two structures in step: each folder or element view model is registered in a flat list
    /// through AddFolder or AddElement, and is attached to its parent folder by a separate call.
    /// Code that adds, moves or removes an item must therefore update both, or lookups and the tree
    /// will disagree.
    /// </summary>
    public class RepositoryCollectionViewModel : RepositoryBase, IRepositoryCollectionViewModel
    {
        /// <summary>
        /// Root of the local project area, created with ConstantId.LocalRootId by
        /// CreateLocalFolders. It is null before that call, and GenerateXmlForBreadcrumb skips the
        /// local area while it is null.
        /// </summary>
        private KnittingActionLocalFolderViewModel knittingActionLocalFolderViewModel;
        /// <summary>
        /// The four element-type folders below the local root each get a fresh Guid per instance,
        /// so their Ids differ every time this view model is built. The module folder receives
        /// every local module in addition to the module-type folder that matches the module.
        /// </summary>
        private KnittingActionLocalFolderKnittingElementTypeViewModel knittingActionLocalFolderModuleViewModel;
        private KnittingActionLocalFolderKnittingElementTypeViewModel knittingActionLocalFolderColorArrangementViewModel;
        private KnittingActionLocalFolderKnittingElementTypeViewModel knittingActionLocalFolderModuleArrangementViewModel;
        private KnittingActionLocalFolderKnittingElementTypeViewModel knittingActionLocalFolderPatternElementViewModel;

        /// <summary>
        /// Flat list of every element view model: repository elements, repository links and local
        /// project items alike. It changes only through AddElement and RemoveElement under
        /// elementsLockObject, and consumers see it read-only as Elements.
        /// </summary>
        private readonly AsyncObservableCollection<IKnittingActionViewModelBase> elements = new AsyncObservableCollection<IKnittingActionViewModelBase>();
        /// <summary>
        /// The same lock is registered with WPF through EnableCollectionSynchronization, so the
        /// binding engine and this class serialize access when elements changes on a worker thread.
        /// </summary>
        private readonly object elementsLockObject = new object();

        /// <summary>
        /// Flat list of every folder view model: local root, element-type and module-type folders,
        /// repository folders and folder links. Lookups by Id, ModuleType or RepositoryDirectory
        /// search this list instead of walking the tree.
        /// </summary>
        private readonly AsyncObservableCollection<IKnittingActionFolderViewModel> folders = new AsyncObservableCollection<IKnittingActionFolderViewModel>();
        /// <summary>
        /// Lock taken by AddFolder and RemoveFolder and registered with WPF for folders in the
        /// constructor.
        /// </summary>
        private readonly object foldersLockObject = new object();

        /// <summary>
        /// Cached breadcrumb XML. The empty string means it has not been built yet.
        /// GenerateXmlForBreadcrumb and both of its recursive helpers append to this field
        /// directly, so it also serves as the working buffer while building.
        /// </summary>
        private string xmlCode = string.Empty;

        /// <summary>
        /// The order of the steps matters. LoadRepository sets RepositoryProvider, which
        /// LoadTeamRepository reads. The local folders must exist before the breadcrumb is built
        /// and before the local collection handlers file items into them. The aggregator
        /// subscription comes last, so incoming messages find a built tree.
        /// </summary>
        public RepositoryCollectionViewModel(PatternProjectDataViewModel parentViewModel)
        {
            // Set first, because the breadcrumb, the local collection wiring and UpdateIsFormDb
            // all read the project through this property.
            ParentViewModel = parentViewModel;

            // Registers the lock that AddElement and RemoveElement take, so the binding engine
            // uses the same lock when elements changes off the UI thread.
            BindingOperations.EnableCollectionSynchronization(elements, elementsLockObject);

            BindingOperations.EnableCollectionSynchronization(folders, foldersLockObject);

            // The read-only wrappers follow every later change to the private lists, but consumers
            // cannot add or remove items themselves.
            Elements = new ReadOnlyObservableCollection<IKnittingActionViewModelBase>(elements);

            Folders = new ReadOnlyObservableCollection<IKnittingActionFolderViewModel>(folders);
            // Builds the local depot folders first. Because its root folder is the first one
            // added, Folders[0] is that root, which GenerateXmlForBreadcrumb reads by position.
            LoadRepository();

            // Runs after LoadRepository because it reads RepositoryProvider, which only
            // LoadRepository assigns.
            LoadTeamRepository();
            // Local folders are created after the repository folders, so none of them becomes the
            // first entry of Folders.
            CreateLocalFolders();
            // Fills the breadcrumb cache once here; later calls without forceUpdate return this
            // string until a message or a path change forces a rebuild.
            GenerateXmlForBreadcrumb();
            // Behelfsmaeßige Initialisierung analog dem ModuleCollectionDataViewModel
            OnLocalKnittingElementCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ParentViewModel.ModuleCollectionViewModel.Collection));
            // Subscribing only after the replay above means the existing modules pass through the
            // Add path exactly once, while later adds and removes reach the same handler through
            // the collection event.
            ParentViewModel.ModuleCollectionViewModel.Collection.AddCollectionChanged(OnLocalKnittingElementCollectionChanged);

            // Behelfsmaeßige Initialisierung analog dem ModuleCollectionDataViewModel
            OnLocalPatternElementCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ParentViewModel.PatternElementCollectionViewModel.Collection));
            // Same replay-then-subscribe sequence for pattern elements, which all go into the
            // single local pattern element folder.
            ParentViewModel.PatternElementCollectionViewModel.Collection.AddCollectionChanged(OnLocalPatternElementCollectionChanged);

            // Behelfsmaeßige Initialisierung analog dem ModuleCollectionDataViewModel
            OnLocalColorArrangeElementCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ParentViewModel.ColorArrangementCollectionViewModel.Collection));
            // Same sequence for colour arrangements, filed into the local colour arrangement
            // folder.
            ParentViewModel.ColorArrangementCollectionViewModel.Collection.AddCollectionChanged(OnLocalColorArrangeElementCollectionChanged);

            // Behelfsmaeßige Initialisierung analog dem ModuleCollectionDataViewModel
            OnLocalKnittingArrangeElementCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ParentViewModel.ModuleArrangementCollectionViewModel.Collection));
            // Same sequence for module arrangements, filed into the local module arrangement
            // folder.
            ParentViewModel.ModuleArrangementCollectionViewModel.Collection.AddCollectionChanged(OnLocalKnittingArrangeElementCollectionChanged);
            
            // Registers this instance for aggregator messages; the Handle method below processes
            // repository changes, and Cleanup unsubscribes.
            EventAggregator.Subscribe(this);

            // Sets icon and display name. The method is sealed, so this call from the constructor
            // cannot reach an override in a derived class.
            SetBaseInformation();

            // TeamDepotNetworkPathChanged rebuilds the share part of the tree whenever the team
            // depot path changes; Cleanup unregisters the same method.
            InterProcessData.RegisterNotifyTeamDepotNetworkPath(TeamDepotNetworkPathChanged);
        }

        /// <summary>
        /// Owning project view model. It supplies the four local collections mirrored here, the
        /// yarn collections used by UpdateIsFormDb and the project mode checked by the breadcrumb.
        /// </summary>
        public PatternProjectDataViewModel ParentViewModel { get; }
        /// <summary>
        /// Expose the concrete local folders through their interfaces; they are null until
        /// CreateLocalFolders has run in the constructor.
        /// </summary>
        public IKnittingActionLocalFolderViewModel KnittingActionLocalFolderViewModel => knittingActionLocalFolderViewModel;
        public IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderModuleViewModel => knittingActionLocalFolderModuleViewModel;
        public IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderColorArrangementViewModel => knittingActionLocalFolderColorArrangementViewModel;
        public IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderModuleArrangementViewModel => knittingActionLocalFolderModuleArrangementViewModel;
        public IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderPatternElementViewModel => knittingActionLocalFolderPatternElementViewModel;

        /// <summary>
        /// Returns the first repository link whose Id matches. Keys are not searched, so an
        /// argument carrying only a key yields null.
        /// </summary>
        public IKnittingActionRepositoryLinkViewModel GetKnittingActionRepositoryLinkViewModel(UnionKeKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<KnittingActionRepositoryLinkViewModel>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }
            return null;
        }

        /// <summary>
        /// Returns the breadcrumb as nested ShellItem elements, each with a Name and a Guid
        /// attribute. In order it writes the explorer root, then the local project area (left out
        /// for temporary projects), then the local depot folder with its filtered directories, then
        /// the share root if present, and finally the closing root tag. Unless forceUpdate is set,
        /// a non-empty cached string is returned unchanged.
        /// </summary>
        public string GenerateXmlForBreadcrumb(bool forceUpdate = false)
        {
            // For example, the constructor builds the cache, so a later plain call returns that
            // string. Handle and TeamDepotNetworkPathChanged pass true to rebuild it after the
            // tree has changed.
            if (!forceUpdate && xmlCode != string.Empty)
            {
                return xmlCode;
            }

            // Reset before appending, because this method and both recursive helpers build the
            // result by concatenating onto the field.
            xmlCode = string.Empty;

            // Explorer-Root (hat keine ReferenceElementId)
            string root = "<ShellItem Name=$" + " " + "$ Guid=$" + Guid.Empty + "$>";
            // Opens the explorer root with a blank name and Guid.Empty. It stays open until the
            // final closing tag, so everything written below nests inside it.
            xmlCode += root;


            // Temporary projects get no local area in the breadcrumb; every other mode lists the
            // local root and its type folders.
            if (ParentViewModel.PatternProjectMode != PatternProjectMode.Temporary)
            {
                // lokaler Elemente-Bereich des aktuellen PatternProject
                KnittingActionLocalFolderViewModel? lf = knittingActionLocalFolderViewModel;
                if(lf != null) {
                    // Opens the local area; the type folders written next nest inside it until the
                    // closing tag after them.
                    string local = "<ShellItem Name=$" + lf.Name + "$ Guid=$" + lf.Id + "$>";
                    xmlCode += local;

                    // alle Unterordner des lokalen Bereichs an dieser Stelle einfaches Durchlaufen aller Ordner und untergeordneten Ordner
                    // nach dem Typ KnittingActionLocalFolderKnittingElementTypeViewModel
                    xmlCode += "<ShellItem Name=$" + Translation["KnittingElementToolwindowTitle"] + "$ Guid =$" + knittingActionLocalFolderModuleViewModel.Id + "$></ShellItem>";

                    // The module folder above is written as an empty leaf, while these three type
                    // folders are written recursively with their subfolders. Module-type folders
                    // are subfolders of the local root, which is not walked, so they do not appear
                    // in the breadcrumb.
                    GenerateSubFoldersFromViewModel(knittingActionLocalFolderPatternElementViewModel);
                    GenerateSubFoldersFromViewModel(knittingActionLocalFolderColorArrangementViewModel);
                    GenerateSubFoldersFromViewModel(knittingActionLocalFolderModuleArrangementViewModel);

                    xmlCode += "</ShellItem>";
                }
            }

            // Repository-Verzeichnis analog lokales Verzeichnis bearbeiten
            var localDepotRepositoryLinkFolder = Folders[0];
            
            // Writes the depot root and each of its direct subfolders that has a name, is not the
            // recycle bin and passes the directory filter. GenerateSubFolders then descends with
            // the same filter, but without the name and recycle-bin checks.
            if (localDepotRepositoryLinkFolder != null)
            {
                string repository = "<ShellItem Name=$" + localDepotRepositoryLinkFolder.Name + "$ Guid=$" + localDepotRepositoryLinkFolder.Id + "$>";
                xmlCode += repository;

                // Only the first level comes from the view model's SubFolders; every deeper level
                // is read from the repository model through GenerateSubFolders.
                foreach (KnittingActionRepositoryFolderViewModel subItem in localDepotRepositoryLinkFolder.SubFolders)
                {
                    // Unnamed subfolders and the recycle bin are left out of the breadcrumb,
                    // although they can still exist as folder view models.
                    if (subItem.Name != string.Empty && subItem.Id != ConstantId.RecycleBinId)
                    {
                        IRepositoryDirectory directory = subItem.RepositoryDirectory;
                        if (directory.RepositoryItemType == RepositoryItemType.Directory)
                        {
                            // Directory filter shared with GenerateSubFolders and
                            // LoadRepositorySubFolders: a knit-and-wear directory is kept only
                            // while the WearTour feature is enabled, and a directory flagged
                            // IsHiddenCps is left out together with its subtree.
                            if (directory.IsKnitAndWear == false || Features.IsFeatureEnabled(FeatureKind.WearTour) == true)
                            {
                                if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ || !directory.IsHiddenCps)
                                {
                                    if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ || !directory.IsHiddenCpsDesign)
                                    {
                                        GenerateSubFolders(directory);
                                    }
                                }
                            }
                        }
                    }
                }

                xmlCode += "</ShellItem>";
            }


            // Found by its constant Id rather than by position; it is absent when
            // LoadTeamRepository found no ShareRootDirectory, and then this block is skipped.
            var shareFolder = Folders.FirstOrDefault(x => x.Id == ConstantId.ShareRootId);
            if (shareFolder != null)
            {
                // The tag takes its name from the translation table rather than from the folder's
                // own Name, unlike the depot root above.
                string repository = "<ShellItem Name=$" + Translation["KnitExplorer_NodeLocalShare"] + "$ Guid=$" + shareFolder.Id + "$>";
                xmlCode += repository;

                // Same per-subfolder filter as the depot loop: named, not the recycle bin, and
                // passing the directory filter before GenerateSubFolders is called.
                foreach(KnittingActionRepositoryFolderViewModel subItem in shareFolder.SubFolders)
                {
                    if (subItem.Name != string.Empty && subItem.Id != ConstantId.RecycleBinId)
                    {
                        IRepositoryDirectory directory = subItem.RepositoryDirectory;
                        if (directory.RepositoryItemType == RepositoryItemType.Directory)
                        {
                            if (directory.IsKnitAndWear == false || Features.IsFeatureEnabled(FeatureKind.WearTour) == true)
                            {
                                if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ || !directory.IsHiddenCps)
                                {
                                    if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ || !directory.IsHiddenCpsDesign)
                                    {
                                        GenerateSubFolders(directory);
                                    }
                                }
                            }
                        }
                    }
                }

                xmlCode += "</ShellItem>";
            }

            // Schliesse Explorer-Root
            xmlCode += "</ShellItem>";

            // The placeholders become quotes only after all the pieces are joined, and every
            // ampersand is escaped afterwards. Both replacements act on the whole string, folder
            // names included.
            xmlCode = xmlCode.Replace('$', '"'); // Kann nicht in der Zeichenkette ersetzt werden aufgrund "#$"
            xmlCode = xmlCode.Replace("&", "&amp;");// Bugfix #15553 24577, #16042, 3490

            return xmlCode;
        }

        /// <summary>
        /// Dispatches on the change kind. Removed receives the whole message because its handler
        /// reads the item type from it; the others need only the Id tuple. Whatever the kind, even
        /// one without a case, the breadcrumb is then rebuilt with forceUpdate.
        /// </summary>
        public void Handle(RepositoryItemBaseDataChangedMessage message)
        {
            var repositoryIds = message.RepositoryIds;

            switch (message.Kind)
            {
                case RepositoryItemBaseDataChangedMessage.ChangeKind.Added:
                    HandleRepositoryAddMessage(repositoryIds);
                    break;

                case RepositoryItemBaseDataChangedMessage.ChangeKind.Removed:
                    HandleRepositoryRemoveMessage(message);
                    break;

                case RepositoryItemBaseDataChangedMessage.ChangeKind.Moved:
                    HandleRepositoryMoveMessage(repositoryIds);
                    break;

                case RepositoryItemBaseDataChangedMessage.ChangeKind.Changed:
                    HandleRepositoryChangeMessage(repositoryIds);
                    break;
            }

            // Bf - Performance bei aeußerung in KE
            GenerateXmlForBreadcrumb(true);
        }

        /// <summary>
        /// Read-only view of elements. Every lookup below is a linear OfType and FirstOrDefault
        /// scan over it, so it returns the first match in list order.
        /// </summary>
        public ReadOnlyObservableCollection<IKnittingActionViewModelBase> Elements { get; }

        public ReadOnlyObservableCollection<IKnittingActionFolderViewModel> Folders { get; }

        /// <summary>
        /// The same object as ParentViewModel, exposed through the interface type.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

        /// <summary>
        /// Set once in LoadRepository from the dependency injection container. The share loading
        /// and every message handler read it, so nothing that uses it may run before
        /// LoadRepository.
        /// </summary>
        public IRepositoryProvider RepositoryProvider { get; private set; }

        /// <summary>
        /// Add and remove forward to a weak event, so subscribers are not kept alive by this view
        /// model. UpdateKnittingElementType raises it.
        /// </summary>
        public event EventHandler<IModuleLocalViewModel>? KnittingElementTypeChanged
        {
            add => knittingElementTypeChangedWeakEvent.Add(value);
            remove => knittingElementTypeChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Backed by a weak event and raised through OnKnittingActionItemViewModelChanged.
        /// </summary>
        public event EventHandler<IKnittingActionViewModelBase>? KnittingActionItemViewModelChanged
        {
            add => knittingActionItemViewModelWeakEvent.Add(value);
            remove => knittingActionItemViewModelWeakEvent.Remove(value);
        }

        /// <summary>
        /// Backed by a weak event and raised through OnKnittingActionFolderViewModelChanged.
        /// </summary>
        public event EventHandler<IKnittingActionFolderViewModel>? KnittingActionFolderViewModelChanged
        {
            add => knittingActionFolderViewModelWeakEvent.Add(value);
            remove => knittingActionFolderViewModelWeakEvent.Remove(value);
        }

        /// <summary>
        /// Fires the weak item event with this collection as sender and the changed item as
        /// argument.
        /// </summary>
        public void OnKnittingActionItemViewModelChanged(IKnittingActionViewModelBase changedItem)
        {
            knittingActionItemViewModelWeakEvent.FireEvent(this, changedItem);
        }

        /// <summary>
        /// Fires the weak folder event with this collection as sender and the changed folder as
        /// argument.
        /// </summary>
        public void OnKnittingActionFolderViewModelChanged(IKnittingActionFolderViewModel changedItem)
        {
            knittingActionFolderViewModelWeakEvent.FireEvent(this, changedItem);
        }

        /// <summary>
        /// Id arguments search repository view models. Key arguments search the four local types in
        /// a fixed order (modules, pattern elements, colour arrangements, then module
        /// arrangements), comparing the inner Key.Key values, and return the first hit. An argument
        /// that is neither an Id nor a key gives null.
        /// </summary>
        public IKnittingActionViewModelBase GetKnittingActionItemViewModel(UnionKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }

            if (unionKeyOrId.IsKey)
            {
                var keyLocal = unionKeyOrId.Key;
                // Example: if a local module and a local pattern element share a key, the module
                // is returned, because each later type is searched only when the search before it
                // returned null.
                IKnittingActionViewModelBase? item = Elements.OfType<ModuleLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
                if (item == null)
                {
                    item = Elements.OfType<PatternElementLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
                }

                if (item == null)
                {
                    item = Elements.OfType<ColorArrangementLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
                }

                if (item == null)
                {
                    item = Elements.OfType<ModuleArrangementLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Overload for UnionKeKeyOrId. Unlike the UnionKeyOrId version, key lookups here search
        /// only ModuleLocalViewModel, so the key of a local pattern element returns null.
        /// </summary>
        public IKnittingActionViewModelBase GetKnittingActionItemViewModel(UnionKeKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }

            if (unionKeyOrId.IsKey)
            {
                var keyLocal = unionKeyOrId.Key;
                return Elements.OfType<ModuleLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
            }
            return null;

        }

        /// <summary>
        /// Both branches return concrete pattern element types: repository pattern elements by Id
        /// and local pattern elements by key.
        /// </summary>
        public IPatternElementViewModelBase GetPatternElementViewModelBase(UnionKeKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<PatternElementRepositoryViewModel>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }

            if (unionKeyOrId.IsKey)
            {
                var keyLocal = unionKeyOrId.Key;
                return Elements.OfType<PatternElementLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
            }
            return null;
        }

        /// <summary>
        /// In this class, needle action view models are created only from repository items, and
        /// this lookup accepts Ids only; a key argument gives null.
        /// </summary>
        public INeedleActionRepositoryViewModel GetNeedleActionRepositoryViewModel(UnionKeKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<INeedleActionRepositoryViewModel>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }
            return null;
        }

        /// <summary>
        /// Colour arrangements are found by Id among repository view models and by key among local
        /// ones; any other argument gives null.
        /// </summary>
        public IColorArrangementViewModelBase GetColorArrangementItemViewModel(UnionKeKeyOrId unionKeyOrId)
        {
            if (unionKeyOrId.IsId)
            {
                return Elements.OfType<ColorArrangementRepositoryViewModel>().FirstOrDefault(ele => ele.Id == unionKeyOrId.Id);
            }

            if (unionKeyOrId.IsKey)
            {
                var keyLocal = unionKeyOrId.Key;
                return Elements.OfType<ColorArrangementLocalViewModel>().FirstOrDefault(ele => ele.Key.Key == keyLocal.Key);
            }
            return null;

        }

        /// <summary>
        /// Moves a local module from the module-type folder that holds it to the folder matching
        /// its ModuleData.ModuleType. The move happens only when both folders are found. A module
        /// held by no type folder, or whose new type has no folder (as with Undefined), stays where
        /// it is. The event fires in every case, so listeners are told about the type change even
        /// when no folder changed.
        /// </summary>
        public void UpdateKnittingElementType(ModuleLocalViewModel moduleLocalViewModel)
        {
            KnittingActionLocalFolderModuleTypeViewModel? oldModuleTypeFolder = Folders.OfType<KnittingActionLocalFolderModuleTypeViewModel>().FirstOrDefault(itm => itm.Elements.Contains(moduleLocalViewModel));
            // Matched on ModuleData.ModuleType, while the Add handler for local modules matches on
            // the module's ModuleType property.
            KnittingActionLocalFolderModuleTypeViewModel? newModuleTypeFolder = Folders.OfType<KnittingActionLocalFolderModuleTypeViewModel>().FirstOrDefault(itm => itm.ModuleType == moduleLocalViewModel.ModuleData.ModuleType);

            if (newModuleTypeFolder != null && oldModuleTypeFolder != null)
            {
                // Remove, reparent, then add, so that afterwards the module is in only the new
                // type folder and its ParentFolder names that folder.
                oldModuleTypeFolder.RemoveElement(moduleLocalViewModel);
                moduleLocalViewModel.UpdateParentFolder(newModuleTypeFolder);
                newModuleTypeFolder.AddElement(moduleLocalViewModel);
            }

            knittingElementTypeChangedWeakEvent.FireEvent(this, moduleLocalViewModel);
        }

        /// <summary>
        /// Returns null for a type that has no folder; CreateLocalFolders creates none for
        /// ModuleTypes.Undefined.
        /// </summary>
        public IKnittingActionLocalFolderModuleTypeViewModel GetLocalModuleTypeFolder(ModuleTypes moduleType)
        {
            return folders.OfType<KnittingActionLocalFolderModuleTypeViewModel>().FirstOrDefault(itm => itm.ModuleType == moduleType);
        }

        /// <summary>
        /// Reverses the constructor's registrations: the aggregator subscription, the four
        /// collection handlers and the network path callback. Folders and elements are cleaned up
        /// through their concrete base classes; entries not derived from
        /// KnittingActionFolderViewModel or KnittingActionViewModelBase are passed over by the
        /// null-conditional calls.
        /// </summary>
        public override void Cleanup()
        {
            EventAggregator.Unsubscribe(this);

            // Alle virtuellen Ordner Cleanup() Methode aufrufen
            folders.ForEach(itm => (itm as KnittingActionFolderViewModel)?.Cleanup());

            // Alle Elemente Cleanup() Methode aufrufen
            elements.ForEach(itm => (itm as KnittingActionViewModelBase)?.Cleanup());

            // Detaches the same handler methods the constructor attached, so further changes to
            // the project collections no longer reach this view model.
            ParentViewModel.ModuleCollectionViewModel.Collection.RemoveCollectionChanged(OnLocalKnittingElementCollectionChanged);
            ParentViewModel.PatternElementCollectionViewModel.Collection.RemoveCollectionChanged(OnLocalPatternElementCollectionChanged);
            ParentViewModel.ColorArrangementCollectionViewModel.Collection.RemoveCollectionChanged(OnLocalColorArrangeElementCollectionChanged);
            ParentViewModel.ModuleArrangementCollectionViewModel.Collection.RemoveCollectionChanged(OnLocalKnittingArrangeElementCollectionChanged);

            // Alle WeakEvents freigeben (das darf nicht valueViewModel.Cleanup sein, sonst stürzt es bei multithreading ab.
            // MULTITHREADS -> sporadische Stackoverflow-Exceptions
            knittingElementTypeChangedWeakEvent.Clear();

            // Unregisters the same method that the constructor registered for team depot path
            // changes.
            InterProcessData.UnregisterNotifyTeamDepotNetworkPath(TeamDepotNetworkPathChanged);
        }

        /// <summary>
        /// Raises the DisplayName change, then lets every folder and every element derived from
        /// KnittingActionViewModelBase translate itself, and finally calls the base implementation.
        /// </summary>
        public override void ChangeLanguage()
        {
            // always Translation work first
            OnPropertyChanged(() => DisplayName);

            folders?.ForEach(itm => itm.ChangeLanguage());

            elements?.OfType<KnittingActionViewModelBase>().ForEach(itm => itm.ChangeLanguage());

            base.ChangeLanguage();
        }

        /// <summary>
        /// Sets the icon key, its white variant and the translated display name. Example:
        /// IconResource "KnittingElement16" gives IconWhiteResource "KnittingElement16_White".
        /// </summary>
        protected sealed override void SetBaseInformation()
        {
            // Icon on Element
            IconResource = "KnittingElement16";
            IconWhiteResource = IconResource + "_White";
            // Display Name
            DisplayName = Translation["ShowKeViewRibbonCommandTooltipHeader"].ToString();
        }

        /// <summary>
        /// Marks the project's own copy of a repository item as coming from the database (true
        /// after an add) or not (false after a remove), matched by Id in the collection for that
        /// item type. Types without a case here, such as Directory, Link or NeedleAction, change
        /// nothing, and an Id absent from the project leaves everything as it is.
        /// </summary>
        private void UpdateIsFormDb(RepositoryItemType messageRepositoryItemType, Guid repositoryIdsItemId, bool isAddingAction)
        {
            switch (messageRepositoryItemType)
            {
                case RepositoryItemType.KnittingElement:
                {
                    var localModule = ParentViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localModule != null) localModule.MetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }

                case RepositoryItemType.ColorArrangement:
                {
                    var localColorArrangement = ParentViewModel.ColorArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localColorArrangement != null) localColorArrangement.MetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }
                
                case RepositoryItemType.ModuleArrangement:
                {
                    var localKnittingArrangement = ParentViewModel.ModuleArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localKnittingArrangement != null) localKnittingArrangement.MetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }
                
                case RepositoryItemType.PatternElement:
                {
                    var localPatternElement = ParentViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localPatternElement != null) localPatternElement.MetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }
                
                case RepositoryItemType.YarnType:
                {
                    // Yarns are split into type and texture collections on the yarn view model, so
                    // each of the two item types has its own case and its own metadata view model.
                    var localYarn = ParentViewModel.YarnElementCollectionViewModel.YarnTypeCollection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localYarn != null) localYarn.YarnElementMetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }
                
                case RepositoryItemType.YarnTexture:
                {
                    var localYarnTexture = ParentViewModel.YarnElementCollectionViewModel.YarnTextureCollection.FirstOrDefault(itm => itm.Id == repositoryIdsItemId);
                    if (localYarnTexture != null) localYarnTexture.YarnElementMetaDataViewModel.IsFromDb = isAddingAction;

                    break;
                }
            }
        }

        /// <summary>
        /// Appends one ShellItem for a repository directory, then one for each child directory that
        /// passes the shared filter, recursively. Each tag is closed after its children, so the
        /// nesting mirrors the directory tree. An empty or null name falls back to a translated
        /// text looked up by the directory's ItemId.
        /// </summary>
        private void GenerateSubFolders(IRepositoryDirectory folder)
        {
            string folderName = folder.Name;
            if (string.IsNullOrEmpty(folderName))
            {
                folderName = TranslationManager.GetTextByKDB(folder.ItemId);
            }

            // Angle brackets in the name are escaped here; the $ placeholders and ampersands are
            // handled by the final pass in GenerateXmlForBreadcrumb.
            folderName = folderName.Replace("<", "&lt;");
            folderName = folderName.Replace(">", "&gt;");

            string local = "<ShellItem Name=$" + folderName + "$ Guid=$" + folder.ItemId + "$>";
            xmlCode += local;
            foreach (var localFolder in folder.Directories)
            {
                if (localFolder.RepositoryItemType == RepositoryItemType.Directory)
                {
                    if (localFolder.IsKnitAndWear == false || Features.IsFeatureEnabled(FeatureKind.WearTour) == true)
                    {
                        if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ || !localFolder.IsHiddenCps)
                        {
                            if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ || !localFolder.IsHiddenCpsDesign)
                            {
                                GenerateSubFolders(localFolder);
                            }
                        }
                    }
                }
            }
            xmlCode += "</ShellItem>"; // Schliesse lokalen Ordner
        }

        /// <summary>
        /// Uses the same tag layout as GenerateSubFolders but walks folder view models instead of
        /// repository directories and applies no filter, so every subfolder of the given folder
        /// appears. An empty name is written as it is, with no translated fallback.
        /// </summary>
        private void GenerateSubFoldersFromViewModel(IKnittingActionFolderViewModel folder)
        {
            string folderName = folder.Name;
            folderName = folderName.Replace("<", "&lt;");
            folderName = folderName.Replace(">", "&gt;");

            string local = "<ShellItem Name=$" + folderName + "$ Guid=$" + folder.Id + "$>";
            xmlCode += local;
            foreach (var localFolder in folder.SubFolders)
            {
                GenerateSubFoldersFromViewModel(localFolder);
            }
            xmlCode += "</ShellItem>"; // Schliesse lokalen Ordner
        }

        /// <summary>
        /// Adds under the lock that WPF also uses for elements. The Contains check makes adding the
        /// same instance twice a no-op, but a new view model for the same repository item is still
        /// added.
        /// </summary>
        private void AddElement(IKnittingActionViewModelBase newItem)
        {
            lock (elementsLockObject)
            {
                if (!elements.Contains(newItem))
                {
                    elements.AddSyncToUiThread(newItem);
                }
            }
        }

        /// <summary>
        /// There is no duplicate check here: adding the same folder twice lists it twice, so each
        /// folder view model must be added exactly once.
        /// </summary>
        private void AddFolder(IKnittingActionFolderViewModel newItem)
        {
            lock (foldersLockObject)
            {
                folders.AddSyncToUiThread(newItem);
            }
        }

        /// <summary>
        /// Creates the local root with its fixed Id, four element-type folders, and one module-type
        /// folder per ModuleTypes value except Undefined. Each folder goes into the flat list and
        /// is also attached as a subfolder of the local root, so the module-type folders sit beside
        /// the element-type folders rather than inside the module folder. Example: an enum holding
        /// Undefined plus three types gives 1 + 4 + 3 = 8 folders.
        /// </summary>
        private void CreateLocalFolders()
        {
            knittingActionLocalFolderViewModel = new KnittingActionLocalFolderViewModel(ConstantId.LocalRootId);
            AddFolder(knittingActionLocalFolderViewModel);

            knittingActionLocalFolderModuleViewModel = new KnittingActionLocalFolderKnittingElementTypeViewModel(KnittingElementTypes.Module, Guid.NewGuid());
            AddFolder(knittingActionLocalFolderModuleViewModel);
            knittingActionLocalFolderViewModel.AddSubFolder(knittingActionLocalFolderModuleViewModel);

            knittingActionLocalFolderColorArrangementViewModel = new KnittingActionLocalFolderKnittingElementTypeViewModel(KnittingElementTypes.ColorArrangement, Guid.NewGuid());
            AddFolder(knittingActionLocalFolderColorArrangementViewModel);
            knittingActionLocalFolderViewModel.AddSubFolder(knittingActionLocalFolderColorArrangementViewModel);

            knittingActionLocalFolderModuleArrangementViewModel = new KnittingActionLocalFolderKnittingElementTypeViewModel(KnittingElementTypes.ModuleArrangement, Guid.NewGuid());
            AddFolder(knittingActionLocalFolderModuleArrangementViewModel);
            knittingActionLocalFolderViewModel.AddSubFolder(knittingActionLocalFolderModuleArrangementViewModel);

            knittingActionLocalFolderPatternElementViewModel = new KnittingActionLocalFolderKnittingElementTypeViewModel(KnittingElementTypes.PatternElement, Guid.NewGuid());
            AddFolder(knittingActionLocalFolderPatternElementViewModel);
            knittingActionLocalFolderViewModel.AddSubFolder(knittingActionLocalFolderPatternElementViewModel);

            // Enum.GetValues covers every declared ModuleTypes value, so a newly declared value
            // gets a folder unless a case here skips it.
            foreach (ModuleTypes moduleType in Enum.GetValues(typeof(ModuleTypes)))
            {
                switch (moduleType)
                {
                    case ModuleTypes.Undefined:
                    // case ModuleTypes.HoldingDevice: (other version)
                    // case ModuleTypes.NeedleArrangement: (other version)
                    // case ModuleTypes.NeedleSelection: (other version)
                        break;

                    default:
                        var folder = new KnittingActionLocalFolderModuleTypeViewModel(moduleType, Guid.NewGuid());
                        AddFolder(folder);
                        knittingActionLocalFolderViewModel.AddSubFolder(folder);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the view model for one directory, registers it in the flat list, and recursively
        /// attaches view models for the child directories that pass the shared filter and are
        /// neither the share-machines nor the customer-machines folder. A skipped directory hides
        /// its whole subtree. The returned folder is not attached to a parent here; the caller does
        /// that.
        /// </summary>
        private KnittingActionRepositoryFolderViewModel LoadRepositorySubFolders(IRepositoryDirectory folder)
        {
            var repositoryFolder = new KnittingActionRepositoryFolderViewModel(this, folder);
            AddFolder(repositoryFolder);

            foreach (IRepositoryDirectory localFolder in folder.Directories)
            {
                if (localFolder.RepositoryItemType == RepositoryItemType.Directory)
                {
                    if (localFolder.IsKnitAndWear == false || Features.IsFeatureEnabled(FeatureKind.WearTour) == true)
                    {
                        if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ || !localFolder.IsHiddenCps)
                        {
                            if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ || !localFolder.IsHiddenCpsDesign)
                            {
                                // These two folders are excluded by Id, on top of the filter,
                                // together with everything beneath them.
                                if (localFolder.ItemId != ConstantId.ShareMachinesFolderId && localFolder.ItemId != ConstantId.CustomerMachinesFolderId)
                                {
                                    // The recursive call builds and registers the whole child
                                    // subtree before returning it, so a folder's SubFolders are
                                    // complete when its parent receives it.
                                    repositoryFolder.AddSubFolder(LoadRepositorySubFolders(localFolder));
                                }
                            }
                        }
                    }
                }
            }
            return repositoryFolder;
        }


        /// <summary>
        /// Resolves folder links below a directory. It first recurses into the child directories,
        /// then, for each link flagged IsFolderLink, finds the folder view model whose directory
        /// ItemId equals the link's TargetId and adds a link folder to the parent. A directory
        /// without a view model, such as a filtered one, is skipped together with its subtree. The
        /// method must run after LoadRepositorySubFolders, since it only looks up existing view
        /// models.
        /// </summary>
        private void LoadRepositorySubFolderLinks(IRepositoryDirectory parentFolder)
        {
            // Interfaces cannot overload ==, so this compares references. The directory objects
            // passed in must be the same instances the folder view models were built from.
            KnittingActionRepositoryFolderViewModel? parentKnittingActionRepositoryFolderViewModel = Folders.OfType<KnittingActionRepositoryFolderViewModel>().FirstOrDefault(itm => itm.RepositoryDirectory == parentFolder);
            if (parentKnittingActionRepositoryFolderViewModel != null)
            {
                foreach (IRepositoryDirectory localFolder in parentKnittingActionRepositoryFolderViewModel.RepositoryDirectory.Directories)
                {
                    LoadRepositorySubFolderLinks(localFolder);
                }

                foreach (IRepositoryLink folderLink in parentKnittingActionRepositoryFolderViewModel.RepositoryDirectory.Links)
                {
                    if (folderLink.IsFolderLink)
                    {
                        var target = Folders.OfType<KnittingActionRepositoryFolderViewModel>().FirstOrDefault(itm => itm.RepositoryDirectory.ItemId == folderLink.TargetId);
                        // A folder link whose target directory has no view model, for example a
                        // filtered or machine folder, is skipped without creating anything.
                        if (target == null) continue;
                        var link = new KnittingActionRepositoryLinkFolderViewModel(this, target, folderLink);
                        AddFolder(link);
                        parentKnittingActionRepositoryFolderViewModel.AddSubFolder(link);
                    }
                }
            }
        }

        /// <summary>
        /// Creates element view models for every loaded repository folder once all folders exist.
        /// Items flagged IsHiddenCps are skipped; the rest are dispatched on RepositoryItemType and
        /// kept only if they also implement the matching repository interface. Each new view model
        /// goes into the flat list and into its folder. Link, Directory and other types fall
        /// through the switch untouched; links are handled by LoadRepositoryLinks.
        /// </summary>
        private void LoadRepositoryElements()
        {
            foreach (var folder in Folders.OfType<KnittingActionRepositoryFolderViewModel>())
            {
                foreach (var repositoryItem in folder.RepositoryDirectory.Items)
                {
                    if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ && repositoryItem.IsHiddenCps)
                    {
                        continue;
                    }

                    if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ && repositoryItem.IsHiddenCpsDesign)
                    {
                        continue;
                    }

                    switch (repositoryItem.RepositoryItemType)
                    {
                        case RepositoryItemType.KnittingElement:
                            // An item with this type tag but without the matching interface is
                            // skipped rather than cast; continue moves on to the folder's next
                            // item.
                            if (repositoryItem is not IRepositoryModule module)
                            {
                                continue;
                            }

                            var moduleRepositoryViewModel = new ModuleRepositoryViewModel(folder, module);
                            AddElement(moduleRepositoryViewModel);
                            folder.AddElement(moduleRepositoryViewModel);
                            break;
                        case RepositoryItemType.NeedleAction:
                            if (repositoryItem is not IRepositoryNeedleAction repositoryNeedleAction)
                            {
                                continue;
                            }

                            var needleActionRepositoryViewModel = new NeedleActionRepositoryViewModel(folder, repositoryNeedleAction);
                            AddElement(needleActionRepositoryViewModel);
                            folder.AddElement(needleActionRepositoryViewModel);
                            break;
                        case RepositoryItemType.PatternElement:
                            if (repositoryItem is not IRepositoryPatternElement repositoryPatternElement)
                            {
                                continue;
                            }

                            var patternElementRepositoryViewModel = new PatternElementRepositoryViewModel(folder, repositoryPatternElement);
                            AddElement(patternElementRepositoryViewModel);
                            folder.AddElement(patternElementRepositoryViewModel);
                            break;
                        case RepositoryItemType.ColorArrangement:
                            if (repositoryItem is not IRepositoryColorArrangement repositoryColorArrangement)
                            {
                                continue;
                            }

                            var colorArrangementRepositoryViewModel = new ColorArrangementRepositoryViewModel(folder, repositoryColorArrangement);
                            AddElement(colorArrangementRepositoryViewModel);
                            folder.AddElement(colorArrangementRepositoryViewModel);
                            break;
                        case RepositoryItemType.ModuleArrangement:
                            if (repositoryItem is not IRepositoryModuleArrangement repositoryKnittingArrangement)
                            {
                                continue;
                            }

                            var knittingArrangementRepositoryViewModel = new ModuleArrangementRepositoryViewModel(folder, repositoryKnittingArrangement);
                            AddElement(knittingArrangementRepositoryViewModel);
                            folder.AddElement(knittingArrangementRepositoryViewModel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same element loading as LoadRepositoryElements, restricted to folders flagged
        /// IsTeamDepotFolder. LoadTeamRepository calls it, both at construction and after a team
        /// depot path change.
        /// </summary>
        private void LoadTeamDepotRepositoryElements()
        {
            foreach (var folder in Folders.OfType<KnittingActionRepositoryFolderViewModel>().Where(x => x.IsTeamDepotFolder))
            {
                foreach (var repositoryItem in folder.RepositoryDirectory.Items)
                {
                    if (true /* ParentViewModel.ProjectKind != PatternProjectKind.CpsDevelopment: other version */ && repositoryItem.IsHiddenCps)
                    {
                        continue;
                    }

                    if (false /* ParentViewModel.ProjectKind == PatternProjectKind.CpsDevelopment: other version */ && repositoryItem.IsHiddenCpsDesign)
                    {
                        continue;
                    }

                    switch (repositoryItem.RepositoryItemType)
                    {
                        case RepositoryItemType.KnittingElement:
                            if (repositoryItem is not IRepositoryModule module)
                            {
                                continue;
                            }

                            var moduleRepositoryViewModel = new ModuleRepositoryViewModel(folder, module);
                            AddElement(moduleRepositoryViewModel);
                            folder.AddElement(moduleRepositoryViewModel);
                            break;
                        case RepositoryItemType.NeedleAction:
                            if (repositoryItem is not IRepositoryNeedleAction repositoryNeedleAction)
                            {
                                continue;
                            }

                            var needleActionRepositoryViewModel = new NeedleActionRepositoryViewModel(folder, repositoryNeedleAction);
                            AddElement(needleActionRepositoryViewModel);
                            folder.AddElement(needleActionRepositoryViewModel);
                            break;
                        case RepositoryItemType.PatternElement:
                            if (repositoryItem is not IRepositoryPatternElement repositoryPatternElement)
                            {
                                continue;
                            }

                            var patternElementRepositoryViewModel = new PatternElementRepositoryViewModel(folder, repositoryPatternElement);
                            AddElement(patternElementRepositoryViewModel);
                            folder.AddElement(patternElementRepositoryViewModel);
                            break;
                        case RepositoryItemType.ColorArrangement:
                            if (repositoryItem is not IRepositoryColorArrangement repositoryColorArrangement)
                            {
                                continue;
                            }

                            var colorArrangementRepositoryViewModel = new ColorArrangementRepositoryViewModel(folder, repositoryColorArrangement);
                            AddElement(colorArrangementRepositoryViewModel);
                            folder.AddElement(colorArrangementRepositoryViewModel);
                            break;
                        case RepositoryItemType.ModuleArrangement:
                            if (repositoryItem is not IRepositoryModuleArrangement repositoryKnittingArrangement)
                            {
                                continue;
                            }

                            var knittingArrangementRepositoryViewModel = new ModuleArrangementRepositoryViewModel(folder, repositoryKnittingArrangement);
                            AddElement(knittingArrangementRepositoryViewModel);
                            folder.AddElement(knittingArrangementRepositoryViewModel);
                            break;
                    }
                }
            }
        }
        

        /// <summary>
        /// Creates link view models for non-folder links. It must run after LoadRepositoryElements,
        /// because each link wraps the element view model that its TargetId points to. A link whose
        /// target has no view model, for example a hidden item, is skipped. The type checks follow
        /// one another without else, so if a target implemented several of the interfaces, the last
        /// matching check would decide the link type.
        /// </summary>
        private void LoadRepositoryLinks()
        {
            foreach (var folder in Folders.OfType<KnittingActionRepositoryFolderViewModel>())
            {
                foreach (IRepositoryItemBase repositoryItem in folder.RepositoryDirectory.Items)
                {
                    if (repositoryItem.RepositoryItemType == RepositoryItemType.Link)
                    {
                        IRepositoryLink? repositoryLink = repositoryItem as IRepositoryLink;
                        // The property pattern also rejects a null result of the as cast, so only
                        // actual links that are not folder links continue.
                        if (repositoryLink is { IsFolderLink: false })
                        {
                            var realAction = Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(itm => itm.Id == repositoryLink.TargetId);

                            if (realAction != null)
                            {
                                KnittingActionRepositoryLinkViewModel? linkViewModelTemp = null;

                                if (realAction is INeedleActionRepositoryViewModel repositoryViewModel)
                                {
                                    linkViewModelTemp = new NeedleActionRepositoryLinkViewModel(folder, repositoryLink, repositoryViewModel);
                                }

                                if (realAction is IModuleRepositoryViewModel moduleRepositoryViewModel)
                                {
                                    linkViewModelTemp = new ModuleRepositoryLinkViewModel(folder, repositoryLink, moduleRepositoryViewModel);
                                }

                                if (realAction is IPatternElementRepositoryViewModel patternElementRepositoryViewModel)
                                {
                                    linkViewModelTemp = new PatternElementRepositoryLinkViewModel(folder, repositoryLink, patternElementRepositoryViewModel);
                                }

                                if (realAction is IColorArrangementRepositoryViewModel colorArrangementRepositoryViewModel)
                                {
                                    linkViewModelTemp = new ColorArrangementRepositoryLinkViewModel(folder, repositoryLink, colorArrangementRepositoryViewModel);
                                }

                                if (realAction is IModuleArrangementRepositoryViewModel knittingArrangementRepositoryViewModel)
                                {
                                    linkViewModelTemp = new ModuleArrangementRepositoryLinkViewModel(folder, repositoryLink, knittingArrangementRepositoryViewModel);
                                }
                                
                                if (linkViewModelTemp != null)
                                {
                                    AddElement(linkViewModelTemp);
                                    folder.AddElement(linkViewModelTemp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the provider, builds the local depot folder tree, resolves folder links from
        /// each top-level directory, then loads the elements and finally the element links; each
        /// step reads what the one before created.
        /// </summary>
        private void LoadRepository()
        {
            RepositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

            LoadRepositorySubFolders(RepositoryProvider.LocalDepotRoot);

            foreach (IRepositoryDirectory localFolder in RepositoryProvider.LocalDepotRoot.Directories)
            {
                LoadRepositorySubFolders(localFolder);
            }

            // Folder links are resolved only after the folder view models exist, so a link can
            // point to a folder that appears later in the directory walk.
            foreach (IRepositoryDirectory localFolder in RepositoryProvider.LocalDepotRoot.Directories)
            {
                LoadRepositorySubFolderLinks(localFolder);
            }

            // Elements must exist before LoadRepositoryLinks, which looks up each link's target
            // among them.
            LoadRepositoryElements();
            LoadRepositoryLinks();
        }

        /// <summary>
        /// Loads the share root's folder tree and its elements only when the provider has a share
        /// root. For the share root, only folders and elements are loaded here.
        /// </summary>
        private void LoadTeamRepository()
        {
            if (RepositoryProvider.ShareRootDirectory != null)
            {
                LoadRepositorySubFolders(RepositoryProvider.ShareRootDirectory);

                foreach (IRepositoryDirectory localFolder in RepositoryProvider.ShareRootDirectory.Directories)
                {
                    LoadRepositorySubFolders(localFolder);
                }

                LoadTeamDepotRepositoryElements();
            }
        }

        /// <summary>
        /// Mirrors the project's pattern element collection into the local pattern element folder.
        /// On Add, each item's parent folder is set and the item is added to that folder and to the
        /// flat list. On Remove, the same instance is looked up in elements and taken out of the
        /// folder and the flat list, where RemoveElement also cleans it up. Other actions, such as
        /// Replace or Reset, are ignored, and OfType filters out items of other types.
        /// </summary>
        private void OnLocalPatternElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (PatternElementLocalViewModel? knittingElementDataViewModel in e.NewItems.OfType<PatternElementLocalViewModel>())
                        {
                            knittingElementDataViewModel.ParentFolder = knittingActionLocalFolderPatternElementViewModel;
                            knittingActionLocalFolderPatternElementViewModel.AddElement(knittingElementDataViewModel);
                            AddElement(knittingElementDataViewModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (PatternElementLocalViewModel? knittingElementDataViewModel in e.OldItems.OfType<PatternElementLocalViewModel>())
                        {
                            // The match is by reference, so only the instance that was mirrored is
                            // removed; an item that was never mirrored is skipped.
                            var itemToRemove = elements.OfType<PatternElementLocalViewModel>().FirstOrDefault(itm => itm == knittingElementDataViewModel);
                            if (itemToRemove != null)
                            {
                                knittingActionLocalFolderPatternElementViewModel.RemoveElement(itemToRemove);
                                RemoveElement(itemToRemove);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same mirroring as for pattern elements, into the local colour arrangement folder; Remove
        /// also cleans the item up through RemoveElement.
        /// </summary>
        private void OnLocalColorArrangeElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ColorArrangementLocalViewModel? colorArrangeElementDataViewModel in e.NewItems.OfType<ColorArrangementLocalViewModel>())
                        {
                            colorArrangeElementDataViewModel.ParentFolder = knittingActionLocalFolderColorArrangementViewModel;
                            knittingActionLocalFolderColorArrangementViewModel.AddElement(colorArrangeElementDataViewModel);
                            AddElement(colorArrangeElementDataViewModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ColorArrangementLocalViewModel? colorArrangeElementDataViewModel in e.OldItems.OfType<ColorArrangementLocalViewModel>())
                        {
                            var itemToRemove = elements.OfType<ColorArrangementLocalViewModel>().FirstOrDefault(itm => itm == colorArrangeElementDataViewModel);
                            if (itemToRemove != null)
                            {
                                knittingActionLocalFolderColorArrangementViewModel.RemoveElement(itemToRemove);
                                RemoveElement(itemToRemove);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same mirroring, into the local module arrangement folder, with the same handling of Add,
        /// Remove and ignored actions.
        /// </summary>
        private void OnLocalKnittingArrangeElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ModuleArrangementLocalViewModel? knittingArrangeElementDataViewModel in e.NewItems.OfType<ModuleArrangementLocalViewModel>())
                        {
                            knittingArrangeElementDataViewModel.ParentFolder = knittingActionLocalFolderModuleArrangementViewModel;
                            knittingActionLocalFolderModuleArrangementViewModel.AddElement(knittingArrangeElementDataViewModel);
                            AddElement(knittingArrangeElementDataViewModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ModuleArrangementLocalViewModel? knittingArrangeElementDataViewModel in e.OldItems.OfType<ModuleArrangementLocalViewModel>())
                        {
                            var itemToRemove = elements.OfType<ModuleArrangementLocalViewModel>().FirstOrDefault(itm => itm == knittingArrangeElementDataViewModel);
                            if (itemToRemove != null)
                            {
                                knittingActionLocalFolderModuleArrangementViewModel.RemoveElement(itemToRemove);
                                RemoveElement(itemToRemove);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Files modules by their ModuleType. Each added module goes into the matching module-type
        /// folder, into the flat list and into the shared module folder. A module whose type has no
        /// folder, such as Undefined, is added nowhere. On removal the module is taken out of every
        /// module-type folder, so it does not matter which one currently holds it, then out of the
        /// flat list and the module folder.
        /// </summary>
        private void OnLocalKnittingElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Socks: other version */)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ModuleLocalViewModel? knittingElementDataViewModel in e.NewItems.OfType<ModuleLocalViewModel>())
                        {
                            var moduleTypeFolderToAdd = folders.OfType<KnittingActionLocalFolderModuleTypeViewModel>().FirstOrDefault(itm => itm.ModuleType == knittingElementDataViewModel.ModuleType);
                            if (moduleTypeFolderToAdd != null)
                            {
                                knittingElementDataViewModel.ParentFolder = moduleTypeFolderToAdd;
                                moduleTypeFolderToAdd.AddElement(knittingElementDataViewModel);
                                AddElement(knittingElementDataViewModel);
                                // A module is thus held by two folders, its type folder and the
                                // shared module folder, but appears only once in the flat list.
                                knittingActionLocalFolderModuleViewModel.AddElement(knittingElementDataViewModel);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ModuleLocalViewModel? knittingElementDataViewModel in e.OldItems.OfType<ModuleLocalViewModel>())
                        {
                            var itemToRemove = elements.OfType<ModuleLocalViewModel>().FirstOrDefault(itm => itm == knittingElementDataViewModel);
                            if (itemToRemove != null)
                            {
                                // Removing from every module-type folder also covers a module that
                                // UpdateKnittingElementType moved after it was added.
                                folders.OfType<KnittingActionLocalFolderModuleTypeViewModel>().ForEach(itm => itm.RemoveElement(itemToRemove));
                                RemoveElement(itemToRemove);
                                knittingActionLocalFolderModuleViewModel.RemoveElement(itemToRemove);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the item under the elements lock and then cleans it up, so a removed element
        /// must not be used again. The cast requires every element to implement ICleanup; an
        /// element that does not causes an InvalidCastException.
        /// </summary>
        private void RemoveElement(IKnittingActionViewModelBase oldItem)
        {
            lock (elementsLockObject)
            {
                elements.RemoveSyncToUiThread(oldItem);
                ((ICleanup)oldItem).Cleanup();
            }
        }

        /// <summary>
        /// Unlike RemoveElement, this does not clean the folder up; the callers call Cleanup
        /// themselves after detaching it from its parent.
        /// </summary>
        private void RemoveFolder(IKnittingActionFolderViewModel oldItem)
        {
            lock (foldersLockObject)
            {
                folders.RemoveSyncToUiThread(oldItem);
            }
        }

        /// <summary>
        /// Reloads the view model of a changed repository item, which is looked up again in the
        /// provider by Id. A null result or an unhandled type matches no case and changes nothing.
        /// For element types, the type-specific reload runs first; then every link whose RealAction
        /// is that element is handed it through ReplaceRealElement. Separately, a link folder with
        /// the same Id is reloaded, which covers folder links.
        /// </summary>
        private void HandleRepositoryChangeMessage(
            (Guid ItemIdm, Guid ParentDirectoryId, Guid OldParentDirectoryId, Guid KnittingActionFolderViewModelId) repositoryIds)
        {
            var repositoryItem = RepositoryProvider.GetItem(repositoryIds.ItemIdm);
            switch (repositoryItem?.RepositoryItemType)
            {
                case RepositoryItemType.Directory:
                    // Only the folder with this Id reloads itself; its parent and its subfolders
                    // are not touched here.
                    Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm)?.ReloadRepositoryItem();
                    break;

                case RepositoryItemType.Link:
                case RepositoryItemType.KnittingElement:
                case RepositoryItemType.ColorArrangement:
                case RepositoryItemType.ModuleArrangement:
                case RepositoryItemType.PatternElement:
                case RepositoryItemType.NeedleAction:
                    var element = Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                    if (element != null)
                    {
                        switch (element)
                        {
                            case NeedleActionRepositoryViewModel needActionViewModel:
                                needActionViewModel.ReloadRepositoryItem(this);
                                break;

                            case ModuleRepositoryViewModel moduleViewModel:
                                moduleViewModel.ReloadRepositoryItem(this);
                                break;

                            case ColorArrangementRepositoryViewModel colorArrangementViewModel:
                                colorArrangementViewModel.ReloadRepositoryItem(this);
                                break;

                            case ModuleArrangementRepositoryViewModel moduleViewModel:
                                moduleViewModel.ReloadRepositoryItem(this);
                                break;

                            case PatternElementRepositoryViewModel patternViewModel:
                                patternViewModel.ReloadRepositoryItem(this);
                                break;

                            case KnittingActionRepositoryLinkViewModel linkViewModel:
                                linkViewModel.ReloadRepositoryItem(this);
                                break;
                        }

                        // Links are matched by reference to the element instance, and this runs
                        // after the reload, so each link receives the refreshed element.
                        foreach (var linkViewModel in Elements.OfType<KnittingActionRepositoryLinkViewModel>().Where(itm => itm.RealAction == element))
                        {
                            linkViewModel.ReplaceRealElement(element);
                        }
                    }

                    Folders.OfType<KnittingActionRepositoryLinkFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm)
                        ?.ReloadRepositoryItem();

                    break;
            }
        }

        /// <summary>
        /// Moves a view model to the folder of the item's current repository directory. The folder
        /// it leaves is the one whose Id equals OldParentDirectoryId; the folder it joins is found
        /// from repositoryItem.Directory after the item is fetched again from the provider. If the
        /// item or either folder cannot be found, nothing happens.
        /// </summary>
        private void HandleRepositoryMoveMessage(
            (Guid ItemIdm, Guid ParentDirectoryId, Guid OldParentDirectoryId, Guid KnittingActionFolderViewModelId) repositoryIds)
        {
            // repositoryIds[0] = geaenderter Repositorydirektoryeintrag
            // repositoryIds[1] = aktuelles RepositoryDirectory (Ziel)
            // repositoryIds[2] = urspruengliches RepositoryDirectory (Start)
            // repositoryIds[3] = IKnittingActionFolderViewModel

            var targetRepositoryDirectoryFolderViewModel = Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.OldParentDirectoryId);

            var repositoryItem = RepositoryProvider.GetItem(repositoryIds.ItemIdm);
            if (targetRepositoryDirectoryFolderViewModel == null || repositoryItem == null)
            {
                return;
            }

            // The destination is taken from the item's current Directory, not from the
            // ParentDirectoryId in the message.
            var startRepositoryDirectoryFolderViewModel = Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryItem.Directory.ItemId);
            if (startRepositoryDirectoryFolderViewModel == null)
            {
                return;
            }

            switch (repositoryItem.RepositoryItemType)
            {
                // The moved folder is reloaded, detached from the folder matched by
                // OldParentDirectoryId and attached to the folder of its current directory; then
                // the view model of its directory's parent is reloaded as well.
                case RepositoryItemType.Directory:
                    var movedFolder = Folders.OfType<KnittingActionRepositoryFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                    if (movedFolder != null)
                    {
                        /*IRepositoryDirectory richtiges modell existiert bereits (übergeben wird nur der Pfad*/
                        movedFolder.ReloadRepositoryItem();
                        targetRepositoryDirectoryFolderViewModel.RemoveSubFolder(movedFolder);
                        startRepositoryDirectoryFolderViewModel.AddSubFolder(movedFolder);
                        Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == movedFolder.RepositoryDirectory.Directory.ItemId)?
                            .ReloadRepositoryItem();
                    }
                    break;

                // An element link is searched among Elements first; if none matches, the Id is
                // treated as a folder link and searched among the link folders.
                case RepositoryItemType.Link:
                    var realRepositoryLink = Elements.OfType<KnittingActionRepositoryLinkViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                    if (realRepositoryLink != null)
                    {
                        realRepositoryLink.ReloadRepositoryItem(this);
                        targetRepositoryDirectoryFolderViewModel.RemoveElement(realRepositoryLink);
                        startRepositoryDirectoryFolderViewModel.AddElement(realRepositoryLink);
                        realRepositoryLink.ParentFolder = startRepositoryDirectoryFolderViewModel;
                        startRepositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                    }
                    else
                    {
                        var movedFolderLink = Folders.OfType<KnittingActionRepositoryLinkFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                        if (movedFolderLink != null)
                        {
                            movedFolderLink.ReloadRepositoryItem();
                            targetRepositoryDirectoryFolderViewModel.RemoveSubFolder(movedFolderLink);
                            startRepositoryDirectoryFolderViewModel.AddSubFolder(movedFolderLink);
                            startRepositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                        }
                    }
                    break;

                case RepositoryItemType.KnittingElement:
                case RepositoryItemType.ModuleArrangement:
                case RepositoryItemType.NeedleAction:
                case RepositoryItemType.PatternElement:
                case RepositoryItemType.ColorArrangement:
                    // The as cast gives null for an element not derived from
                    // KnittingActionViewModelBase, and such an element is neither reloaded nor
                    // moved.
                    var realRepositoryElement = Elements.OfType<IKnittingActionRepositoryViewModelBase>()
                        .FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm) as KnittingActionViewModelBase;
                    if (realRepositoryElement != null)
                    {
                        // The reload is chosen by KnittingActionKind and confirmed by a type
                        // check. If the kind does not match the runtime type, the reload is
                        // skipped but the move below still happens.
                        switch (realRepositoryElement.KnittingActionKind)
                        {
                            case KnittingActionKind.RepositoryNeedleAction:
                                if (realRepositoryElement is NeedleActionRepositoryViewModel needleActionRepositoryViewModel)
                                {
                                    needleActionRepositoryViewModel.ReloadRepositoryItem(this);
                                }
                                break;

                            case KnittingActionKind.RepositoryLink:
                                if (realRepositoryElement is KnittingActionRepositoryLinkViewModel knittingActionRepositoryLinkViewModel)
                                {
                                    knittingActionRepositoryLinkViewModel.ReloadRepositoryItem(this);
                                }
                                break;

                            case KnittingActionKind.RepositoryKnittingElement:
                                if (realRepositoryElement is ModuleRepositoryViewModel moduleRepositoryViewModel)
                                {
                                    moduleRepositoryViewModel.ReloadRepositoryItem(this);
                                }
                                break;

                            case KnittingActionKind.RepositoryPatternElement:
                                if (realRepositoryElement is PatternElementRepositoryViewModel patternElementRepositoryViewModel)
                                {
                                    patternElementRepositoryViewModel.ReloadRepositoryItem(this);
                                }
                                break;

                            case KnittingActionKind.RepositoryColorArrangement:
                                if (realRepositoryElement is ColorArrangementRepositoryViewModel colorArrangementRepositoryViewModel)
                                {
                                    colorArrangementRepositoryViewModel.ReloadRepositoryItem(this);
                                }
                                break;
                            case KnittingActionKind.RepositoryKnittingArrangeElement:
                                if (realRepositoryElement is ModuleArrangementRepositoryViewModel moduleArrangementRepositoryViewModel)
                                {
                                    moduleArrangementRepositoryViewModel.ReloadRepositoryItem(this);
                                }
                                break;
                        }
                        // Same order as for links: leave the old folder, join the new one, update
                        // ParentFolder, then reload the new folder.
                        targetRepositoryDirectoryFolderViewModel.RemoveElement(realRepositoryElement);
                        startRepositoryDirectoryFolderViewModel.AddElement(realRepositoryElement);
                        realRepositoryElement.ParentFolder = startRepositoryDirectoryFolderViewModel;
                        startRepositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the view model for a deleted repository item from the flat list and from the
        /// folder whose Id equals OldParentDirectoryId. If that folder is unknown, nothing is
        /// removed and IsFromDb is left as it is. The item type comes from the message rather than
        /// from the provider.
        /// </summary>
        private void HandleRepositoryRemoveMessage(RepositoryItemBaseDataChangedMessage message)
        {
            (Guid ItemIdm, Guid ParentDirectoryId, Guid OldParentDirectoryId, Guid KnittingActionFolderViewModelId) repositoryIds = message.RepositoryIds;
            var repositoryDirectoryFolderViewModel = Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.OldParentDirectoryId);
            if (repositoryDirectoryFolderViewModel == null)
            {
                return;
            }

            switch (message.RepositoryItemType)
            {
                case RepositoryItemType.Directory:
                    // The folder is taken out of the flat list and its parent before Cleanup, so
                    // no later lookup in Folders returns the cleaned-up folder.
                    var itemModel = Folders.OfType<KnittingActionFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                    if (itemModel != null)
                    {
                        RemoveFolder(itemModel);
                        repositoryDirectoryFolderViewModel.RemoveSubFolder(itemModel);
                        repositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                        itemModel.Cleanup();
                    }
                    break;

                // Element links are looked up first. Otherwise the Id belongs to a folder link,
                // whose entry under the parent is matched by KnittingActionFolderViewModelId while
                // its flat-list entry is matched by ItemIdm.
                case RepositoryItemType.Link
                    :
                    var itemLinkAction = Elements.OfType<KnittingActionRepositoryLinkViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                    if (itemLinkAction != null)
                    {
                        RemoveElement(itemLinkAction);
                        repositoryDirectoryFolderViewModel.RemoveElement(itemLinkAction);
                        repositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                        itemLinkAction.Cleanup();
                    }
                    else
                    {
                        var deletedFolderLinkFolder = repositoryDirectoryFolderViewModel.SubFolders.FirstOrDefault(knittingActionFolderViewModel => knittingActionFolderViewModel.Id == repositoryIds.KnittingActionFolderViewModelId);
                        repositoryDirectoryFolderViewModel.RemoveSubFolder(deletedFolderLinkFolder);
                        repositoryDirectoryFolderViewModel.ReloadRepositoryItem();

                        var deletedFolderLink = Folders.OfType<KnittingActionRepositoryLinkFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm);
                        if (deletedFolderLink != null)
                        {
                            RemoveFolder(deletedFolderLink);
                            deletedFolderLink.Cleanup();
                        }
                    }
                    break;

                case RepositoryItemType.KnittingElement:
                case RepositoryItemType.ModuleArrangement:
                case RepositoryItemType.NeedleAction:
                case RepositoryItemType.PatternElement:
                case RepositoryItemType.ColorArrangement:
                    // RemoveElement already cleans the view model up, so only the folder entry and
                    // the folder reload remain.
                    var itemElement = Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(itm => itm.Id == repositoryIds.ItemIdm) as KnittingActionViewModelBase;
                    if (itemElement != null)
                    {
                        RemoveElement(itemElement);
                        repositoryDirectoryFolderViewModel.RemoveElement(itemElement);
                        repositoryDirectoryFolderViewModel.ReloadRepositoryItem();
                        // nicht in wirklichkeit löschen da in den Projekten noch davon ausgegangen wird dass die drinnen sind
                        // dann im Loader überlegen ob dann die zu löschende Ke als KeLink geladen werden kann oder ViewModelKE gelöscht wird
                    }
                    break;
            }
            // Runs for every item type and also when no view model was found, so the project's
            // copy is unmarked even if the tree never showed the item.
            UpdateIsFormDb(message.RepositoryItemType, repositoryIds.ItemIdm, false);
        }

        /// <summary>
        /// Creates view models for a repository item just added under ParentDirectoryId. The parent
        /// must be a loaded KnittingActionRepositoryFolderViewModel whose directory already lists
        /// the new item among its Items; otherwise the message is ignored. Each new view model goes
        /// into the flat list and the parent folder; then the parent is reloaded and the project's
        /// copy of the item is marked as coming from the database.
        /// </summary>
        private void HandleRepositoryAddMessage((Guid ItemIdm, Guid ParentDirectoryId, Guid OldParentDirectoryId, Guid KnittingActionFolderViewModelId) repositoryIds)
        {
            // Ziel-Ordner
            var repositoryDirectoryFolderViewModel = Folders.OfType<KnittingActionRepositoryFolderViewModel>().FirstOrDefault(itm => itm.Id == repositoryIds.ParentDirectoryId);
            // The null-conditional turns a missing parent folder into a null element, so the
            // single check below covers both a parent without a view model and an item that the
            // parent's directory does not list.
            IRepositoryItemBase? repositoryElement = repositoryDirectoryFolderViewModel?.RepositoryDirectory.Items.FirstOrDefault(repositoryItemBase => repositoryItemBase.ItemId == repositoryIds.ItemIdm);
            if (repositoryElement == null)
            {
                return;
            }

            switch (repositoryElement.RepositoryItemType)
            {
                case RepositoryItemType.Directory:
                    if (repositoryElement is IRepositoryDirectory repositoryDirectory)
                    {
                        var newFolder = new KnittingActionRepositoryFolderViewModel(this, repositoryDirectory);
                        AddFolder(newFolder);

                        // A new directory is attached to its parent here only when the parent is
                        // the share root or the root; under any other parent it is only added to
                        // the flat list.
                        if (repositoryIds.ParentDirectoryId == ConstantId.ShareRootId || repositoryIds.ParentDirectoryId == ConstantId.RootId)
                        {
                            repositoryDirectoryFolderViewModel.AddSubFolder(newFolder);
                        }
                        // Child directories are loaded through LoadRepositorySubFolders, which
                        // applies its filters from the next level down; this level checks only the
                        // item type.
                        foreach (IRepositoryDirectory localFolder in repositoryDirectory.Directories)
                        {
                            if (localFolder.RepositoryItemType == RepositoryItemType.Directory)
                            {
                                newFolder.AddSubFolder(LoadRepositorySubFolders(localFolder));
                            }
                        }
                    }
                    break;

                case RepositoryItemType.KnittingElement:
                    if (repositoryElement is IRepositoryModule repositoryModule)
                    {
                        var viewModel = new ModuleRepositoryViewModel(repositoryDirectoryFolderViewModel, repositoryModule);
                        AddElement(viewModel);
                        repositoryDirectoryFolderViewModel.AddElement(viewModel);
                    }
                    break;

                case RepositoryItemType.PatternElement:
                    if (repositoryElement is IRepositoryPatternElement repositoryPatternElement)
                    {
                        var viewModel = new PatternElementRepositoryViewModel(repositoryDirectoryFolderViewModel, repositoryPatternElement);
                        AddElement(viewModel);
                        repositoryDirectoryFolderViewModel.AddElement(viewModel);
                    }
                    break;

                case RepositoryItemType.ColorArrangement:
                    if (repositoryElement is IRepositoryColorArrangement repositoryColorArrangement)
                    {
                        var viewModel = new ColorArrangementRepositoryViewModel(repositoryDirectoryFolderViewModel, repositoryColorArrangement);
                        AddElement(viewModel);
                        repositoryDirectoryFolderViewModel.AddElement(viewModel);
                    }
                    break;

                case RepositoryItemType.ModuleArrangement:
                    if (repositoryElement is IRepositoryModuleArrangement repositoryKnittingArrangement)
                    {
                        var viewModel = new ModuleArrangementRepositoryViewModel(repositoryDirectoryFolderViewModel, repositoryKnittingArrangement);
                        AddElement(viewModel);
                        repositoryDirectoryFolderViewModel.AddElement(viewModel);
                    }
                    break;

                case RepositoryItemType.NeedleAction:
                    if (repositoryElement is IRepositoryNeedleAction needleAction)
                    {
                        var viewModel = new NeedleActionRepositoryViewModel(repositoryDirectoryFolderViewModel, needleAction);
                        AddElement(viewModel);
                        repositoryDirectoryFolderViewModel.AddElement(viewModel);
                    }
                    break;

                // A non-folder link needs its target element to be loaded already, or no view
                // model is created. A folder link needs its target folder, found by the target
                // directory's ItemId.
                case RepositoryItemType.Link:
                    if (repositoryElement is IRepositoryLink repositoryLink)
                    {
                        if (!repositoryLink.IsFolderLink)
                        {
                            var realAction = Elements.OfType<IKnittingActionRepositoryViewModelBase>().FirstOrDefault(itm => itm.Id == repositoryLink.TargetId);

                            if (realAction != null)
                            {
                                KnittingActionRepositoryLinkViewModel? newLink = null;

                                // Unlike LoadRepositoryLinks, this switch stops at the first
                                // matching interface.
                                switch (realAction)
                                {
                                    case INeedleActionRepositoryViewModel repositoryViewModel:
                                        newLink = new NeedleActionRepositoryLinkViewModel(repositoryDirectoryFolderViewModel, repositoryLink, repositoryViewModel);
                                        break;
                                    case IModuleRepositoryViewModel moduleRepositoryViewModel:
                                        newLink = new ModuleRepositoryLinkViewModel(repositoryDirectoryFolderViewModel, repositoryLink, moduleRepositoryViewModel);
                                        break;
                                    case IPatternElementRepositoryViewModel patternElementRepositoryViewModel:
                                        newLink = new PatternElementRepositoryLinkViewModel(repositoryDirectoryFolderViewModel, repositoryLink,
                                            patternElementRepositoryViewModel);
                                        break;
                                    case IColorArrangementRepositoryViewModel colorArrangementRepositoryViewModel:
                                        newLink = new ColorArrangementRepositoryLinkViewModel(repositoryDirectoryFolderViewModel, repositoryLink,
                                            colorArrangementRepositoryViewModel);
                                        break;
                                    case IModuleArrangementRepositoryViewModel knittingArrangementRepositoryViewModel:
                                        newLink = new ModuleArrangementRepositoryLinkViewModel(repositoryDirectoryFolderViewModel,
                                            repositoryLink, knittingArrangementRepositoryViewModel);
                                        break;
                                }
                                
                                if (newLink != null)
                                {
                                    AddElement(newLink);
                                    repositoryDirectoryFolderViewModel.AddElement(newLink);
                                }
                            }
                        }
                        else
                        {
                            var parentFolder = Folders.OfType<KnittingActionRepositoryFolderViewModel>().FirstOrDefault(itm => itm.RepositoryDirectory.ItemId == repositoryLink.TargetId);
                            if (parentFolder != null)
                            {
                                var viewModel = new KnittingActionRepositoryLinkFolderViewModel(this, parentFolder, repositoryLink);
                                AddFolder(viewModel);
                                repositoryDirectoryFolderViewModel.AddSubFolder(viewModel);
                            }
                        }
                    }
                    break;
            }

            // Reached after every case, including items that created nothing. The parent is not
            // null here, because a null parent makes repositoryElement null above, which returns
            // early.
            repositoryDirectoryFolderViewModel.ReloadRepositoryItem();
            // The Id comes from the repository element itself, which equals ItemIdm from the
            // message since it was matched on that value.
            UpdateIsFormDb(repositoryElement.RepositoryItemType, repositoryElement.ItemId, true);
        }

        #region Weak Events

        /// <summary>
        /// Backing store for KnittingElementTypeChanged; Cleanup clears its subscribers.
        /// </summary>
        [SuppressMessage("Usage", "CA2213", Justification = "The object is cleaned up by the component container.")]
        private readonly UiWeakEvent knittingElementTypeChangedWeakEvent = new UiWeakEvent("KnittingElementViewModel ItemChanged");

        /// <summary>
        /// Backing store for KnittingActionItemViewModelChanged, fired through
        /// OnKnittingActionItemViewModelChanged.
        /// </summary>
        [SuppressMessage("Usage", "CA2213", Justification = "The object is cleaned up by the component container.")]
        private readonly UiWeakEvent knittingActionItemViewModelWeakEvent = new UiWeakEvent("KnittingAction ItemChanged");

        /// <summary>
        /// Backing store for KnittingActionFolderViewModelChanged, fired through
        /// OnKnittingActionFolderViewModelChanged.
        /// </summary>
        [SuppressMessage("Usage", "CA2213", Justification = "The object is cleaned up by the component container.")]
        private readonly UiWeakEvent knittingActionFolderViewModelWeakEvent = new UiWeakEvent("KnittingFolder Changed");

        #endregion Weak Events

        #region Methods

        /// <summary>
        /// Rebuilds the share part of the tree when the team depot path changes. With a non-empty
        /// path, every element whose parent folder is a team depot folder is removed and cleaned
        /// up, then all team depot folders are dropped and LoadTeamRepository reloads them from the
        /// provider. With an empty path, only the folders are dropped. In both cases the breadcrumb
        /// is rebuilt.
        /// </summary>
        private void TeamDepotNetworkPathChanged(InterProcessDataKey key)
        {
            if (!String.IsNullOrEmpty(InterProcessData.GetTeamDepotNetworkPath()))
            {
                // Neuladen des Teamdepotgedöns, nach dem Pfadänderungen
                foreach (var teamDepotElement in elements.OfType<KnittingActionViewModelBase>().Where(x => x.ParentFolder?.IsTeamDepotFolder == true).ToList())
                {
                    // The ToList snapshot is needed because RemoveElement changes elements, which
                    // would otherwise still be under enumeration by the query.
                    RemoveElement(teamDepotElement);
                }
                folders.RemoveAll(x => x.IsTeamDepotFolder == true);
                // The reload reads ShareRootDirectory again, so if no share root is available for
                // the new path, no team folders come back.
                LoadTeamRepository();
            }
            else
            {
                folders.RemoveAll(x => x.IsTeamDepotFolder == true);
            }
            // Sobald die Datenbank nach der Suche aufgebaut wurde, muss auch der Pfad neu generiert werden.
            GenerateXmlForBreadcrumb(true);
        }

        #endregion Methods
    }
}
