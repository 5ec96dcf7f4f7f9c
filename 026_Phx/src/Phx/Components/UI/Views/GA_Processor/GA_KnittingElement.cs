/*
 * Defines the base knitting element: a type, an FDF index, a design colour and bit flags, linked
 * to its row neighbours through NextInRow and PreviousInRow. The drawing type is not stored; it is
 * derived on each read from the type and the flags, so changing either changes how the element is
 * drawn.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingElement
    {

        /// <summary>
        /// The numeric values have a gap: there is no 6 or 7.
        /// </summary>
        public enum KnittingElementType : byte
        {
            Flottung = 1,
            LinkeMasche = 2,
            RechteMasche = 3,
            LinkerFang = 4,
            RechterFang = 5,
            RowEnd = 8,
        }

        public enum KnittingElementDrawingType : byte
        {
            Masche = 0,
            Fang = 1,
            SplitUnten = 2,
            SplitOben = 3,
            Flottung = 4,
            Ignore = 5,
        }

        public KnittingElementType Typ;
        public int FdfIndex;
        public int DesignColor;
        /// <summary>
        /// Tucks give Ignore if IsSplitTuck is set and Fang otherwise. Flottung gives Flottung.
        /// Every other type, including RowEnd, is checked for the split-to-left/right flags first,
        /// which give SplitUnten, then for the split-loop flags, which give SplitOben, and
        /// otherwise gives Masche. For example, RechteMasche with both IsSplitToTheRight and
        /// IsSplitLoopLeft gives SplitUnten.
        /// </summary>
        public KnittingElementDrawingType DrawingType
        {
            get
            {
                if (Typ == KnittingElementType.LinkerFang || Typ == KnittingElementType.RechterFang)
                {
                    if ((Flags & KEFalgs.KE_Flag_IsSplitTuck) != 0)
                    {
                        return KnittingElementDrawingType.Ignore;
                    }
                    else
                    {
                        return KnittingElementDrawingType.Fang;
                    }
                }
                else if (Typ == KnittingElementType.Flottung)
                {
                    return KnittingElementDrawingType.Flottung;
                }
                else
                {
                    if ((0 != (Flags & KEFalgs.KE_Flag_IsSplitToTheLeft)) || (0 != (Flags & KEFalgs.KE_Flag_IsSplitToTheRight)))
                    {
                       return KnittingElementDrawingType.SplitUnten;
                    }
                    else if ((0 != (Flags & KEFalgs.KE_Flag_IsSplitLoopLeft)) || (0 != (Flags & KEFalgs.KE_Flag_IsSplitLoopRight)))
                    {
                        return KnittingElementDrawingType.SplitOben;
                    }
                    else
                    {
                        return KnittingElementDrawingType.Masche;
                    }
                }
            }
        }

        /// <summary>
        /// Each member is a separate bit. IsOnRightRightRow moves a loop's computed base X by 0.5
        /// in GA_KnittingElementLoop.BaseCoordinates.
        /// </summary>
        [System.FlagsAttribute]
        public enum KEFalgs : int
        {
            KE_Flag_Kullieren = 0x01,

            KE_Flag_IsSplitTuck = 0x02,
            KE_Flag_IsDropped = 0x04,

            KE_Flag_IsSplitToTheLeft = 0x08,
            KE_Flag_IsSplitToTheRight = 0x10,
            KE_Flag_IsStartOfWale = 0x20,
            KE_Flag_IsEndOfWale = 0x40,
            KE_Flag_IsSplitLoopLeft = 0x80,
            KE_Flag_IsSplitLoopRight = 0x100,
            KE_Flag_IsMultigauge = 0x200,  
                                           // KnittingElementLoop only
            KE_Flag_DoDropBelow = 0x400,
            KE_Flag_IsOnRightRightRow = 0x800,
        }

        public KEFalgs Flags;
        /// <summary>
        /// The constructor does not set either link, so both stay null until the element is linked
        /// into a row.
        /// </summary>
        public GA_KnittingElement NextInRow;
        public GA_KnittingElement PreviousInRow;

        /// <summary>
        /// Flags start at zero, so a freshly built loop reports DrawingType Masche.
        /// </summary>
        public GA_KnittingElement(KnittingElementType typ, int fdfIndex, int designColor)
        {
            Typ = typ;
            FdfIndex = fdfIndex;
            DesignColor = designColor;  // actually not a KnittingElement property but a KnittingElementLoop property
        }
    }
}
