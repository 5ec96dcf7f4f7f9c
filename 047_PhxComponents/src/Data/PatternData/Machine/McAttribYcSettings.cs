/*
 * Reads three lists of YC setting items from the JSON machine database (normal, clamp and
 * knit-and-wear) and returns one of them through PossibleDalranixYcSettings. Each JSON item
 * becomes a McAttribYcSettingItem with YcType.Automatic, its yarn id, a position id and an id
 * computed from its name by YcNameToId. The clamp and knit-and-wear lists are filled only when the
 * machine has clamps or the KnitAndWear flag. The container's Load and Save do nothing, while
 * McAttribYcSettingItem has its own versioned attribute Save and Load under dataset213.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Phx.Components.Data.PatternData.Machine;

internal class McAttribYcSettings : IMcAttribYcSettings
{
    /// <summary>
    /// The only data block in use. It is filled by the JSON constructor or by CopyTo.
    /// </summary>
    private readonly DalranixMcData dalranixData = new();

    public McAttribYcSettings()
    { }

    public McAttribYcSettings(JsonMcDbReader jsonMcDb)
    {
        JsonYcSettings jsonYcSettings = jsonMcDb.Stollmachine.YcSettings;
        // A non-null Clamps section is what allows the clamp settings list to be read below.
        bool hasClamp = jsonMcDb.Stollmachine.Clamps != null;
        bool hasKaw = jsonMcDb.Stollmachine.Base.KnitAndWear;
        foreach (JsonYcSettingsItem jsonSetting in jsonYcSettings.Normal)
        {
            int ycID = YcNameToId(jsonSetting.Name);
            // Only the exact string "left" gives 1. "Left", null or anything else gives 2.
            int posID = jsonSetting.Position == "left" ? 1 : 2; // 1=Left/2=Right
            McAttribYcSettingItem ycSettingItem = new() { YcID = ycID, YcType = YcType.Automatic, YarnID = jsonSetting.YarnID, YcGroundPositionID = posID };
            dalranixData.ycSettingsNormal.Add(ycSettingItem);
        }
        if (hasClamp)
        {
            foreach (JsonYcSettingsItem jsonSetting in jsonYcSettings.Clamp)
            {
                int ycID = YcNameToId(jsonSetting.Name);
                int posID = jsonSetting.Position == "left" ? 1 : 2; // 1=Left/2=Right
                McAttribYcSettingItem ycSettingItem = new() { YcID = ycID, YcType = YcType.Automatic, YarnID = jsonSetting.YarnID, YcGroundPositionID = posID };
                dalranixData.ycSettingsClamp.Add(ycSettingItem);
            }
        }
        if (hasKaw)
        {
            foreach (JsonYcSettingsItem jsonSetting in jsonYcSettings.KnitAndWear)
            {
                int ycID = YcNameToId(jsonSetting.Name);
                int posID = jsonSetting.Position == "left" ? 1 : 2; // 1=Left/2=Right
                McAttribYcSettingItem ycSettingItem = new() { YcID = ycID, YcType = YcType.Automatic, YarnID = jsonSetting.YarnID, YcGroundPositionID = posID };
                dalranixData.ycSettingsKaW.Add(ycSettingItem);
            }
        }
    }

    /// <summary>
    /// Knit-and-wear takes priority over clamp, so (clamp true, kaw true) returns the knit-and-wear
    /// list. The stored list itself is returned, not a copy.
    /// </summary>
    public IReadOnlyList<IMcAttribYcSettingItem> PossibleDalranixYcSettings(bool clamp, bool kaw)
    {
        if (kaw)
            return dalranixData.ycSettingsKaW;
        return clamp ? dalranixData.ycSettingsClamp : dalranixData.ycSettingsNormal;
    }

    /// <summary>
    /// CopyTo appends the same item instances to the target lists without clearing them.
    /// </summary>
    internal class ClientMcData
    {
        public List<McAttribYcSettingItem> ycSettingsNormal = [];
        public List<McAttribYcSettingItem> ycSettingsClamp = [];
        public List<McAttribYcSettingItem> ycSettingsKaW = [];

        public void CopyTo(ClientMcData target)
        {
            ycSettingsNormal.ForEach(e => target.ycSettingsNormal.Add(e));
            ycSettingsClamp.ForEach(e => target.ycSettingsClamp.Add(e));
            ycSettingsKaW.ForEach(e => target.ycSettingsKaW.Add(e));
        }
    }

    /// <summary>
    /// The list fields are readonly, but their contents are not. CopyTo appends the same item
    /// objects, so source and destination share items and any existing target entries remain.
    /// </summary>
    private class DalranixMcData
    {
        public readonly List<McAttribYcSettingItem> ycSettingsNormal = [];
        public readonly List<McAttribYcSettingItem> ycSettingsClamp = [];
        public readonly List<McAttribYcSettingItem> ycSettingsKaW = [];

        public void CopyTo(DalranixMcData target)
        {
            ycSettingsNormal.ForEach(e => target.ycSettingsNormal.Add(e));
            ycSettingsClamp.ForEach(e => target.ycSettingsClamp.Add(e));
            ycSettingsKaW.ForEach(e => target.ycSettingsKaW.Add(e));
        }
    }

    public void CopyTo(IMcAttribYcSettings? destination)
    {
        if (destination is null)
            return;
        // A destination of another IMcAttribYcSettings type throws InvalidCastException here.
        McAttribYcSettings d = (McAttribYcSettings)destination;
        dalranixData.CopyTo(d.dalranixData);
    }

    /// <summary>
    /// The leading one or two digits form a number n, and the last letter gives a position counted
    /// from A=1, so the result is 8*(n-1) plus that position. For example, "1A" is 1, "2C" is
    /// 8+3=11 and "12B" is 8*11+2=90. Names of any other length give 0.
    /// </summary>
    private int YcNameToId(string ycName)
        => ycName.Length switch
        {
            2 => (8 * ((ycName[index: 0] - 48) - 1)) + (ycName[index: 1] - 65 + 1),
            3 => (8 * ((10 * (ycName[index: 0] - 48)) + (ycName[index: 1] - 48) - 1)) + (ycName[index: 2] - 65 + 1),
            _ => 0,
        };

    /// <summary>
    /// Nothing is written, so this class does not persist the setting lists.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        return null;
    }

    /// <summary>
    /// Nothing is read, so the lists keep what the constructor or CopyTo put there.
    /// </summary>
    public bool Load(YElement node)
    {
        return true;
    }
}

/// <summary>
/// A plain value holder whose CopyTo writes all four values through the target's interface setters.
/// </summary>
internal class McAttribYcSettingItem : IMcAttribYcSettingItem
{
    public YcType YcType { get; set; }

    public int YarnID { get; set; }

    public int YcID { get; set; }

    public int YcGroundPositionID { get; set; }

    public void CopyTo(IMcAttribYcSettingItem target)
    {
        target.YcType = YcType;
        target.YarnID = YarnID;
        target.YcID = YcID;
        target.YcGroundPositionID = YcGroundPositionID;
    }

    /// <summary>
    /// The version comes from the schema for dataset213. A value of -1 returns null, 1 writes v and
    /// a0 to a3, and any other value throws VersionNotFoundException.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        int version = schema[StorageDataIdentifier.dataset213];

        switch (version)
        {
            case -1: // error
                return null;
            case 1:
                targetNode.SetAttributeValue("v", version);
                targetNode.SetAttributeValue("a0", YcType);
                targetNode.SetAttributeValue("a1", YarnID);
                targetNode.SetAttributeValue("a2", YcID);
                targetNode.SetAttributeValue("a3", YcGroundPositionID);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        if (!targetNode.HasAttributes && !targetNode.HasElements)
            return null;
        return targetNode;
    }

    /// <summary>
    /// Version -1 reports a WrongNode error and returns false; an unsupported version reports an
    /// error, returns true and keeps every value. In version 1, each readable attribute is stored
    /// in its property, an unreadable one is reported and leaves the previous value, and unknown
    /// ones are skipped with a warning.
    /// </summary>
    public bool Load(YElement node)
    {
        int version = node.VersionAttribute();

        switch (version)
        {
            case -1: // error
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (System.Xml.Linq.XmlKind x = node.AttribIteratorXmlKindFirst(); (int)x != -1; x = node.AttribIteratorXmlKindNext())
                {
                    switch (x)
                    {
                        case XmlKind.v:
                            break;
                        case XmlKind.a0:
                            // a0 is read as a string and parsed by Enum.TryParse, which accepts a
                            // member name or a numeric string. a1 to a3 are read directly as ints.
                            if (!node.AttribIteratorValue(out string? ycTypeId) || !Enum.TryParse(ycTypeId, out YcType value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            YcType = value;
                            break;
                        case XmlKind.a1:
                            if (!node.AttribIteratorValue(out int yarnID))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            YarnID = yarnID;
                            break;
                        case XmlKind.a2:
                            if (!node.AttribIteratorValue(out int ycID))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            YcID = ycID;
                            break;
                        case XmlKind.a3:
                            if (!node.AttribIteratorValue(out int ycGroundPositionID))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            YcGroundPositionID = ycGroundPositionID;
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, x, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }
        return true;
    }
}
