/*
 * Collects statistics for a pattern's state data. It builds status information from the state
 * database and a storage whose per-table dictionaries are pre-filled with one item for each table
 * key the state data uses. The constructor creates the storage before filling it, so the
 * dictionaries exist when InitDictionaries runs. Callers reach the items through Storage and can
 * switch the needle-action combining flag afterwards.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticsToolDataContainer
{
    public StatisticsToolDataContainer(IStateDataBase stateDataBase, bool onlyShape)
    {
        Info = new StatisticsToolStatusInformation(stateDataBase, onlyShape);
        Storage = new StatisticsToolDataStorage();
        InitDictionaries(stateDataBase);
    }

    public StatisticsToolStatusInformation Info { get; }

    public IStatisticsToolDataStorage Storage { get; }

    /// <summary>
    /// The cast succeeds because the constructor always assigns a StatisticsToolDataStorage to
    /// Storage, and the interface does not expose this flag.
    /// </summary>
    public void SetCombineNeedleActionAndKnittingElements(bool value)
    {
        ((StatisticsToolDataStorage)Storage).CombineNeedleActionAndKnittingElements = value;
    }

    /// <summary>
    /// Each of the seven table kinds is handled the same way: it queries the used keys of that
    /// kind, then adds one StatisticTableBaseItem per new key to the matching dictionary.
    /// </summary>
    private void InitDictionaries(IStateDataBase stateDataBase)
    {
        foreach (Key16 itK in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.TakeDownMain))
        {
            // The ContainsKey check stops a key that GetUsedTableKeys lists twice from making Add
            // throw, and the first item for that key is kept.
            if (!Storage.TakeDownMains.ContainsKey(itK))
            {
                Storage.TakeDownMains.Add(itK, new StatisticTableBaseItem(itK, Phx.Components.Data.PatternData.Tables.TableKind.TakeDownMain));
            }
        }

        foreach (Key16 itK2 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.CarriageSpeed))
        {
            if (!Storage.CarriageSpeeds.ContainsKey(itK2))
            {
                Storage.CarriageSpeeds.Add(itK2, new StatisticTableBaseItem(itK2, Phx.Components.Data.PatternData.Tables.TableKind.CarriageSpeed));
            }
        }

        foreach (Key16 itK3 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.TakeDownAuxiliary))
        {
            if (!Storage.TakeDownAuxiliaries.ContainsKey(itK3))
            {
                Storage.TakeDownAuxiliaries.Add(itK3, new StatisticTableBaseItem(itK3, Phx.Components.Data.PatternData.Tables.TableKind.TakeDownAuxiliary));
            }
        }

        foreach (Key16 itK4 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.RackingCorrection))
        {
            if (!Storage.RackingCorrections.ContainsKey(itK4))
            {
                Storage.RackingCorrections.Add(itK4, new StatisticTableBaseItem(itK4, Phx.Components.Data.PatternData.Tables.TableKind.RackingCorrection));
            }
        }

        foreach (Key16 itK5 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.PresserFootCorrection))
        {
            if (!Storage.PresserFootCorrections.ContainsKey(itK5))
            {
                Storage.PresserFootCorrections.Add(itK5, new StatisticTableBaseItem(itK5, Phx.Components.Data.PatternData.Tables.TableKind.PresserFootCorrection));
            }
        }

        // Cycle table keys go into CycleCounters.
        foreach (Key16 itK6 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.Cycle))
        {
            if (!Storage.CycleCounters.ContainsKey(itK6))
            {
                Storage.CycleCounters.Add(itK6, new StatisticTableBaseItem(itK6, Phx.Components.Data.PatternData.Tables.TableKind.Cycle));
            }
        }

        // FournisseurIndex keys go into Fournisseurs.
        foreach (Key16 itK7 in stateDataBase.UsedInformation.GetUsedTableKeys(Phx.Components.Data.PatternData.Tables.TableKind.FournisseurIndex))
        {
            if (!Storage.Fournisseurs.ContainsKey(itK7))
            {
                Storage.Fournisseurs.Add(itK7, new StatisticTableBaseItem(itK7, Phx.Components.Data.PatternData.Tables.TableKind.FournisseurIndex));
            }
        }
    }
}
