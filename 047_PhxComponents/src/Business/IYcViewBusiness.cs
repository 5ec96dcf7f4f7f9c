/*
 * Declares the Yc view operations on orders, single patterns and recolor slim states. Checks cover
 * whether a Yc slot object, or only its technic color or only its yarn carrier, can move to a
 * position or magazin, be combined or be swapped. RailControlSet methods and
 * MoveYcSlotObjectsToMagazin apply moves. Lookups map between uint yarn-area ids, Yc or magazin
 * keys, color-parameter keys and design-color keys. Edits cover plating, Ms and Sen2-to-Sen4 data,
 * and Init takes an IAllRegionsRecolor.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Dalranix.Cps.Algorithms;

namespace Phx.Components.Business
{
    [Guid("992B208C-4B01-41F2-AAB8-7730A67078EF")]
    public interface IYcViewBusiness:ICleanup
    {
        void Init(IAllRegionsRecolor allRegionsRecolor);

        /// <summary>
        /// Checks with table-item and yarn-area objects, whereas SetYcDefinitionColorToYarnAreas
        /// takes a plain Key16 and uint yarn-area ids, so the two calls cannot share argument
        /// values directly.
        /// </summary>
        bool CanSetYcDefinitionColorToYarnAreas(
            ITableItemRefColor ycDefinitionColor,
            IReadOnlyList<IYarnAreaData> yarnAreasToSet,
            IRecolorSlimStateData recolorSlimState);

        bool SetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet, IRecolorSlimStateData recolorSlimState);

        /// <summary>
        /// The twelve move, combine and swap checks come in threes: whole slot object, technic
        /// color only, and yarn carrier only. All of them take an IOrderData.
        /// </summary>
        bool CanCompleteYcSlotObjectMovedToPosition(
            ITableItemRefYc sourceItem,
            ITableItemRefYc targetItem,
            IOrderData order);

        /// <summary>
        /// technikColorKey defaults to 0 here and in the technic-color combine check, but the
        /// magazin and swap technic-color checks take no such key.
        /// </summary>
        bool CanTechnicColorOfYcSlotObjectMovedToPosition(
            ITableItemRefYc sourceYcItem,
            ITableItemRefYc targetYcItem,
            IOrderData order,
            ushort technikColorKey = 0);

        bool CanYarncarrierOfYcSlotObjectMovedToPosition(
            ITableItemRefYc sourceItem,
            ITableItemRefYc targetItem,
            IOrderData order);

        bool CanCompleteYcSlotObjectMovedToMagazin(
            ITableItemRefYc sourceItem,
            BasePosition positionInMagazin,
            IOrderData order);

        bool CanTechnicColorOfYcSlotObjectMovedToMagazin(
            ITableItemRefYc sourceItem,
            BasePosition positionInMagazin,
            IOrderData order);

        bool CanYarncarrierOfYcSlotObjectMovedToMagazin(
            ITableItemRefYc sourceItem,
            BasePosition positionInMagazin,
            IOrderData order);

        bool CanCompleteYcSlotObjectsBeCombined(
            ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem,
            ITableItemRefYc secondToRemoveYcOrMagazinItem,
            IOrderData order);

        bool CanTechnicColorOfYcSlotObjectsBeCombined(
            ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem,
            ITableItemRefYc secondToRemoveYcOrMagazinItem,
            IOrderData order,
            ushort technikColorKey = 0
        );

        bool CanYarncarrierOfYcSlotObjectsBeCombined(
            ITableItemRefYc firstAndFurtherExistingYcOrMagazinItem,
            ITableItemRefYc secondToRemoveYcOrMagazinItem,
            IOrderData order);

        bool CanCompleteYcSlotObjectsBeSwapped(
            ITableItemRefYc firstYcOrMagazinItem,
            ITableItemRefYc secondYcOrMagazinItem,
            IOrderData order);

        bool CanTechnicColorOfYcSlotObjectsBeSwapped(
            ITableItemRefYc firstYcOrMagazinItem,
            ITableItemRefYc secondYcOrMagazinItem,
            IOrderData order);

        bool CanYarncarrierOfYcSlotObjectsBeSwapped(
            ITableItemRefYc firstYcOrMagazinItem,
            ITableItemRefYc secondYcOrMagazinItem,
            IOrderData order);

        /// <summary>
        /// The Key16-to-Key16 dictionary admits each key once, so one key cannot map to two targets
        /// in a single call.
        /// </summary>
        void ReplaceYarnCarriers(
            Dictionary<Key16, Key16> ycOrMagazinMainNumbersToChange, 
            IOrderData order,
            bool includeYarnAreasWithTechnicalColors);

        void UpdateYcTableFixedType(IRecolorSlimStateData recolorSlimState);

        /// <summary>
        /// The lookups below translate between uint yarn-area ids and Key16 keys. Those taking
        /// ISinglePatternData work on one pattern; the two taking IOrderData work on an order.
        /// </summary>
        IList<uint> GetYarnAreasForSameYc(
            IList<uint> yarnAreas,
            ISinglePatternData singlePattern);

        IList<Key16> GetYcOrMagazinKeysBasedOnYarnAreas(
            IList<uint> yarnAreas,
            ISinglePatternData singlePattern);

        IList<Key16> GetColorParameterKeysForYc(
            IList<uint> yarnAreas,
            ISinglePatternData singlePattern);

        IList<uint> GetYarnAreasForYc(
            IList<Key16> ycOrMagazinKeys,
            IOrderData orderData);

        IList<Key16> GetDesignColorKeysForYc(
            IList<Key16> ycOrMagazinKeys,
            IOrderData orderData);

        IList<uint> GetYarnAreasForColorParameterColors(
            IList<Key16> colorParameterColor,
            ISinglePatternData singlePattern);

        IList<Key16> GetYcOrMagazinKeysForDesignColors(
            IList<Key16> designColors,
            ISinglePatternData singlePattern);

        /// <summary>
        /// The plating and Ms variants share one shape: a color key, the old and new Yc or magazin
        /// key, and the recolor slim state they apply to.
        /// </summary>
        void ChangeYcForPlatingColor(
            Key16 platingYcColor,
            Key16 oldYcOrMagazinColor,
            Key16 newYcOrMagazinColor,
            IRecolorSlimStateData recolorSlimState);

        void ChangeYcForMsColor(
            Key16 msYcColor,
            Key16 oldYcOrMagazinColor,
            Key16 newYcOrMagazinColor,
            IRecolorSlimStateData recolorSlimState);

        /// <summary>
        /// Each tuple pairs two Yc table items, so one call can carry several moves for the same
        /// order.
        /// </summary>
        void MoveYcSlotObjectsToMagazin(
            List<(ITableItemRefYc, ITableItemRefYc)> itemsToMove,
            IOrderData order);

        /// <summary>
        /// Of the three RailControlSet methods, the complete and yarn-carrier ones take a
        /// SlotEditType and return bool. The technic-color one returns void and takes an optional
        /// key instead.
        /// </summary>
        bool RailControlSetCompleteYcSlotObject(
            ITableItemRefYc movedYcTableItem,
            ITableItemRefYc destinationYcTableItem,
            IOrderData order,
            SlotEditType slotEditType);

        void RailControlSetTechnicColor(
            ITableItemRefYc movedYcTableItem,
            ITableItemRefYc destinationYcTableItem,
            IOrderData order,
            ushort technikColorKey = 0);

        bool RailControlSetYarnCarrier(
            ITableItemRefYc movedYcTableItem,
            ITableItemRefYc destinationYcTableItem,
            IOrderData order,
            SlotEditType slotEditType);

        /// <summary>
        /// Copy defaults initSen2To4Data to false, while InitYcItemWithoutStaticData requires it
        /// explicitly.
        /// </summary>
        void CopyYcItemWithoutStaticData(ITableItemRefYc sourceItem, ITableItemRefYc targetItem, bool initSen2To4Data = false);
        void InitYcItemWithoutStaticData(ITableItemRefYc sourceItem, bool initSen2To4Data);
        void InitYcItemSen2To4Data(ITableItemRefYc sourceItem);

        bool CanEditYcPlatingOrMsColor();

        void UpdateYcItemProperty(ITableItemRefYc changedItem, TableItemRefYcProperties changedProperty);

        /// <summary>
        /// Returns the same IDictionary&lt;Key16,bool&gt; type that
        /// ChangeYcColorInWholePatternProject takes as usedInformation, so its result can be passed
        /// straight through.
        /// </summary>
        IDictionary<Key16, bool> GetUsedYcColorsFromWholePatternProject(IPatternProjectData patternProject);

        void ChangeYcColorInWholePatternProject(
            IPatternProjectData patternProject,
            Key16 sourceYcColor,
            Key16 targetYcColor,
            bool exchangeColors,
            bool moveTechnicalColorToNewYc,
            IDictionary<Key16, bool> usedInformation);

        bool IsSen2ToSen4DataConsistent(ITableRefYc yctable, int senCount);
        void ResetSen2ToSen4Data(ITableRefYc yctable);
        void ChangeColorsForMultipieceKnitting(IStateDataBase state, IOrderData order, int firstNeedleOfRightPiece);
    }
}
