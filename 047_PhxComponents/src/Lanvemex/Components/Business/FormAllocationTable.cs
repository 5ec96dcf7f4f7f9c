using JetBrains.Annotations;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
#nullable enable
namespace Phx.Components.Business;
/// <summary>
/// FormAllocationTable
/// </summary>
internal class FormAllocationTable
{
 #region private Fields

 /// <summary>
 /// PatternProject
 /// </summary>
 private readonly IPatternProjectData patternProject;

 /// <summary>
 /// IsTechnic1x1
 /// </summary>
 private readonly bool is1x1Technic;

 /// <summary>
 /// NeedleActions
 /// </summary>
 private readonly Dictionary<Guid, FormNeedleAction> needleActions = [];

 /// <summary>
 /// Modules
 /// </summary>
 private readonly Dictionary<Guid, FormModule> modules = [];

 /// <summary>
 /// PatternElements
 /// </summary>
 private readonly Dictionary<Guid, FormPatternElement> patternElements = [];

 /// <summary>
 /// DatabaseLinks
 /// </summary>
 private readonly Dictionary<Guid, Guid> dbLinks = [];

 /// <summary>
 /// RepositoryProvider
 /// </summary>
 private readonly IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

 #endregion

 /// <summary>Initializes a new instance of the <see cref="FormAllocationTable" /> class.</summary>
 public FormAllocationTable([NotNull] IPatternProjectData patternProject, bool is1x1Technic)
 {
  // Caches needle actions, modules and pattern elements by GUID. Entries found in the project are
  // loaded here; the rest are fetched lazily from the repository on first lookup. dbLinks maps a
  // link GUID to the GUID of its target item.
  this.patternProject = patternProject;
  this.is1x1Technic = is1x1Technic;

  // The same lock object guards later writes to the project collections while tabs are imported
  // from several threads.
  lock (patternElements)
  {
   // Module aus dem Shapeydesign referenzieren
   foreach (IModuleRegionHost module in this.patternProject.ModuleCollection.ModuleRegionHosts)
   {
    // The indexer assignment lets a later host with the same Id overwrite an earlier one instead
    // of throwing.
    modules[module.Id] = new FormModule(module);
   }

   // Gestaltungselemente, die im Musterprojekt enthalten sind, referenzieren
   foreach (IPatternElementData patternElement in this.patternProject.PatternElementCollection.PatternElements)
   {
    patternElements[patternElement.Id] = new FormPatternElement(patternElement);
   }
  }
 }

 #region public Methods

 /// <summary>
 /// An entry with the given GUID exists.
 /// </summary>
 /// <param name="guid">GUID to query.</param>
 /// <returns></returns>
 public bool IsNeedleAction(Guid guid)
 {
  if (!needleActions.ContainsKey(guid))
  {
   // A GUID that is already known as a module cannot be a needle action, so the repository is not
   // asked.
   if (modules.ContainsKey(guid))
   {
    return false;
   }

   if (!RetrieveNeedleAction(guid))
   {
    return false;
   }
  }

  // A needle action that is cached but invalid still returns false.
  return needleActions[guid].IsValid;
 }

 /// <summary>
 /// Gets the needle action by <paramref name="guid"/>
 /// </summary>
 /// <param name="guid">GUID to search.</param>
 /// <returns>
 /// Data record if there is an entry with <paramref name="guid"/>; otherwise, <see langword="null"/>.
 /// </returns>
 [CanBeNull]
 public FormNeedleAction? GetNeedleAction(Guid guid)
 {
  if (!needleActions.ContainsKey(guid))
  {
   if (!RetrieveNeedleAction(guid))
   {
    return null;
   }
  }

  return needleActions[guid];
 }

