/*
 * Holds every machine attribute part of one MachineData and moves that set between a JSON machine
 * database reader, in-memory copies and a versioned element tree. One constructor builds each part
 * with defaults; the other fills each part from a JsonMcDbReader and then applies the gauge ids
 * and settings that link parts. CopyTo rebuilds each part on another McAttrib and copies this
 * object's part data into it. Save and Load give each part its own child element, found by the
 * short XTagNames names or, in version 5, by XmlKind. BaseData, Tandem, CamFunction,
 * CamModification and FeedWheel are built with a reference to the McAttrib that holds them, so
 * they are recreated rather than shared when copying.
 */
using System;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// As an IDataContract itself, it has the same Save and Load shape that SaveItem and Load use on
/// each of its parts.
/// </summary>
internal class McAttrib : IMcAttrib, IDataContract
{
    /// <summary>
    /// Owning machine data. Both constructors set it, it is never replaced, and CopyTo leaves the
    /// destination's own parent as it was.
    /// </summary>
    internal readonly MachineData parent;
    /// <summary>
    /// Database and JSON format versions of the machine database the attributes came from. They
    /// stay null after the parameterless constructor and are not carried over by CopyTo.
    /// </summary>
    private System.Version _dbVersion;
    private System.Version _jsonVersion;
    /// <summary>
    /// Read-only views of the two versions. There is no setter, so only the JSON constructor ever
    /// assigns them.
    /// </summary>
    public System.Version DbVersion => _dbVersion;
    public System.Version JsonVersion => _jsonVersion;

    /// <summary>
    /// Builds each part with its default constructor, for an object that Load or CopyTo will fill
    /// later. StitchLength stays null, and no setup that links parts, such as SetADF, runs here.
    /// </summary>
    public McAttrib(MachineData parent)
    {
        this.parent = parent;
        // BaseData, Tandem, CamFunction, CamModification and FeedWheel receive this instance. The
        // other parts are built without a reference to it.
        BaseData = new McAttribBase(this);
        TakeDown = new McAttribTakeDown();
        AuxTakeDown = new McAttribAuxTakeDown();
        BandTakeDown = new McAttribBandTakeDown();
        NeedleBed = new McAttribNeedleBed();
        Comb = new McAttribComb();
        System = new McAttribSystem();
        SystemFunction = new McAttribSystemFunction();
        Clamp = new McAttribClamp();
        SupportedYc = new McAttribSupportedYc();
        YcCompatible = new McAttribYcCompatible();
        YcStagger = new McAttribYcStagger();
        YcSettings = new McAttribYcSettings();
        Gauges = new McAttribGauges();
        Tandem = new McAttribTandem(this);
        Plush = new McAttribPlush();
        MemoryUpgrade = new McAttribMemoryUpgrade();
        TrackYcConfig = new McAttribTrackYcConfig();
        CamFunction = new McAttribCamFunction(this);
        CamModification = new McAttribCamModification(this);
        Setup = new McAttribSetup();
        YarnMeasuring = new McAttribYarnMeasuring();
        Sintral = new McAttribSintral();
        Servo = new McAttribServo();
        PresserFoot = new McAttribPresserFoot();
        Online = new McAttribOnline();
        FeedWheel = new McAttribFeedWheel(this);
        ValueRanges = new McAttribValueRanges();
    }

