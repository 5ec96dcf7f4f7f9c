/*
 * Swaps one regionized module for another in a state's rows and rewrites the project references
 * that point to the old module. Each public Replace stores the target state, its project and an
 * optional set of module arrangement keys to skip in fields, then calls ReplaceInternal, which
 * picks a path by the new module's type. Form modules only have their form module key swapped.
 * Jacquard elements have their jacquard table entries redrawn. Drawing modules run
 * ComputeKeNeedleDataDiff, then ComputeKeControlDataDiff, then ReplaceData, and that order matters
 * because each step reads lists and flags the step before it filled. ReplaceIdInternal then points
 * color parameter and configuration entries at the new Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Technic
{
  /// <summary>
  /// Every private method works on the instance fields that a public entry point sets first, so an
  /// instance carries the state of one replace at a time, and calls on it must not overlap.
  /// </summary>
  internal class KEReplace : IKEReplace
  {
    #region Private Fields

    //adapt at the future
    private readonly int indexSearchKaRow = 2;

    /// <summary>
    /// Resolved once per instance and used only for GetVisRowRange, which reads the visual row
    /// ranges of both modules' state data.
    /// </summary>
    private readonly IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();
    /// <summary>
    /// Row parts of the old module's visual range; entry i pairs with entry i of theRowsNew.
    /// ComputeKeNeedleDataDiff sets both, and they stay null when GetVisRowRange does not return a
    /// List&lt;IList&lt;IRowData&gt;&gt;.
    /// </summary>
    private List<IList<IRowData>> theRowsOld;
    private List<IList<IRowData>> theRowsNew;

    /// <summary>
    /// Control data values where a row of the new module differs from the matching row of the old
    /// one. ReplaceData applies them to target rows through the Y offset of the replaced needle.
    /// </summary>
    private List<DiffInfoCd> diffListCd;
    /// <summary>
    /// Per-needle values of the new module that differ from the old module, keyed by needle index
    /// (xPos) and row position (yPos). They are matched against the KeOffsetX and KeOffsetY stored
    /// on target needles.
    /// </summary>
    private List<DiffenceInfoAtNeedle> diffListNd;
    /// <summary>
    /// Set by every public entry point before any private method runs. The table, configuration and
    /// module collection updates read it.
    /// </summary>
    private IPatternProjectData patternProject;
    /// <summary>
    /// The state whose rows get rewritten. Its concrete type decides which creator init runs for
    /// jacquard replacing and whether module arrangement work can happen.
    /// </summary>
    private IStateDataBase stateDataBase;

    /// <summary>
    /// Module arrangement keys whose rows ReplaceData leaves untouched. When it is null or empty,
    /// every row is processed.
    /// </summary>
    private HashSet<Key16?> ignoreMAsReplace;
    /// <summary>
    /// True when the ignore set has at least one key. In that case ReplaceInternal changes only row
    /// data and does not touch tables, configurations or the module collection.
    /// </summary>
    private bool isInternalModeNoReplaceTables;

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Replaces the module inside a design state. ReplaceInternal returns a row list on the
    /// jacquard and form module paths, and null on the drawing module path and for other module
    /// types.
    /// </summary>
    public List<IRowData> Replace(IDesignStateData designState, IRegionizedModuleData oldKe, IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex,
                                  HashSet<Key16?> ignoreMAs = null)
    {
      stateDataBase = designState;
      patternProject = designState.PatternProject;
      ignoreMAsReplace = ignoreMAs;
      // Example: an ignore set with one key gives true, and null or an empty set gives false, so
      // only a non-empty set switches on the mode that skips tables.
      isInternalModeNoReplaceTables = ignoreMAs != null && ignoreMAs.Any();
      return ReplaceInternal(oldKe, newKe);
    }

    /// <summary>
    /// Works like the design state overload, but the project comes from the pattern element that
    /// owns the state.
    /// </summary>
    public List<IRowData> Replace(IPatternElementStateData peState, IRegionizedModuleData oldKe, IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex,
                                  HashSet<Key16?> ignoreMAs = null)
    {
      stateDataBase = peState;

      patternProject = peState.PatternElement.PatternProject;

      ignoreMAsReplace = ignoreMAs;
      isInternalModeNoReplaceTables = ignoreMAs != null && ignoreMAs.Any();
      return ReplaceInternal(oldKe, newKe);
    }

    /// <summary>
    /// Module arrangement overload. Setting isReplaceStateMa makes the needle diff also read
    /// technical rows, makes ReplaceData start at indexSearchKaRow, switches on the layout checks
    /// in CheckReplaceConditions, and lets ReplaceInMaInternal rework the arrangement.
    /// </summary>
    public List<IRowData> Replace(IModuleArrangementStateData kaState, IRegionizedModuleData oldKe, IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex)
    {
      isReplaceStateMa = true;

      stateDataBase = kaState;
      patternProject = kaState.PatternProject;
      return ReplaceInternal(oldKe, newKe);
    } //  public List<IRowData> Replace(IModuleArrangementStateData kaState, IRegionizedModuleData oldKe, IRegionizedModuleData newKe, int fromRowIndex, int toRowIndex)

    /// <summary>
    /// Rewrites only references to the old module's Id in the color parameter table and in the
    /// configurations. No row data changes.
    /// </summary>
    public void ReplaceId(IDesignStateData designState, IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      stateDataBase = designState;

      patternProject = designState.PatternProject;
      ReplaceIdInternal(oldKe, newKe);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Walks every row of the target state. Each needle whose KeKey equals the old key gets the new
    /// key, plus the needle diffs recorded at its stored offset inside the module. Example: a
    /// needle at index 10 with KeOffsetX 3 and KeOffsetY 1 receives the diffs recorded at needle 3,
    /// row position 1 of the new module. Control diffs are applied once per row, after the needle
    /// loop.
    /// </summary>
    private void ReplaceData(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      var oldKey = oldKe.Key;
      // The offsets are declared outside the row loop so that the offsets of the last matched
      // needle in a row are still there for the control data step. A row with no match sets
      // foundKe to false, so leftover values from an earlier row are never used.
      var keOffsetX = 0;

      var newKey = newKe.Key;
      var keOffsetY = 0;

      var rows = stateDataBase.Rows;
      foreach (var row in rows)
      {
        var foundKe = false;

        // A row whose MA control data carries a key in the ignore set is skipped entirely. A row
        // with an empty MA key is always processed.
        if (ignoreMAsReplace != null && ignoreMAsReplace.Any())
        {
          var moduleArrangementKey = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key;
          var uMaKey = moduleArrangementKey.HasValue ? new Key16(moduleArrangementKey.Value.Key) : Key16.Empty;
          if (Key16.Empty.Key != uMaKey.Key)
          {
            if (ignoreMAsReplace.Contains(uMaKey))
            {
              continue;
            }
          }
        }

        var isDesignRow = false;
        // In module arrangement mode, rows before indexSearchKaRow are left alone. The row at that
        // index is flagged as design row, so only diffs recorded from design rows match it.
        if (isReplaceStateMa)
        {
          if (row.RowIndex < indexSearchKaRow)
          {
            continue;
          }

          if (row.RowIndex == indexSearchKaRow)
          {
            isDesignRow = true;
          }
        } //  if (isReplaceStateMa)

        // A writable copy of the key array. Each change is written back with Set, because changes
        // to the copy alone do not reach the row.
        var keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
        var keOffsetsX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
        var keOffsetsY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
        for (var ni = 0; ni < stateDataBase.NrOfNeedles; ni++)
        {
          // Compares raw Key values, so the needle matches only when its stored key value equals
          // the old module's key value exactly.
          var matchKe = keKeys[ni].Key == oldKey.Key;
          if (matchKe) //match
          {
            foundKe = true;
            keKeys[ni] = newKey;
            // Written back for each matched needle, so the row holds the new key before
            // SetNeedleData reads and rewrites the row's needle arrays.
            row.Set(NeedleDataKind.KeKey, keKeys);

            keOffsetY = keOffsetsY[ni];
            keOffsetX = keOffsetsX[ni];

            // Needle diffs are matched by the needle's offset inside the module. In module
            // arrangement mode the design row flag must also agree; otherwise the flag is ignored.
            if (diffListNd.Count > 0)
            {
              //list seachen  SetValue
              var niDiffs = diffListNd.FindAll(
                entry => entry.xPos == keOffsetX && entry.yPos == keOffsetY && (!isReplaceStateMa || entry.isDesignRow == isDesignRow));
              if (niDiffs.Count > 0)
              {
                SetNeedleData(niDiffs, row, ni);
                // SetNeedleData can clear this needle's KeKey when it resets a symbol, so the key
                // array is read again. Without this, the next Set of the old copy would write the
                // cleared key back.
                keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
              }
            } //  if (diffListNd.Count > 0)
          } //  if (matchKe) --> match
        } //  for (var ni ...

        if (foundKe && diffListCd.Count > 0)
        {
          // A control diff applies when its row position equals the Y offset of the last matched
          // needle and either the design row flags agree, or the diff came from a design row and
          // the target is a design state. Example: in a design state, a diff from design row
          // position 0 is also applied to a non-design row whose matched needle has KeOffsetY 0.
          var isDestDesignState = stateDataBase.StateKind == StateKind.Design;

          var cdDiffs = diffListCd.FindAll(entry => entry.yPos == keOffsetY && (entry.isDesignRow == row.IsDesignRow || entry.isDesignRow && isDestDesignState));
          if (cdDiffs.Count > 0)
          {
            SetControlData(cdDiffs, row);
          }
        } //  if (foundKe && diffListCd.Count > 0)
      } //  foreach (var row
    }

    /// <summary>
    /// Swaps oldKey for newKey in the FormModuleKey needle data of every row of the target state,
    /// writing each row's updated copy back with Set. Returns a newly created list that is still
    /// empty.
    /// </summary>
    private List<IRowData> ReplaceFormModuleKey(KeKey16 oldKey, KeKey16 newKey)
    {
      var list = new List<IRowData>();
      foreach (var row in stateDataBase.Rows)
      {
        var formModulKeys = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
        formModulKeys.Replace(oldKey, newKey);
        row.Set(NeedleDataKind.FormModuleKey, formModulKeys);
      }

      return list;
    }

    /// <summary>
    /// Points every reference to the old module's Id at the new module's Id, first in each color
    /// parameter table entry and then in every configuration that is collected.
    /// </summary>
    private void ReplaceIdInternal(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      var oldGuid = oldKe.Id;
      var newGuid = newKe.Id;

      // Every field of a table entry that refers to oldGuid is rewritten.
      foreach (var item in patternProject.TableColorParameter)
      {
        // Each field is compared against a UnionKeKeyOrId built from oldGuid and checked on its
        // own, so one table entry can have several fields rewritten in the same pass.
        if (item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.IntarsiaBinding.LeftBindingKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.IntarsiaBinding.LeftBindingKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.IntarsiaBinding.RightBindingKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.IntarsiaBinding.RightBindingKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.BorderProcessing.LeftCorrectingKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.BorderProcessing.LeftCorrectingKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.BorderProcessing.RightCorrectingKnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.BorderProcessing.RightCorrectingKnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.KnitIn.KnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.KnitIn.KnittingElement = new UnionKeKeyOrId(newGuid);
        }
        if (item.KnitOut.KnittingElement == new UnionKeKeyOrId(oldGuid))
        {
          item.KnitOut.KnittingElement = new UnionKeKeyOrId(newGuid);
        }
      }

      // Holds the configuration of every single pattern in every order, plus the collection-wide
      // configuration. It stays empty when there is no pattern collection, and then no
      // configuration is touched.
      var configs = new List<IConfigurationData>();

      //slice config must be also searched  PHXMERGE016465
      if (patternProject.PatternCollection != null)
      {
        var slicePatternConfigList = patternProject.PatternCollection.Orders.SelectMany(_order => _order.SinglePatterns.Select(_sp => _sp.Configuration))
          .ToList();

        foreach (var spConfig in slicePatternConfigList)
        {
          // Single patterns without a configuration are skipped, while the collection
          // configuration is added without a null check.
          if (spConfig != null)
          {
            configs.Add(spConfig);
          }
        }

        configs.Add(patternProject.PatternCollection.PatternConfiguration);
      }

      // Every field of a configuration that refers to oldGuid is rewritten.
      foreach (var config in configs)
      {
        // Configurations are compared on their Id. Each of the twelve fields is checked on its
        // own, so several can be rewritten for one configuration.
        if (config.CombThreadOnePartKe.Id == oldGuid)
        {
          config.CombThreadOnePartKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.CombThreadTwoPartsKe.Id == oldGuid)
        {
          config.CombThreadTwoPartsKe = new UnionKeKeyOrId(newGuid);
        }

        if (config.KnittingPieceTransitionKe.Id == oldGuid)
        {
          config.KnittingPieceTransitionKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.KnittingPieceTransitionKe2Pieces.Id == oldGuid)
        {
          config.KnittingPieceTransitionKe2Pieces = new UnionKeKeyOrId(newGuid);
        }
        if (config.KnitInBetweenPartsKe.Id == oldGuid)
        {
          config.KnitInBetweenPartsKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.KnitInOnePartKe.Id == oldGuid)
        {
          config.KnitInOnePartKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.KnitInTwoPartsKe.Id == oldGuid)
        {
          config.KnitInTwoPartsKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.KnitYgHomeKe.Id == oldGuid)
        {
          config.KnitYgHomeKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.ProtectionRowKnotKe.Id == oldGuid)
        {
          config.ProtectionRowKnotKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.ProtectionRowWithCombKe.Id == oldGuid)
        {
          config.ProtectionRowWithCombKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.ProtectionRowWithoutCombKe.Id == oldGuid)
        {
          config.ProtectionRowWithoutCombKe = new UnionKeKeyOrId(newGuid);
        }
        if (config.YgForOpenNeckKe.Id == oldGuid)
        {
          config.YgForOpenNeckKe = new UnionKeKeyOrId(newGuid);
        }

        // Only project configurations have the jacquard fields. They are checked as an else-if
        // chain, so at most one of the three is rewritten per configuration: the first one, in the
        // order shown, that holds the old Id.
        if (config.IsProjectConfiguration)
        {
          var projConfig = (IProjectConfigurationData)config;
          if (projConfig.JacquardIntarsiaStartKe.Id == oldGuid)
          {
            projConfig.JacquardIntarsiaStartKe = new UnionKeKeyOrId(newGuid);
          }
          else
          if (projConfig.JacquardBlockStartKe.Id == oldGuid)
          {
            projConfig.JacquardBlockStartKe = new UnionKeKeyOrId(newGuid);
          }
          else
          if (projConfig.JacquardBlockEndKe.Id == oldGuid)
          {
            projConfig.JacquardBlockEndKe = new UnionKeKeyOrId(newGuid);
          }
        }
      } // foreach (var config ...
    } //  private void ReplaceIdInternal(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)

    /// <summary>
    /// Chooses the replace path from the new module's type and checks that the two modules are
    /// compatible before any change. On the drawing module path it runs the diff steps in a fixed
    /// order and then updates tables and the module collection unless the ignore mode is active.
    /// </summary>
    private List<IRowData> ReplaceInternal(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      // Form modules only need their key swapped in the form module data. No needle or control
      // diff is computed for them.
      // other version: KO, BO, KD, BD, FSC, FC (the form modules whose key is swapped below)
      if (newKe.ModuleType is ModuleTypes.NarrowingFormModule or ModuleTypes.MultiNarrowingFormModule or ModuleTypes.WideningFormModule or
          ModuleTypes.MultiWideningFormModule or ModuleTypes.BindOffFormModule or ModuleTypes.TechnicFormModule)
      {
        return ReplaceFormModuleKey(oldKe.Key, newKe.Key);
      }

      if (newKe.ModuleType == ModuleTypes.JacquardElement) // other version: JACQUARD
      {
        return ReplaceJacquardKe(oldKe, newKe);
      }

      // Only card pattern (drawing) modules go on to the full replace. Other types return with
      // nothing changed.
      if (true /* other version: newKe.ModuleType != ModuleTypes.Single */ && newKe.ModuleType != ModuleTypes.DrawingModule /* other version: CardPattern */)
      {
        return null;
      }

      //new cast on of the same type  
      if (oldKe.StateData.GetNrOfVisualRows() != newKe.StateData.GetNrOfVisualRows())
      {
        return null;
      }

      // When a single pattern uses the old module as its start element (matched by Id) or as its
      // picking-up element (matched by key), that use is removed and inserted again with the new
      // key. Any match skips the needle and control diff below, though tables and the collection
      // are still updated afterwards.
      var matchedInSliceParts = false;
      if (patternProject.PatternCollection != null)
      {
        foreach (var singlePattern in patternProject.PatternCollection.Orders.SelectMany(a => a.SinglePatterns))
        {
          if (singlePattern.StartData.StartElementKeyOrId.Id == oldKe.Id)
          {
            var replaceManager = DependencyInjectionFactory.GetInstance<IReplaceStart>();

            // The start data is cloned before RemoveStart, so the settings of the old start
            // survive the removal and only the element key changes on reinsertion.
            var startData = singlePattern.StartData.PhxClone();
            var oldStartModule = patternProject.ModuleCollection.ModuleRegionHosts.FirstOrDefault(host => host.Module.Id == oldKe.Id);
            // If no module host carries the old Id, nothing is removed, but the new start is still
            // inserted.
            if (oldStartModule != null)
            {
              replaceManager.RemoveStart(singlePattern.DesignState, new KeKey16(oldStartModule.Module.Key.UnFlaggedKey, singlePattern.KnittingTechnology, MirrorKind.NotMirrored));
            }

            // The new start keeps the knitting technology and mirror kind of the old reference and
            // takes only the new unflagged key.
            startData.StartElementKeyOrId = new UnionKeKeyOrId(newKe.Key.UnFlaggedKey, startData.StartElementKeyOrId.KnittingTechnology, startData.StartElementKeyOrId.MirrorKind);
            replaceManager.InsertStart(singlePattern.DesignState, startData);
            matchedInSliceParts = true;
          }
          else if (singlePattern.PickingUpElementKeyOrId.Key.Key == oldKe.Key.Key)
          {
            var pickManager = DependencyInjectionFactory.GetInstance<IReplaceStart>();
            // The old picking-up is removed under the pattern's technology without mirroring, and
            // the new one is inserted with the same technology and mirror kind.
            pickManager.RemovePickingUp(singlePattern.DesignState, new KeKey16(oldKe.Key.UnFlaggedKey, singlePattern.KnittingTechnology, MirrorKind.NotMirrored));
            pickManager.InsertPickingUp(singlePattern.DesignState,
                                        new UnionKeKeyOrId(newKe.Key.UnFlaggedKey, singlePattern.KnittingTechnology, MirrorKind.NotMirrored));
            matchedInSliceParts = true;
          }
        }
      } //  if (patternProject.PatternCollection != null)

      // Outside slice parts, the needle count and the design row count must both match. On a
      // mismatch the transaction client is updated and null is returned, so neither tables nor the
      // module collection change.
      if (!matchedInSliceParts)
      {
        //next other cast on of same type
        if (oldKe.StateData.NrOfNeedles != newKe.StateData.NrOfNeedles)
        {
          //state loggen
          stateDataBase.UpdateTransactionClient();
          return null;
        }

        if (oldKe.StateData.NrOfDesignRows != newKe.StateData.NrOfDesignRows)
        {
          //state loggen
          stateDataBase.UpdateTransactionClient();
          return null;
        }

        // Fresh lists on each call. ComputeKeNeedleDataDiff fills theRowsOld, theRowsNew,
        // retConditions and diffListNd, which ComputeKeControlDataDiff and ReplaceData then read,
        // so the three calls must keep this order.
        diffListNd = new List<DiffenceInfoAtNeedle>();
        diffListCd = new List<DiffInfoCd>();
        theRowsOld = new List<IList<IRowData>>();
        theRowsNew = new List<IList<IRowData>>();
        ComputeKeNeedleDataDiff(oldKe, newKe);
        ComputeKeControlDataDiff();
        ReplaceData(oldKe, newKe);

        // Uses the retConditions from this call to rework the row parts whose layout did not
        // match.
        if (isReplaceStateMa)
        {
          ReplaceInMaInternal(oldKe, newKe);
        }
      } //  if (!matchedInSliceParts)

      // Outside the ignore mode, Id references in tables and configurations are rewritten. The old
      // module is removed from the collection only when its key differs from the new one, because
      // equal keys would make the removal target the key the new module uses.
      if (!isInternalModeNoReplaceTables)
      {
        ReplaceIdInternal(oldKe, newKe);

        if (!newKe.Key.Equals(oldKe.Key))
        {
          patternProject.ModuleCollection.RemoveModule(oldKe.Key.UnFlaggedKey);
        }
      }

      return null;
    }

    /// <summary>
    /// Finds the jacquard table keys used on needles that belong to the old module, then redraws
    /// each of those jacquard areas with the new module as the jacquard element. Returns one row
    /// per area row that has at least one set cell, and an empty list when the table is empty or
    /// the state is neither a design state nor a pattern element state.
    /// </summary>
    private List<IRowData> ReplaceJacquardKe(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      var list = new List<IRowData>();
      var refTableJacquard = patternProject.TableJacquard;
      if (refTableJacquard.Count == 0)
      {
        return list;
      }

      var usedJacquardKeys = new HashSet<Key16>();
      var emptyKey = JKey16.Empty.Key;
      // Each unflagged jacquard key is judged only at its first occurrence found in the table.
      // Example: if key 5 first shows up on a needle of another module, it is marked as processed
      // and not used, and later needles with key 5 on the old module do not add it.
      var processingJacquardKeys = new HashSet<ushort>();

      //in patches
      foreach (var row in stateDataBase.Rows)
      {
        ((IDangerousTryGetInternalNeedleDataBuffer<JKey16>)row.GetOrDefault(NeedleDataKind.JacquardKey)).TryGetInternalBuffer(out var jacquardKeys);
        ((IDangerousTryGetInternalNeedleDataBuffer<KeKey16>)row.GetOrDefault(NeedleDataKind.KeKey)).TryGetInternalBuffer(out var keKeys);
        // Works on the internal buffers without copying. The KeKey buffer is indexed with the
        // jacquard buffer's index, so both buffers are expected to have the same needle count.
        for (var i = 0; i < jacquardKeys.Length; i++)
        {
          if (jacquardKeys[i].Key != emptyKey && !processingJacquardKeys.Contains(jacquardKeys[i].UnFlaggedKey.Key))
          {
            if (refTableJacquard.ContainsKey(jacquardKeys[i].UnFlaggedKey))
            {
              processingJacquardKeys.Add(jacquardKeys[i].UnFlaggedKey.Key);

              var regionKind = keKeys[i].ModuleRegionKind;
              // The old key is rebuilt with this needle's region kind, so the comparison matches
              // the old module whatever region the needle lies in.
              var oldKeKey = new KeKey16(oldKe.Key.UnFlaggedKey, regionKind);

              if (keKeys[i].Key == oldKeKey.Key)
              {
                usedJacquardKeys.Add(jacquardKeys[i].UnFlaggedKey);
              }
            }
          }
        }
      }

      var jacquardCreator = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();

      // The creator is initialized from a design state, taking the technology from its single
      // pattern, or from a pattern element state, taking it from the element's metadata. Any other
      // state returns the empty list with nothing changed.
      var pe = stateDataBase as IDesignStateData;
      KnittingTechnology technology;
      if (pe != null)
      {
        technology = pe.SinglePattern.KnittingTechnology;
        jacquardCreator.Init(pe);
      }
      else
      {
        var kae = stateDataBase as IPatternElementStateData;
        if (kae != null)
        {
          technology = kae.PatternElement.MetaData.KnittingTechnology;
          jacquardCreator.Init(kae);
        }
        else
        {
          return list;
        }
      }

      foreach (var jaId in usedJacquardKeys)
      {
        // Each row of the returned area is scanned until its first set column. That row is added
        // once to the result, and the area row index is used directly as the state row index.
        if (jacquardCreator.GetWorkingAreaFromTableKey(jaId, out var area, true))
        {
          for (var row = 0; row < area.Length; row++)
          {
            for (var col = 0; col < area[row].Count; col++)
            {
              if (area[row].Get(col))
              {
                list.Add(stateDataBase.GetRowByIndex(row));
                break;
              }
            }
          }

          // The working area is handed to the creator before drawing, so the redraw uses the area
          // loaded for this jacquard key.
          jacquardCreator.JacquardArea = area;

          var unId = new Key16(jaId.Key);
          if (refTableJacquard.ContainsKey(unId))
          {
            var jd = refTableJacquard[unId];
            // The new element reference keeps the form of the old one: only the Id when the old
            // reference had no technology, otherwise the Id together with the state's technology.
            if (jd.JacquardKnittingElement.KnittingTechnology == null)
            {
              jd.JacquardKnittingElement = new UnionKeKeyOrId(newKe.Id);
            }
            else
            {
              jd.JacquardKnittingElement = new UnionKeKeyOrId(newKe.Id, technology);
            }

            // Redraws the jacquard with the updated table entry, so the new element appears in the
            // working area of the state.
            jacquardCreator.DrawJacquardToWorkingArea(jd, true);
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Returns one flag per row part, or null when either range is missing. Outside module
    /// arrangement mode every part is true. Otherwise a part is true only when the row counts match
    /// and each row pair agrees on its transfer, knit and cast-off flags. The first failing part
    /// ends the loop, so it and all later parts stay false. Example: with three parts and a knit
    /// flag mismatch in part 1, the result is true, false, false.
    /// </summary>
    private bool[] CheckReplaceConditions(List<IList<IRowData>> oldKeRows, List<IList<IRowData>> newKeRows)
    {
      //wait if all rows from base are available
      if (oldKeRows == null || newKeRows == null)
      {
        return null;
      }

      bool[] ret;
      if (!isReplaceStateMa)
      {
        ret = Enumerable.Repeat(true, oldKeRows.Count).ToArray();
        return ret;
      }

      ret = new bool[oldKeRows.Count];
      for (var i = 0; i < oldKeRows.Count; i++)
      {
        var rowsOld = oldKeRows.ElementAt(i);
        // The new range must have at least as many parts as the old one, because ElementAt throws
        // for an index past its end.
        var rowsNew = newKeRows.ElementAt(i);

        if (rowsOld.Count != rowsNew.Count)
        {
          break;
        }

        //techniche attribute  --> alle rows bis auf design
        var cnt = 0;
        // cnt moves forward only after a matching pair. Any stops at the first mismatch, so cnt
        // always indexes the new row paired with the old row being checked.
        if (rowsOld.Any(i =>
        {
          if (i.IsTransferRow != rowsNew[cnt].IsTransferRow || i.IsKnitRow != rowsNew[cnt].IsKnitRow || i.IsCastOffLoopSinkRow != rowsNew[cnt].IsCastOffLoopSinkRow)
          {
            return true;
          }

          ++cnt;

          return false;
        }))
        {
          break;
        }

        cnt = 0;
        if (rowsOld.Any(i =>
        {
          if (false /* other version: !Equals(i.GetOrDefault(ControlDataKind.LineFrequency), rowsNew[cnt].GetOrDefault(ControlDataKind.LineFrequency)) ||
              !Equals(i.GetOrDefault(ControlDataKind.KeHidden), rowsNew[cnt].GetOrDefault(ControlDataKind.KeHidden)) ||
              !Equals(i.GetOrDefault(ControlDataKind.KeHeightHidden), rowsNew[cnt].GetOrDefault(ControlDataKind.KeHeightHidden)) */)
          {
            return true;
          }

          ++cnt;
          return false;
        }))
        {
          break;
        }

        // Reached only when the part passes every check before it, so only compatible parts take
        // part in the diffs.
        ret[i] = true;
      } //  for (var i ...

      return ret;
    }

    /// <summary>
    /// Result of the last CheckReplaceConditions. ComputeKeControlDataDiff and ReplaceInMaInternal
    /// read it to limit their work to parts whose layout matched, or did not match.
    /// </summary>
    private bool[] retConditions;

    /// <summary>
    /// Set by the module arrangement overload. It widens the diff to technical rows and turns on
    /// the layout checks and the arrangement rework.
    /// </summary>
    private bool isReplaceStateMa;

    /// <summary>
    /// Only acts in module arrangement mode when at least one part failed the conditions. For each
    /// failed part it looks for the new module in the arrangement and, if found at a column above
    /// 0, removes the segment at that column and inserts the new module's structure there. The
    /// first single pattern of the first order and its design state serve as the source, and a
    /// missing link anywhere returns without changes.
    /// </summary>
    private void ReplaceInMaInternal(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      if (!isReplaceStateMa || retConditions == null || retConditions.All(b => b))
      {
        return;
      }

      var iKaCU = DependencyInjectionFactory.GetInstance<IKACreateUtil>();
      if (iKaCU == null)
      {
        return;
      }

      var ma = stateDataBase as IModuleArrangementStateData;
      var kaElementData = ma?.ModuleArrangement;
      if (kaElementData == null)
      {
        return;
      }

      var singlePat = patternProject?.PatternCollection?.Orders?.FirstOrDefault()?.SinglePatterns?.FirstOrDefault();
      if (singlePat == null)
      {
        return;
      }

      iKaCU.SinglePattern = singlePat;
      iKaCU.SrcState = singlePat?.DesignState;
      if (iKaCU.SrcState == null)
      {
        return;
      }

      // The arrangement object is bound to this state's module arrangement before knit rows are
      // set, so segment lookups below use this arrangement.
      IKAArrangement kaArrangement = iKaCU.GetKARRObject();
      kaArrangement.KA = ma.ModuleArrangement;

      iKaCU.SetKnitRowArr(kaElementData);

      var cnt = 0;
      var lenSearch = 0;
      // cnt counts every flag, true or false, so it stays equal to the part index passed to the
      // lookup and to the insert. lenSearch is passed by ref and carries over from one part to the
      // next.
      retConditions.ForEach(
        i =>
        {
          if (!i)
          {
            //loeschen die alte Stelle
            if (iKaCU.IsModulInKnittingArr(kaElementData, newKe.Id, newKe.Key, 0, cnt, out var nxStartCol, out _,
                                           ref lenSearch, out _, out _, out _, out _))
            {
              //wiederholer über alle Ma der Nadel
              IKeKaSegment kaSeg = null;
              // Only a start column above 0 leads to the removal and insertion of the segment.
              if (0 < nxStartCol)
              {
                if ((kaSeg = kaArrangement.GetSegAtPosition(nxStartCol)) != null)
                {
                  // The segment's needles are removed first, so the structure inserted at the same
                  // column takes their place.
                  kaElementData.StateData.RemoveNeedles(kaSeg.XStart, kaSeg.Width);
                  iKaCU.InsertStructureModulToArr(newKe.Key.Key, newKe, cnt, nxStartCol, true, true); // as a segment, as KACreate inserts into a module arrangement
                }
              }
            }
          }

          ++cnt;
        });
    }

    /// <summary>
    /// For each compatible part and each row pair, records every control data kind that is set on
    /// the new row and differs from the old row, skipping transparent and auto values. Runs after
    /// ComputeKeNeedleDataDiff, whose row ranges and conditions it reads, and does nothing when
    /// either is missing.
    /// </summary>
    private void ComputeKeControlDataDiff()
    {
      if (theRowsOld == null || theRowsNew == null)
      {
        return;
      }

      if (retConditions == null)
      {
        return;
      }

      for (var rowsPart = 0; rowsPart < theRowsOld.Count; rowsPart++)
      {
        var rowsFromBase = theRowsOld.ElementAt(rowsPart);
        var rowsFromMod = theRowsNew.ElementAt(rowsPart);

        // Stops at the first incompatible part, and all later parts are skipped with it, in line
        // with the flags from CheckReplaceConditions.
        if (retConditions.Length <= rowsPart || !retConditions[rowsPart]) //old and new must be compatible
        {
          break;
        }

        for (var row = 0; row < rowsFromBase.Count; row++)
        {
          var rowFromBase = rowsFromBase.ElementAt(row);
          var rowFromMod = rowsFromMod.ElementAt(row);
          // Non-technical rows use their part index as position, and technical rows use their
          // RowIndex. Example: a design row in part 2 gets yPos 2, and a technical row with
          // RowIndex 7 gets yPos 7.
          var rowPos = rowsPart;
          if (rowFromBase.IsTechnicalRow)
          {
            rowPos = rowFromBase.RowIndex;
          }

          foreach (var ct in Enum.GetValues(typeof(ControlDataKind)))
          {
            var cd = (ControlDataKind)ct;
            // Kinds left at their default on the new row are never recorded, so the target row
            // keeps its own value for those kinds.
            if (!rowFromMod.IsDefault(cd))
            {
              var cdData = rowFromMod.GetOrDefault(cd);
              var cdData2 = rowFromBase.GetOrDefault(cd);

              var ignoreAuto = false;
              if (false /* other version: cd == ControlDataKind.LineFrequency */)
              {
                ignoreAuto = false;
              }
              else
              {
                ignoreAuto = cdData.IsAuto;
              }

              // A value is recorded only when it differs from the old row and is neither
              // transparent nor auto. Example: an auto value that differs from the old row is
              // still skipped.
              if (!(cdData.Equals(cdData2) || cdData.IsTransparent || ignoreAuto))
              {
                // Only writable control data can be set into target rows, so values without the
                // writable interface are not recorded.
                if (cdData is IControlDataBaseRw writeable)
                {
                  var diffInfoCd = new DiffInfoCd
                  {
                    cdKind = cd,
                    yPos = rowPos,
                    controlData = writeable,
                    isDesignRow = rowFromBase.IsDesignRow
                  };
                  diffListCd.Add(diffInfoCd);
                }
              }
            }
          }
        } //  for (var row ...
      } //  for (var rowsPart
    }

    /// <summary>
    /// Writes each recorded control data value into the row under its kind, in list order, so a
    /// later entry of the same kind overwrites an earlier one.
    /// </summary>
    private void SetControlData(List<DiffInfoCd> diffsOfControlData, IRowData rowInState)
    {
      foreach (var diffInfoCd in diffsOfControlData)
      {
        rowInState.Set(diffInfoCd.cdKind, diffInfoCd.controlData);
      }
    }

    /// <summary>
    /// Loads the row ranges of both modules (design rows, plus technical rows in module arrangement
    /// mode), computes the part conditions, and for each compatible row pair compares needle arrays
    /// kind by kind, recording the new module's value wherever it differs. Values are widened to
    /// int here, and SetNeedleData casts them back to each kind's type.
    /// </summary>
    private void ComputeKeNeedleDataDiff(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)
    {
      var rowRangeType = RowDataType.DesignRowType;
      if (isReplaceStateMa)
      {
        rowRangeType |= RowDataType.TechnicRowType;
      }

      // The as cast yields null when the range is not a List<IList<IRowData>>. The diff lists then
      // stay empty, and ReplaceData only swaps the keys.
      theRowsOld = ik.GetVisRowRange(oldKe.StateData, rowRangeType) as List<IList<IRowData>>;
      theRowsNew = ik.GetVisRowRange(newKe.StateData, rowRangeType) as List<IList<IRowData>>;

      if (theRowsOld == null || theRowsNew == null)
      {
        return;
      }

      retConditions = CheckReplaceConditions(theRowsOld!, theRowsNew!);
      if (retConditions == null)
      {
        return;
      }

      for (var rowsPart = 0; rowsPart < theRowsOld.Count; rowsPart++)
      {
        var rowsFromBase = theRowsOld.ElementAt(rowsPart);
        var rowsFromMod = theRowsNew.ElementAt(rowsPart);

        if (retConditions.Length <= rowsPart || !retConditions[rowsPart]) //old and new must be compatible
        {
          break;
        }

        for (var row = 0; row < rowsFromBase.Count; row++)
        {
          var rowFromBase = rowsFromBase.ElementAt(row);
          var rowFromMod = rowsFromMod.ElementAt(row);
          var rowPos = rowsPart;
          if (rowFromBase.IsTechnicalRow)
          {
            rowPos = rowFromBase.RowIndex;
          }

          var ndKind = NeedleDataKind.ColorIndexFront;
          var ndColorsFront = rowFromBase.GetOrDefault<INeedleDataColorIndexFront>(ndKind);
          var ndColorsFront1 = rowFromMod.GetOrDefault<INeedleDataColorIndexFront>(ndKind);

          // Runs over the old module's needle count, which ReplaceInternal has already checked
          // equals the new module's count.
          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            // A color that is empty in the new module is not recorded, so the replace never writes
            // an empty color into the target state.
            if (ndColorsFront[ni].Key != ndColorsFront1[ni].Key &&
                ndColorsFront1[ni].Key != Key16.Empty.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = ndColorsFront1[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.ColorIndexRear;
          var ndColorsRear = rowFromBase.GetOrDefault<INeedleDataColorIndexRear>(ndKind);
          var ndColorsRear1 = rowFromMod.GetOrDefault<INeedleDataColorIndexRear>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            if (ndColorsRear[ni].Key != ndColorsRear1[ni].Key &&
                ndColorsRear1[ni].Key != Key16.Empty.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = ndColorsRear1[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          // Needle actions are compared only on technical rows, so design rows never get needle
          // action diffs from this step.
          if (rowFromBase.IsTechnicalRow)
          {
            ndKind = NeedleDataKind.NeedleActionFront;
            var ndActionFront = rowFromBase.GetOrDefault<INeedleDataNeedleActionFront>(ndKind);
            var ndActionFront1 = rowFromMod.GetOrDefault<INeedleDataNeedleActionFront>(ndKind);

            for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
            {
              if (ndActionFront[ni] != ndActionFront1[ni])
              {
                var diffInfoAtNeedle = new DiffenceInfoAtNeedle
                {
                  ndKind = ndKind,
                  xPos = ni,
                  yPos = rowPos,
                  value = (byte)ndActionFront1[ni],
                  isDesignRow = rowFromBase.IsDesignRow
                };
                diffListNd.Add(diffInfoAtNeedle);
              }
            } //  for (var ni ...

            ndKind = NeedleDataKind.NeedleActionRear;
            var ndActionRear = rowFromBase.GetOrDefault<INeedleDataNeedleActionRear>(ndKind);
            var ndActionRear1 = rowFromMod.GetOrDefault<INeedleDataNeedleActionRear>(ndKind);

            for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
            {
              if (ndActionRear[ni] != ndActionRear1[ni])
              {
                var diffInfoAtNeedle = new DiffenceInfoAtNeedle
                {
                  ndKind = ndKind,
                  xPos = ni,
                  yPos = rowPos,
                  value = (byte)ndActionRear1[ni],
                  isDesignRow = rowFromBase.IsDesignRow
                };
                diffListNd.Add(diffInfoAtNeedle);
              }
            } //  for (var ni ...
          } //  if (rowFromBase.IsTechnicalRow)

          // The stitch length, form and system modification kinds below are compared on every row,
          // whether it is technical or a design row.
          ndKind = NeedleDataKind.StitchLengthIndexFront;
          var stLinFront = rowFromBase.GetOrDefault<INeedleDataStitchLengthIndexFront>(ndKind);
          var stLinFront1 = rowFromMod.GetOrDefault<INeedleDataStitchLengthIndexFront>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = stLinFront[ni];
            var b = stLinFront1[ni];
            if (a.Key != b.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = stLinFront1[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.StitchLengthIndexRear;
          var stLinRear = rowFromBase.GetOrDefault<INeedleDataStitchLengthIndexRear>(ndKind);
          var stLinRear1 = rowFromMod.GetOrDefault<INeedleDataStitchLengthIndexRear>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = stLinRear[ni];
            var b = stLinRear1[ni];
            if (a.Key != b.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = stLinRear1[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.StitchLengthSecondFront;
          var stLinFrontS = rowFromBase.GetOrDefault<INeedleDataStitchLengthSecondFront>(ndKind);
          var stLinFrontS1 = rowFromMod.GetOrDefault<INeedleDataStitchLengthSecondFront>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = stLinFrontS[ni];
            var b = stLinFrontS1[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (byte)stLinFrontS1[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.StitchLengthSecondRear;
          var stLinRearS = rowFromBase.GetOrDefault<INeedleDataStitchLengthSecondRear>(ndKind);
          var stLinRearS1 = rowFromMod.GetOrDefault<INeedleDataStitchLengthSecondRear>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = stLinRearS[ni];
            var b = stLinRearS1[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (byte)stLinRearS1[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          // Symbols are compared only on design rows. A recorded symbol can also reset the
          // needle's actions and key in SetNeedleData.
          if (rowFromBase.IsDesignRow)
          {
            ndKind = NeedleDataKind.SymbolId;
            var ndSymbol = rowFromBase.GetOrDefault<INeedleDataSymbolId>(ndKind);
            var ndSymbol1 = rowFromMod.GetOrDefault<INeedleDataSymbolId>(ndKind);

            for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
            {
              var a = ndSymbol[ni];
              var b = ndSymbol1[ni];
              if (a != b)
              {
                var diffInfoAtNeedle = new DiffenceInfoAtNeedle
                {
                  ndKind = ndKind,
                  xPos = ni,
                  yPos = rowPos,
                  value = (ushort)ndSymbol1[ni],
                  isDesignRow = rowFromBase.IsDesignRow
                };
                diffListNd.Add(diffInfoAtNeedle);
              }
            } //  for (var ni ...
          } //  if (rowFromBase.IsDesignRow)

          ndKind = NeedleDataKind.FormModuleKey;
          var keKeys = rowFromBase.GetOrDefault<INeedleDataFormModuleKey>(ndKind);
          var keKeys1 = rowFromMod.GetOrDefault<INeedleDataFormModuleKey>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = keKeys[ni];
            var b = keKeys1[ni];
            if (a.Key != b.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = keKeys1[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.FormModuleKeyL1;
          var keKeysL1 = rowFromBase.GetOrDefault<INeedleDataFormModuleKeyL1>(ndKind);
          var keKeysL11 = rowFromMod.GetOrDefault<INeedleDataFormModuleKeyL1>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = keKeysL1[ni];
            var b = keKeysL11[ni];
            if (a.Key != b.Key)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = keKeysL11[ni].Key,
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.FormFlags;
          var formFlags = rowFromBase.GetOrDefault<INeedleDataFormFlags>(ndKind);
          var formFlags1 = rowFromMod.GetOrDefault<INeedleDataFormFlags>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = formFlags[ni];
            var b = formFlags1[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (int)formFlags1[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.FormFlagsL1;
          var formFlagsL11 = rowFromBase.GetOrDefault<INeedleDataFormFlagsL1>(ndKind);
          var formFlagsL111 = rowFromMod.GetOrDefault<INeedleDataFormFlagsL1>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = formFlagsL11[ni];
            var b = formFlagsL111[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (int)formFlagsL111[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.SystemModificationFront;
          var systemModFront = rowFromBase.GetOrDefault<INeedleDataSystemModificationFront>(ndKind);
          var systemModFront1 = rowFromMod.GetOrDefault<INeedleDataSystemModificationFront>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = systemModFront[ni];
            var b = systemModFront1[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (byte)systemModFront1[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...

          ndKind = NeedleDataKind.SystemModificationRear;
          var systemModRear = rowFromBase.GetOrDefault<INeedleDataSystemModificationRear>(ndKind);
          var systemModRear1 = rowFromMod.GetOrDefault<INeedleDataSystemModificationRear>(ndKind);

          for (var ni = 0; ni < oldKe.StateData.NrOfNeedles; ni++)
          {
            var a = systemModRear[ni];
            var b = systemModRear1[ni];
            if (a != b)
            {
              var diffInfoAtNeedle = new DiffenceInfoAtNeedle
              {
                ndKind = ndKind,
                xPos = ni,
                yPos = rowPos,
                value = (byte)systemModRear1[ni],
                isDesignRow = rowFromBase.IsDesignRow
              };
              diffListNd.Add(diffInfoAtNeedle);
            }
          } //  for (var ni ...
        } //  for (var row ...
      } //  for (var rowsPart ...
    } //  private void ComputeKeNeedleDataDiff(IRegionizedModuleData oldKe, IRegionizedModuleData newKe)

    /// <summary>
    /// Writes each diff's value at needle xPos of the target row, casting it back to the kind's
    /// type. Each kind reads a writable copy, changes one entry and sets it back. Kinds without a
    /// case are ignored.
    /// </summary>
    private void SetNeedleData(List<DiffenceInfoAtNeedle> diffsOfNeedle, IRowData destRow, int xPos)
    {
      foreach (var diffInfoAtNeedle in diffsOfNeedle)
      {
        var ndKind = diffInfoAtNeedle.ndKind;

        switch (ndKind)
        {
          case NeedleDataKind.SymbolId:
            var symbolIds = destRow.GetOrDefault<INeedleDataSymbolId>(diffInfoAtNeedle.ndKind).GetWriteable();
            symbolIds[xPos] = (SymbolId)(ushort)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, symbolIds);

            //inline expand
            if (diffInfoAtNeedle.value == 0)
            {
              //remove also possible inline
              var ndActionFront = destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
              var ndActionRear = destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
              var ndKeKey = destRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
              var ndOffsetX = destRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
              var ndOffsetY = destRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();

              ndActionFront[xPos] = destRow.State.DefaultNeedleData.DefaultNeedleActionFrontValue;
              ndActionRear[xPos] = destRow.State.DefaultNeedleData.DefaultNeedleActionRearValue;

              ndKeKey[xPos] = KeKey16.Empty;
              // Both offsets are set to 0xFFFF together with the empty key, and all five arrays
              // are written back below.
              ndOffsetX[xPos] = 0xFFFF;
              ndOffsetY[xPos] = 0xFFFF;

              destRow.Set(NeedleDataKind.NeedleActionFront, ndActionFront);
              destRow.Set(NeedleDataKind.NeedleActionRear, ndActionRear);
              destRow.Set(NeedleDataKind.KeKey, ndKeKey);
              destRow.Set(NeedleDataKind.KeOffsetX, ndOffsetX);
              destRow.Set(NeedleDataKind.KeOffsetY, ndOffsetY);
            }

            break;

          case NeedleDataKind.ColorIndexFront:
            var ndColorsFront = destRow.GetOrDefault<INeedleDataColorIndexFront>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndColorsFront[xPos] = (Key16)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndColorsFront);
            break;

          case NeedleDataKind.ColorIndexRear:
            var ndColorsRear = destRow.GetOrDefault<INeedleDataColorIndexRear>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndColorsRear[xPos] = (Key16)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndColorsRear);
            break;

          case NeedleDataKind.StitchLengthIndexFront:
            var stLinFront = destRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(diffInfoAtNeedle.ndKind).GetWriteable();
            stLinFront[xPos] = (Key16)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, stLinFront);
            break;

          case NeedleDataKind.StitchLengthIndexRear:
            var stLinRear = destRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(diffInfoAtNeedle.ndKind).GetWriteable();
            stLinRear[xPos] = (Key16)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, stLinRear);
            break;

          case NeedleDataKind.StitchLengthSecondFront:
            var stLinFrontS = destRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(diffInfoAtNeedle.ndKind).GetWriteable();
            stLinFrontS[xPos] = (StitchLengthSecondKind)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, stLinFrontS);
            break;

          case NeedleDataKind.StitchLengthSecondRear:
            var stLinRearS = destRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(diffInfoAtNeedle.ndKind).GetWriteable();
            stLinRearS[xPos] = (StitchLengthSecondKind)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, stLinRearS);
            break;

          case NeedleDataKind.NeedleActionFront:
          {
            var ndActionFront = destRow.GetOrDefault<INeedleDataNeedleActionFront>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndActionFront[xPos] = (NeedleActionId)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndActionFront);
            break;
          }

          case NeedleDataKind.NeedleActionRear:
          {
            var ndActionRear = destRow.GetOrDefault<INeedleDataNeedleActionRear>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndActionRear[xPos] = (NeedleActionId)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndActionRear);
            break;
          }

          case NeedleDataKind.FormModuleKey:
            var keKey = destRow.GetOrDefault<INeedleDataFormModuleKey>(diffInfoAtNeedle.ndKind).GetWriteable();

            // Only the raw Key is assigned, as recorded from the new module. The other members of
            // KeKey16 keep the values that object creation gives them.
            keKey[xPos] = new KeKey16
            {
              Key = (ushort)diffInfoAtNeedle.value
            };
            destRow.Set(diffInfoAtNeedle.ndKind, keKey);
            break;

          case NeedleDataKind.FormModuleKeyL1:
            var formFlagsL1Key = destRow.GetOrDefault<INeedleDataFormModuleKeyL1>(diffInfoAtNeedle.ndKind).GetWriteable();

            formFlagsL1Key[xPos] = new KeKey16
            {
              Key = (ushort)diffInfoAtNeedle.value
            };
            destRow.Set(diffInfoAtNeedle.ndKind, formFlagsL1Key);
            break;

          case NeedleDataKind.FormFlags:
            var formFlags = destRow.GetOrDefault<INeedleDataFormFlags>(diffInfoAtNeedle.ndKind).GetWriteable();

            // Form flags are stored as int in the diff and cast straight back to FormFlags,
            // without the byte narrowing used for the other enum kinds.
            formFlags[xPos] = (FormFlags)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, formFlags);
            break;

          case NeedleDataKind.FormFlagsL1:
            var formFlagsL1 = destRow.GetOrDefault<INeedleDataFormFlagsL1>(diffInfoAtNeedle.ndKind).GetWriteable();

            formFlagsL1[xPos] = (FormFlags)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, formFlagsL1);
            break;

          case NeedleDataKind.SystemModificationFront:
            var ndSystemFront = destRow.GetOrDefault<INeedleDataSystemModificationFront>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndSystemFront[xPos] = (SystemModificationKind)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndSystemFront);
            break;

          case NeedleDataKind.SystemModificationRear:
            var ndSystemRear = destRow.GetOrDefault<INeedleDataSystemModificationRear>(diffInfoAtNeedle.ndKind).GetWriteable();
            ndSystemRear[xPos] = (SystemModificationKind)(byte)diffInfoAtNeedle.value;
            destRow.Set(diffInfoAtNeedle.ndKind, ndSystemRear);
            break;
        } //  switch (ndKind)
      } //  foreach (var diffInfoAtNeedle ...
    } //  private void SetNeedleData(List<DiffenceInfoAtNeedle> diffsOfNeedle, IRowData destRow, int xPos)

    /// <summary>
    /// One control data difference: the kind, the writable value taken from the new module's row,
    /// the row position, and the design row flag of the old row it was compared with.
    /// </summary>
    private class DiffInfoCd
    {
      #region Public Fields

      public ControlDataKind cdKind;
      public IControlDataBaseRw controlData;
      public bool isDesignRow;

      /// <summary>
      /// The part index for non-technical rows or the RowIndex for technical rows. ReplaceData
      /// compares it with a needle's KeOffsetY.
      /// </summary>
      public int yPos;

      #endregion Public Fields
    } //  private class DiffInfoCd

    /// <summary>
    /// One needle difference: the needle data kind, the needle index and row position inside the
    /// module, the new module's value widened to int, and the old row's design row flag.
    /// </summary>
    private class DiffenceInfoAtNeedle
    {
      #region Public Fields

      public bool isDesignRow;

      public NeedleDataKind ndKind;

      /// <summary>
      /// Holds a key, enum or symbol value as int. SetNeedleData narrows it to ushort or byte
      /// depending on the kind before writing it.
      /// </summary>
      public int value;
      public int xPos;
      public int yPos;

      #endregion Public Fields
    } //  private class DiffenceInfoAtNeedle

    #endregion Private Methods
  } //  internal class KEReplace
} //  namespace Phx.Components.Technic