 /// <summary>
 /// Ein Eintrag der ModuleShowKe(with- oder without RegionKind) vorhanden ist.
 /// </summary>
 /// <param name="keUik">The uik.</param>
 /// <returns></returns>
 public bool IsModule(UnionKeKeyOrId keUik)
 {
  // An Id may be a link; it is replaced by the target GUID that dbLinks recorded on an earlier
  // lookup.
  if (keUik.IsId)
  {
   Guid key = keUik.Id;

   if (dbLinks.TryGetValue(key, out Guid linkKey))
   {
    key = linkKey;
   }

   if (!modules.ContainsKey(key))
   {
    if (needleActions.ContainsKey(key))
    {
     return false;
    }

    // RetrieveModule may store the module under the host's own Id and add a link entry, so the key
    // is resolved again before the final lookup.
    if (!RetrieveModule(key))
    {
     return false;
    }

    if (dbLinks.TryGetValue(key, out Guid value))
    {
     key = value;
    }

    if (!modules.ContainsKey(key))
    {
     return false;
    }
   }

   return modules[key].IsValid;
  }
  if (keUik.IsKey)
  {
   // A lookup by key only searches modules already cached; it never goes to the repository.
   foreach (FormModule module in modules.Values.Where(module => module.IsValid))
   {
    if (!Equals(module.Module?.Key.Key, keUik.Key.Key)) continue;

    return module.IsValid;
   }

   return false;
  }

  return false;
 }

 /// <summary>
 /// Gets the module by <paramref name="keyOrId"/>
 /// </summary>
 /// <param name="keyOrId">Id or Key to search.</param>
 /// <returns>
 /// Data record with <paramref name="keyOrId"/> if it exists, otherwise, <see langword="null"/>.
 /// </returns>
 [CanBeNull]
 public FormModule? GetModule(UnionKeKeyOrId keyOrId)
 {
  if (keyOrId.IsId)
  {
   Guid key = keyOrId.Id;

   if (dbLinks.TryGetValue(key, out Guid linkKey))
   {
    key = linkKey;
   }

   if (!modules.ContainsKey(key))
   {
    if (!RetrieveModule(key))
    {
     return null;
    }

    if (dbLinks.TryGetValue(key, out Guid linkKey2))
    {
     key = linkKey2;
    }
   }

   // GetValueOrDefault covers the case where the retrieved module was cached under an Id that
   // differs from the resolved key, returning null instead of throwing.
   return modules.GetValueOrDefault(key);
  }
  if (keyOrId.IsKey)
  {
   foreach (FormModule module in modules.Values.Where(module => module.IsValid))
   {
    if (!Equals(module.Module?.Key.Key, keyOrId.Key.Key))
    {
     continue;
    }

    return module;
   }
  }

  return null;
 }

 /// <summary>
 /// Gets the pattern element by <paramref name="keyOrId"/>
 /// </summary>
 /// <param name="keyOrId">Id or Key to search.</param>
 /// <returns>
 /// Data record with <paramref name="keyOrId"/> if it exists, otherwise, <see langword="null"/>.
 /// </returns>
 [CanBeNull]
 public FormPatternElement? GetPatternElement(UnionKeyOrId keyOrId)
 {
  if (keyOrId.IsId)
  {
   Guid key = keyOrId.Id;

   if (dbLinks.TryGetValue(key, out Guid linkKey))
   {
    key = linkKey;
   }

   if (!patternElements.ContainsKey(key))
   {
    if (!RetrievePatternElement(key))
    {
     return null;
    }

    if (dbLinks.TryGetValue(key, out Guid linkKey2))
    {
     key = linkKey2;
    }
   }

   return patternElements.GetValueOrDefault(key);
  }
  if (keyOrId.IsKey)
  {
   lock (patternElements)
   {
    foreach (FormPatternElement element in patternElements.Values)
    {
     // A first pass over cached elements; on a miss the project collection is searched by key.
     if (element.PatternElement != null && element.PatternElement.Key.Key == keyOrId.Key.Key)
     {
      return element;
     }
    }
   }

   IPatternElementData? patternElement = patternProject.PatternElementCollection.GetPatternElement(keyOrId.Key);
   if (patternElement != null)
   {
    lock (patternElements)
    {
     // A clone of the project element is cached under the original Id and then added to the
     // project collection again.
     patternElements[patternElement.Id] = new FormPatternElement(patternElement.PhxClone());
     if (patternElements[patternElement.Id].PatternElement != null)
     {
      lock (patternElements) // Prevent dirty writes when importing tabs in multiple threads
      {
       patternProject.PatternElementCollection.AddPatternElement(
        patternElements[patternElement.Id].PatternElement!);
      }
     }
     return patternElements[patternElement.Id];
    }
   }
  }

  return null;
 }

