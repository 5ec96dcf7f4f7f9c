/*
 * Holds a flat, changeable copy of one diamond pattern position: five filling colors, front and
 * rear needle actions for each filling area, and five fancy-stitch slots, each with a first and
 * second element, a color and a front/rear needle-action pair per element, plus four extra center
 * colors and a break element. Init puts everything into a neutral state: colors get the
 * ushort.MaxValue key, needle actions get PoweredOff and elements get the emptyKeKeyOrId field.
 * Set and SetColor(IDiamondData) pull values from an IDiamondData, SetColorToIDiamondData pushes
 * colors back, and SetColor(DiamondDataArray, Key16) edits one color. UpdateDiamondData merges
 * another IDiamondDatas and treats the MaxValue key as "no value". Both update methods reset a
 * fancy-stitch slot's element and needle actions when its color becomes Key16.Empty.
 */
#nullable enable
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    #region DiamondDatas

    /// <summary>
    /// Every property is a plain auto-property with no validation. A fancy-stitch color is kept in
    /// step with its element and needle actions only by the update methods below, not by the
    /// setters. Setting a color to Key16.Empty through its property therefore leaves that slot's
    /// element and needle actions as they were.
    /// </summary>
    class DiamondDatas : IDiamondDatas
    {
        #region IDiamondDatas Members

        /// <summary>
        /// Filling colors of the five diamond areas. Init sets each one to the ushort.MaxValue key.
        /// UpdateDiamondData reads that key in its source as meaning the value is absent and does
        /// not copy it.
        /// </summary>
        public Key16 ColorLeftUp { get; set; }
        public Key16 ColorLeftDown { get; set; }
        public Key16 ColorRightUp { get; set; }
        public Key16 ColorRightDown { get; set; }
        public Key16 ColorCenter { get; set; }
        /// <summary>
        /// Front and rear needle actions of the five filling areas. Set fills the unsuffixed
        /// property from the Front member and the Rear-suffixed property from the Rear member of
        /// the matching needle-action object. Both fall back to PoweredOff when that object is
        /// null. Of the methods here, only Init and Set write these ten.
        /// </summary>
        public NeedleActionId NaLeftUp { get; set; }
        public NeedleActionId NaLeftUpRear { get; set; }
        public NeedleActionId NaLeftDown { get; set; }
        public NeedleActionId NaLeftDownRear { get; set; }
        public NeedleActionId NaRightUp { get; set; }
        public NeedleActionId NaRightUpRear { get; set; }
        public NeedleActionId NaRightDown { get; set; }
        public NeedleActionId NaRightDownRear { get; set; }
        public NeedleActionId NaCenter { get; set; }
        public NeedleActionId NaCenterRear { get; set; }
        /// <summary>
        /// Left upper fancy-stitch slot: a first and a second element, each with its own color and
        /// front/rear needle actions. Set fills it from the LeftUp fancy-stitch members of
        /// IDiamondData, and the other four slots below use the same layout.
        /// </summary>
        public UnionKeKeyOrId FancyStitchIdLeftUpperFirst { get; set; }
        public UnionKeKeyOrId FancyStitchIdLeftUpperSecond { get; set; }
        public Key16 ColorLeftUpperFirst { get; set; }
        public Key16 ColorLeftUpperSecond { get; set; }
        public NeedleActionId NaLeftUpperFirst { get; set; }
        public NeedleActionId NaLeftUpperFirstRear { get; set; }
        public NeedleActionId NaLeftUpperSecond { get; set; }
        public NeedleActionId NaLeftUpperSecondRear { get; set; }
        /// <summary>
        /// Left lower slot, filled from the LeftDown fancy-stitch members of IDiamondData, so Lower
        /// here corresponds to Down there.
        /// </summary>
        public UnionKeKeyOrId FancyStitchIdLeftLowerFirst { get; set; }
        public UnionKeKeyOrId FancyStitchIdLeftLowerSecond { get; set; }
        public Key16 ColorLeftLowerFirst { get; set; }
        public Key16 ColorLeftLowerSecond { get; set; }
        public NeedleActionId NaLeftLowerFirst { get; set; }
        public NeedleActionId NaLeftLowerFirstRear { get; set; }
        public NeedleActionId NaLeftLowerSecond { get; set; }
        public NeedleActionId NaLeftLowerSecondRear { get; set; }
        /// <summary>
        /// Center slot elements. ColorCenterFirst and ColorCenterSecond are its colors; the four
        /// center right and center left colors after them have no element or needle actions of
        /// their own.
        /// </summary>
        public UnionKeKeyOrId FancyStitchIdCenterFirst { get; set; }
        public UnionKeKeyOrId FancyStitchIdCenterSecond { get; set; }
        public Key16 ColorCenterFirst { get; set; }
        public Key16 ColorCenterSecond { get; set; }
        /// <summary>
        /// Set and SetColor(IDiamondData) copy the center fancy-stitch colors into these, so right
        /// after either call they equal ColorCenterFirst and ColorCenterSecond.
        /// SetColor(DiamondDataArray, Key16) and UpdateDiamondData can change them separately
        /// afterwards.
        /// </summary>
        public Key16 ColorCenterRightFirst { get; set; }
        public Key16 ColorCenterRightSecond { get; set; }
        /// <summary>
        /// Set and SetColor(IDiamondData) fill these from the LeftDown fancy-stitch colors, so
        /// right after either call they equal ColorLeftLowerFirst and ColorLeftLowerSecond.
        /// SetColorToIDiamondData writes back neither these nor the two center right colors.
        /// </summary>
        public Key16 ColorCenterLeftFirst { get; set; }
        public Key16 ColorCenterLeftSecond { get; set; }
        public NeedleActionId NaCenterFirst { get; set; }
        public NeedleActionId NaCenterFirstRear { get; set; }
        public NeedleActionId NaCenterSecond { get; set; }
        public NeedleActionId NaCenterSecondRear { get; set; }
        /// <summary>
        /// Right upper slot, filled from the RightUp fancy-stitch members of IDiamondData.
        /// </summary>
        public UnionKeKeyOrId FancyStitchIdRightUpperFirst { get; set; }
        public UnionKeKeyOrId FancyStitchIdRightUpperSecond { get; set; }
        public Key16 ColorRightUpperFirst { get; set; }
        public Key16 ColorRightUpperSecond { get; set; }
        public NeedleActionId NaRightUpperFirst { get; set; }
        public NeedleActionId NaRightUpperFirstRear { get; set; }
        public NeedleActionId NaRightUpperSecond { get; set; }
        public NeedleActionId NaRightUpperSecondRear { get; set; }
        /// <summary>
        /// Right lower slot, filled from the RightDown fancy-stitch members of IDiamondData.
        /// </summary>
        public UnionKeKeyOrId FancyStitchIdRightLowerFirst { get; set; }
        public UnionKeKeyOrId FancyStitchIdRightLowerSecond { get; set; }
        public Key16 ColorRightLowerFirst { get; set; }
        public Key16 ColorRightLowerSecond { get; set; }
        public NeedleActionId NaRightLowerFirst { get; set; }
        public NeedleActionId NaRightLowerFirstRear { get; set; }
        public NeedleActionId NaRightLowerSecond { get; set; }
        public NeedleActionId NaRightLowerSecondRear { get; set; }
        /// <summary>
        /// Break element. Set copies it from FancyStitchBreakElementKeyOrId and Init resets it;
        /// neither update method nor any color method touches it.
        /// </summary>
        public UnionKeKeyOrId FancyStitchBreak { get; set; }

        #endregion
        /// <summary>
        /// Value copied into element properties to mark them as holding no element, by Init and by
        /// both update methods when a slot's color is Empty. It is not assigned within this class,
        /// so those resets store whatever value the field holds at the time of the call.
        /// </summary>
        public UnionKeKeyOrId emptyKeKeyOrId;

        /// <summary>
        /// After this call, all 19 colors hold the ushort.MaxValue key, all 30 needle-action
        /// properties hold PoweredOff, and all 11 element properties, FancyStitchBreak included,
        /// hold emptyKeKeyOrId. An instance later passed as the source of UpdateDiamondData needs
        /// this call first, so that its untouched colors are skipped; the skip test recognizes only
        /// the MaxValue key.
        /// </summary>
        public void Init()
        {
            // The ushort.MaxValue key marks a color as unset. UpdateDiamondData compares against
            // exactly this key, so a color left at it in a source instance is not copied over the
            // target's color.
            ColorLeftUp = (Key16)ushort.MaxValue;
            ColorLeftDown = (Key16)ushort.MaxValue;
            ColorRightUp = (Key16)ushort.MaxValue;
            ColorRightDown = (Key16)ushort.MaxValue;
            ColorCenter = (Key16)ushort.MaxValue;

            // Set uses the same PoweredOff when a needle-action object is missing, so a reset
            // instance and one set from data without needle actions hold the same value here.
            NaLeftUp = NeedleActionId.PoweredOff;
            NaLeftUpRear = NeedleActionId.PoweredOff;
            NaLeftDown = NeedleActionId.PoweredOff;
            NaLeftDownRear = NeedleActionId.PoweredOff;
            NaRightUp = NeedleActionId.PoweredOff;
            NaRightUpRear = NeedleActionId.PoweredOff;
            NaRightDown = NeedleActionId.PoweredOff;
            NaRightDownRear = NeedleActionId.PoweredOff;
            NaCenter = NeedleActionId.PoweredOff;
            NaCenterRear = NeedleActionId.PoweredOff;

            // Each fancy-stitch slot is reset as a unit: both elements, both colors and all four
            // needle actions.
            FancyStitchIdLeftUpperFirst = emptyKeKeyOrId;
            FancyStitchIdLeftUpperSecond = emptyKeKeyOrId;
            ColorLeftUpperFirst = (Key16)ushort.MaxValue;
            ColorLeftUpperSecond = (Key16)ushort.MaxValue;
            NaLeftUpperFirst = NeedleActionId.PoweredOff;
            NaLeftUpperFirstRear = NeedleActionId.PoweredOff;
            NaLeftUpperSecond = NeedleActionId.PoweredOff;
            NaLeftUpperSecondRear = NeedleActionId.PoweredOff;

            FancyStitchIdLeftLowerFirst = emptyKeKeyOrId;
            FancyStitchIdLeftLowerSecond = emptyKeKeyOrId;
            ColorLeftLowerFirst = (Key16)ushort.MaxValue;
            ColorLeftLowerSecond = (Key16)ushort.MaxValue;
            NaLeftLowerFirst = NeedleActionId.PoweredOff;
            NaLeftLowerFirstRear = NeedleActionId.PoweredOff;
            NaLeftLowerSecond = NeedleActionId.PoweredOff;
            NaLeftLowerSecondRear = NeedleActionId.PoweredOff;

            FancyStitchIdCenterFirst = emptyKeKeyOrId;
            FancyStitchIdCenterSecond = emptyKeKeyOrId;
            // The center right and center left colors are reset together with the center colors,
            // so all six hold the MaxValue key.
            ColorCenterFirst = (Key16)ushort.MaxValue;
            ColorCenterSecond = (Key16)ushort.MaxValue;
            ColorCenterRightFirst = (Key16)ushort.MaxValue;
            ColorCenterRightSecond = (Key16)ushort.MaxValue;
            ColorCenterLeftFirst = (Key16)ushort.MaxValue;
            ColorCenterLeftSecond = (Key16)ushort.MaxValue;
            NaCenterFirst = NeedleActionId.PoweredOff;
            NaCenterFirstRear = NeedleActionId.PoweredOff;
            NaCenterSecond = NeedleActionId.PoweredOff;
            NaCenterSecondRear = NeedleActionId.PoweredOff;

            FancyStitchIdRightUpperFirst = emptyKeKeyOrId;
            FancyStitchIdRightUpperSecond = emptyKeKeyOrId;
            ColorRightUpperFirst = (Key16)ushort.MaxValue;
            ColorRightUpperSecond = (Key16)ushort.MaxValue;
            NaRightUpperFirst = NeedleActionId.PoweredOff;
            NaRightUpperFirstRear = NeedleActionId.PoweredOff;
            NaRightUpperSecond = NeedleActionId.PoweredOff;
            NaRightUpperSecondRear = NeedleActionId.PoweredOff;

            FancyStitchIdRightLowerFirst = emptyKeKeyOrId;
            FancyStitchIdRightLowerSecond = emptyKeKeyOrId;
            ColorRightLowerFirst = (Key16)ushort.MaxValue;
            ColorRightLowerSecond = (Key16)ushort.MaxValue;
            NaRightLowerFirst = NeedleActionId.PoweredOff;
            NaRightLowerFirstRear = NeedleActionId.PoweredOff;
            NaRightLowerSecond = NeedleActionId.PoweredOff;
            NaRightLowerSecondRear = NeedleActionId.PoweredOff;

            // The break element is reset too, although no other method here clears it again.
            FancyStitchBreak = emptyKeKeyOrId;
            
        }

        /// <summary>
        /// Overwrites every property from diamondData, the break element included, so nothing of
        /// the previous state survives. diamondData must not be null, because its members are read
        /// without a check; only the needle-action objects are tested for null.
        /// </summary>
        public void Set(IDiamondData diamondData)
        {
            ColorLeftUp = diamondData.LeftUpFillingColorKey;
            ColorLeftDown = diamondData.LeftDownFillingColorKey;
            ColorRightUp = diamondData.RightUpFillingColorKey;
            ColorRightDown = diamondData.RightDownFillingColorKey;
            ColorCenter = diamondData.CenterFillingColorKey;

            // Each needle-action object is read twice, once for Front and once for Rear. If it is
            // null, both properties become PoweredOff and the object is never dereferenced.
            NaLeftUp = (diamondData.LeftUpNeedleActions != null) ? diamondData.LeftUpNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftUpRear = (diamondData.LeftUpNeedleActions != null) ? diamondData.LeftUpNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaLeftDown = (diamondData.LeftDownNeedleActions != null) ? diamondData.LeftDownNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftDownRear = (diamondData.LeftDownNeedleActions != null) ? diamondData.LeftDownNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaRightUp = (diamondData.RightUpNeedleActions != null) ? diamondData.RightUpNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightUpRear = (diamondData.RightUpNeedleActions != null) ? diamondData.RightUpNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaRightDown = (diamondData.RightDownNeedleActions != null) ? diamondData.RightDownNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightDownRear = (diamondData.RightDownNeedleActions != null) ? diamondData.RightDownNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaCenter = (diamondData.CenterNeedleActions != null) ? diamondData.CenterNeedleActions.Front : NeedleActionId.PoweredOff;
            NaCenterRear = (diamondData.CenterNeedleActions != null) ? diamondData.CenterNeedleActions.Rear : NeedleActionId.PoweredOff;

            // Element keys or ids and colors are copied as they come. Unlike in the update
            // methods, an Empty color here does not clear the element or the needle actions.
            FancyStitchIdLeftUpperFirst = diamondData.LeftUpFancyStitchFirstElementKeyOrId;
            FancyStitchIdLeftUpperSecond = diamondData.LeftUpFancyStitchSecondElementKeyOrId;
            ColorLeftUpperFirst = diamondData.LeftUpFancyStitchFirstColorKey;
            ColorLeftUpperSecond = diamondData.LeftUpFancyStitchSecondColorKey;
            // Fancy-stitch needle actions use the same null fallback as the filling areas,
            // separately for each element.
            NaLeftUpperFirst = (diamondData.LeftUpFancyStitchFirstNeedleActions != null) ? diamondData.LeftUpFancyStitchFirstNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftUpperFirstRear = (diamondData.LeftUpFancyStitchFirstNeedleActions != null) ? diamondData.LeftUpFancyStitchFirstNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaLeftUpperSecond = (diamondData.LeftUpFancyStitchSecondNeedleActions != null) ? diamondData.LeftUpFancyStitchSecondNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftUpperSecondRear = (diamondData.LeftUpFancyStitchSecondNeedleActions != null) ? diamondData.LeftUpFancyStitchSecondNeedleActions.Rear : NeedleActionId.PoweredOff;

            FancyStitchIdLeftLowerFirst = diamondData.LeftDownFancyStitchFirstElementKeyOrId;
            FancyStitchIdLeftLowerSecond = diamondData.LeftDownFancyStitchSecondElementKeyOrId;
            ColorLeftLowerFirst = diamondData.LeftDownFancyStitchFirstColorKey;
            ColorLeftLowerSecond = diamondData.LeftDownFancyStitchSecondColorKey;
            NaLeftLowerFirst = (diamondData.LeftDownFancyStitchFirstNeedleActions != null) ? diamondData.LeftDownFancyStitchFirstNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftLowerFirstRear = (diamondData.LeftDownFancyStitchFirstNeedleActions != null) ? diamondData.LeftDownFancyStitchFirstNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaLeftLowerSecond = (diamondData.LeftDownFancyStitchSecondNeedleActions != null) ? diamondData.LeftDownFancyStitchSecondNeedleActions.Front : NeedleActionId.PoweredOff;
            NaLeftLowerSecondRear = (diamondData.LeftDownFancyStitchSecondNeedleActions != null) ? diamondData.LeftDownFancyStitchSecondNeedleActions.Rear : NeedleActionId.PoweredOff;

            FancyStitchIdCenterFirst = diamondData.CenterFancyStitchFirstElementKeyOrId;
            FancyStitchIdCenterSecond = diamondData.CenterFancyStitchSecondElementKeyOrId;
            ColorCenterFirst = diamondData.CenterFancyStitchFirstColorKey;
            ColorCenterSecond = diamondData.CenterFancyStitchSecondColorKey;
            // The center right colors take the same source as ColorCenterFirst and
            // ColorCenterSecond.
            ColorCenterRightFirst = diamondData.CenterFancyStitchFirstColorKey;
            ColorCenterRightSecond = diamondData.CenterFancyStitchSecondColorKey;
            // The center left colors take the LeftDown fancy-stitch colors, the same source as
            // ColorLeftLowerFirst and ColorLeftLowerSecond.
            ColorCenterLeftFirst = diamondData.LeftDownFancyStitchFirstColorKey;
            ColorCenterLeftSecond = diamondData.LeftDownFancyStitchSecondColorKey;
            NaCenterFirst = (diamondData.CenterFancyStitchFirstNeedleActions != null) ? diamondData.CenterFancyStitchFirstNeedleActions.Front : NeedleActionId.PoweredOff;
            NaCenterFirstRear = (diamondData.CenterFancyStitchFirstNeedleActions != null) ? diamondData.CenterFancyStitchFirstNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaCenterSecond = (diamondData.CenterFancyStitchSecondNeedleActions != null) ? diamondData.CenterFancyStitchSecondNeedleActions.Front : NeedleActionId.PoweredOff;
            NaCenterSecondRear = (diamondData.CenterFancyStitchSecondNeedleActions != null) ? diamondData.CenterFancyStitchSecondNeedleActions.Rear : NeedleActionId.PoweredOff;

            FancyStitchIdRightUpperFirst = diamondData.RightUpFancyStitchFirstElementKeyOrId;
            FancyStitchIdRightUpperSecond = diamondData.RightUpFancyStitchSecondElementKeyOrId;
            ColorRightUpperFirst = diamondData.RightUpFancyStitchFirstColorKey;
            ColorRightUpperSecond = diamondData.RightUpFancyStitchSecondColorKey;
            NaRightUpperFirst = (diamondData.RightUpFancyStitchFirstNeedleActions != null) ? diamondData.RightUpFancyStitchFirstNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightUpperFirstRear = (diamondData.RightUpFancyStitchFirstNeedleActions != null) ? diamondData.RightUpFancyStitchFirstNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaRightUpperSecond = (diamondData.RightUpFancyStitchSecondNeedleActions != null) ? diamondData.RightUpFancyStitchSecondNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightUpperSecondRear = (diamondData.RightUpFancyStitchSecondNeedleActions != null) ? diamondData.RightUpFancyStitchSecondNeedleActions.Rear : NeedleActionId.PoweredOff;

            FancyStitchIdRightLowerFirst = diamondData.RightDownFancyStitchFirstElementKeyOrId;
            FancyStitchIdRightLowerSecond = diamondData.RightDownFancyStitchSecondElementKeyOrId;
            ColorRightLowerFirst = diamondData.RightDownFancyStitchFirstColorKey;
            ColorRightLowerSecond = diamondData.RightDownFancyStitchSecondColorKey;
            NaRightLowerFirst = (diamondData.RightDownFancyStitchFirstNeedleActions != null) ? diamondData.RightDownFancyStitchFirstNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightLowerFirstRear = (diamondData.RightDownFancyStitchFirstNeedleActions != null) ? diamondData.RightDownFancyStitchFirstNeedleActions.Rear : NeedleActionId.PoweredOff;
            NaRightLowerSecond = (diamondData.RightDownFancyStitchSecondNeedleActions != null) ? diamondData.RightDownFancyStitchSecondNeedleActions.Front : NeedleActionId.PoweredOff;
            NaRightLowerSecondRear = (diamondData.RightDownFancyStitchSecondNeedleActions != null) ? diamondData.RightDownFancyStitchSecondNeedleActions.Rear : NeedleActionId.PoweredOff;
            // The break element is copied last. No color governs it, so the update methods never
            // reset it.
            FancyStitchBreak = diamondData.FancyStitchBreakElementKeyOrId;
        }

        /// <summary>
        /// Copies only the 19 colors from diamondData, using the same source mapping as Set.
        /// Elements, needle actions and the break element are left untouched and keep whatever
        /// Init, Set or an update method last stored.
        /// </summary>
        public void SetColor(IDiamondData diamondData)
        {
            ColorLeftUp = diamondData.LeftUpFillingColorKey;
            ColorLeftDown = diamondData.LeftDownFillingColorKey;
            ColorRightUp = diamondData.RightUpFillingColorKey;
            ColorRightDown = diamondData.RightDownFillingColorKey;
            ColorCenter = diamondData.CenterFillingColorKey;

            ColorLeftUpperFirst = diamondData.LeftUpFancyStitchFirstColorKey;
            ColorLeftUpperSecond = diamondData.LeftUpFancyStitchSecondColorKey;
            ColorLeftLowerFirst = diamondData.LeftDownFancyStitchFirstColorKey;
            ColorLeftLowerSecond = diamondData.LeftDownFancyStitchSecondColorKey;
            ColorCenterFirst = diamondData.CenterFancyStitchFirstColorKey;
            ColorCenterSecond = diamondData.CenterFancyStitchSecondColorKey;
            // As in Set, center right mirrors the center colors and center left mirrors the
            // LeftDown colors, so any separate values these four held are overwritten.
            ColorCenterRightFirst = diamondData.CenterFancyStitchFirstColorKey;
            ColorCenterRightSecond = diamondData.CenterFancyStitchSecondColorKey;
            ColorCenterLeftFirst = diamondData.LeftDownFancyStitchFirstColorKey;
            ColorCenterLeftSecond = diamondData.LeftDownFancyStitchSecondColorKey;
            ColorRightUpperFirst = diamondData.RightUpFancyStitchFirstColorKey;
            ColorRightUpperSecond = diamondData.RightUpFancyStitchSecondColorKey;
            ColorRightLowerFirst = diamondData.RightDownFancyStitchFirstColorKey;
            ColorRightLowerSecond = diamondData.RightDownFancyStitchSecondColorKey;
        }

        /// <summary>
        /// Reverse of SetColor(IDiamondData) for 15 colors: the five filling colors and the ten
        /// fancy-stitch colors are written into diamondData. The four center right and center left
        /// colors are not written. A round trip through SetColor(IDiamondData) therefore replaces
        /// them with the center and LeftDown colors again.
        /// </summary>
        public void SetColorToIDiamondData(IDiamondData diamondData)
        {
            // If Init ran and no color has been set since, this writes the ushort.MaxValue key
            // into diamondData's colors.
            diamondData.LeftUpFillingColorKey = ColorLeftUp;
            diamondData.LeftDownFillingColorKey = ColorLeftDown;
            diamondData.RightUpFillingColorKey = ColorRightUp;
            diamondData.RightDownFillingColorKey = ColorRightDown;
            diamondData.CenterFillingColorKey = ColorCenter;
            diamondData.LeftUpFancyStitchFirstColorKey = ColorLeftUpperFirst;
            diamondData.LeftUpFancyStitchSecondColorKey = ColorLeftUpperSecond;
            diamondData.LeftDownFancyStitchFirstColorKey = ColorLeftLowerFirst;
            diamondData.LeftDownFancyStitchSecondColorKey = ColorLeftLowerSecond;
            // ColorCenterFirst and ColorCenterSecond are the only center fancy-stitch colors sent
            // back.
            diamondData.CenterFancyStitchFirstColorKey = ColorCenterFirst;
            diamondData.CenterFancyStitchSecondColorKey = ColorCenterSecond;
            diamondData.RightUpFancyStitchFirstColorKey = ColorRightUpperFirst;
            diamondData.RightUpFancyStitchSecondColorKey = ColorRightUpperSecond;
            diamondData.RightDownFancyStitchFirstColorKey = ColorRightLowerFirst;
            diamondData.RightDownFancyStitchSecondColorKey = ColorRightLowerSecond;
        }

        /// <summary>
        /// Setzt die Farbe nach DiamondDataArray 
        /// </summary>
        /// <param name="eDiamondData"> DiamondDataArray </param>
        /// <param name="color"> Key16 </param> 
        public void SetColor(DiamondDataArray eDiamondData, Key16 color)
        {
            // Diamond values select a filling color and Fancy values select a fancy-stitch color.
            // Lower maps to the Down filling property and Upper to Up; for example,
            // DiamondLeftLower sets ColorLeftDown. Only the color changes, so passing Empty here
            // does not clear the slot's element or needle actions.
            switch (eDiamondData)
            {

                case DiamondDataArray.DiamondLeftLower:
                    ColorLeftDown = color;
                    break;
                case DiamondDataArray.DiamondLeftUpper:
                    ColorLeftUp = color;
                    break;
                case DiamondDataArray.DiamondCenter:
                    ColorCenter = color;
                    break;
                case DiamondDataArray.DiamondRightLower:
                    ColorRightDown = color;
                    break;
                case DiamondDataArray.DiamondRightUpper:
                    ColorRightUp = color;
                    break;
                case DiamondDataArray.FancyLeftLowerFirst:
                    ColorLeftLowerFirst = color;
                    break;
                case DiamondDataArray.FancyLeftLowerSecond:
                    ColorLeftLowerSecond = color;
                    break;
                case DiamondDataArray.FancyLeftUpperFirst:
                    ColorLeftUpperFirst = color;
                    break;
                case DiamondDataArray.FancyLeftUpperSecond:
                    ColorLeftUpperSecond = color;
                    break;
                case DiamondDataArray.FancyCenterFirst:
                    ColorCenterFirst = color;
                    break;
                case DiamondDataArray.FancyCenterSecond:
                    ColorCenterSecond = color;
                    break;
                case DiamondDataArray.FancyCenterRightFirst:
                    ColorCenterRightFirst = color;
                    break;
                case DiamondDataArray.FancyCenterRightSecond:
                    ColorCenterRightSecond = color;
                    break;
                case DiamondDataArray.FancyCenterLeftFirst:
                    ColorCenterLeftFirst = color;
                    break;
                case DiamondDataArray.FancyCenterLeftSecond:
                    ColorCenterLeftSecond = color;
                    break;
                case DiamondDataArray.FancyRightLowerFirst:
                    ColorRightLowerFirst = color;
                    break;
                case DiamondDataArray.FancyRightLowerSecond:
                    ColorRightLowerSecond = color;
                    break;
                case DiamondDataArray.FancyRightUpperFirst:
                    ColorRightUpperFirst = color;
                    break;
                case DiamondDataArray.FancyRightUpperSecond:
                    ColorRightUpperSecond = color;
                    break;
                // Undefined is accepted and changes nothing.
                case DiamondDataArray.Undefined:
                    break;
                default:
                    // Any value not listed above, for instance a number cast to DiamondDataArray,
                    // throws ArgumentOutOfRangeException carrying that value.
                    throw new ArgumentOutOfRangeException(nameof(eDiamondData), eDiamondData, null);
            }



        }

        /// <summary>
        /// Setzt die Daten auf den letzten bekannten 
        /// </summary>
        /// <param name="diamondDatas">an der aktuellen Position existierende DiamondDaten</param>
        public void UpdateDiamondData(IDiamondDatas diamondDatas)
        {
            // Merges colors from diamondDatas into this instance. Each of the 19 colors is copied
            // unless the source holds the ushort.MaxValue key, so a source prepared with Init
            // overrides only what was set on it. Elements, filling needle actions and the break
            // element are never taken from the source. Example: if the source ColorLeftUp is the
            // MaxValue key, the current ColorLeftUp stays; if the source ColorRightDown is any
            // other key, it replaces the current one.
            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftUp.Key)
            {
                ColorLeftUp = diamondDatas.ColorLeftUp;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftDown.Key)
            {
                ColorLeftDown = diamondDatas.ColorLeftDown;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightUp.Key)
            {
                ColorRightUp = diamondDatas.ColorRightUp;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightDown.Key)
            {
                ColorRightDown = diamondDatas.ColorRightDown;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenter.Key)
            {
                ColorCenter = diamondDatas.ColorCenter;
            }

            // Fancy-stitch colors add a second step after the copy. If the new color is
            // Key16.Empty, the slot's element is reset to emptyKeKeyOrId and its front and rear
            // needle actions to PoweredOff. Any other copied color keeps the slot's element and
            // needle actions. The same pattern repeats for the first and second color of all five
            // slots.
            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftUpperFirst.Key)
            {
                ColorLeftUpperFirst = diamondDatas.ColorLeftUpperFirst;
                // The test reads this instance's color after the copy, which is the source value
                // just assigned.
                if (ColorLeftUpperFirst.Key == Key16.Empty.Key)
                {
                    FancyStitchIdLeftUpperFirst = emptyKeKeyOrId;
                    NaLeftUpperFirst = NeedleActionId.PoweredOff;
                    NaLeftUpperFirstRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftUpperSecond.Key)
            {
                ColorLeftUpperSecond = diamondDatas.ColorLeftUpperSecond;
                if (ColorLeftUpperSecond.Key == Key16.Empty.Key)
                {
                    FancyStitchIdLeftUpperSecond = emptyKeKeyOrId;
                    NaLeftUpperSecond = NeedleActionId.PoweredOff;
                    NaLeftUpperSecondRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftLowerFirst.Key)
            {
                ColorLeftLowerFirst = diamondDatas.ColorLeftLowerFirst;
                if (ColorLeftLowerFirst.Key == Key16.Empty.Key)
                {
                    FancyStitchIdLeftLowerFirst = emptyKeKeyOrId;
                    NaLeftLowerFirst = NeedleActionId.PoweredOff;
                    NaLeftLowerFirstRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorLeftLowerSecond.Key)
            {
                ColorLeftLowerSecond = diamondDatas.ColorLeftLowerSecond;
                if (ColorLeftLowerSecond.Key == Key16.Empty.Key)
                {
                    FancyStitchIdLeftLowerSecond = emptyKeKeyOrId;
                    NaLeftLowerSecond = NeedleActionId.PoweredOff;
                    NaLeftLowerSecondRear = NeedleActionId.PoweredOff;
                }
            }

            // In the center slot, only ColorCenterFirst and ColorCenterSecond clear the center
            // element and needle actions.
            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterFirst.Key)
            {
                ColorCenterFirst = diamondDatas.ColorCenterFirst;
                if (ColorCenterFirst.Key == Key16.Empty.Key)
                {
                    FancyStitchIdCenterFirst = emptyKeKeyOrId;
                    NaCenterFirst = NeedleActionId.PoweredOff;
                    NaCenterFirstRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterSecond.Key)
            {
                ColorCenterSecond = diamondDatas.ColorCenterSecond;
                if (ColorCenterSecond.Key == Key16.Empty.Key)
                {
                    FancyStitchIdCenterSecond = emptyKeKeyOrId;
                    NaCenterSecond = NeedleActionId.PoweredOff;
                    NaCenterSecondRear = NeedleActionId.PoweredOff;
                }
            }

            // The four center right and center left colors are copied under the same MaxValue
            // rule. They have no element or needle actions to clear, so an Empty value here
            // changes only the color.
            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterRightFirst.Key)
            {
                ColorCenterRightFirst = diamondDatas.ColorCenterRightFirst;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterRightSecond.Key)
            {
                ColorCenterRightSecond = diamondDatas.ColorCenterRightSecond;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterLeftFirst.Key)
            {
                ColorCenterLeftFirst = diamondDatas.ColorCenterLeftFirst;
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorCenterLeftSecond.Key)
            {
                ColorCenterLeftSecond = diamondDatas.ColorCenterLeftSecond;
            }

            // The right upper and right lower slots use the same copy-then-clear pattern as the
            // left slots.
            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightUpperFirst.Key)
            {
                ColorRightUpperFirst = diamondDatas.ColorRightUpperFirst;
                if (ColorRightUpperFirst.Key == Key16.Empty.Key)
                {
                    FancyStitchIdRightUpperFirst = emptyKeKeyOrId;
                    NaRightUpperFirst = NeedleActionId.PoweredOff;
                    NaRightUpperFirstRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightUpperSecond.Key)
            {
                ColorRightUpperSecond = diamondDatas.ColorRightUpperSecond;
                if (ColorRightUpperSecond.Key == Key16.Empty.Key)
                {
                    FancyStitchIdRightUpperSecond = emptyKeKeyOrId;
                    NaRightUpperSecond = NeedleActionId.PoweredOff;
                    NaRightUpperSecondRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightLowerFirst.Key)
            {
                ColorRightLowerFirst = diamondDatas.ColorRightLowerFirst;
                if (ColorRightLowerFirst.Key == Key16.Empty.Key)
                {
                    FancyStitchIdRightLowerFirst = emptyKeKeyOrId;
                    NaRightLowerFirst = NeedleActionId.PoweredOff;
                    NaRightLowerFirstRear = NeedleActionId.PoweredOff;
                }
            }

            if (((Key16)ushort.MaxValue).Key != diamondDatas.ColorRightLowerSecond.Key)
            {
                ColorRightLowerSecond = diamondDatas.ColorRightLowerSecond;
                if (ColorRightLowerSecond.Key == Key16.Empty.Key)
                {
                    FancyStitchIdRightLowerSecond = emptyKeKeyOrId;
                    NaRightLowerSecond = NeedleActionId.PoweredOff;
                    NaRightLowerSecondRear = NeedleActionId.PoweredOff;
                }
            }


        }

        /// <summary>
        /// Setzt leere Fadenführerfarben und die zugehörigen Zierstiche zurück
        /// </summary>
        /// <param name="diamondDatas">an der aktuellen Position existierende DiamondDaten</param>
        public void UpdateDiamondDataYarnCarrierColors(IDiamondDatas diamondDatas)
        {
            // Propagates only emptiness. A fancy-stitch color of diamondDatas that equals
            // Key16.Empty is taken over and clears the matching element and needle actions. Any
            // other source color, the MaxValue key included, leaves this instance unchanged, and
            // filling colors are not looked at. Example: if the source ColorCenterSecond is Empty,
            // then ColorCenterSecond becomes Empty, FancyStitchIdCenterSecond becomes
            // emptyKeKeyOrId, and NaCenterSecond and NaCenterSecondRear become PoweredOff.
            if (Key16.Empty.Key == diamondDatas.ColorLeftUpperFirst.Key)
            {
                // Assigning the source value stores the Empty key just tested, so the result
                // matches UpdateDiamondData's Empty case for this slot.
                ColorLeftUpperFirst = diamondDatas.ColorLeftUpperFirst;
                FancyStitchIdLeftUpperFirst = emptyKeKeyOrId;
                NaLeftUpperFirst = NeedleActionId.PoweredOff;
                NaLeftUpperFirstRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorLeftUpperSecond.Key)
            {
                ColorLeftUpperSecond = diamondDatas.ColorLeftUpperSecond;
                FancyStitchIdLeftUpperSecond = emptyKeKeyOrId;
                NaLeftUpperSecond = NeedleActionId.PoweredOff;
                NaLeftUpperSecondRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorLeftLowerFirst.Key)
            {
                ColorLeftLowerFirst = diamondDatas.ColorLeftLowerFirst;
                FancyStitchIdLeftLowerFirst = emptyKeKeyOrId;
                NaLeftLowerFirst = NeedleActionId.PoweredOff;
                NaLeftLowerFirstRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorLeftLowerSecond.Key)
            {
                ColorLeftLowerSecond = diamondDatas.ColorLeftLowerSecond;
                FancyStitchIdLeftLowerSecond = emptyKeKeyOrId;
                NaLeftLowerSecond = NeedleActionId.PoweredOff;
                NaLeftLowerSecondRear = NeedleActionId.PoweredOff;
            }

            // Center first and second clear the center element and needle actions; the four colors
            // after them have nothing else to clear.
            if (Key16.Empty.Key == diamondDatas.ColorCenterFirst.Key)
            {
                ColorCenterFirst = diamondDatas.ColorCenterFirst;
                FancyStitchIdCenterFirst = emptyKeKeyOrId;
                NaCenterFirst = NeedleActionId.PoweredOff;
                NaCenterFirstRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorCenterSecond.Key)
            {
                ColorCenterSecond = diamondDatas.ColorCenterSecond;
                FancyStitchIdCenterSecond = emptyKeKeyOrId;
                NaCenterSecond = NeedleActionId.PoweredOff;
                NaCenterSecondRear = NeedleActionId.PoweredOff;
            }

            // Center right and center left colors become Empty when the source's do, with no
            // further reset.
            if (Key16.Empty.Key == diamondDatas.ColorCenterRightFirst.Key)
            {
                ColorCenterRightFirst = diamondDatas.ColorCenterRightFirst;
            }

            if (Key16.Empty.Key == diamondDatas.ColorCenterRightSecond.Key)
            {
                ColorCenterRightSecond = diamondDatas.ColorCenterRightSecond;
            }

            if (Key16.Empty.Key == diamondDatas.ColorCenterLeftFirst.Key)
            {
                ColorCenterLeftFirst = diamondDatas.ColorCenterLeftFirst;
            }

            if (Key16.Empty.Key == diamondDatas.ColorCenterLeftSecond.Key)
            {
                ColorCenterLeftSecond = diamondDatas.ColorCenterLeftSecond;
            }

            // The right slots clear the same way as the left and center ones.
            if (Key16.Empty.Key == diamondDatas.ColorRightUpperFirst.Key)
            {
                ColorRightUpperFirst = diamondDatas.ColorRightUpperFirst;
                FancyStitchIdRightUpperFirst = emptyKeKeyOrId;
                NaRightUpperFirst = NeedleActionId.PoweredOff;
                NaRightUpperFirstRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorRightUpperSecond.Key)
            {
                ColorRightUpperSecond = diamondDatas.ColorRightUpperSecond;
                FancyStitchIdRightUpperSecond = emptyKeKeyOrId;
                NaRightUpperSecond = NeedleActionId.PoweredOff;
                NaRightUpperSecondRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorRightLowerFirst.Key)
            {
                ColorRightLowerFirst = diamondDatas.ColorRightLowerFirst;
                FancyStitchIdRightLowerFirst = emptyKeKeyOrId;
                NaRightLowerFirst = NeedleActionId.PoweredOff;
                NaRightLowerFirstRear = NeedleActionId.PoweredOff;
            }

            if (Key16.Empty.Key == diamondDatas.ColorRightLowerSecond.Key)
            {
                ColorRightLowerSecond = diamondDatas.ColorRightLowerSecond;
                FancyStitchIdRightLowerSecond = emptyKeKeyOrId;
                NaRightLowerSecond = NeedleActionId.PoweredOff;
                NaRightLowerSecondRear = NeedleActionId.PoweredOff;
            }

        }
    }
    #endregion
}