    /// <summary>
    /// Fills each part from the JSON machine database for one gauge. jsonMcDb is marked NotNull and
    /// is dereferenced at once for its Stollmachine versions. gaugeId and needleHookGaugeId go into
    /// Gauges and, when both are positive, also into StitchLength.
    /// </summary>
    public McAttrib([NotNull] JsonMcDbReader jsonMcDb, byte gaugeId, int needleHookGaugeId, MachineData parent)
    {
        this.parent = parent;
        // Both versions are read from the reader's Stollmachine section before any part is built.
        // If Stollmachine is null, the NullReferenceException comes before any part exists.
        _jsonVersion = jsonMcDb.Stollmachine.JsonVersion;
        _dbVersion = jsonMcDb.Stollmachine.DatabaseVersion;
        // BaseData gets the gauge id widened to int. Every other part reads from the reader alone,
        // or from the reader plus this instance.
        BaseData = new McAttribBase(jsonMcDb, this, (int)gaugeId);
        TakeDown = new McAttribTakeDown(jsonMcDb);
        AuxTakeDown = new McAttribAuxTakeDown(jsonMcDb);
        BandTakeDown = new McAttribBandTakeDown(jsonMcDb);
        NeedleBed = new McAttribNeedleBed(jsonMcDb);
        Comb = new McAttribComb(jsonMcDb);
        System = new McAttribSystem(jsonMcDb);
        SystemFunction = new McAttribSystemFunction(jsonMcDb);
        Clamp = new McAttribClamp(jsonMcDb);
        SupportedYc = new McAttribSupportedYc(jsonMcDb);
        YcCompatible = new McAttribYcCompatible(jsonMcDb);
        YcStagger = new McAttribYcStagger(jsonMcDb);
        YcSettings = new McAttribYcSettings(jsonMcDb);
        Gauges = new McAttribGauges(jsonMcDb);
        // Gauges is built from the reader first, and then the two ids are written over whatever
        // the reader put there. These assignments must stay after the constructor call.
        Gauges.GaugeId = gaugeId;
        Gauges.NeedleHookGaugeId = needleHookGaugeId;
        // Tandem, CamFunction, CamModification and FeedWheel take the reader and this instance.
        // CopyTo recreates them with the destination in place of this.
        Tandem = new McAttribTandem(jsonMcDb, this);
        Plush = new McAttribPlush(jsonMcDb);
        MemoryUpgrade = new McAttribMemoryUpgrade(jsonMcDb);
        TrackYcConfig = new McAttribTrackYcConfig(jsonMcDb);
        CamFunction = new McAttribCamFunction(jsonMcDb, this);
        CamModification = new McAttribCamModification(jsonMcDb, this);
        Setup = new McAttribSetup(jsonMcDb);
        YarnMeasuring = new McAttribYarnMeasuring(jsonMcDb);
        Sintral = new McAttribSintral(jsonMcDb);
        Servo = new McAttribServo(jsonMcDb);
        PresserFoot = new McAttribPresserFoot(jsonMcDb);
        Online = new McAttribOnline(jsonMcDb);
        FeedWheel = new McAttribFeedWheel(jsonMcDb, this);
        ValueRanges = new McAttribValueRanges(jsonMcDb);

        // This call must stay after SupportedYc is built, because System gets
        // SupportedYc.IsYcTypeAutarc as its input. Before that point the SupportedYc property is
        // still null.
        System.SetADF(SupportedYc.IsYcTypeAutarc);

        // Both ids must be positive. gaugeId is a byte, so only 0 fails its half, while
        // needleHookGaugeId can also be negative. For example, gaugeId 12 with needleHookGaugeId 0
        // leaves StitchLength null, so code that reads it must check for null.
        if (gaugeId > 0 && needleHookGaugeId > 0)
        {
            StitchLength = new McAttribStitchLength(jsonMcDb, gaugeId, needleHookGaugeId);
        }

        if (false /* BaseData.NeedleSelection == McAttribBase.TCommandCardNeedleSelectionType.Electronic: other version, NeedleSelectionType holds no Electronic */)
        {
            CamFunction.RemoveCamFunction(SysFunction.NonLoopSunkenTuck);
        }
    }

    #region attributes

    /// <summary>
    /// Each part has a public setter, and CopyTo replaces each part on the destination with a new
    /// instance instead of writing into the existing one.
    /// </summary>
    public IMcAttribTakeDown TakeDown { get; set; }

    public IMcAttribAuxTakeDown AuxTakeDown { get; set; }

    public IMcAttribBandTakeDown BandTakeDown { get; set; }

    public IMcAttribBase BaseData { get; set; }

    public IMcAttribCamFunction CamFunction { get; set; }

    public IMcAttribCamModification CamModification { get; set; }

    public IMcAttribClamp Clamp { get; set; }

    public IMcAttribComb Comb { get; set; }

    public IMcAttribGauges Gauges { get; set; }

    /// <summary>
    /// StitchLength is the only part that neither constructor always creates. It is null unless the
    /// JSON constructor got two positive gauge ids, and CopyTo, Save and Load do not touch it.
    /// </summary>
    public IMcAttribStitchLength StitchLength { get; set; }

    public IMcAttribMemoryUpgrade MemoryUpgrade { get; set; }

    public IMcAttribNeedleBed NeedleBed { get; set; }

    public IMcAttribPlush Plush { get; set; }

    public IMcAttribSetup Setup { get; set; }

    public IMcAttribSupportedYc SupportedYc { get; set; }

    public IMcAttribYcCompatible YcCompatible { get; set; }

    public IMcAttribSystem System { get; set; }

