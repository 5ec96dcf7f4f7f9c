using Phx.Components.Data;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Info stored for each yarn carrier area
    /// </summary>
    internal class YcArea
    {
        /// <summary>
        /// Position of this area in the area list; the copy constructor keeps it, so a copy reports
        /// the same index in ToString.
        /// </summary>
        internal int YcAreaIndex;

        /// <summary>
        /// The design colour this area was created for; it is fixed by the constructor and only
        /// copied afterwards.
        /// </summary>
        internal Key16 DesignColorKey;

        internal Key16 ycOrMagazinKey;

        /// <summary>
        /// The parameter KnitInOppositeSide is true if the YC/Magazin knits inactive in the design column of the other side.
        /// </summary>
        internal bool YcOrMagazinIsKnitInOpositeSide;

        /// <summary>
        /// Carrier or magazine key held before the current assignment; the copy constructor carries
        /// it over together with the current key.
        /// </summary>
        internal Key16 oldYcOrMagazinKey;

        /// <summary>
        /// The parameter LastYcWasKnitInOppositeSide is true if the same YC knitted inactive in the opposite side when the previous knit-in on this row was done. 
        /// If this is false knit-out at this row can be skipped.
        /// </summary>
        internal bool LastYcWasKnitInOpositeSide;

        /// <summary>
        /// The parameter IsSintral is true if the YC is opened on Sintral and therefore knits not inactive in the neigbour design columns.
        /// </summary>
        internal bool IsSintral;

        /// <summary>
        /// The index of the yarn carrier color or magazin color that knits in this YC area.
        /// This is -1 if the YC color or magazin color was used in other areas but not in this yarn carrier area.
        /// </summary>
        internal int SubstituteIndex = -1;

        /// <summary>
        /// The experimental external computed and set yarn color to carrier assignment.
        /// </summary>
        internal int AssignedYarnCarrierIndex = -1;

        /// <summary>
        /// The count of yarn color positioned somewhere in the pattern that had been assigned to this yarn carrier area.
        /// </summary>
        internal int NumYarnAreasAssignedToThisYcArea;

        /// <summary>
        /// Not taken over by the copy constructor, so a copied area starts with no sorted link and
        /// must be linked again.
        /// </summary>
        internal YcArea SortedYcArea;

        /// <summary>
        /// By analyzing the pattern each yarn carrier area will find out, if it needs to be knitted in, out or nothing
        /// will happen in it, because there is no need for knitting.
        /// </summary>
        internal YcAreaUsage Usage;

        /// <summary>
        /// By analyzing the pattern each yarn carrier area will find out, if ityarn is needed in the inactive mode
        /// in the neihbour design column.
        /// </summary>
        internal bool WriteKnitInOpositeSide;

        /// <summary>
        /// By analyzing the pattern each yarn carrier area will find out, if ityarn is warpYc
        /// in the inactive mode
        /// </summary>
        internal bool isWarpYc;

        /// <summary>
        /// By analyzing the pattern each yarn carrier area will find out, if ityarn is warpYc
        /// in the inactive mode
        /// </summary>
        internal ExpandedColorFlags weftYarnFalgs;

        /// <summary>
        /// <para>The partNumber -2 is for undefined parts. When multipart pattern are knitted, the additional parts can restToPart = n and this is -1. </para>
        /// <para>Later on we decite that this stich is in part n.</para>
        /// </summary>
        internal int partNumber;

        /// <summary>
        /// Sometimes the DLL bakepattern optimization does set, which knitting direction will be used. This channel is added for SCALA. 
        /// </summary>
        internal Phx.Components.Data.PatternData.Tables.KnittingDirection knittingDirectionInFirstRow;

        /// <summary>
        /// If a textile part is multipart the yarn carrier changes can encounter in both parts. In order to store your decision which one will be the real data another YCArea is created.
        /// This reference points to the other YCArea which contains the other yarn carrier area.
        /// </summary>
        internal YcArea EquivalentYcAreaInOtherPart;

        /// <summary>
        /// Carrier colour kept from the previous recolour; ToString prints it only when its key is
        /// not zero.
        /// </summary>
        internal Key16 YcColorFromLastRecolor = Key16.Empty;

        /// <summary>
        /// creates a yarn carrier area
        /// </summary>
        /// <param name="ycAreaIndex"></param>
        /// <param name="designColorKey"></param>
        internal YcArea(int ycAreaIndex, Key16 designColorKey)
        {
            YcAreaIndex = ycAreaIndex;
            DesignColorKey = designColorKey;
            // -2 marks the part as undefined until the pattern analysis decides it; ToString
            // prints a part only when it is above zero.
            partNumber = -2;
            knittingDirectionInFirstRow = Phx.Components.Data.PatternData.Tables.KnittingDirection.Undefined;
        }

        /// <summary>
        /// Copies the analysis results but leaves SortedYcArea, NumYarnAreasAssignedToThisYcArea,
        /// WriteKnitInOpositeSide and EquivalentYcAreaInOtherPart at their defaults.
        /// </summary>
        internal YcArea(YcArea other)
        {
            YcAreaIndex = other.YcAreaIndex;
            DesignColorKey = other.DesignColorKey;
            ycOrMagazinKey = other.ycOrMagazinKey;
            oldYcOrMagazinKey = other.oldYcOrMagazinKey;
            YcColorFromLastRecolor = other.YcColorFromLastRecolor;
            LastYcWasKnitInOpositeSide = other.LastYcWasKnitInOpositeSide;
            YcOrMagazinIsKnitInOpositeSide = other.YcOrMagazinIsKnitInOpositeSide;
            SubstituteIndex = other.SubstituteIndex;
            AssignedYarnCarrierIndex = other.AssignedYarnCarrierIndex;
            IsSintral = other.IsSintral;
            Usage = other.Usage;
            SortedYcArea = null;

            // by analyzing the pattern
            isWarpYc = other.isWarpYc;
            weftYarnFalgs = other.weftYarnFalgs;
            partNumber = other.partNumber;
            knittingDirectionInFirstRow = other.knittingDirectionInFirstRow;
        }

        public override string ToString()
        {
            string designColor = ColorFactory.GetNameForColorIndex(DesignColorKey.Key, null);
            string ycOrMagazinColor = ColorFactory.GetNameForColorIndex(ycOrMagazinKey.Key, null);
            string str = $"YCA {YcAreaIndex}: des:{designColor}, yc:{ycOrMagazinColor}";

            if (YcColorFromLastRecolor.Key != 0)
                str += ", Prev:" + ColorFactory.GetNameForColorIndex(YcColorFromLastRecolor.Key, null);

            // -1 means no substitute, so only zero and above is shown.
            if (SubstituteIndex >= 0)
                str += $" => {SubstituteIndex}";

            // The carrier index is passed to the colour name lookup directly as a colour index.
            if (AssignedYarnCarrierIndex >= 0)
                str +=  " (" + ColorFactory.GetNameForColorIndex(AssignedYarnCarrierIndex, null) + ")";

            if (IsSintral)
                str += " Sintral";

            if (partNumber > 0)
                str += " P" + partNumber.ToString();

            return str;
        }
    }
}//end name space
