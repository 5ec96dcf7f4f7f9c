/*
 * Holds the row sintral function call entries of a pattern project, allocates keys and sort
 * indexes, and saves the table in its own format. Add gives any entry with SortIndex 0 the next
 * index after the current maximum. Save writes only version 1 of dataset011 and writes nothing for
 * firmware modules, color arrangements or module arrangements. Outside Pattern projects it leaves
 * out entries that are both unused and overwritable.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.UsedFlags;

namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// A collection of <see cref="ITableItemRefRowSintralFunctionCall"/> items
  /// </summary>
  internal class TableRefRowSintralFunctionCall : TableRefBase<ITableItemRefRowSintralFunctionCall>, ITableRefRowSintralFunctionCall
  {
    #region CTOR

    public TableRefRowSintralFunctionCall([NotNull] PatternProjectData patternProject) : base(patternProject) { }

    #endregion

    #region ITableRef (IPatternData) Members
    IPatternProjectData ITableRefRowSintralFunctionCall.PatternProject
    {
      get { return (IPatternProjectData) Presenter; }
    }

    [NotNull]
    internal PatternProjectData PatternProject
    {
      get { return (PatternProjectData) Presenter; }
    }

    #endregion

    #region ITableRef Members
    public override ITableItemRefRowSintralFunctionCall CreateItem()
    {
      return new TableItemRefRowSintralFunctionCall(null);
    }

    public override TableKind Kind
    {
      get { return TableKind.RowSintralFunctionCall; }
    }

    public Key16 GetNextFreeKey()
    {
      // Scans keys 33001 to 65534 and returns the first free one, throwing
      // NotFiniteNumberException when all are taken.
      for (ushort i = 33001; i < 65535; i++)
      {
        if (!items.ContainsKey((Key16) i)) return new Key16(i);
      }
      throw new NotFiniteNumberException("no more free keys available");
    }

    public ushort GetNextSortIndex()
    {
      // An empty table starts at 1; otherwise the result is the maximum plus one, so indexes 1, 4
      // and 2 give 5.
      var index = items.Count == 0 ?
                  (ushort)1 :
                  (ushort)(items.Values.Cast<TableItemRefRowSintralFunctionCall>().Max(_ => _.SortIndex) + 1);
      return index;
    }

    public override bool Add(ITableItemRefRowSintralFunctionCall item)
    {
      // A SortIndex of 0 counts as unset, so it is replaced before the base stores the entry.
      if (item.SortIndex == 0) item.SortIndex = GetNextSortIndex();
      return base.Add(item);
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // A value of -1 means the schema has no dataset011 version, and then the base save is used.
      var dataset = schema[StorageDataIdentifier.dataset011];
      if (dataset != -1)
      {
        var removeUnusedEntries = true;

        // do not save the sintral functions in firmware tables
        switch (PatternProject.ProjectKind)
        {
          case PatternProjectKind.KnittingElement:
            // Only the first module region host is checked. Returning null leaves this table out
            // of the saved data.
            if (PatternProject.ModuleCollection.ModuleRegionHosts[0].Module.MetaData.IsFirmware) return null;
            break;

          case PatternProjectKind.ColorArrangement:
            if (PatternProject.ColorArrangementCollection.ColorArrangements[0].MetaData.IsFirmware) return null;
            break;

          case PatternProjectKind.ModuleArrangement:
            if (PatternProject.ModuleArrangementCollection.ModuleArrangements[0].MetaData.IsFirmware) return null;
            break;

          case PatternProjectKind.Pattern:
            // Pattern projects keep every entry, used or not.
            removeUnusedEntries = false; //  this whole stuff can be abolished or replaced when the Edit Signals becomes obsolete
            break;
          default:
            break;
        }

        if (dataset == 1)
        {
          var used = PatternProject.UsedInformation;
          // The table is locked while it is read, so entries cannot change during the save.
          lock (items)
          {
            foreach (var pair in items)
            {
              var item = (TableItemRefRowSintralFunctionCall) pair.Value;
              // An entry is skipped only when removal is enabled, its key is unused and it is
              // overwritable.
              if (removeUnusedEntries && !used.IsTableKeyUsed(Kind, pair.Key) && item.IsOverwritable)
              {
                // skip, not in use
              }
              else targetNode.Add(pair.Value.Save(schema, new YElement("e")));
            }
          }
          // The version attribute is set only if at least one entry was written. A node left with
          // no attributes gives null.
          if (targetNode.HasElements) targetNode.SetAttributeValue("v", dataset);
          if (!targetNode.HasAttributes) return null;

          return targetNode;
        }

        // Any dataset version other than 1 throws, naming this type and the version.
        throw new VersionNotFoundException(GetType().FullName + ": " + dataset);
      }
      return base.Save(schema, targetNode);
    }

    #endregion
  }
}
