/*
 * One track entry of a yc configuration: the track number, its yc count and the yc types at the
 * side positions LL, L, R and RR, with YcTypes merging all four and CopyTo cloning the entry.
 */
using System.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    class McAttribTrackYcConfigItem : IMcAttribTrackYcConfigItem
    {
        public int ConfigId { get; internal set; }

        public int Track { get; internal set; }

        public int YcCount { get; internal set; }

        public YcType[] YcTypesL { get; internal set; }

        public YcType[] YcTypesLL { get; internal set; }

        public YcType[] YcTypesR { get; internal set; }

        public YcType[] YcTypesRR { get; internal set; }

        public YcType[] YcTypes
        {
            get
            {
                // Union keeps the first occurrence and drops repeats, taking L, LL, R, then RR;
                // e.g. L {A, B}, LL {B}, R {C}, RR {A} give {A, B, C}. Throws
                // ArgumentNullException while any side array is null.
                var csvL = YcTypesL.Union(YcTypesLL);
                var csvR = YcTypesR.Union(YcTypesRR);
                var csv = new System.Collections.Generic.List<YcType>(csvL.Union(csvR));

                return csv.ToArray();
            }
        }

        public int YcSupportedTypesLL { get; internal set; }

        public int YcSupportedTypesL { get; internal set; }

        public int YcSupportedTypesR { get; internal set; }

        public int YcSupportedTypesRR { get; internal set; }

        public void CopyTo(IMcAttribTrackYcConfigItem destination)
        {
            if (destination == null)
                return;

            // Throws InvalidCastException for any other IMcAttribTrackYcConfigItem implementation.
            McAttribTrackYcConfigItem target = (McAttribTrackYcConfigItem)destination;

            target.ConfigId = this.ConfigId;
            target.Track = this.Track;
            target.YcCount = this.YcCount;
            target.YcSupportedTypesLL = this.YcSupportedTypesLL;
            target.YcSupportedTypesL = this.YcSupportedTypesL;
            target.YcSupportedTypesR = this.YcSupportedTypesR;
            target.YcSupportedTypesRR = this.YcSupportedTypesRR;

            // New arrays keep the copy from sharing any array with the source; all four source
            // arrays must be non-null here.
            target.YcTypesLL = new YcType[this.YcTypesLL.Length];
            this.YcTypesLL.CopyTo(target.YcTypesLL, 0);
            target.YcTypesL = new YcType[this.YcTypesL.Length];
            this.YcTypesL.CopyTo(target.YcTypesL, 0);
            target.YcTypesR = new YcType[this.YcTypesR.Length];
            this.YcTypesR.CopyTo(target.YcTypesR, 0);
            target.YcTypesRR = new YcType[this.YcTypesRR.Length];
            this.YcTypesRR.CopyTo(target.YcTypesRR, 0);
        }
    }
}
