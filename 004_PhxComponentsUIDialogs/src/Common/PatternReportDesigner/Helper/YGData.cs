/*
 * Plain data holders for a yarn-carrier report. A YGData belongs to one SinglePatternReportData
 * and collects YarnCarrierTrackInformation entries, each pointing back to that YGData. Each track
 * entry has eight YarnCarriersInfo slots and a track number. Each slot bundles YarnData,
 * YarnFeeding, an image as raw bytes, a name and a description.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class YGData
    {
        /// <summary>
        /// Starts with an empty track list, so YarnCarriersInfos is non-null after construction;
        /// the public setter can still replace it.
        /// </summary>
        public YGData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            YarnCarriersInfos = new List<YarnCarrierTrackInformation>();
        }

        /// <summary>
        /// Get-only, so the owning report is fixed at construction.
        /// </summary>
        public SinglePatternReportData Parent { get; }
        public List<YarnCarrierTrackInformation> YarnCarriersInfos { get; set; }
        public string Heading => "YG";
        /// <summary>
        /// Each YGData gets its own ReportOptions instance unless a caller assigns another.
        /// </summary>
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();
        /// <summary>
        /// Rebuilt on every read: ten translation keys are looked up in order and joined with " |
        /// ", giving nine separators, so a language change shows up on the next read.
        /// </summary>
        public string FooterString => Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_YarnNumber"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_FeedWheel"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_ThreadControlUnit"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_FKEBrake"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_FKEBackStrength"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_BrakeValue"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_BrakeBackWay"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_BrakeBackStrength"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_Bypass"].ToString() + " | " +
                       Phx.Translation.TranslationManager.Translation["CreateYCReport_Legend_Comment"].ToString();
    }

    public class YarnCarrierTrackInformation
    {
        /// <summary>
        /// Sets only Parent; all eight slots stay null and TrackNumber stays 0 until assigned, so
        /// readers must allow for empty slots.
        /// </summary>
        public YarnCarrierTrackInformation(YGData ygData)
        {
            Parent = ygData;
        }

        /// <summary>
        /// Settable, unlike YGData.Parent, so a track entry can be moved to another YGData.
        /// </summary>
        public YGData Parent { get; set; }
        public YarnCarriersInfo LLLL { get; set; }
        public YarnCarriersInfo LLL { get; set; }
        public YarnCarriersInfo LL { get; set; }
        public YarnCarriersInfo L { get; set; }
        public YarnCarriersInfo R { get; set; }
        public YarnCarriersInfo RR { get; set; }
        public YarnCarriersInfo RRR { get; set; }
        public YarnCarriersInfo RRRR { get; set; }
        public int TrackNumber { get; set; }
    }

    public class YarnCarriersInfo 
    {
        public YarnData YarnData { get; set; }
        public YarnFeeding YarnFeeding { get; set; }
        public byte[] YarnCarrierImage { get; set; }
        public string YarnCarrierName { get; set; }
        public string YarnCarrierDescription { get; set; }
    }

    public class YarnData
    {
        public string Description { get; set; }
        public int ThreadCount { get; set; }
        public string QualityUnit { get; set; }
        public double Quality { get; set; }
        public int ThreadsInYarn { get; set; }
        public string Composition { get; set; }
        public string Producer { get; set; }
        /// <summary>
        /// Kept apart from the other fields; nothing here builds it from them.
        /// </summary>
        public string YarnDataString { get; set; }

        public YarnData() { }
    }
    public class YarnFeeding
    {
        public string YarnFeedingString { get; set; }

        public YarnFeeding()
        { }
    }
}