    public IMcAttribSystemFunction SystemFunction { get; set; }

    public IMcAttribTandem Tandem { get; set; }

    public IMcAttribTrackYcConfig TrackYcConfig { get; set; }

    public IMcAttribYcStagger YcStagger { get; set; }

    public IMcAttribYcSettings YcSettings { get; set; }

    public IMcAttribYarnMeasuring YarnMeasuring { get; set; }

    public IMcAttribSintral Sintral { get; set; }

    public IMcAttribServo Servo { get; set; }

    public IMcAttribPresserFoot PresserFoot { get; set; }

    public IMcAttribOnline Online { get; set; }

    public IMcAttribFeedWheel FeedWheel { get; set; }
    /// <summary>
    /// ValueRanges is built and copied like the other parts but has no XTagNames member, so Save
    /// writes no element for it.
    /// </summary>
    public IMcAttribValueRanges ValueRanges { get; set; }

    /// <summary>
    /// Replaces each part of destination with a newly built instance, then has this object's
    /// matching part copy its data into it, in the fixed order below. A null destination is
    /// ignored. A destination that is another IMcAttrib type makes the cast throw
    /// InvalidCastException. StitchLength, the two versions and parent keep the destination's
    /// values.
    /// </summary>
    public void CopyTo(IMcAttrib destination)
    {
        if (destination == null)
        {
            return;
        }

        // The cast happens before any part is replaced, so a destination that is not a McAttrib
        // fails while still unchanged.
        var dest = (McAttrib)destination;

        // Parts that take a reference are built with dest, not this, so the copy's BaseData,
        // Tandem, CamFunction, CamModification and FeedWheel point at the copy. Passing this would
        // tie the copy back to the source.
        dest.BaseData = new McAttribBase(dest);
        BaseData.CopyTo(dest.BaseData);

        // Each part is replaced and filled before the next one starts. If a CopyTo call throws,
        // the earlier parts are already new and the later ones keep their old instances.
        dest.TakeDown = new McAttribTakeDown();
        TakeDown.CopyTo(dest.TakeDown);

        dest.AuxTakeDown = new McAttribAuxTakeDown();
        AuxTakeDown.CopyTo(dest.AuxTakeDown);

        dest.BandTakeDown = new McAttribBandTakeDown();
        BandTakeDown.CopyTo(dest.BandTakeDown);

        dest.NeedleBed = new McAttribNeedleBed();
        NeedleBed.CopyTo(dest.NeedleBed);

        dest.Comb = new McAttribComb();
        Comb.CopyTo(dest.Comb);

        dest.System = new McAttribSystem();
        System.CopyTo(dest.System);

        dest.SystemFunction = new McAttribSystemFunction();
        SystemFunction.CopyTo(dest.SystemFunction);

        dest.Clamp = new McAttribClamp();
        Clamp.CopyTo(dest.Clamp);

        dest.SupportedYc = new McAttribSupportedYc();
        SupportedYc.CopyTo(dest.SupportedYc);

        dest.YcCompatible = new McAttribYcCompatible();
        YcCompatible.CopyTo(dest.YcCompatible);

        dest.YcStagger = new McAttribYcStagger();
        YcStagger.CopyTo(dest.YcStagger);

        dest.YcSettings = new McAttribYcSettings();
        YcSettings.CopyTo(dest.YcSettings);

        dest.Gauges = new McAttribGauges();
        Gauges.CopyTo(dest.Gauges);

        // Tandem again gets dest, for the same reason as BaseData.
        dest.Tandem = new McAttribTandem(dest);
        Tandem.CopyTo(dest.Tandem);

        dest.Plush = new McAttribPlush();
        Plush.CopyTo(dest.Plush);

        dest.MemoryUpgrade = new McAttribMemoryUpgrade();
        MemoryUpgrade.CopyTo(dest.MemoryUpgrade);

        dest.TrackYcConfig = new McAttribTrackYcConfig();
        TrackYcConfig.CopyTo(dest.TrackYcConfig);

        // CamFunction and CamModification also get dest, so both refer to the copy and not to this
        // object.
        dest.CamFunction = new McAttribCamFunction(dest);
        CamFunction.CopyTo(dest.CamFunction);

        dest.CamModification = new McAttribCamModification(dest);
        CamModification.CopyTo(dest.CamModification);

        dest.Setup = new McAttribSetup();
        Setup.CopyTo(dest.Setup);

        dest.YarnMeasuring = new McAttribYarnMeasuring();
        YarnMeasuring.CopyTo(dest.YarnMeasuring);

        dest.Sintral = new McAttribSintral();
        Sintral.CopyTo(dest.Sintral);

        dest.Servo = new McAttribServo();
        Servo.CopyTo(dest.Servo);

        dest.PresserFoot = new McAttribPresserFoot();
        PresserFoot.CopyTo(dest.PresserFoot);

        dest.Online = new McAttribOnline();
        Online.CopyTo(dest.Online);

        // FeedWheel is the last part built with dest. ValueRanges after it takes no reference.
        dest.FeedWheel = new McAttribFeedWheel(dest);
        FeedWheel.CopyTo(dest.FeedWheel);

        dest.ValueRanges = new McAttribValueRanges();
        ValueRanges.CopyTo(dest.ValueRanges);
    }
    #endregion

