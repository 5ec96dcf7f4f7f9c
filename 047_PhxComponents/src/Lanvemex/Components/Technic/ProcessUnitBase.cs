/*
 * Serves as the base for processing units that work on one pattern state. Init caches the single
 * pattern, its order's pattern collection and that collection's pattern project, and the protected
 * accessors and lookup helpers all read through those cached references, so Init has to run before
 * Start or any helper. Derived units supply Start and UnitAbbreviation, and ReCreate builds a
 * fresh, uninitialized instance of the same runtime type. GetKnittingElement and
 * GetColorArrangement resolve an id or key against the pattern project and return a result code
 * with a translated name and the object found. Evidence messages collect in a concurrent bag that
 * Messages hands out as a copied snapshot.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.AutoTest;
using Phx.Translation;

namespace Phx.Components.Technic;

[ThreadSafe]
public abstract class ProcessUnitBase : IProcessUnitBase
{
   #region constants and statics
   /// <summary>
   /// Static, so a single switch is shared by every unit of every derived type; its name is built
   /// from the TechnicalProcessing type name plus a suffix.
   /// </summary>
   public static readonly TraceSwitch TraceSwitch = new(nameof(TechnicalProcessing) + ".TraceSwitch", string.Empty);
   #endregion

   #region instance/local variables
   /// <summary>
   /// A ConcurrentBag lets several threads add messages without locking, but it keeps no insertion
   /// order, so readers of Messages cannot rely on the order in which messages were added.
   /// </summary>
   private ConcurrentBag<EvidenceMessage> messages = [];
   /// <summary>
   /// Set only by Init; it stays null on an instance made by the constructor or by ReCreate until
   /// Init is called.
   /// </summary>
   protected ISinglePatternStateDataBase singlePatternState;
   /// <summary>
   /// This field and the two below are cached from the state in Init, so they keep pointing at the
   /// objects that were current at that time.
   /// </summary>
   private ISinglePatternData singlePattern;
   private IPatternProjectData patternProject;
   private IPatternCollection patternCollection;
   #endregion

   #region properties
   public abstract string UnitAbbreviation { get; }
   #endregion

   #region methods
   public abstract void Start();

   /// <summary>
   /// The four cached references must be set in this order, because each one is read from the
   /// previous one: state, then pattern, then the order's collection, then the project. An override
   /// that skips the base call leaves them null.
   /// </summary>
   public virtual void Init(ISinglePatternStateDataBase state)
   {
      singlePatternState = state;
      singlePattern = singlePatternState.SinglePattern;
      patternCollection = singlePattern.Order.PatternCollection;
      patternProject = patternCollection.PatternProject;
      // Every initialized unit turns off the state's undo ability.
      singlePatternState.IsUndoAbility = false;
   }

   /// <summary>
   /// The default does nothing; derived units override it when they hold resources.
   /// </summary>
   public virtual void Cleanup()
   {
   }

   /// <summary>
   /// NotNull holds only after Init; before it, this and the other accessors return null, and those
   /// that read through singlePattern or patternCollection throw a NullReferenceException.
   /// </summary>
   [NotNull]
   public ISinglePatternStateDataBase State => singlePatternState;

   [NotNull]
   protected ISinglePatternData SinglePattern => singlePattern;

   [NotNull]
   protected IPatternProjectData PatternProject => patternProject;

   [NotNull]
   protected IPatternCollection PatternCollection => patternCollection;

   /// <summary>
   /// Configuration, MachineData and Order are read live through the cached pattern and collection
   /// on each access, not cached themselves.
   /// </summary>
   [NotNull]
   protected IConfigurationData Configuration => singlePattern.Configuration;

   [NotNull]
   protected IMachineData MachineData => patternCollection.MachineData;

   [NotNull]
   protected IOrderData Order => singlePattern.Order;

   /// <summary>
   /// Produces a new unit of the same concrete type, ready for another Init call.
   /// </summary>
   public IProcessUnitBase ReCreate()
   {
      // Activator.CreateInstance needs a public parameterless constructor on the derived type, and
      // no state is copied over. The guard below acts only if that constructor itself set
      // singlePatternState.
      var newPU = (ProcessUnitBase)Activator.CreateInstance(GetType());
      if (newPU.singlePatternState is not null)
      {
         newPU.singlePatternState.IsUndoAbility = false;
      }

      return newPU;
   }

   /// <summary>
   /// To figure out if a PU is first unit of a section
   /// </summary>
   public virtual bool IsFirstUnitOfSection => false;

   /// <summary>
   /// Reads the global auto-test setting on each access, so this value is not stored per unit.
   /// </summary>
   public bool IsAutoTest => AutoTestConfiguration.IsAutoTest;
   /// <summary>
   /// Uses the runtime type's simple name as the translation key, so renaming a derived class
   /// changes which entry is looked up.
   /// </summary>
   public virtual string Name => TranslationManager.Translation[GetType().Name].ToString();

   /// <summary>
   /// Lists the row data kinds to copy for a split or inserted row. Cycles is left out of every
   /// group and is added only when withCycles is true. A group not handled here gives an empty
   /// result, or only Cycles. Each call returns a new array.
   /// </summary>
   public static ControlDataKind[] GetControlDataCopyKinds(CopyControlDataKindGroup copyControlDataKindGroup, bool withCycles = false)
   {
      // Enum.GetValues returns every declared member of ControlDataKind, including any added
      // later.
      var controlKindAll = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
      // Starts empty, so a group without a case adds nothing here.
      var controlKind = new List<ControlDataKind>();

      switch (copyControlDataKindGroup)
      {
         // SplitRow copies every kind except Cycles, so kinds added to the enum later are copied on
         // split by default.
         case CopyControlDataKindGroup.SplitRow:
            controlKind = controlKindAll
               .ToList()
               .FindAll(entry => entry is not ControlDataKind.Cycles);
            break;

         // An inserted row takes over the carriage speed, the needle bed distance and the stitch
         // lengths of its base row; carriers (Ycs, Ypi), direction and the other kinds are set by
         // the caller. The kinds that only a knit row took over besides these have no counterpart
         // in ControlDataKind, so both groups copy the same kinds.
         case CopyControlDataKindGroup.InsertRow:
         case CopyControlDataKindGroup.InsertKnitRow:
            // Example: InsertRow with withCycles true gives five kinds: CarriageSpeed,
            // NeedleBedDistance, StitchLengthFront, StitchLengthRear and, last, Cycles.
            controlKind =
            [
               ControlDataKind.CarriageSpeed,
               ControlDataKind.NeedleBedDistance,
               ControlDataKind.StitchLengthFront,
               ControlDataKind.StitchLengthRear,
            ];
            break;
      }

      // Cycles is appended after the switch so that it always comes last, whatever the group.
      if (withCycles)
         controlKind.Add(ControlDataKind.Cycles);

      // Copies the list into a new array, so callers can change the result freely.
      return [.. controlKind];
   }

   /// <summary>
   /// Resolves a knitting element by id or by key into one region of its module. A FullyFashion
   /// element is accepted only in a project that is not PatternKw, and any other fabric type only in
   /// a PatternKw project; otherwise WrongFabricType is returned. Failure results still carry the
   /// translated name and, where a host exists, the module's first region for messages; only
   /// NotFound and LocalizeFailed return a null module.
   /// </summary>
   protected (GetKnittingElementResult result, string name, IRegionizedModuleData module) GetKnittingElement(UnionKeKeyOrId keKeyOrId)
   {
      (GetKnittingElementResult result, string name, IRegionizedModuleData module) returnValue = default;
      // Becomes true only after an id has been resolved through the repository and the localizer.
      // The key branch then reports SuccessAndLocalized instead of Success for the same element.
      bool keCheckExecuted = false;

      // The id path first searches the project's own module hosts. If none matches, it loads the
      // element from the repository, localizes it, checks it and rewrites keKeyOrId into a key, so
      // that the key branch below finishes the lookup.
      if (keKeyOrId.IsId)
      {
         // The first host whose Id matches decides the result: every path inside the match
         // returns, so later hosts are never inspected.
         foreach (var moduleRegionHost in patternProject.ModuleCollection.ModuleRegionHosts)
         {
            if (moduleRegionHost.Id == keKeyOrId.Id)
            {
               // A FullyFashion element is wrong in a PatternKw project, and any other fabric type
               // is wrong in every other project kind.
               if (moduleRegionHost.Module.MetaData.FabricType == FabricType.FullyFashion)
               {
                  if (patternProject.ProjectKind == PatternProjectKind.PatternKw)
                  {
                     returnValue.result = GetKnittingElementResult.WrongFabricType;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     // Error results carry the module's first region so callers can still show
                     // which element failed; First() assumes the module has at least one region.
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }

                  // Without an explicit technology the pattern's own technology picks the region:
                  // AllNeedles maps to RegionStandardLeft, every other value to
                  // Region1x1L1Left.
                  var moduleRegionKind = singlePattern.KnittingTechnology == KnittingTechnology.AllNeedles
                     ? ModuleRegionKind.RegionStandardLeft
                     : ModuleRegionKind.Region1x1L1Left;

                  // An explicit technology in the key overrides the pattern's. Example: with a
                  // pattern using AllNeedles and a key giving another technology, Region1x1L1Left
                  // is requested.
                  if (keKeyOrId.KnittingTechnology is not null)
                  {
                     moduleRegionKind = keKeyOrId.KnittingTechnology == KnittingTechnology.AllNeedles
                        ? ModuleRegionKind.RegionStandardLeft
                        : ModuleRegionKind.Region1x1L1Left;
                  }

                  var regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                  // When the caller named a technology, a missing region is an error. Only when
                  // the region was derived from the pattern is the other layer tried as a
                  // fallback, e.g. Standard missing but 1x1 present still succeeds.
                  if (regionizedModule is null)
                  {
                     if (keKeyOrId.KnittingTechnology is not null)
                     {
                        returnValue.result = GetKnittingElementResult.RegionNotFound;
                        returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                        returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                        return returnValue;
                     }

                     // Example: the pattern uses AllNeedles and RegionStandardLeft is missing, so
                     // Region1x1L1Left is tried. Only if that is missing too does the call end
                     // with RegionNotFound.
                     if (moduleRegionKind is ModuleRegionKind.RegionStandardLeft)
                     {
                        regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.Region1x1L1Left);
                        if (regionizedModule is null)
                        {
                           returnValue.result = GetKnittingElementResult.RegionNotFound;
                           returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                           returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                           return returnValue;
                        }
                     }
                     else
                     {
                        regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionStandardLeft);
                        if (regionizedModule is null)
                        {
                           returnValue.result = GetKnittingElementResult.RegionNotFound;
                           returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                           returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                           return returnValue;
                        }
                     }
                  }

                  // A match among the project's own hosts reports SuccessAndLocalized. Unlike the
                  // key branch, this path applies no ValidOfVersion check to the region.
                  returnValue.result = GetKnittingElementResult.SuccessAndLocalized;
                  returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                  returnValue.module = regionizedModule;
                  return returnValue;
               }
               else
               {
                  if (patternProject.ProjectKind != PatternProjectKind.PatternKw)
                  {
                     returnValue.result = GetKnittingElementResult.WrongFabricType;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }

                  // Kw elements are chosen by layer rather than by technology.
                  var moduleRegionKind = ModuleRegionKind.RegionKwL0Left;
                  // Without an explicit layer the L0 layer is used; any layer value other than
                  // L0 maps to RegionKwL1Left.
                  if (keKeyOrId.KnittingLayer.HasValue)
                  {
                     // Example: a key with layer L1, or any value other than L0, requests
                     // RegionKwL1Left and, if it is missing, returns RegionNotFound without trying
                     // L0.
                     moduleRegionKind = keKeyOrId.KnittingLayer.Value == KwLayer.L0 
                        ? ModuleRegionKind.RegionKwL0Left
                        : ModuleRegionKind.RegionKwL1Left;
                  }

                  var regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                  // Same rule as for FullyFashion: an explicit layer gets no fallback, a default
                  // L0 falls back to L1.
                  if (regionizedModule is null)
                  {
                     if (keKeyOrId.KnittingLayer.HasValue)
                     {
                        returnValue.result = GetKnittingElementResult.RegionNotFound;
                        returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                        returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                        return returnValue;
                     }

                     // Only the default L0 choice reaches this point, so the L1 fallback is the
                     // one that normally runs. The L0 retry in the else branch repeats the request
                     // that has just failed.
                     if (moduleRegionKind is ModuleRegionKind.RegionKwL0Left)
                     {
                        regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionKwL1Left);
                        if (regionizedModule is null)
                        {
                           returnValue.result = GetKnittingElementResult.RegionNotFound;
                           returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                           returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                           return returnValue;
                        }
                     }
                     else
                     {
                        regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionKwL0Left);
                        if (regionizedModule is null)
                        {
                           returnValue.result = GetKnittingElementResult.RegionNotFound;
                           returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                           returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                           return returnValue;
                        }
                     }
                  }

                  returnValue.result = GetKnittingElementResult.SuccessAndLocalized;
                  returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                  returnValue.module = regionizedModule;
                  return returnValue;
               }
            }
         }

         // The `is not` pattern is also true when GetItem returns null, so an unknown id and an
         // item that is not a repository module both end as NotFound.
         if (DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(keKeyOrId.Id) is not IRepositoryModule repositoryModule)
         {
            returnValue.result = GetKnittingElementResult.NotFound;
            returnValue.name = string.Empty;
            returnValue.module = null;
            return returnValue;
         }

         // A repository entry may exist without module data; that case is reported as NotFound
         // too, not as a separate code.
         var module = repositoryModule.ModuleData;

         if (module is null)
         {
            returnValue.result = GetKnittingElementResult.NotFound;
            returnValue.name = string.Empty;
            returnValue.module = null;
            return returnValue;
         }

         // The localizer receives the project's module collection and reports its result only
         // through the out parameter; a null there is reported as LocalizeFailed, with the
         // repository module's name but no module.
         DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(module, patternProject.ModuleCollection, out var localizedModule);

         if (localizedModule is null)
         {
            returnValue.result = GetKnittingElementResult.LocalizeFailed;
            returnValue.name = TranslationManager.GetTextByGID(module.MetaData.Name);
            returnValue.module = null;
            return returnValue;
         }

         // The rebuilt key keeps the technology for FullyFashion elements and the layer for the
         // others, so region selection in the key branch follows the caller's original choice. The
         // key branch looks this key up in the project's collection and returns NotFound if it is
         // not there.
         keKeyOrId = module.MetaData.FabricType == FabricType.FullyFashion
            ? new UnionKeKeyOrId(localizedModule.Module.Key.UnFlaggedKey, keKeyOrId.KnittingTechnology, MirrorKind.Original)
            : new UnionKeKeyOrId(localizedModule.Module.Key.UnFlaggedKey, keKeyOrId.KnittingLayer, MirrorKind.Original);

         // Set before the check runs, so even a failed check has marked the lookup as localized;
         // the failure itself returns right away.
         keCheckExecuted = true;
         // The checker is configured through its Module property before Check is called, so the
         // property must be set first.
         var keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
         keCheck.Module = localizedModule.Module;

         // Here the version is read from the repository module's metadata, not from the localized
         // one. Either a failed check or a negative ValidOfVersion yields KeCheckFailed.
         if (!keCheck.Check(true) || module.MetaData.ValidOfVersion < 0)
         {
            returnValue.result = GetKnittingElementResult.KeCheckFailed;
            returnValue.name = TranslationManager.GetTextByGID(localizedModule.Module.MetaData.Name);
            returnValue.module = localizedModule.GetRegionizedModule(localizedModule.Module.StateData.Regions.First().RegionKind);
            return returnValue;
         }
      }

      // Reached by a key from the caller or by the key rebuilt from a repository id. An id that
      // matched a local host has already returned above.
      if (keKeyOrId.IsKey)
      {
         // A null host means the key is not in the project's module collection; this is reported
         // as NotFound with an empty name and no module.
         var moduleRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(keKeyOrId.Key);
         if (moduleRegionHost is null)
         {
            returnValue.result = GetKnittingElementResult.NotFound;
            returnValue.name = string.Empty;
            returnValue.module = null;
            return returnValue;
         }

         if (moduleRegionHost.Module.MetaData.FabricType == FabricType.FullyFashion)
         {
            if (patternProject.ProjectKind == PatternProjectKind.PatternKw)
            {
               returnValue.result = GetKnittingElementResult.WrongFabricType;
               returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
               returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
               return returnValue;
            }

            // Same region choice as in the id path: the pattern's technology unless the key names
            // one.
            var moduleRegionKind = singlePattern.KnittingTechnology == KnittingTechnology.AllNeedles
               ? ModuleRegionKind.RegionStandardLeft
               : ModuleRegionKind.Region1x1L1Left;
            if (keKeyOrId.KnittingTechnology is not null)
            {
               moduleRegionKind = keKeyOrId.KnittingTechnology == KnittingTechnology.AllNeedles
                  ? ModuleRegionKind.RegionStandardLeft
                  : ModuleRegionKind.Region1x1L1Left;
            }

            var regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

            if (regionizedModule is null)
            {
               if (keKeyOrId.KnittingTechnology is not null)
               {
                  returnValue.result = GetKnittingElementResult.RegionNotFound;
                  returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                  returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                  return returnValue;
               }

               if (moduleRegionKind is ModuleRegionKind.RegionStandardLeft)
               {
                  regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.Region1x1L1Left);
                  if (regionizedModule is null)
                  {
                     returnValue.result = GetKnittingElementResult.RegionNotFound;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }
               }
               else
               {
                  regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionStandardLeft);
                  if (regionizedModule is null)
                  {
                     returnValue.result = GetKnittingElementResult.RegionNotFound;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }
               }
            }

            // Unlike the local-host id path, this branch rejects a region whose metadata has a
            // negative ValidOfVersion, and it returns the region itself rather than the first one.
            if (regionizedModule.MetaData.ValidOfVersion < 0)
            {
               returnValue.result = GetKnittingElementResult.KeCheckFailed;
               returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
               returnValue.module = regionizedModule;
               return returnValue;
            }

            // Example: an element found through the repository and localizer ends here as
            // SuccessAndLocalized, while a plain key lookup of the same element gives Success.
            returnValue.result = keCheckExecuted ? GetKnittingElementResult.SuccessAndLocalized : GetKnittingElementResult.Success;
            returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
            returnValue.module = regionizedModule;
            return returnValue;
         }
         else
         {
            if (patternProject.ProjectKind != PatternProjectKind.PatternKw)
            {
               returnValue.result = GetKnittingElementResult.WrongFabricType;
               returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
               returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
               return returnValue;
            }

            // Same layer rule as in the id path: L0 by default, L1 for any explicit layer other
            // than L0.
            var moduleRegionKind = ModuleRegionKind.RegionKwL0Left;
            if (keKeyOrId.KnittingLayer.HasValue)
            {
               moduleRegionKind = keKeyOrId.KnittingLayer.Value == KwLayer.L0 
                  ? ModuleRegionKind.RegionKwL0Left
                  : ModuleRegionKind.RegionKwL1Left;
            }

            var regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

            if (regionizedModule is null)
            {
               if (keKeyOrId.KnittingLayer.HasValue)
               {
                  returnValue.result = GetKnittingElementResult.RegionNotFound;
                  returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                  returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                  return returnValue;
               }

               if (moduleRegionKind is ModuleRegionKind.RegionKwL0Left)
               {
                  regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionKwL1Left);
                  if (regionizedModule is null)
                  {
                     returnValue.result = GetKnittingElementResult.RegionNotFound;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }
               }
               else
               {
                  regionizedModule = moduleRegionHost.GetRegionizedModule(ModuleRegionKind.RegionKwL0Left);
                  if (regionizedModule is null)
                  {
                     returnValue.result = GetKnittingElementResult.RegionNotFound;
                     returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
                     returnValue.module = moduleRegionHost.GetRegionizedModule(moduleRegionHost.Module.StateData.Regions.First().RegionKind);
                     return returnValue;
                  }
               }
            }

            // The version check matches the FullyFashion branch and uses the selected region's
            // metadata.
            if (regionizedModule.MetaData.ValidOfVersion < 0)
            {
               returnValue.result = GetKnittingElementResult.KeCheckFailed;
               returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
               returnValue.module = regionizedModule;
               return returnValue;
            }

            returnValue.result = keCheckExecuted ? GetKnittingElementResult.SuccessAndLocalized : GetKnittingElementResult.Success;
            returnValue.name = TranslationManager.GetTextByGID(moduleRegionHost.Module.MetaData.Name);
            returnValue.module = regionizedModule;
            return returnValue;
         }
      }

      // Reached only when keKeyOrId reports neither an id nor a key.
      returnValue.result = GetKnittingElementResult.NotFound;
      returnValue.name = string.Empty;
      returnValue.module = null;
      return returnValue;
   }

   /// <summary>
   /// Resolves a colour arrangement by id or key. FullyFashion is rejected in PatternKw projects and
   /// Kw in all others. Name and arrangement are set before the checks, so WrongFabricType and
   /// CaCheckFailed still return them; the fabric check comes before the version check.
   /// </summary>
   protected (GetColorArrangementResult result, string name, IColorArrangementData colorArrangement) GetColorArrangement(UnionKeyOrId keyOrId)  
   {
      (GetColorArrangementResult result, string name, IColorArrangementData colorArrangement) returnValue = default;

      // An unmatched id skips the key branch because of the else, and ends as NotFound at the
      // bottom.
      if (keyOrId.IsId)
      {
         // The first arrangement with a matching Id decides the result; every path in the match
         // returns.
         foreach (var colorArrangement in patternProject.ColorArrangementCollection.ColorArrangements)
         {
            if (colorArrangement.Id == keyOrId.Id)
            {
               // Name and arrangement are filled before the checks so that failure results can
               // still show what was found.
               returnValue.name = TranslationManager.GetTextByGID(colorArrangement.MetaData.Name);
               returnValue.colorArrangement = colorArrangement;

               var fabricType = colorArrangement.MetaData.FabricType;
               // Only two combinations are rejected: FullyFashion in a PatternKw project and Kw in
               // any other project kind. A fabric type that is neither of these two passes in
               // both.
               if ((patternProject.ProjectKind == PatternProjectKind.PatternKw && fabricType == FabricType.FullyFashion)
                  || (patternProject.ProjectKind != PatternProjectKind.PatternKw && fabricType is FabricType.Kw))
               {
                  returnValue.result = GetColorArrangementResult.WrongFabricType;
                  return returnValue;
               }

               // Checked only after the fabric test, so an arrangement that fails both is reported
               // as WrongFabricType.
               if (colorArrangement.MetaData.ValidOfVersion < 0)
               {
                  returnValue.result = GetColorArrangementResult.CaCheckFailed;
                  return returnValue;
               }

               returnValue.result = GetColorArrangementResult.Success;
               return returnValue;
            }
         }
      }
      else if (keyOrId.IsKey)
      {
         // A null arrangement means the key is not in the project's collection, and the reset
         // fields mirror the final NotFound result.
         var colorArrangement = patternProject.ColorArrangementCollection.GetColorArrangement(keyOrId.Key);
         if (colorArrangement is null)
         {
            returnValue.result = GetColorArrangementResult.NotFound;
            returnValue.name = string.Empty;
            returnValue.colorArrangement = null;
            return returnValue;
         }

         returnValue.name = TranslationManager.GetTextByGID(colorArrangement.MetaData.Name);
         returnValue.colorArrangement = colorArrangement;

         var fabricType = colorArrangement.MetaData.FabricType;
         if ((patternProject.ProjectKind == PatternProjectKind.PatternKw && fabricType == FabricType.FullyFashion)
            || (patternProject.ProjectKind != PatternProjectKind.PatternKw && fabricType is FabricType.Kw))
         {
            returnValue.result = GetColorArrangementResult.WrongFabricType;
            return returnValue;
         }

         if (colorArrangement.MetaData.ValidOfVersion < 0)
         {
            returnValue.result = GetColorArrangementResult.CaCheckFailed;
            return returnValue;
         }

         returnValue.result = GetColorArrangementResult.Success;
         return returnValue;
      }

      returnValue.result = GetColorArrangementResult.NotFound;
      returnValue.name = string.Empty;
      returnValue.colorArrangement = null;
      return returnValue;
   }
   #endregion
   #region IProcessUnitBase Members

   /// <summary>
   /// Each read copies the current contents into a new list, so later additions do not show up in a
   /// list already returned.
   /// </summary>
   public IReadOnlyList<EvidenceMessage> Messages => [.. messages];

   /// <summary>
   /// Public so that code outside the unit can add evidence to it; the bag accepts adds from
   /// several threads at once.
   /// </summary>
   public void AddMessage([NotNull] EvidenceMessage msg)
   {
      messages.Add(msg);
   }

   protected void AddMessage([NotNull] IEnumerable<EvidenceMessage> msgList)
   {
      // Forwards each message to the single-message overload, so both paths store messages the
      // same way; a null list throws when enumerated.
      foreach (var msg in msgList) AddMessage(msg);
   }

   protected void ClearMessages()
   {
      // Swaps in a new empty bag instead of removing items, so snapshots already taken from
      // Messages keep their contents.
      messages = [];
   }

   #endregion
}
