using System;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using System.Runtime.CompilerServices;

namespace Phx.Components.Technic
{
    /// <summary>
    /// A CYCMachineState just computes a list of all yarn carriers with its position during the process
    /// The intsrument position is defined by four values, for an ms150 (on the Front side):
    /// LL which corresponds to -4
    /// L which is -1
    /// R which is 1
    /// RR which is 4
    /// In the stateData.FdfMovement attributes is the instruction defined how this yc should shuffles etc.
    /// </summary>
    internal class CYCMachineState
    {
        /// <summary>
        /// An Instrument has a base position which could be -4, -3, -2, -1, 1, 2, 3, 4
        /// It is not allowed to move instruments to other base positions during the knitting.
        /// BasePosition is 0, if instrument has no yc table item...
        /// </summary>
        class ycInformations
        {
            /// <summary>
            /// Track of instrument (0..31)
            /// </summary>
            internal int Track;

            /// <summary>
            /// width of the instrument.
            /// </summary>
            internal int KastenbreiteNic32;

            /// <summary>
            /// Base position, 0 invalid.
            /// </summary>
            internal int BasePosition;


            internal ycInformations(int track, int kastenbreiteNic32, int basePosition)
            {
                Track = track;
                KastenbreiteNic32 = kastenbreiteNic32;
                BasePosition = basePosition;
            }
        }

        public Phx.Components.Data.PatternData.Tables.ITableRefYc ycTable;


        /// <summary>
        /// Are the two front tandem yarn carriers on different tracks...
        /// In any case, even if there are 4 different configurations possible, for simulating
        /// its suffices to distiguinschbetwenn sync and async....
        /// </summary>
        public bool IsAsyncTandem;

        public int MaxUsableKnitSys;
        public double SysDistance;
        public double NeedlesPerInch;

        /// <summary>
        /// Indices to ycs 
        /// </summary>
        ycInformations[] ycInfos;
        int[] YcPosition;

        /// <summary>
        /// For each of 32 possible tracks, the yc binary mask of yarn carriers of this track...
        /// </summary>
        List<int>[] ycsOfTrack;

        /// <summary>
        /// Without machine or configuration data the constructor returns early, leaving ycTable,
        /// ycInfos, YcPosition and ycsOfTrack null, so any later row call would throw.
        /// </summary>
        internal CYCMachineState(ITechnicStateData stateData)
        {
            var mcAttribs = stateData.FindMachineData();
            var cfgData = stateData.FindConfigurationData();
            if (mcAttribs == null || cfgData == null)
                return;

            //In intarsia, only the asynchrone tandem feature is important....
            if (mcAttribs.Attrib.Tandem.IsAvailable && mcAttribs.Attrib.Tandem.IsEnabled &&
                cfgData.CombUsage != CombUsage.None)
            {
                IsAsyncTandem = true;
            }

            MaxUsableKnitSys = mcAttribs.Attrib.System.SysCount;
            SysDistance = mcAttribs.Attrib.System.SysDistance;
            NeedlesPerInch = mcAttribs.Attrib.Gauges.Density;

            var order = stateData.SinglePattern.Order;
            ycTable = order.TableYc;

            
            // Arrays are indexed directly by the yarn carrier key, so keys must lie in 0..255 and
            // tracks in 0..31, otherwise indexing throws.
            ycInfos = new ycInformations[256];
            ycsOfTrack = new List<int>[32];
            for (int i = 0; i < ycsOfTrack.Length; i++)
            {
                ycsOfTrack[i] = new List<int>();
            }


            foreach (var item in ycTable)
            {
                var track = item.Track;
                ycsOfTrack[track].Add((int)item.Key.Key);

                var ycType = item.YarnCarrierType;

                //Find YcType in list of yc types of machine attributes...
                var mcYcType = mcAttribs.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(item => item.YcType == ycType);
                if (mcYcType == null)
                    mcYcType = mcAttribs.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault();

                int kastenbreiteNic32 = 0;
                if (mcYcType != null)
                    kastenbreiteNic32 = (int)Math.Ceiling(mcYcType.Width * 2.0);



                BasePosition basePosition = item.BasePosition;
                int BasePositionInt = 0;
                switch (basePosition)
                {
                    // Undefined maps to 0, which counts as non-negative below and parks the
                    // carrier at 10000.
                    case BasePosition.Undefined:
                        BasePositionInt = 0;
                        break;
                    case BasePosition.Left:
                        BasePositionInt = -1;
                        break;
                    case BasePosition.Right:
                        BasePositionInt = 1;
                        break;
                    case BasePosition.LLLL:
                        BasePositionInt = -4;
                        break;
                    case BasePosition.LLL:
                        BasePositionInt = -3;
                        break;
                    case BasePosition.LL:
                        BasePositionInt = -2;
                        break;
                    case BasePosition.L:
                        BasePositionInt = -1;
                        break;
                    case BasePosition.R:
                        BasePositionInt = 1;
                        break;
                    case BasePosition.RR:
                        BasePositionInt = 2;
                        break;
                    case BasePosition.RRR:
                        BasePositionInt = 3;
                        break;
                    case BasePosition.RRRR:
                        BasePositionInt = 4;
                        break;
                }

                ycInfos[(int)item.Key.Key] =
                    new ycInformations(track, kastenbreiteNic32, BasePositionInt);
            }

            YcPosition = new int[256];
            for (int i = 0; i < YcPosition.Length; i++)
            {
                // Calculate start position from base position.
                if (ycInfos[i] != null)
                {
                    // Start positions are placed far outside the knitting area by base position:
                    // left carriers at negative thousands, for example -2 gives -2000, and right
                    // carriers above 10000, for example 3 gives 13000. Keys with no table entry
                    // get int.MaxValue, which lies outside every span.
                    if (ycInfos[i].BasePosition < 0)
                    {
                        YcPosition[i] = ycInfos[i].BasePosition * 1000;
                    }
                    else
                    {
                        YcPosition[i] = 10000 + ycInfos[i].BasePosition * 1000;
                    }
                }
                else
                {
                    YcPosition[i] = int.MaxValue;

                }
            }

        }


