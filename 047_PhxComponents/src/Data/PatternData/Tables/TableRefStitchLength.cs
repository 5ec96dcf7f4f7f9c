/*
 * Keeps a pattern project's stitch length items, hands out free NP indexes, and keeps each item's
 * stitch length group reference registered with the group table on add and on remove. Add prepares
 * an item's gauge values according to the shared IoStatus loading flag before the base add.
 * Template loading raises that flag while it runs, so the items it loads take the loading branch
 * of Add.
 */
using Phx.Components.Data.PatternData.PatternProject;
using System.Collections.ObjectModel;

using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefStitchLength" />.
/// </summary>
internal class TableRefStitchLength(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefStitchLength>(patternProject), ITableRefStitchLength
{
    /// <inheritdoc />
    public override ITableItemRefStitchLength CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefStitchLength(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.StitchLength;

    /// <summary>
    /// Returns the lowest index from 1 to 500 not used as NpIndex; a null NpIndex blocks nothing,
    /// so with 1, 2 and 4 in use the result is 3, and null means all 500 are taken.
    /// </summary>
    public ushort? GetNextFreeNPIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 500; index++)
        {
            if (Items.All(item => item.NpIndex is not { } keyValue || keyValue != index))
            {
                return index;
            }
        }
        return null;
    }
    /// <inheritdoc />
    public override bool Add(ITableItemRefStitchLength item)
    {
        // Outside loading or cloning, only the first gauge value is touched, and only in pattern
        // or pattern element projects with machine attribute data; ??= keeps an MM already set and
        // otherwise takes the MM the machine table gives for NP 1250.
        if (!IoStatus.IsLoadingOrCloningActive)
        {
            if (PatternProject.ProjectKind is PatternProjectKind.Pattern or PatternProjectKind.PatternElement
                && PatternProject.PatternCollection?.MachineData.Attrib != null)
            {
                IStitchLengthGaugeNpMmValue? value = item.MainNode.GaugeNpMmValues.FirstOrDefault();
                if (value != null)
                {
                    value.MmValue ??= PatternProject.PatternCollection!.MachineData.Attrib!.StitchLength.SearchWithNp(1250).MM;
                }
            }
        }
        else
        {
            // While loading or cloning, an item with no gauge values gets one per gauge id of the
            // own-module and template gauge list, each with NP 1250; values already present are
            // kept.
            if (0 == item.MainNode.GaugeNpMmValues.Count)
            {
                foreach (byte gaugeId in GaugeDefinitionForOwnModulesAndTemplates.GaugeIds)
                {
                    var sl = item.MainNode.CreateGaugeNpMmValue(gaugeId);
                    sl.NpValue = 1250;
                    item.MainNode.AddGaugeNpMmValue(sl);
                }
            }
        }

        // Records the item as a user of its group by passing empty as the old key and the group
        // key as the new one; Remove passes them the other way round.
        if (item.TableItemStitchLengthGroupKey != Key16.Empty)
        {
            UpdateTableUsed(Key16.Empty, item.TableItemStitchLengthGroupKey, TableKind.StitchLengthGroup, item);
        }

        return base.Add(item);
    }

    /// <inheritdoc />
    public override bool Remove(Key16 key, bool setModified)
    {
        if (ContainsKey(key))
        {
            ITableItemRefStitchLength item = this[key];
            if (item.TableItemStitchLengthGroupKey != Key16.Empty)
            {
                UpdateTableUsed(item.TableItemStitchLengthGroupKey, Key16.Empty, TableKind.StitchLengthGroup, item);
            }
        }

        return base.Remove(key, setModified);
    }

    #region Load, Save

    /// <inheritdoc />
    bool ITableRefStitchLength.LoadTemplate(System.Xml.Linq.YElement node, bool doOverwriteExisting) => LoadTemplate(node, null, doOverwriteExisting);

    /// <inheritdoc />
    bool ITableRefStitchLength.LoadTemplate(System.Xml.Linq.YElement node, byte gaugeId, bool doOverwriteExisting)
    {
        // The flag is lowered afterwards only if this call raised it, so an enclosing load keeps
        // it set.
        bool loadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
        if (!loadingOrCloningActive)
        {
            IoStatus.IsLoadingOrCloningActive = true;
        }

        bool result = LoadTemplate(node, gaugeId, doOverwriteExisting);

        if (!loadingOrCloningActive)
        {
            IoStatus.IsLoadingOrCloningActive = false;
        }
        return result;
    }

    /// <summary>
    ///   Loads this element from <paramref name="node" />.
    /// </summary>
    /// <param name="node">The source node.</param>
    /// <param name="doOverwriteExisting">
    ///   If <paramref name="doOverwriteExisting" /> is <see langword="true" />, existing items overwrite the original item.
    ///   If <see langword="false" />, existing items will be ignored.
    /// </param>
    internal bool LoadTemplate(System.Xml.Linq.YElement node, byte? gaugeId, bool doOverwriteExisting = false)
    {
        int version = node.VersionAttribute();
        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        if (version == 1)
        {
            foreach (System.Xml.Linq.YElement element in node.Elements())
            {
                var sl = (TableItemRefStitchLength)CreateItem();
                if (!sl.Load(element, gaugeId))
                {
                    return false;
                }

                // A loaded item with a new key is added, and is flagged as firmware unless
                // overwriting. With a known key it is copied over the existing item when
                // doOverwriteExisting is set; otherwise only that existing item is flagged as
                // firmware. A failed item load stops with false and leaves earlier items in place.
                if (!ContainsKey(sl.Key))
                {
                    if (!doOverwriteExisting)
                    {
                        SetFirmwareFlag(sl, true);
                    }

                    Add(sl);
                }
                else if (doOverwriteExisting)
                {
                    sl.CopyTo(this[sl.Key], false);
                }
                else
                {
                    SetFirmwareFlag(this[sl.Key], true);
                }
            }
        }
        else
        {
            // An unknown version is only reported, and the method still returns true.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        }

        return true;
    }
    #endregion
}