    #region stollhard

    /// <summary>
    /// True only when all seven listed parts return true. &amp;&amp; stops at the first false, so
    /// the later parts' CompareClientDalranix calls are then skipped. Parts not listed here have no
    /// effect on the result.
    /// </summary>
    public bool CompareClientDalranix()
    {
        return CamFunction.CompareClientDalranix()
               && AuxTakeDown.CompareClientDalranix()
               && SupportedYc.CompareClientDalranix()
               && CamModification.CompareClientDalranix()
               && FeedWheel.CompareClientDalranix()
               && PresserFoot.CompareClientDalranix()
               && Clamp.CompareClientDalranix();
    }
    #endregion

    #region serialization

    /// <summary>
    /// Writes this object's parts under targetNode in the layout chosen by the schema's dataset313
    /// entry. A value of -1 writes nothing; 5 writes the version attribute and one child per part.
    /// Any other value throws VersionNotFoundException with this type's name and the value.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        switch (schema[StorageDataIdentifier.dataset313])
        {
            // A value of -1 leaves targetNode untouched, so the return value then depends only on
            // what the caller already put in it.
            case -1:
                break;
            case 5:
                // Sets v to 5, the same number as the Load branch that dispatches children by
                // XmlKind.
                targetNode.SetAttributeValue("v", 5);
                // Each part goes into its own element named after an XTagNames member. SaveItem
                // yields null instead of an empty element when the part wrote nothing.
                targetNode.Add(SaveItem(schema, XTagNames.s0, BaseData));
                targetNode.Add(SaveItem(schema, XTagNames.s1, AuxTakeDown));
                targetNode.Add(SaveItem(schema, XTagNames.s2, BandTakeDown));
                targetNode.Add(SaveItem(schema, XTagNames.s3, CamFunction));
                targetNode.Add(SaveItem(schema, XTagNames.s4, Clamp));
                targetNode.Add(SaveItem(schema, XTagNames.s5, Comb));
                targetNode.Add(SaveItem(schema, XTagNames.s6, Gauges));
                targetNode.Add(SaveItem(schema, XTagNames.s7, MemoryUpgrade));
                targetNode.Add(SaveItem(schema, XTagNames.s8, NeedleBed));
                targetNode.Add(SaveItem(schema, XTagNames.s9, Plush));
                targetNode.Add(SaveItem(schema, XTagNames.t0, Setup));
                targetNode.Add(SaveItem(schema, XTagNames.t1, SupportedYc));
                targetNode.Add(SaveItem(schema, XTagNames.t2, System));
                targetNode.Add(SaveItem(schema, XTagNames.t3, SystemFunction));
                targetNode.Add(SaveItem(schema, XTagNames.t4, TakeDown));
                targetNode.Add(SaveItem(schema, XTagNames.t5, Tandem));
                targetNode.Add(SaveItem(schema, XTagNames.t6, TrackYcConfig));
                targetNode.Add(SaveItem(schema, XTagNames.t7, YcStagger));
                targetNode.Add(SaveItem(schema, XTagNames.t8, YarnMeasuring));
                targetNode.Add(SaveItem(schema, XTagNames.u1, PresserFoot));
                targetNode.Add(SaveItem(schema, XTagNames.u2, CamModification));
                targetNode.Add(SaveItem(schema, XTagNames.u3, Online));
                // Twenty-three parts are written in this layout. YcCompatible, YcSettings,
                // Sintral, Servo and ValueRanges have no element in it.
                targetNode.Add(SaveItem(schema, XTagNames.u4, FeedWheel));
                break;
            default:
                // The throw happens before anything is added, so targetNode is unchanged when the
                // schema value is unknown.
                throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset313]);
        }

        // In case 5 the v attribute is always set, so the node is returned. Null can only come
        // from the -1 path, when targetNode was empty to begin with.
        return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
    }

    /// <summary>
    /// Loads the parts in place from node, according to its version. Version -1 is reported as a
    /// wrong node and fails. Versions 2, 3 and 4 dispatch children by element name parsed into
    /// XTagNames, and 5 dispatches by XmlKind. Any other number is reported as unsupported and
    /// still returns true without loading. Load needs the parts to exist already, which both
    /// constructors ensure.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case -1:
                // A version of -1 makes Load fail. An unsupported version number further down is
                // only reported.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            // Version 2 handles tags s0 through u1. u2, u3 and u4 parse as XTagNames but reach the
            // default branch and only raise a warning.
            case 2:
                foreach (var element in node.Elements())
                {
                    // Element names must match an XTagNames member exactly, because this TryParse
                    // overload is case-sensitive. A name that does not parse raises a warning and
                    // is skipped, so unknown elements do not stop the load.
                    if (!Enum.TryParse(element.Name.LocalName, out XTagNames nodeXTag))
                    {
                        // The warning names the parent node and the rejected child, so the report
                        // shows which element was dropped.
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }

                    switch (nodeXTag)
                    {
                        case XTagNames.s0:
                            if (!BaseData.Load(element))
                            {
                                // A part that reports failure ends Load with false at once. Parts
                                // already loaded keep their new values, and later elements are
                                // never read.
                                return false;
                            }

                            break;

                        case XTagNames.s1:
                            if (!AuxTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s2:
                            if (!BandTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s3:
                            if (!CamFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s4:
                            if (!Clamp.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s5:
                            if (!Comb.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s6:
                            if (!Gauges.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s7:
                            if (!MemoryUpgrade.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s8:
                            if (!NeedleBed.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s9:
                            if (!Plush.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t0:
                            if (!Setup.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t1:
                            if (!SupportedYc.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t2:
                            if (!System.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t3:
                            if (!SystemFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t4:
                            if (!TakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t5:
                            if (!Tandem.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t6:
                            if (!TrackYcConfig.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t7:
                            if (!YcStagger.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t8:
                            if (!YarnMeasuring.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u1:
                            if (!PresserFoot.Load(element))
                            {
                                return false;
                            }

                            break;

                        // A known tag with no handler in this version, such as u3 for Online,
                        // raises a warning and is ignored; it is not an error.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, nodeXTag.ToString(), FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            // Version 3 is version 2 plus u2 for CamModification. u3 and u4 still go to the
            // default warning.
            case 3:
                foreach (var element in node.Elements())
                {
                    if (!Enum.TryParse(element.Name.LocalName, out XTagNames nodeXTag))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }

                    switch (nodeXTag)
                    {
                        case XTagNames.s0:
                            if (!BaseData.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s1:
                            if (!AuxTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s2:
                            if (!BandTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s3:
                            if (!CamFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s4:
                            if (!Clamp.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s5:
                            if (!Comb.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s6:
                            if (!Gauges.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s7:
                            if (!MemoryUpgrade.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s8:
                            if (!NeedleBed.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s9:
                            if (!Plush.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t0:
                            if (!Setup.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t1:
                            if (!SupportedYc.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t2:
                            if (!System.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t3:
                            if (!SystemFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t4:
                            if (!TakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t5:
                            if (!Tandem.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t6:
                            if (!TrackYcConfig.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t7:
                            if (!YcStagger.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t8:
                            if (!YarnMeasuring.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u1:
                            if (!PresserFoot.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u2:
                            if (!CamModification.Load(element))
                            {
                                return false;
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, nodeXTag.ToString(), FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            // Version 4 adds u3 for Online. u4 for FeedWheel still only raises a warning, so
            // FeedWheel keeps the values it had before Load.
            case 4:
                foreach (var element in node.Elements())
                {
                    if (!Enum.TryParse(element.Name.LocalName, out XTagNames nodeXTag))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }

                    switch (nodeXTag)
                    {
                        case XTagNames.s0:
                            if (!BaseData.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s1:
                            if (!AuxTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s2:
                            if (!BandTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s3:
                            if (!CamFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s4:
                            if (!Clamp.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s5:
                            if (!Comb.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s6:
                            if (!Gauges.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s7:
                            if (!MemoryUpgrade.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s8:
                            if (!NeedleBed.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.s9:
                            if (!Plush.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t0:
                            if (!Setup.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t1:
                            if (!SupportedYc.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t2:
                            if (!System.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t3:
                            if (!SystemFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t4:
                            if (!TakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t5:
                            if (!Tandem.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t6:
                            if (!TrackYcConfig.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t7:
                            if (!YcStagger.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.t8:
                            if (!YarnMeasuring.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u1:
                            if (!PresserFoot.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u2:
                            if (!CamModification.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XTagNames.u3:
                            if (!Online.Load(element))
                            {
                                return false;
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, nodeXTag.ToString(), FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            case 5:
                // Version 5 does not parse names here. ElementIteratorXmlKindFirst hands back the
                // first child with its XmlKind, each later step passes the current element to
                // ElementIteratorXmlKindNext, and the loop ends when the kind is XmlKind.None. The
                // same early return on a failing part applies here.
                for (var kind = node.ElementIteratorXmlKindFirst(out var element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                {
                    switch (kind)
                    {
                        // This branch handles exactly the twenty-three parts that Save writes in
                        // its case 5.
                        case XmlKind.McAttrib_BaseData:
                            if (!BaseData.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_AuxTakeDown:
                            if (!AuxTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_BandTakeDown:
                            if (!BandTakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_CamFunction:
                            if (!CamFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Clamp:
                            if (!Clamp.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Comb:
                            if (!Comb.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Gauges:
                            if (!Gauges.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_MemoryUpgrade:
                            if (!MemoryUpgrade.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_NeedleBed:
                            if (!NeedleBed.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Plush:
                            if (!Plush.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Setup:
                            if (!Setup.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_SupportedYc:
                            if (!SupportedYc.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_System:
                            if (!System.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_SystemFunction:
                            if (!SystemFunction.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_TakeDown:
                            if (!TakeDown.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Tandem:
                            if (!Tandem.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_TrackYcConfig:
                            if (!TrackYcConfig.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_YcStagger:
                            if (!YcStagger.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_YarnMeasuring:
                            if (!YarnMeasuring.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_PresserFoot:
                            if (!PresserFoot.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_CamModification:
                            if (!CamModification.Load(element))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.McAttrib_Online:
                            if (!Online.Load(element))
                            {
                                return false;
                            }

                            break;
                        // FeedWheel is read only in this branch. Files of versions 2 to 4 leave it
                        // as constructed.
                        case XmlKind.McAttrib_FeedWheel:
                            if (!FeedWheel.Load(element))
                            {
                                return false;
                            }

                            break;

                        default:
                            // Any other kind raises a warning under its enum name and is skipped,
                            // so Load can still succeed.
                            FileReportWriter.AddWarning(node.Name.LocalName, kind.ToString(), FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            default:
                // An unsupported version number is only reported. Control then reaches return true
                // with no part changed.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }

        // Reached once every child has been handled without a part failing, or after an
        // unsupported version was reported.
        return true;
    }

    #endregion

    /// <summary>
    /// Creates an element named tagName.ToString(), lets data write into it, and returns it only if
    /// data added an attribute or child; otherwise it returns null.
    /// </summary>
    private YElement SaveItem(IStorageSchema schema, XTagNames tagName, IDataContract data)
    {
        var item = new YElement(tagName.ToString());
        // Whatever the part's Save returns is discarded; only the content of item decides the
        // result.
        data.Save(schema, item);
        if (item.HasAttributes || item.HasElements)
        {
            return item;
        }

        return null;
    }

    /// <summary>
    /// Member names are the child element names. Save writes them through ToString, and Load's
    /// versions 2 to 4 parse them back with Enum.TryParse, so renaming a member breaks reading
    /// elements stored under the old name. The series has no t9 and no u0.
    /// </summary>
    private enum XTagNames
    {
        /// <summary>
        /// In Save, s0 to s9 are BaseData, AuxTakeDown, BandTakeDown, CamFunction, Clamp, Comb,
        /// Gauges, MemoryUpgrade, NeedleBed and Plush. t0 to t8 are Setup, SupportedYc, System,
        /// SystemFunction, TakeDown, Tandem, TrackYcConfig, YcStagger and YarnMeasuring. u1 to u4
        /// are PresserFoot, CamModification, Online and FeedWheel.
        /// </summary>
        s0,
        s1,
        s2,
        s3,
        s4,
        s5,
        s6,
        s7,
        s8,
        s9,

        t0,
        t1,
        t2,
        t3,
        t4,
        t5,
        t6,
        t7,
        t8,
        u1,
        u2,
        u3,
        u4
    }
}