        /// <summary>
        /// Checks, if a row can be processed.
        /// 
        /// Is checked, if yc movement might create a collision.....
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        internal bool RowCanBeProcessed(CycSpanRow row)
        {
            // Returns false as soon as any other carrier on the same track sits strictly inside
            // the area one active carrier sweeps. The sweep is widened by the carrier width on the
            // side it ends on, so a carrier parked just beyond the span still counts.
            foreach (var span in row.Spans)
            {
                var fdf = span.FdfIndex;
                if (fdf != null)
                {
                    for (int j = 0; j < fdf.Length; j++)
                    {
                        if (fdf[j] > 0)
                        {
                            //Get the yc track...
                            int yctrack = ycInfos[fdf[j]].Track;
                            int kastenLeft = span.LeftFdfPosNic32[j];
                            int kastenRight = span.RightFdfPosNic32[j];

                            int posAfter = span.FdfPosAfterNic32(j);
                            if (posAfter == kastenLeft)
                            {
                                //Is moving to left...
                                kastenLeft -= ycInfos[fdf[j]].KastenbreiteNic32;
                            }

                            else if (posAfter == kastenRight)
                            {
                                kastenRight += ycInfos[fdf[j]].KastenbreiteNic32;
                                //Is moving to right...
                            }


                            foreach (int ubergangYc in ycsOfTrack[yctrack])
                            {
                                if (ubergangYc != fdf[j])
                                {
                                    //Do not check the yc we want to change to ourself....
                                    var overlapYcPosition = YcPosition[ubergangYc];
                                    // Bounds are exclusive, so a carrier sitting exactly on the
                                    // widened edge is not a collision.
                                    if (overlapYcPosition > kastenLeft &&
                                        overlapYcPosition < kastenRight)
                                    {
                                        return false;
                                    }
                                }
                            }

                        }
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Simulate a row. It is asumed, that all rows under...
        /// </summary>
        /// <param name="row"></param>
        internal void ProcessRow(CycSpanRow row)
        {
            foreach (var span in row.Spans)
            {
                var fdf = span.FdfIndex;
                if (fdf != null)
                {
                    for (int j = 0; j < fdf.Length; j++)
                    {
                        if (fdf[j] > 0)
                        {
                            YcPosition[fdf[j]] = span.FdfPosAfterNic32(j);
                        }
                    }
                }
            }
        }

        internal void ProcessClampsOfRow(CycSpanRow row)
        {
            var clamps = row.rowAttributes.cycFdfMovements.Where(x => x.IsClamp);
            foreach (var clamp in clamps)
            {
                var key = clamp.FdfKey.Key;
                // Clamped carriers are sent back to the same parking position the constructor gave
                // them.
                if (ycInfos[key].BasePosition < 0)
                {
                    YcPosition[key] = ycInfos[key].BasePosition * 1000;
                }
                else
                {
                    YcPosition[key] = 10000 + ycInfos[key].BasePosition * 1000;
                }
            }

        }

    }
}
