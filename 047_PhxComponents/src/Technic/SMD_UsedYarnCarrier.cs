/*
 * Maps the yarn carriers used across an order's patterns onto a grid of four SENs by sixteen
 * tracks by eight holder positions, then gives each occupied slot a yarn carrier name.
 * DetermineUsedYarnCarrier gathers the used carrier keys, places each matching table entry with
 * Set for every SEN up to UsedSEN, and finally calls SetYcName. GetYarnCarrierFromColorId and
 * AllUsedYarnCarrier read the grid in the same track, SEN, position order that naming uses. Before
 * DetermineUsedYarnCarrier has run, they return Undefined and an empty list.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Phx.Components.Technic
{
    internal class SMD_UsedYarnCarrier
    {
        private readonly ISinglePatternData singlePattern;
        private const int MaxSEN = 4;
        private const int MaxTracks = 16;
        private const int MaxYcPositionsOnTrack = 8;

        /// <summary>
        /// Indexed as [SEN - 1, track - 1, holder position 0 to 7]; a null slot means no carrier
        /// sits there.
        /// </summary>
        private YarnCarrier[,,] ycTracks;

        /// <summary>
        /// Number of SENs to fill; Set writes one slot per SEN from 1 up to this value, so 0 places
        /// nothing and any value above 4 behaves like 4.
        /// </summary>
        public byte UsedSEN { get; set; }

        /// <summary>
        /// The grid starts empty; UsedSEN comes from the order's pattern configuration but can be
        /// changed afterwards through its setter.
        /// </summary>
        public SMD_UsedYarnCarrier(ISinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;            
            UsedSEN = this.singlePattern.Order.PatternCollection.PatternConfiguration.SensUsed;
            ycTracks = new YarnCarrier[MaxSEN, MaxTracks, MaxYcPositionsOnTrack];
        }

        /// <summary>
        /// Is not supporting that two different Yarn carriers has (as base position) the same yarn carrier holder, which should not happen.
        /// </summary>
        public void DetermineUsedYarnCarrier()
        {
            ITableRefYc tableYc = singlePattern.Order.TableYc;

            IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
            List<Key16> usedYc = new List<Key16>();
            // Keys are collected from every single pattern of the order, not just this one; a key
            // may be added more than once, which is harmless because the list is only used for
            // Contains below.
            foreach (var item in singlePattern.Order.SinglePatterns)
            {
                // An up-to-date technic state is preferred; an out-of-date or missing one falls
                // back to the yarn carrier state, and a pattern with neither adds nothing.
                if (item.IsTechnicStateExisting && !item.TechnicState.IsOutOfDate)
                {
                    // UsedYarnCarriers is read only after the checker has processed this technic
                    // state against the pattern's own yarn carrier table.
                    usedFlagChecker.DetermineUsedYcForTechnicState(item.TechnicState, item.Order.TableYc, true);
                    usedYc.AddRange(item.TechnicState.UsedYarnCarriers);

                }
                else if(item.YcState!=null)
                {
                    usedYc.AddRange(usedFlagChecker.GetUsedYcForYcState(item.YcState, true));
                }

            }

            // Each table entry is placed once, however many times its key occurs in usedYc.
            foreach (var item in tableYc.Where(yc => usedYc.Contains(yc.Key)))
            {
                Set(item);
            }

            // Naming runs last so that every slot is already filled.
            SetYcName();
        }

        /// <summary>
        /// Set the pattern colors to the proper holder.
        /// </summary>
        public void Set(ITableItemRefYc yc)
        {           
            // SEN1 always uses the base track and position; for SEN2 to SEN4 a nonzero rail or a
            // base position other than None overrides them, e.g. Track 3 with RailInSEN2 5 lands
            // on track 5 in SEN2, while RailInSEN2 0 keeps track 3.
            if (UsedSEN >= 1)
            {                
                Set(SMD_Sen.SEN1, yc.Track, yc.BasePosition, yc);            
            }

            if (UsedSEN >= 2)
            {
                byte track = (yc.RailInSEN2 > 0) ? yc.RailInSEN2: yc.Track;
                BasePosition basePositon = (yc.BasePositionSEN2 == BasePosition.None) ? yc.BasePosition : yc.BasePositionSEN2;                
                Set(SMD_Sen.SEN2, track, basePositon, yc);
            }

            if (UsedSEN >= 3)
            {
                byte track = (yc.RailInSEN3 > 0) ? yc.RailInSEN3 : yc.Track;
                BasePosition basePositon = (yc.BasePositionSEN3 == BasePosition.None) ? yc.BasePosition : yc.BasePositionSEN3;                
                Set(SMD_Sen.SEN3, track, basePositon, yc);
            }

            if (UsedSEN >= 4)
            {
                byte track = (yc.RailInSEN4 > 0) ? yc.RailInSEN4 : yc.Track;
                BasePosition basePositon = (yc.BasePositionSEN4 == BasePosition.None) ? yc.BasePosition : yc.BasePositionSEN4;
                
                Set(SMD_Sen.SEN4, track, basePositon, yc);
            }
        }        

        /// <summary>
        /// Maps holder positions LLLL through RRRR onto indices 0 to 7; None or any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void Set(SMD_Sen sen, byte track, BasePosition basePositon, ITableItemRefYc yc)
        {
            byte ycPosition = 0;
            switch (basePositon)
            {
                case BasePosition.LLLL:
                    ycPosition = 0;
                    break;

                case BasePosition.LLL:
                    ycPosition = 1; 
                    break;

                case BasePosition.LL:
                    ycPosition = 2; 
                    break;
                case BasePosition.L:
                    ycPosition = 3; 
                    break;

                case BasePosition.R:
                    ycPosition = 4; 
                    break;

                case BasePosition.RR:
                    ycPosition = 5;
                    break;

                case BasePosition.RRR:
                    ycPosition = 6; 
                    break;

                case BasePosition.RRRR:
                    ycPosition = 7;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("basePositon");

            }

            // Track and SEN are used one-based, so track must be 1 to 16; a slot already taken is
            // overwritten by the later carrier.
            ycTracks[((byte)sen) -1 , track-1, ycPosition] = new YarnCarrier(yc, sen);         
        }


        public void SetYcName()
        {
           
            // Each track index t starts naming at ycNames[t].
            SMD_YarnCarrier[] ycNames = { SMD_YarnCarrier.Y1A,SMD_YarnCarrier.Y2A,SMD_YarnCarrier.Y3A,SMD_YarnCarrier.Y4A,
                                  SMD_YarnCarrier.Y5A,SMD_YarnCarrier.Y6A,SMD_YarnCarrier.Y7A,SMD_YarnCarrier.Y8A,
                                  SMD_YarnCarrier.Y9A,SMD_YarnCarrier.Y10A,SMD_YarnCarrier.Y11A,SMD_YarnCarrier.Y12A,
                                  SMD_YarnCarrier.Y13A,SMD_YarnCarrier.Y14A,SMD_YarnCarrier.Y15A,SMD_YarnCarrier.Y16A};

            for (int t = 0; t < MaxTracks; t++)
            {
                SMD_YarnCarrier ycName = ycNames[t];

                // Within a track, slots are named in SEN then position order, each occupied slot
                // taking the next enum value; e.g. two carriers on track 1 get Y1A and the value
                // one above Y1A. The same carrier placed in several SENs gets a separate name for
                // each.
                for(int sen =0; sen< MaxSEN;sen++ )
                {
                    for(int position=0; position < MaxYcPositionsOnTrack;position++ )
                    {
                        if (ycTracks[sen, t, position] != null)
                        {
                            ycTracks[sen, t, position].YcId = ycName;
                            ycName = (SMD_YarnCarrier)((byte)ycName + 1);
                        }
                    }
                
                }


              
            }
      
        }

        public SMD_YarnCarrier GetYarnCarrierFromColorId(Key16 colorId)
        {
            // Returns the name of the first slot whose carrier key equals colorId.Key, searching
            // track, then SEN, then position, so a carrier in several SENs yields its
            // lowest-track, lowest-SEN name; Undefined when nothing matches.
            for (int t = 0; t < MaxTracks; t++)
            {
                for (int sen = 0; sen < MaxSEN ; sen++)
                {
                    for (int position = 0; position < MaxYcPositionsOnTrack; position++)
                    {
                        YarnCarrier currentYarnCarrier = ycTracks[sen, t, position];
                        if (currentYarnCarrier != null && currentYarnCarrier.Yc.Key.Key == colorId.Key)
                        {
                            return currentYarnCarrier.YcId;
                        }
                    }
                }
            }

            return SMD_YarnCarrier.Undefined;
        }


        /// <summary>
        /// Occupied slots are listed in naming order; a carrier placed in several SENs appears once
        /// per SEN.
        /// </summary>
        public List<YarnCarrier> AllUsedYarnCarrier()
        {
            List<YarnCarrier> list = new List<YarnCarrier>();
            for (int t = 0; t < MaxTracks; t++)
            {                
                for (int sen = 0; sen < MaxSEN; sen++)
                {
                    for (int position = 0; position < MaxYcPositionsOnTrack; position++)
                    {                        
                        YarnCarrier yarnCarrier = ycTracks[sen, t, position];
                        if (yarnCarrier != null)
                        {             
                            list.Add(yarnCarrier);
                        }
                    }
                }
            }
            return list;
        }



    }

    /// <summary>
    /// One occupied slot: the table entry, the SEN it was placed for, and the name SetYcName
    /// assigns.
    /// </summary>
    class YarnCarrier
    {
        private SMD_YarnCarrier ycId;
        private SMD_Sen sen;
        private ITableItemRefYc yc;

        public YarnCarrier(ITableItemRefYc yc, SMD_Sen sen)
        {
            this.yc = yc;
            this.sen = sen;
        }
        public UInt16 Key { get { return yc.Key.Key; } }

        public SMD_YarnCarrier YcId
        {
            get{ return ycId; }

            set{ycId = value;}
        }

        public SMD_Sen UsedSen
        {
            get { return sen; }

            set { sen = value; }
        }

        public ITableItemRefYc Yc
        {
            get { return yc; }
        }
    }
}