 #endregion

 #region private Methods

 /// <summary>
 /// RetrieveNeedleAction
 /// </summary>
 /// <param name="guid"></param>
 /// <returns></returns>
 private bool RetrieveNeedleAction(Guid guid)
 {
  if (needleActions.ContainsKey(guid))
  {
   return true;
  }

  IRepositoryItemBase? repositoryItem = repositoryProvider.GetItem(guid);
  if (repositoryItem == null)
  {
   return false;
  }

  // Only a needle action, or a link pointing straight at one, is accepted; a link that targets
  // another link is rejected.
  if (repositoryItem.RepositoryItemType != RepositoryItemType.NeedleAction &&
      repositoryItem.RepositoryItemType != RepositoryItemType.Link)
  {
   return false;
  }

  if (repositoryItem.RepositoryItemType == RepositoryItemType.Link)
  {
   if (repositoryItem is not IRepositoryLink repositoryLink)
   {
    return false;
   }

   repositoryItem = repositoryLink.TargetItem;
   if (repositoryItem == null)
   {
    return false;
   }

   if (repositoryItem.RepositoryItemType != RepositoryItemType.NeedleAction)
   {
    return false;
   }
  }

  IRepositoryNeedleAction repositoryNeedleAction = (IRepositoryNeedleAction)repositoryItem;

  // The entry is stored under the requested GUID, even when that GUID belongs to a link.
  needleActions.Add(guid,
   new FormNeedleAction(guid, repositoryNeedleAction.FrontNeedleAction, repositoryNeedleAction.RearNeedleAction));

  return true;
 }

 /// <summary>
 /// RetrieveModule
 /// </summary>
 /// <param name="guid"></param>
 /// <returns></returns>
 private bool RetrieveModule(Guid guid)
 {
  if (dbLinks.TryGetValue(guid, out Guid linkKey))
  {
   guid = linkKey;
  }

  if (modules.ContainsKey(guid))
  {
   return true;
  }

  if (!GetModuleRegionHostFromRepository(guid, out IModuleRegionHost? host))
  {
   return false;
  }

  // Localizing may yield a host whose module Id differs from the requested GUID, so the requested
  // GUID is linked to that Id and the cache is checked again under it.
  if (host.Module.Id != guid)
  {
   dbLinks[guid] = host.Module.Id;
  }

  guid = host.Module.Id;

  if (modules.ContainsKey(guid))
  {
   return true;
  }

  // 1x1 technology needs the One1Half region; otherwise region 0 is used. A region that is missing
  // is created by mirroring before the module is cached.
  ModuleRegionKind moduleRegionKind = is1x1Technic ? ModuleRegionKind.Region1x1L1Left : 0;

  if (host.GetRegionizedModule(moduleRegionKind) == null)
  {
   DependencyInjectionFactory.GetInstance<IKEMirroring>().MirrorKE(host.Module, moduleRegionKind);
  }

  modules.Add(host.Module.Id, new FormModule(host));

  return true;
 }

 /// <summary>
 /// RetrievePatternElement
 /// </summary>
 /// <param name="guid"></param>
 /// <returns></returns>
 private bool RetrievePatternElement(Guid guid)
 {
  if (dbLinks.TryGetValue(guid, out Guid linkKey))
  {
   guid = linkKey;
  }

  if (patternElements.ContainsKey(guid))
  {
   return true;
  }

  if (!GetPatternElementFromFAT(guid, out IPatternElementData? patternElement))
  {
   return false;
  }

  // As for modules, the requested GUID is linked to the Id of the localized element.
  if (patternElement.Id != guid)
  {
   dbLinks[guid] = patternElement.Id;
  }

  guid = patternElement.Id;

  if (patternElements.ContainsKey(guid))
  {
   return true;
  }

  patternElements.Add(patternElement.Id, new FormPatternElement(patternElement));

  return true;
 }

