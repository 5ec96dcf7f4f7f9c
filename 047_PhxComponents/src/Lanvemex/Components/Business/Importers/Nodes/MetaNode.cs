/*
 * Holds metadata read for one import node as optional values and copies the ones that are present
 * into pattern data. The three-argument WriteData is the entry point. A non-null singlePatterns
 * array makes the listed regions the target, while null sends the same values to the pattern
 * collection's own metadata and configuration. A null number or a null or empty string leaves the
 * stored value as it is, so a partly filled node changes only the fields it carries. Project
 * administration data is written separately when HasOtherValues is set, and both inherited
 * WriteData overloads throw.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Business.Importers.Nodes;

/// <summary>
/// Sealed importer node whose public setters are filled before WriteData runs. WriteData only reads
/// them and never resets them, so calling it twice writes the same values twice.
/// </summary>
internal sealed class MetaNode : NodeBase
{
    #region Properties

    /// <summary>
    /// Text used as the description: it goes to each region's Description in region mode, or to the
    /// collection's MetaData.Description otherwise. A null or empty value skips the write.
    /// </summary>
    public string Comment { get; set; }
    public short? Npk { get; set; }
    public string NpkComment { get; set; }
    /// <summary>
    /// Nullable so that an absent value can be told apart from zero. Null skips the write, while 0
    /// is written like any other number.
    /// </summary>
    public short? Npsk { get; set; }
    public string NpskComment { get; set; }
    public short? ValueNprFrontToLeft { get; set; }
    public short? ValueNprRearToLeft { get; set; }
    public short? ValueNprFrontToRight { get; set; }
    public short? ValueNprRearToRight { get; set; }
    public string NprComment { get; set; }
    public short? ValueWmP { get; set; }
    public string CommentWmP { get; set; }
    public short? ValueWmKP { get; set; }
    public string CommentWmKP { get; set; }
    public ushort? ValueMsecI { get; set; }
    public string CommentMsecI { get; set; }
    public ushort? ValueMsecC { get; set; }
    public string CommentMsecC { get; set; }
    public ushort? ValueMsecK { get; set; }
    public ushort? MsecKRows { get; set; }
    public string CommentMsecK { get; set; }
    public YarnLengthControlWorkingMode? YlcWorkingMode { get; set; }
    public string YlcWorkingModeDescription { get; set; }
    public short? YlcCorrectionOriginal { get; set; }
    public string YlcCorrectionOriginalDescription { get; set; }
    public short? YlcMinDistanceOriginal { get; set; }
    public short? YlcMinDistanceOriginalChangedNeedles { get; set; }
    public string YlcMinDistanceOriginalDescription { get; set; }
    public short? YlcCorrectionAllWheels { get; set; }
    public string YlcCorrectionAllWheelsDescription { get; set; }
    public ushort? YlcMaxDeviationPerRow { get; set; }
    public string YlcMaxDeviationPerRowDescription { get; set; }
    /// <summary>
    /// Gate for MachineNumber, HostName and OnlineId, which are not nullable. When it is true, all
    /// three are copied even if they still hold 0 or null; when it is false, none of them is.
    /// </summary>
    public bool HasOtherValues { get; set; }
    public uint MachineNumber { get; set; }
    public string HostName { get; set; }
    public short OnlineId { get; set; }

    #endregion

    /// <summary>
    /// Writes the node's present values in fixed steps: description, then Npsk value and comment,
    /// then administration data. Each step decides region mode or collection mode by testing
    /// singlePatterns for null. Values are assigned, not merged, so the last node written wins.
    /// Example: with two regions, Comment "A" and Npsk 3, both regions get Description "A" and
    /// ValueNpsk 3, and the collection's own description and configuration stay unchanged.
    /// </summary>
    public bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns, TableKind[] tableKinds)
    {
        // Ändere den Beschreibungstext des angegebenen Musters oder der angegebenen Region:
        if (!string.IsNullOrEmpty(this.Comment))
        {
            // Region mode is chosen by reference, not by length. An empty array is still non-null,
            // so no region is written and the collection description is also left alone.
            if (singlePatterns != null)
            {
                // The lambda assigns the same Comment to every region it is given, so all selected
                // regions end up with identical descriptions.
                singlePatterns.ForEach(region => { region.Description = this.Comment; });
            }
            else
            {
                // Collection mode writes MetaData.Description here, while the number and comment
                // below go to PatternConfiguration. A null patternCollection at this point would
                // throw a NullReferenceException.
                patternCollection.MetaData.Description = this.Comment;
            }
        }

        // Ändere die Nadelzahl:
        if (false /* other version: tableKinds.Contains(TableKind.AdditionalSettings) */)
        {
            if (singlePatterns != null)
            {
                if (this.Npk.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueNpk = this.Npk.Value; });

                if (!string.IsNullOrEmpty(this.NpkComment))
                    singlePatterns.ForEach(region => { region.Configuration.CommentNpk = this.NpkComment; });
            }
            else
            {
                if (this.Npk.HasValue)
                    patternCollection.PatternConfiguration.ValueNpk = this.Npk.Value;

                if (!string.IsNullOrEmpty(this.NpkComment))
                    patternCollection.PatternConfiguration.CommentNpk = this.NpkComment;
            }

        }

        // Ändere die Teilungszahl:
        if (singlePatterns != null)
        {
            // The value and the comment are checked independently. With Npsk = 4 and an empty
            // NpskComment, each region gets ValueNpsk 4 and keeps its existing CommentNpsk.
            if (this.Npsk.HasValue)
                singlePatterns.ForEach(region => { region.Configuration.ValueNpsk = this.Npsk.Value; });

            // An empty string counts as missing, so this path can set a comment but can never
            // clear one.
            if (!string.IsNullOrEmpty(this.NpskComment))
                singlePatterns.ForEach(region => { region.Configuration.CommentNpsk = this.NpskComment; });
        }
        else
        {
            // Same rules as region mode, applied once to the shared configuration instead of once
            // per region.
            if (this.Npsk.HasValue)
                patternCollection.PatternConfiguration.ValueNpsk = this.Npsk.Value;

            if (!string.IsNullOrEmpty(this.NpskComment))
                patternCollection.PatternConfiguration.CommentNpsk = this.NpskComment;
        }

        // Ändere die Nadelraster:
        if (false /* other version: tableKinds.Contains(TableKind.AdditionalSettings) */)
        {
            if (singlePatterns != null)
            {
                if (this.ValueNprFrontToLeft.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueNprFrontToLeft = this.ValueNprFrontToLeft.Value; });

                if (this.ValueNprFrontToRight.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueNprFrontToRight = this.ValueNprFrontToRight.Value; });

                if (this.ValueNprRearToLeft.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueNprRearToLeft = this.ValueNprRearToLeft.Value; });

                if (this.ValueNprRearToRight.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueNprRearToRight = this.ValueNprRearToRight.Value; });

                if (!string.IsNullOrEmpty(this.NprComment))
                    singlePatterns.ForEach(region => { region.Configuration.CommentNpr = this.NprComment; });
            }
            else
            {
                if (this.ValueNprFrontToLeft.HasValue)
                    patternCollection.PatternConfiguration.ValueNprFrontToLeft = this.ValueNprFrontToLeft.Value;

                if (this.ValueNprFrontToRight.HasValue)
                    patternCollection.PatternConfiguration.ValueNprFrontToRight = this.ValueNprFrontToRight.Value;

                if (this.ValueNprRearToLeft.HasValue)
                    patternCollection.PatternConfiguration.ValueNprRearToLeft = this.ValueNprRearToLeft.Value;

                if (this.ValueNprRearToRight.HasValue)
                    patternCollection.PatternConfiguration.ValueNprRearToRight = this.ValueNprRearToRight.Value;

                if (!string.IsNullOrEmpty(this.NprComment))
                    patternCollection.PatternConfiguration.CommentNpr = this.NprComment;
            }
        }

        // Ändere wm-kp:
        if (false /* other version: tableKinds.Contains(TableKind.YarnLengthControl) || tableKinds.Contains(TableKind.YarnLengthControl_old) */)
        {
            if (singlePatterns != null)
            {
                if (this.ValueWmP.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueWmP = this.ValueWmP.Value; });

                if (!string.IsNullOrEmpty(this.CommentWmP))
                    singlePatterns.ForEach(region => { region.Configuration.CommentWmP = this.CommentWmP; });

                if (this.ValueWmKP.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueWmKP = this.ValueWmKP.Value; });

                if (!string.IsNullOrEmpty(this.CommentWmKP))
                    singlePatterns.ForEach(region => { region.Configuration.CommentWmKP = this.CommentWmKP; });
            }
            else
            {
                if (this.ValueWmP.HasValue)
                    patternCollection.PatternConfiguration.ValueWmP = this.ValueWmP.Value;

                if (!string.IsNullOrEmpty(this.CommentWmP))
                    patternCollection.PatternConfiguration.CommentWmP = this.CommentWmP;

                if (this.ValueWmKP.HasValue)
                    patternCollection.PatternConfiguration.ValueWmKP = this.ValueWmKP.Value;

                if (!string.IsNullOrEmpty(this.CommentWmKP))
                    patternCollection.PatternConfiguration.CommentWmKP = this.CommentWmKP;
            }
        }

        // Ändere msec:
        if (false /* other version: tableKinds.Contains(TableKind.PressingOff) */)
        {
            if (singlePatterns != null)
            {
                if (this.ValueMsecI.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueMsecI = this.ValueMsecI.Value; });

                if (!string.IsNullOrEmpty(this.CommentMsecI))
                    singlePatterns.ForEach(region => { region.Configuration.CommentMsecI = this.CommentMsecI; });

                if (this.ValueMsecC.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueMsecC = this.ValueMsecC.Value; });

                if (!string.IsNullOrEmpty(this.CommentMsecC))
                    singlePatterns.ForEach(region => { region.Configuration.CommentMsecC = this.CommentMsecC; });

                if (this.ValueMsecK.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.ValueMsecK = this.ValueMsecK.Value; });

                if (this.MsecKRows.HasValue)
                    singlePatterns.ForEach(region => { region.Configuration.MsecKRows = this.MsecKRows.Value; });

                if (!string.IsNullOrEmpty(this.CommentMsecK))
                    singlePatterns.ForEach(region => { region.Configuration.CommentMsecK = this.CommentMsecK; });
            }
            else
            {
                if (this.ValueMsecI.HasValue)
                    patternCollection.PatternConfiguration.ValueMsecI = this.ValueMsecI.Value;

                if (!string.IsNullOrEmpty(this.CommentMsecI))
                    patternCollection.PatternConfiguration.CommentMsecI = this.CommentMsecI;

                if (this.ValueMsecC.HasValue)
                    patternCollection.PatternConfiguration.ValueMsecC = this.ValueMsecC.Value;

                if (!string.IsNullOrEmpty(this.CommentMsecC))
                    patternCollection.PatternConfiguration.CommentMsecC = this.CommentMsecC;

                if (this.ValueMsecK.HasValue)
                    patternCollection.PatternConfiguration.ValueMsecK = this.ValueMsecK.Value;

                if (this.MsecKRows.HasValue)
                    patternCollection.PatternConfiguration.MsecKRows = this.MsecKRows.Value;

                if (!string.IsNullOrEmpty(this.CommentMsecK))
                    patternCollection.PatternConfiguration.CommentMsecK = this.CommentMsecK;
            }
        }

        // YLC:
        if (false /* other version: tableKinds.Contains(TableKind.YarnLengthControlConfiguration) */)
        {
            if (singlePatterns != null)
            {
                if (this.YlcWorkingMode.HasValue)
                {
                    singlePatterns.ForEach(region => { region.Configuration.YarnLengthControlWorkingMode = this.YlcWorkingMode.Value; });
                    if (!string.IsNullOrEmpty(this.YlcWorkingModeDescription))
                        singlePatterns.ForEach(singlePattern => { singlePattern.Configuration.YarnLengthControlWorkingModeDescription = this.YlcWorkingModeDescription; });
                }

                if (this.YlcCorrectionOriginal.HasValue)
                {
                    singlePatterns.ForEach(region => { region.Configuration.YarnLengthControlCorrectionOriginal = this.YlcCorrectionOriginal.Value; });
                    if (!string.IsNullOrEmpty(this.YlcCorrectionOriginalDescription))
                        singlePatterns.ForEach(singlePattern => { singlePattern.Configuration.YarnLengthControlCorrectionOriginalDescription = this.YlcCorrectionOriginalDescription; });
                }

                if (this.YlcMinDistanceOriginal.HasValue)
                {
                    if (this.YlcMinDistanceOriginalChangedNeedles.HasValue)
                    {
                        singlePatterns.ForEach(_ =>
                        {
                            // Von Region zu Musterdaten
                            patternCollection.PatternConfiguration.YarnLengthControlMinDistanceOriginal = this.YlcMinDistanceOriginal.Value;
                            patternCollection.PatternConfiguration.YarnLengthControlMinDistanceOriginalChangedNeedles = this.YlcMinDistanceOriginalChangedNeedles.Value;
                        });
                        if (!string.IsNullOrEmpty(this.YlcMinDistanceOriginalDescription))
                            singlePatterns.ForEach(singlePattern => { singlePattern.Configuration.YarnLengthControlMinDistanceOriginalDescription = this.YlcMinDistanceOriginalDescription; });
                    }
                }

                if (this.YlcCorrectionAllWheels.HasValue)
                {
                    singlePatterns.ForEach(region => { region.Configuration.YarnLengthControlCorrectionAllWheels = this.YlcCorrectionAllWheels.Value; });
                    if (!string.IsNullOrEmpty(this.YlcCorrectionAllWheelsDescription))
                        singlePatterns.ForEach(singlePattern => { singlePattern.Configuration.YarnLengthControlCorrectionAllWheelsDescription = this.YlcCorrectionAllWheelsDescription; });
                }

                if (this.YlcMaxDeviationPerRow.HasValue)
                {
                    singlePatterns.ForEach(region => { region.Configuration.YarnLengthControlMaxDeviationPerRow = this.YlcMaxDeviationPerRow.Value; });
                    if (!string.IsNullOrEmpty(this.YlcMaxDeviationPerRowDescription))
                        singlePatterns.ForEach(singlePattern => { singlePattern.Configuration.YarnLengthControlMaxDeviationPerRowDescription = this.YlcMaxDeviationPerRowDescription; });
                }
            }
            else
            {
                if (this.YlcWorkingMode.HasValue)
                {
                    patternCollection.PatternConfiguration.YarnLengthControlWorkingMode = this.YlcWorkingMode.Value;
                    if (!string.IsNullOrEmpty(this.YlcWorkingModeDescription))
                        patternCollection.PatternConfiguration.YarnLengthControlWorkingModeDescription = this.YlcWorkingModeDescription;
                }

                if (this.YlcCorrectionOriginal.HasValue)
                {
                    patternCollection.PatternConfiguration.YarnLengthControlCorrectionOriginal = this.YlcCorrectionOriginal.Value;
                    if (!string.IsNullOrEmpty(this.YlcCorrectionOriginalDescription))
                        patternCollection.PatternConfiguration.YarnLengthControlCorrectionOriginalDescription = this.YlcCorrectionOriginalDescription;
                }

                if (this.YlcCorrectionAllWheels.HasValue)
                {
                    patternCollection.PatternConfiguration.YarnLengthControlCorrectionAllWheels = this.YlcCorrectionAllWheels.Value;
                    if (!string.IsNullOrEmpty(this.YlcCorrectionAllWheelsDescription))
                        patternCollection.PatternConfiguration.YarnLengthControlCorrectionAllWheelsDescription = this.YlcCorrectionAllWheelsDescription;
                }

                if (this.YlcMaxDeviationPerRow.HasValue)
                {
                    patternCollection.PatternConfiguration.YarnLengthControlMaxDeviationPerRow = this.YlcMaxDeviationPerRow.Value;
                    if (!string.IsNullOrEmpty(this.YlcMaxDeviationPerRowDescription))
                        patternCollection.PatternConfiguration.YarnLengthControlMaxDeviationPerRowDescription = this.YlcMaxDeviationPerRowDescription;
                }
            }
        }

        // Verwaltungsdaten

        if (this.HasOtherValues)
        {
            // Written to PatternProject.MetaData in both modes, so even a region-only import
            // updates project-level administration data. The three assignments are not conditioned
            // on the individual values.
            patternCollection.PatternProject.MetaData.MachineNumber = this.MachineNumber;
            patternCollection.PatternProject.MetaData.OnlineId = this.OnlineId;
            patternCollection.PatternProject.MetaData.HostName = this.HostName;
        }
        // The result is true whenever no exception occurs. Failures show up only as exceptions,
        // for example a null patternCollection in collection mode or with HasOtherValues set.
        return true;
    }

    /// <summary>
    /// The inherited two-argument form always throws. A caller holding a NodeBase reference must
    /// cast to MetaNode and call the overload that takes table kinds.
    /// </summary>
    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
        throw new NotImplementedException("Use specific WriteData method");
    }

    /// <summary>
    /// This form also throws, so a MetaNode cannot be written through IPatternProjectData. Its
    /// project data reaches patternCollection.PatternProject only through the three-argument
    /// overload.
    /// </summary>
    public override bool WriteData(IPatternProjectData patternProjectData)
    {
        throw new NotImplementedException("Use specific WriteData method");
    }

}
