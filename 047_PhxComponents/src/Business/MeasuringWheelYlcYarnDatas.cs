/*
 * Holds the yarn details tied to one yarn measuring wheel, with its carrier, yarn key,
 * description, thread counts and quality.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// As a struct it is copied on assignment, so changing a copy's properties leaves the original
    /// unchanged.
    /// </summary>
    internal struct MeasuringWheelYlcYarnDatas : IMeasuringWheelYlcYarnDatas
    {
        public byte                   YarnMeasureWheelNumber { get; set; }
        
        /// <summary>
        /// The only property declared nullable, so it may be absent.
        /// </summary>
        public ISinglePatternData?    SinglePattern          { get; set; }
        public Key16                  YYarnCarrierKey        { get; set; }
        public string                 YarnCarrierSintralName { get; set; }
        public Key16                  YarnKey                { get; set; }
        public ushort                 ThreadCount            { get; set; }
        public string                 Description            { get; set; }
        public string                 YarnNumber             { get; set; }
        public YarnQualityUnit        QualityUnit            { get; set; }
        public double                 Quality                { get; set; }
        public int                    ThreadsInYarn          { get; set; }
    }
}