 /// <summary>
 /// GetPatternElementFromFAT
 /// </summary>
 /// <param name="guid"></param>
 /// <param name="patternElementData"></param>
 /// <returns></returns>
 private bool GetPatternElementFromFAT(Guid guid, out IPatternElementData? patternElementData)
 {
  IRepositoryItemBase? repositoryItem = repositoryProvider.GetItem(guid);
  if (repositoryItem == null)
  {
   patternElementData = null;
   return false;
  }

  if (repositoryItem.RepositoryItemType == RepositoryItemType.Link)
  {
   if (repositoryItem is not IRepositoryLink repositoryLink)
   {
    patternElementData = null;
    return false;
   }

   repositoryItem = repositoryLink.TargetItem;
   if (repositoryItem == null)
   {
    patternElementData = null;
    return false;
   }

   if (repositoryItem.RepositoryItemType == RepositoryItemType.PatternElement)
   {
    // The link target is recorded only when it is a pattern element; other targets fail in the
    // type check below.
    dbLinks[guid] = repositoryItem.ItemId;
   }
  }

  if (repositoryItem.RepositoryItemType != RepositoryItemType.PatternElement)
  {
   patternElementData = null;
   return false;
  }

  IPatternElementData patternElement = ((IRepositoryPatternElement)repositoryItem).PatternElementData;
  if (patternElement == null)
  {
   // A placeholder with an empty GUID is cached so that later lookups find an invalid entry and do
   // not query the repository again.
   patternElements.Add(guid, new());
   patternElementData = null;
   return false;
  }

  if (patternProject != null)
  {
   lock (patternElements) //Verhindert Dirty-Writes beim Importieren von Registerkarten in mehreren Threads
   {
    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(
     patternElement,
     patternProject.PatternElementCollection, out patternElement, true);

    // The element localized into the project is looked up again by key, so the cached data is the
    // instance the project holds.
    patternElementData = patternProject.PatternElementCollection.GetPatternElement(patternElement.Key);
   }
  }
  else
  {
   patternElementData = patternElement;
   // Without a project, keys are numbered from the module count plus one, so two elements added
   // while the count is unchanged get the same key.
   patternElement.Key = new() { Key = (ushort)(modules.Count + 1) };
  }

  return true;
 }

 /// <summary>
 /// GetModuleRegionHostFromRepository
 /// </summary>
 /// <param name="guid"></param>
 /// <param name="host"></param>
 /// <returns></returns>
 private bool GetModuleRegionHostFromRepository(Guid guid, out IModuleRegionHost? host)
 {
  IRepositoryItemBase? repositoryItem = repositoryProvider.GetItem(guid);
  if (repositoryItem == null)
  {
   host = null;
   return false;
  }

  if (repositoryItem.RepositoryItemType == RepositoryItemType.Link)
  {
   if (repositoryItem is not IRepositoryLink repositoryLink)
   {
    host = null;
    return false;
   }

   repositoryItem = repositoryLink.TargetItem;
   if (repositoryItem == null)
   {
    host = null;
    return false;
   }

   if (repositoryItem.RepositoryItemType == RepositoryItemType.KnittingElement)
   {
    dbLinks[guid] = repositoryItem.ItemId;
   }
  }

  if (repositoryItem.RepositoryItemType != RepositoryItemType.KnittingElement)
  {
   host = null;
   return false;
  }

  IModuleData module = ((IRepositoryModule)repositoryItem).ModuleData;
  if (module == null)
  {
   // Caches an invalid placeholder under the requested GUID; IsModule then returns false for that
   // GUID without querying the repository.
   modules.Add(guid, new());
   host = null;
   return false;
  }

  if (patternProject != null)
  {
   lock (patternElements) //Verhindert Dirty-Writes beim Importieren von Registerkarten in mehreren Threads
   {
    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
     module,
     patternProject.ModuleCollection, out module, true);

    // The host is looked up by the unflagged key, so a flag set on the localized module key does
    // not affect the match.
    host = patternProject.ModuleCollection.GetModuleRegionHost(module.Key.UnFlaggedKey);
   }
  }
  else
  {
   host = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
   host.Module = module;
   module.Key = new() { Key = (ushort)(modules.Count + 1) };
  }

  return true;
 }

 #endregion
}
