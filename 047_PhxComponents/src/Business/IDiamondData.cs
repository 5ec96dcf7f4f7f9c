/*
 * Defines a position enum and an interface for the data of a diamond pattern element. The element
 * has five plain diamond positions and several paired fancy positions, each with Key16 colors,
 * front and rear needle actions and fancy stitch ids. The interface's methods take an
 * IDiamondData, another IDiamondDatas or an enum position with a color, so one element's data can
 * be filled from or matched to another.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Backed by byte, so every value must stay within 0–255; the default value of the enum is
    /// Undefined.
    /// </summary>
    public enum DiamondDataArray : byte
    {
        Undefined = 0,

        /// <summary>
        /// The five diamond positions take the values 1 to 5, counting on from Undefined = 0.
        /// </summary>
        DiamondLeftLower,

        DiamondLeftUpper,

        DiamondCenter,

        DiamondRightLower,

        DiamondRightUpper,

        /// <summary>
        /// Fancy positions come in First/Second pairs and take the values 6 to 19. Together with
        /// the diamond members that makes 19, as many as the Key16 color properties of
        /// IDiamondDatas.
        /// </summary>
        FancyLeftLowerFirst,

        FancyLeftLowerSecond,

        FancyLeftUpperFirst,

        FancyLeftUpperSecond,

        FancyCenterFirst,

        FancyCenterSecond,

        FancyCenterRightFirst,

        FancyCenterRightSecond,

        FancyCenterLeftFirst,

        FancyCenterLeftSecond,

        FancyRightLowerFirst,

        FancyRightLowerSecond,

        FancyRightUpperFirst,

        FancyRightUpperSecond
    }

    /// <summary>
    /// The fixed Guid gives the interface a stable COM identity. Changing it breaks any client
    /// bound to the old one.
    /// </summary>
    [Guid("70A51E91-466F-4D0F-9555-552C8CE8BB05")]
    public interface IDiamondDatas
    {
        Key16 ColorLeftUp { get; set; }

        Key16 ColorLeftDown { get; set; }

        Key16 ColorRightUp { get; set; }

        Key16 ColorRightDown { get; set; }

        Key16 ColorCenter { get; set; }

        /// <summary>
        /// Each needle action position has a matching Rear property, so front and rear are set
        /// separately.
        /// </summary>
        NeedleActionId NaLeftUp { get; set; }

        NeedleActionId NaLeftUpRear { get; set; }

        NeedleActionId NaLeftDown { get; set; }

        NeedleActionId NaLeftDownRear { get; set; }

        NeedleActionId NaRightUp { get; set; }

        NeedleActionId NaRightUpRear { get; set; }

        NeedleActionId NaRightDown { get; set; }

        NeedleActionId NaRightDownRear { get; set; }

        NeedleActionId NaCenter { get; set; }

        NeedleActionId NaCenterRear { get; set; }

        /// <summary>
        /// Each fancy group has two stitch ids, two colors and four needle actions: First,
        /// FirstRear, Second and SecondRear.
        /// </summary>
        UnionKeKeyOrId FancyStitchIdLeftUpperFirst { get; set; }

        UnionKeKeyOrId FancyStitchIdLeftUpperSecond { get; set; }

        Key16 ColorLeftUpperFirst { get; set; }

        Key16 ColorLeftUpperSecond { get; set; }

        NeedleActionId NaLeftUpperFirst { get; set; }

        NeedleActionId NaLeftUpperFirstRear { get; set; }

        NeedleActionId NaLeftUpperSecond { get; set; }

        NeedleActionId NaLeftUpperSecondRear { get; set; }

        UnionKeKeyOrId FancyStitchIdLeftLowerFirst { get; set; }

        UnionKeKeyOrId FancyStitchIdLeftLowerSecond { get; set; }

        Key16 ColorLeftLowerFirst { get; set; }

        Key16 ColorLeftLowerSecond { get; set; }

        NeedleActionId NaLeftLowerFirst { get; set; }

        NeedleActionId NaLeftLowerFirstRear { get; set; }

        NeedleActionId NaLeftLowerSecond { get; set; }

        NeedleActionId NaLeftLowerSecondRear { get; set; }

        /// <summary>
        /// The center group has six colors (center, center right, center left) but only two stitch
        /// ids and four needle actions.
        /// </summary>
        UnionKeKeyOrId FancyStitchIdCenterFirst { get; set; }

        UnionKeKeyOrId FancyStitchIdCenterSecond { get; set; }

        Key16 ColorCenterFirst { get; set; }

        Key16 ColorCenterSecond { get; set; }

        Key16 ColorCenterRightFirst { get; set; }

        Key16 ColorCenterRightSecond { get; set; }

        Key16 ColorCenterLeftFirst { get; set; }

        Key16 ColorCenterLeftSecond { get; set; }

        NeedleActionId NaCenterFirst { get; set; }

        NeedleActionId NaCenterFirstRear { get; set; }

        NeedleActionId NaCenterSecond { get; set; }

        NeedleActionId NaCenterSecondRear { get; set; }

        UnionKeKeyOrId FancyStitchIdRightUpperFirst { get; set; }

        UnionKeKeyOrId FancyStitchIdRightUpperSecond { get; set; }

        Key16 ColorRightUpperFirst { get; set; }

        Key16 ColorRightUpperSecond { get; set; }

        NeedleActionId NaRightUpperFirst { get; set; }

        NeedleActionId NaRightUpperFirstRear { get; set; }

        NeedleActionId NaRightUpperSecond { get; set; }

        NeedleActionId NaRightUpperSecondRear { get; set; }

        UnionKeKeyOrId FancyStitchIdRightLowerFirst { get; set; }

        UnionKeKeyOrId FancyStitchIdRightLowerSecond { get; set; }

        Key16 ColorRightLowerFirst { get; set; }

        Key16 ColorRightLowerSecond { get; set; }

        NeedleActionId NaRightLowerFirst { get; set; }

        NeedleActionId NaRightLowerFirstRear { get; set; }

        NeedleActionId NaRightLowerSecond { get; set; }

        NeedleActionId NaRightLowerSecondRear { get; set; }

        /// <summary>
        /// Belongs to no position group; it is a single stitch id for the whole element.
        /// </summary>
        UnionKeKeyOrId FancyStitchBreak { get; set; }

        void Init();

        void Set(IDiamondData diamondData);

        void SetColor(IDiamondData diamondData);

        /// <summary>
        /// Sets one color slot chosen by the enum value instead of a named property.
        /// </summary>
        void SetColor(DiamondDataArray eDiamondData, Key16 color);

        void UpdateDiamondData(IDiamondDatas diamondDatas);

        void UpdateDiamondDataYarnCarrierColors(IDiamondDatas diamondDatas);

        void SetColorToIDiamondData(IDiamondData diamondData);
    }
}
