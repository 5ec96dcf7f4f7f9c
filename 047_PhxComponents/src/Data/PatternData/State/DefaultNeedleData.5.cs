/*
 * Reads the default needle settings of one element from a YElement node, and the node's version
 * attribute selects how the attributes are read. Versions 1 and 2 walk attributes by string name,
 * accepting a long name or a short alias for each setting. Each accepted value is stored in a
 * property and also as a NeedleData entry in defaultNeedleData, keyed by NeedleDataKind. Versions
 * 4 through 11 walk attributes as XmlKind values and write straight into fields, and each later
 * version changes or extends the set of kinds it accepts. Problems are logged through
 * FileReportWriter instead of stopping the load, and every path except the wrong-node path ends by
 * sizing buffers from needles.
 */
using Phx.Components.Data.PatternData.State;
using System;

namespace Phx.Components.Data.PatternData.State;

internal partial class DefaultNeedleData : IDefaultNeedleData, IDataContract
{
    /// <summary>
    /// Returns false only when VersionAttribute yields -1. Every other path ends with
    /// AllocDefaultBuffers and true: an unlisted version, and attributes that fail to read or
    /// parse. A true result therefore says the node was of the expected kind, not that every value
    /// loaded. Callers that need to know about rejected values must look at the file report. A bad
    /// attribute is reported and the loop moves on to the next one, so one invalid value never
    /// keeps later attributes from loading.
    /// </summary>
    public bool Load(YElement node)
    {
        // The returned number selects one arm of the switch below. Versions 1 and 2 share one arm,
        // and 4 through 11 each have their own. Version 3 is not among the labels, so a node
        // carrying 3 is handled by the default arm at the end, the same as 0 or 12. Adding a new
        // file version means adding a label here. Otherwise its nodes are reported as invalid and
        // none of their attributes is read.
        var version = node.VersionAttribute();
        switch (version)
        {
        // -1 is treated as the sign of a node of the wrong kind. The error records both the local
        // name and the full Name text, and the trailing true is passed only on this path; the
        // other error calls either omit that argument or pass false. Nothing has been read yet at
        // this point, so no field, property or dictionary entry has been changed.
        case -1:
            // Error: wrong node
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(),
                FileReport.ErrorType.WrongNode, true);
            // This early return is the only path that skips AllocDefaultBuffers. Without it, a
            // wrong node would fall through and allocate buffers sized from whatever needles held
            // before the call, with no attribute of this node having changed it.
            return false;
        // Versions 1 and 2 use the same parser. It compares attribute names as strings, and unlike
        // every later version it also builds a NeedleData entry for each value it accepts. It
        // reads only seven settings; every other default keeps the value it had before Load.
        case 1:
        case 2:
            // AttribIteratorFirst and AttribIteratorNext return whether an attribute is current.
            // AttribIteratorName and AttribIteratorValue read that current attribute. Every read
            // for one attribute must therefore happen inside the loop body, before the next call
            // to AttribIteratorNext moves the iterator on.
            for (var hasAttribute = node.AttribIteratorFirst(); hasAttribute; hasAttribute = node.AttribIteratorNext())
            {
                // The switch compares names exactly and case-sensitively. An attribute whose name
                // matches no label, such as n4 or needles in lower case, leaves the switch through
                // no case. It is dropped without an error or warning, whereas versions 4 and later
                // log a ValueIgnored warning for unknown kinds.
                var attributeName = node.AttribIteratorName;

                // These locals are declared inside the loop body, so each attribute starts with
                // unassigned variables and no value carries over from a previous attribute. Each
                // one is assigned through an out argument before it is read, which is why they
                // need no initial values.
                string symbolIdText;
                SymbolId symbolId;
                string needleActionFrontText;
                NeedleActionId needleActionFront;
                string needleActionRearText;
                NeedleActionId needleActionRear;
                ushort colorIndexFront;
                switch (attributeName)
                {
                // Needles and n0 are two spellings of the same setting. The value read here is
                // passed to every NeedleData entry built afterwards, at the moment that entry's
                // attribute is handled. If n1 comes before n0 in the order the iterator yields
                // them, the SymbolId entry is built from the needles value held before this node's
                // n0 was read.
                case "Needles":
                case "n0":
                    // needles is passed as an out argument, so the call assigns it whether it
                    // succeeds or not, and a failed read does not keep the previous value. The
                    // error uses AttribIteratorName, so the report shows the spelling actually
                    // found in the file, n0 or Needles.
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // n1 and SymbolId name the same setting. The text is read first and converted
                // second; the || short-circuits, so Enum.TryParse runs only on text that was read
                // successfully.
                case "n1":
                case "SymbolId":
                    // Enum.TryParse is case-sensitive here and accepts either a member name or a
                    // numeric string. A number succeeds even if no member has that value: the text
                    // 12 becomes (SymbolId)12 and is stored without an error. A name in the wrong
                    // case fails and is reported as InvalidValue.
                    if (!node.AttribIteratorValue(out symbolIdText) || !Enum.TryParse(symbolIdText, out symbolId))
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                            FileReport.ErrorType.InvalidValue);
                    else
                    {
                        // Both writes are in the else branch and symbolId is a local, so a failed
                        // parse touches neither the property nor the dictionary. A valid SymbolId
                        // followed by an invalid one therefore keeps the first value and logs one
                        // error.
                        DefaultSymbolIdValue = symbolId;
                        // The parsed symbolId is passed twice, as both value arguments of
                        // NeedleDataSymbolId, so the two values of a newly built entry are equal.
                        // needles is passed with the value it has at this moment, not the value it
                        // has when the loop ends.
                        defaultNeedleData[NeedleDataKind.SymbolId] =
                            new NeedleDataSymbolId(needles, symbolId, symbolId);
                    }

                    break;
                // n2 and NeedleActionFront name the same setting. The short aliases in this arm
                // are n0, n1, n2, n3, n5, n6 and p4. An attribute called n4 matches no label and
                // is dropped silently, as described above.
                case "n2":
                case "NeedleActionFront":
                    // A failed read and a failed case-sensitive parse both lead into the inner
                    // block, which logs InvalidValue under the attribute's actual name.
                    // needleActionFront is a local used only in the else branch, so after a
                    // failure the property and the NeedleActionFront entry keep their earlier
                    // values.
                    if (!node.AttribIteratorValue(out needleActionFrontText) || !Enum.TryParse(needleActionFrontText, out needleActionFront))
                    {
                        // Because the parse is case-sensitive, only this exact spelling is mapped
                        // to Transfer without an error. "outsideshape" or " OutsideShape" is
                        // reported as invalid. The check also runs when reading the string failed,
                        // and then compares whatever the call left in needleActionFrontText.
                        if (false /* needleActionFrontText == "OutsideShape": other version */)
                            { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                FileReport.ErrorType.InvalidValue);
                    }
                    else
                    {
                        // After a successful parse, the property and the NeedleActionFront entry
                        // get the same value, and the entry's two value arguments are equal as
                        // well. For a parsed action A, the entry is built from needles, A and A.
                        DefaultNeedleActionFrontValue = needleActionFront;
                        defaultNeedleData[NeedleDataKind.NeedleActionFront] =
                            new NeedleDataNeedleActionFront(needles, needleActionFront, needleActionFront);
                    }

                    break;
                // n3 and NeedleActionRear are the rear counterparts of n2 and NeedleActionFront.
                // They parse into the same NeedleActionId enum, so any text accepted for the front
                // action is accepted here too, and the same rules apply: case-sensitive names, and
                // numeric strings allowed.
                case "n3":
                case "NeedleActionRear":
                    // As with the front action, both kinds of failure go to the inner block and
                    // log InvalidValue. needleActionRear is a local used only on success, so the
                    // rear property and its dictionary entry are left unchanged.
                    if (!node.AttribIteratorValue(out needleActionRearText) || !Enum.TryParse(needleActionRearText, out needleActionRear))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */)
                            { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                FileReport.ErrorType.InvalidValue);
                    }
                    else
                    {
                        // The rear property and the NeedleActionRear entry are written together,
                        // so a successful rear attribute always updates both. A duplicate rear
                        // attribute later in the iteration replaces the property value again.
                        DefaultNeedleActionRearValue = needleActionRear;
                        defaultNeedleData[NeedleDataKind.NeedleActionRear] =
                            new NeedleDataNeedleActionRear(needles, needleActionRear, needleActionRear);
                    }

                    break;
                // n5 and ColorIndexFront carry the front color index as a 16-bit unsigned number.
                // It is wrapped in Key16 rather than parsed as an enum, so no member-name check
                // applies and any ushort value the read returns is accepted.
                case "n5":
                case "ColorIndexFront":
                    // The out argument is a ushort, so a successful value lies between 0 and
                    // 65535. colorIndexFront is a local, so a failed read logs InvalidValue and
                    // leaves the property and the ColorIndexFront entry unchanged.
                    if (!node.AttribIteratorValue(out colorIndexFront))
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                            FileReport.ErrorType.InvalidValue);
                    else
                    {
                        // The property and all three Key16 arguments come from the same
                        // colorIndexFront, so after a successful read they agree.
                        DefaultColorIndexFrontValue = new Key16(colorIndexFront);
                        defaultNeedleData[NeedleDataKind.ColorIndexFront] =
                            new NeedleDataColorIndexFront(needles, new Key16(colorIndexFront), new Key16(colorIndexFront));
                    }

                    break;
                // n6 and ColorIndexRear are the rear counterparts of n5 and ColorIndexFront. The
                // ushort is declared inside the call itself, and only the else branch reads it,
                // where the successful call has assigned it.
                case "n6":
                case "ColorIndexRear":
                    if (!node.AttribIteratorValue(out ushort colorIndexRear))
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                            FileReport.ErrorType.InvalidValue);
                    else
                    {
                        // For a stored 7, the property becomes new Key16(7), and the
                        // ColorIndexRear entry is built from needles and two further Key16 values
                        // made from 7. Property and entry therefore agree after a successful read.
                        DefaultColorIndexRearValue = new Key16(colorIndexRear);
                        defaultNeedleData[NeedleDataKind.ColorIndexRear] =
                            new NeedleDataColorIndexRear(needles, new Key16(colorIndexRear), new Key16(colorIndexRear));
                    }

                    break;
                // Transparency and its alias p4 parse into NeedleTransparency. p4 is the only
                // alias in this arm that does not start with n. Either spelling reaches the same
                // code, so a node using both spellings writes the setting twice, in iteration
                // order.
                case "p4":
                case "Transparency":
                    string transparencyText;
                    // needleTransparency is declared in the TryParse call and is read only in the
                    // else branch. It is definitely assigned there, because both calls must have
                    // succeeded to reach it.
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out NeedleTransparency needleTransparency))
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                            FileReport.ErrorType.InvalidValue);
                    else
                    {
                        // The property and the Transparency entry get the same parsed value. Text
                        // that differs from a member name only in case fails TryParse, is
                        // reported, and leaves both unchanged.
                        DefaultTransparencyValue = needleTransparency;
                        defaultNeedleData[NeedleDataKind.Transparency] =
                            new NeedleDataTransparency(needles, needleTransparency, needleTransparency);
                    }

                    break;
                }
            }

            // After the attribute loop, versions 1 and 2 go on to AllocDefaultBuffers with the
            // current needles. If the node had neither a Needles nor an n0 attribute, that is the
            // value needles held before Load was called.
            break;
        // Version 4 maps each attribute to an XmlKind and writes most values straight into fields
        // through out arguments. No NeedleData entries are built, and the properties set by
        // versions 1 and 2 are not assigned here. Unlike versions 1 and 2, this arm logs a warning
        // for any kind it does not recognise.
        case 4:
            // The loop ends when the iterator returns -1. The cast to int is needed to compare the
            // XmlKind with that number. AttribIteratorValue reads the attribute the iterator
            // currently points at, so every read must stay inside the switch for the kind being
            // handled.
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // These three kinds are accepted without storing anything and without a warning.
                // Any kind that is not listed in this switch reaches the default arm and is
                // reported as ValueIgnored.
                case XmlKind.AddColorMapping:
                case XmlKind.PreStitchLength:
                case XmlKind.PreFormModuleKey:
                    break;
                // needles is written directly by the out argument, so even a failed read leaves
                // the field with whatever the call assigned. The error passes the XmlKind, not an
                // attribute name, so the report identifies the setting by its kind.
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    // Each string temporary is named after its kind, because they all share the
                    // declaration space of this switch. The names repeat in each version case
                    // because each version's switch is a separate block.
                    string symbolIdText;
                    // The parse writes straight into defaultSymbolIdValue. Enum.TryParse always
                    // assigns its out argument and sets it to the enum's zero value when it fails,
                    // so unparsable text both logs an error and resets the field. If reading the
                    // string fails, the || skips TryParse and the field keeps its value.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    // As with the symbol id, a parse failure has already set
                    // defaultNeedleActionFrontValue to the zero value of NeedleActionId before the
                    // error is logged. The error path does not restore the earlier value.
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        // The match is exact and case-sensitive, and it also runs when reading the
                        // string failed. In that case it compares whatever the call left in
                        // needleActionFrontText.
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    // The rear action behaves like the front one. An unreadable attribute leaves
                    // the field as it was, because TryParse is skipped. Readable text that does
                    // not parse resets the field to the zero value and logs InvalidValue.
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                // The needle allocation value exists only from version 4 on; the version 1 and 2
                // parser has no name for it, so in those files it keeps its value from before
                // Load.
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    // Member names must match in case, and numeric text is accepted even when no
                    // member has that number. For example, the text 5 stores (the enum's type)5
                    // with no error, and a later consumer of the field receives that raw number.
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Color indexes are read straight into their fields. The AttribIteratorValue
                // overload is chosen by the field's type, and no range check follows, so any value
                // that overload accepts is stored.
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The Ke key and the two Ke offsets below are stored without any conversion. A
                // successful read replaces the field, and a repeated kind replaces it again, so
                // the last successful attribute of that kind wins.
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The X and Y offsets are separate kinds and are read independently. A node may
                // set one without the other, and the missing one keeps its value from before Load,
                // because Load never resets fields that do not occur in the node.
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The front and rear stitch length indexes are plain reads. Unlike the second
                // stitch lengths further down, they do not go through Enum.TryParse, so the value
                // is not checked against any member names.
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The second stitch lengths are enums parsed from text. A failed parse stores the
                // zero value of the field's enum and logs an error, while a failed string read
                // logs the error and leaves the field alone.
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The form module key and its L1 variant are separate fields read by separate
                // kinds. This arm also accepts PreFormModuleKey, but silently and without storing
                // it; only DefaultFormModuleKey sets defaultFormModuleKey.
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Form flags are decoded by FormFlagsEncoder.TryParse rather than Enum.TryParse,
                // so the accepted text format is whatever that encoder reads, not enum member
                // names.
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    // The encoder writes into defaultFormFlagsValue through an out argument, so C#
                    // requires it to assign the field before returning, even when it returns
                    // false. A rejected flags string can therefore change the field as well as log
                    // the error.
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The L1 flags use the same encoder as the main form flags but go into their own
                // field, so a failure in one does not affect the other.
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Transfer blocking and technic insertion are plain reads into their fields. As
                // with every case in this arm, a read failure logs InvalidValue with the XmlKind,
                // and the loop continues with the next attribute.
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The expand flag is parsed as an enum. Numeric text succeeds even for a value
                // with no member, so 9 stores the number 9 in the field without an error.
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The source row and source needle are stored as read, with no check against
                // needles or any other field. Both are read in iteration order and never compared
                // with each other.
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The transparency here goes into defaultTransparencyValue, not into a NeedleData
                // entry. An example trace: DefaultTransparencyValue appears twice, valid first and
                // then unparsable. The second TryParse overwrites the field with the zero value
                // and logs one error, so the final value is the zero value.
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The four shape line keys, left, right, top and bottom, are read independently
                // into their own fields. Their values are not compared with each other.
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The yarn area value is a plain read. A failed read still lets the out argument
                // assign the field, so the field may not keep its previous value.
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The range mark is parsed as an enum. An empty string read successfully fails
                // TryParse, which sets the field to the zero value and logs the error.
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The protection and changed flags are read directly through the overload for
                // their field types. They are not parsed as enum names, so the case-sensitivity
                // rule of the Enum.TryParse cases does not apply to them.
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The Jacquard key and the two Yc definition color keys are plain reads. Front and
                // rear are separate kinds, so a file may give only one of them.
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The Ca offsets follow the same pattern as the Ke offsets: two independent direct
                // reads, with no check of their range here.
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The design visual row, raster narrowing key and warp Yc color key are the last
                // kinds version 4 accepts. A version 4 node carrying DefaultWarpRotationValue
                // falls to the default arm below, because that kind first appears in version 5.
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Any kind without its own label, including kinds accepted by later versions, gets
                // a ValueIgnored warning and is not stored. Loading continues with the next
                // attribute, so a newer kind in an older-version node does not stop the load.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 4 loop ends here. Control goes on to AllocDefaultBuffers with the
            // needles value that DefaultNeedles last wrote, or the value from before Load if the
            // node had no DefaultNeedles attribute.
            break;
        // Version 5 reads every kind version 4 reads, in the same way, and adds
        // DefaultWarpRotationValue. A version 5 file can therefore contain a warp rotation that
        // version 4 would only warn about.
        case 5:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // The silent skip list is the same as in version 4: AddColorMapping,
                // PreStitchLength and PreFormModuleKey are accepted without storing anything or
                // warning.
                case XmlKind.AddColorMapping:
                case XmlKind.PreStitchLength:
                case XmlKind.PreFormModuleKey:
                    break;
                case XmlKind.DefaultNeedles:
                    // As in every XmlKind arm, needles may be set anywhere in the attribute order.
                    // No value read in this arm depends on it, and it is used only once the loop
                    // has ended.
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // The symbol id is parsed straight into its field, so a parse failure resets
                    // the field to the zero value of its enum, as in version 4.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    // The rear needle action follows the same two-step read and parse as in
                    // version 4. A failure logs InvalidValue under the XmlKind, not under an
                    // attribute name.
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    // The color index fields are read with the overload chosen by their field
                    // types. No Key16 wrapping happens in this arm, unlike the version 1 and 2
                    // parser.
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    // Second stitch lengths accept member names and numeric strings, as in version
                    // 4. Case must match for names.
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    // Form flags still go through FormFlagsEncoder.TryParse. Its text format is
                    // unchanged from version 4 as far as this method is concerned, since the same
                    // call is made.
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    // Transparency parsing is unchanged. As before, an unparsable value leaves
                    // defaultTransparencyValue at its zero value, not at the value from before
                    // Load.
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The raster reference key and the flag and key reads that follow are the same as
                // in version 4. A version 5 node may therefore omit them and keep the earlier
                // values.
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // DefaultWarpRotationValue is accepted from version 5 on. Version 4 reports it as
                // ValueIgnored, so the same attribute loads or is ignored depending on the node's
                // version number.
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    // Warp rotation is parsed as an enum. The text 3 stores the number 3 even if
                    // no member has it, while a member name in the wrong case fails, resets the
                    // field to the zero value and logs InvalidValue.
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Kinds unknown to version 5, such as DeleteFlagsValue, are warned about and
                // skipped.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 5 loop is done. needles now holds the last value read, ready for
            // AllocDefaultBuffers.
            break;
        // Version 6 reads every kind version 5 reads and adds DeleteFlagsValue. Unlike the other
        // kinds, that label has no Default prefix, but it still writes the field
        // defaultDeleteFlagsValue.
        case 6:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // The silent skip list stays the same as in versions 4 and 5.
                case XmlKind.AddColorMapping:
                case XmlKind.PreStitchLength:
                case XmlKind.PreFormModuleKey:
                    break;
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // A failed symbol id parse resets defaultSymbolIdValue to its zero value and
                    // logs an error; a failed string read logs the error but leaves the field as
                    // it was.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        // The rear needle action parse behaves as in earlier versions, with the
                        // same two outcomes: reset and report after a parse failure, report only
                        // after a read failure.
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    // Needle allocation is still read as text and parsed as an enum, so numeric
                    // text is accepted as well as member names.
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    // Form flags are decoded by the encoder into defaultFormFlagsValue. Since the
                    // field is an out argument, even a failed decode assigns it.
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    // Transparency is handled as in every XmlKind arm. Only versions 1 and 2 also
                    // record it as a NeedleData entry.
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // DeleteFlagsValue is first accepted in version 6. Versions 4 and 5 reach their
                // default arm for it and warn, so older nodes carrying it lose the value.
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    // The delete flags are parsed with Enum.TryParse, which also accepts a
                    // comma-separated list of member names and combines them; for example, two
                    // member names joined by a comma store both bits when the enum is a flags
                    // enum. A failure stores the zero value.
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Kinds newer than version 6, such as the system modification values, are reported
                // as ValueIgnored.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 6 loop ends, and AllocDefaultBuffers runs next with the final needles.
            break;
        // Version 7 reads every kind version 6 reads and adds the front and rear system
        // modification values, each parsed as an enum.
        case 7:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // The silent skip list is still AddColorMapping, PreStitchLength and
                // PreFormModuleKey. Version 7 is the last version that skips PreStitchLength
                // silently.
                case XmlKind.AddColorMapping:
                case XmlKind.PreStitchLength:
                case XmlKind.PreFormModuleKey:
                    break;
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // The symbol id handling is the same as in versions 4 to 6: an unreadable
                    // string keeps the field, and an unparsable one resets it.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    // The expand flag parse is unchanged. Numeric text that names no member is
                    // stored without an error.
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The system modification values are accepted from version 7 on. Earlier versions
                // warn and drop them.
                case XmlKind.DefaultSystemModificationFrontValue:
                    string systemModificationFrontText;
                    // The front value is parsed case-sensitively into
                    // defaultSystemModificationFrontValue. A failed parse stores the zero value of
                    // its enum before the error is logged.
                    if (!node.AttribIteratorValue(out systemModificationFrontText) ||
                        !Enum.TryParse(systemModificationFrontText, out defaultSystemModificationFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The rear value is independent of the front value. A node may set only one, and a
                // failure in one does not affect the other.
                case XmlKind.DefaultSystemModificationRearValue:
                    string systemModificationRearText;
                    if (!node.AttribIteratorValue(out systemModificationRearText) ||
                        !Enum.TryParse(systemModificationRearText, out defaultSystemModificationRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Kinds newer than version 7, such as DefaultFormBorderColorKeyValue, fall here
                // and are reported as ValueIgnored.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 7 loop is finished. needles goes on to AllocDefaultBuffers unchanged.
            break;
        // Version 8 adds DefaultFormBorderColorKeyValue and DefaultFormMarkKeyValue, and it
        // removes PreStitchLength from the silent skip list. Everything else reads as in version
        // 7.
        case 8:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // Only AddColorMapping and PreFormModuleKey are skipped silently from here on. A
                // PreStitchLength attribute in a version 8 node now reaches the default arm and
                // produces a ValueIgnored warning.
                case XmlKind.AddColorMapping:
                case XmlKind.PreFormModuleKey:
                    break;
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // From version 8, the symbol id case has the same block layout as the needle
                // action cases. Its outcome is unchanged: any read or parse failure logs
                // InvalidValue.
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // The || still means that a string which cannot be read is never parsed.
                    // defaultSymbolIdValue is reset to the zero value only when the text was read
                    // and then failed to parse.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                    {
                        if (false /* symbolIdText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    // Form flags are decoded through FormFlagsEncoder, as in the earlier versions.
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    // The range mark parse is unchanged. Text with surrounding characters that are
                    // not part of a member name fails and resets the field to the zero value.
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationFrontValue:
                    string systemModificationFrontText;
                    if (!node.AttribIteratorValue(out systemModificationFrontText) ||
                        !Enum.TryParse(systemModificationFrontText, out defaultSystemModificationFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationRearValue:
                    string systemModificationRearText;
                    if (!node.AttribIteratorValue(out systemModificationRearText) ||
                        !Enum.TryParse(systemModificationRearText, out defaultSystemModificationRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The form border color key is first accepted in version 8 and is read directly
                // into its field. Older versions warn and ignore it.
                case XmlKind.DefaultFormBorderColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormBorderColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The form mark key is also new in version 8 and is a plain read. A failure logs
                // InvalidValue, and the out argument may still have assigned the field.
                case XmlKind.DefaultFormMarkKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormMarkKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Kinds newer than version 8, such as DefaultRowLayerValue, are warned about and
                // not stored.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 8 loop ends, and control continues to AllocDefaultBuffers.
            break;
        // Version 9 adds DefaultGuidanceFlags to the silent skip list and accepts
        // DefaultRowLayerValue, which it reads as a byte. The braces around the loop body do not
        // change its behaviour.
        case 9:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKind)
                {
                // AddColorMapping, PreFormModuleKey and, from this version, DefaultGuidanceFlags
                // are accepted without storing anything. Guidance flags therefore produce no
                // warning here, although they did in earlier versions.
                case XmlKind.AddColorMapping:
                case XmlKind.PreFormModuleKey:
                // DefaultGuidanceFlags is not stored in any field, so its value in the file has no
                // effect on what Load produces.
                case XmlKind.DefaultGuidanceFlags:
                    break;
                case XmlKind.DefaultNeedles:
                    // needles is read as in every XmlKind arm. Its position in the attribute order
                    // does not matter for this version.
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                    {
                        if (false /* symbolIdText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // The Ke key is read directly, as in the earlier versions.
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    // Transparency parsing is unchanged in version 9.
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationFrontValue:
                    string systemModificationFrontText;
                    if (!node.AttribIteratorValue(out systemModificationFrontText) ||
                        !Enum.TryParse(systemModificationFrontText, out defaultSystemModificationFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationRearValue:
                    string systemModificationRearText;
                    if (!node.AttribIteratorValue(out systemModificationRearText) ||
                        !Enum.TryParse(systemModificationRearText, out defaultSystemModificationRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormBorderColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormBorderColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormMarkKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormMarkKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRowLayerValue:
                    // The cast does not check that the byte names a defined KwLayer member, so any
                    // value from 0 to 255 is accepted. For example, a stored 3 becomes (KwLayer)3
                    // without an error. rowLayerByte can reuse its name in version 10 because each
                    // version's switch is its own block.
                    if (!node.AttribIteratorValue(out byte rowLayerByte))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    else defaultRowLayerValue = (KwLayer) rowLayerByte;
                    break;
                // Kinds newer than version 9, such as DefaultFormPieceSeparationValue, are
                // reported as ValueIgnored.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }
            }

            // The version 9 loop is complete, and AllocDefaultBuffers follows.
            break;
        // Version 10 reads everything version 9 reads, including the byte form of the row layer,
        // and adds DefaultFormPieceSeparationValue and DefaultDistortionsValue.
        case 10:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKind)
                {
                // The silent skip list is the same as in version 9: AddColorMapping,
                // PreFormModuleKey and DefaultGuidanceFlags.
                case XmlKind.AddColorMapping:
                case XmlKind.PreFormModuleKey:
                case XmlKind.DefaultGuidanceFlags:
                    break;
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // The symbol id flow is unchanged: read the string, then parse it
                    // case-sensitively into the field.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                    {
                        if (false /* symbolIdText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    // The expand flag is still parsed as an enum straight into its field.
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationFrontValue:
                    string systemModificationFrontText;
                    if (!node.AttribIteratorValue(out systemModificationFrontText) ||
                        !Enum.TryParse(systemModificationFrontText, out defaultSystemModificationFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationRearValue:
                    string systemModificationRearText;
                    if (!node.AttribIteratorValue(out systemModificationRearText) ||
                        !Enum.TryParse(systemModificationRearText, out defaultSystemModificationRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormBorderColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormBorderColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormMarkKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormMarkKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // As in version 9, the row layer is stored as a raw byte and not as text. A file
                // that writes the layer as a member name fails the byte read and is reported, in
                // both versions 9 and 10.
                case XmlKind.DefaultRowLayerValue:
                    // rowLayerByte is a local, and the cast happens only in the else branch, so a
                    // failed byte read leaves defaultRowLayerValue as it was. The text-based enum
                    // cases reset their fields to the zero value on a parse failure instead.
                    if (!node.AttribIteratorValue(out byte rowLayerByte))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    else defaultRowLayerValue = (KwLayer) rowLayerByte;
                    break;
                // Form piece separation is new in version 10. Versions up to 9 send it to their
                // default arm and warn.
                case XmlKind.DefaultFormPieceSeparationValue:
                    string formPieceSeparationText;
                    // The value is parsed case-sensitively as an enum. Numeric text is accepted
                    // even for an undefined value, and a failure stores the zero value before the
                    // error is logged.
                    if (!node.AttribIteratorValue(out formPieceSeparationText) ||
                        !Enum.TryParse(formPieceSeparationText, out defaultFormPieceSeparationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Distortions are new in version 10 and are read directly into
                // defaultDistortionsValue, with no conversion step in this method.
                case XmlKind.DefaultDistortionsValue:
                    if (!node.AttribIteratorValue(out defaultDistortionsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Any kind not listed for version 10 is warned about and skipped.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }
            }

            // The version 10 loop ends, and AllocDefaultBuffers follows.
            break;
        // Version 11 accepts the same kinds as version 10, but reads the row layer as text parsed
        // by Enum.TryParse instead of as a byte.
        case 11:
            for (var xmlKind = node.AttribIteratorXmlKindFirst();
                 (int) xmlKind != -1;
                 xmlKind = node.AttribIteratorXmlKindNext())
                switch (xmlKind)
                {
                // The silent skip list is unchanged from versions 9 and 10.
                case XmlKind.AddColorMapping:
                case XmlKind.PreFormModuleKey:
                case XmlKind.DefaultGuidanceFlags:
                    break;
                case XmlKind.DefaultNeedles:
                    if (!node.AttribIteratorValue(out needles))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSymbolIdValue:
                    string symbolIdText;
                    // The symbol id parse follows the same rules as in every XmlKind arm.
                    if (!node.AttribIteratorValue(out symbolIdText) ||
                        !Enum.TryParse(symbolIdText, out defaultSymbolIdValue))
                    {
                        if (false /* symbolIdText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionFrontValue:
                    string needleActionFrontText;
                    if (!node.AttribIteratorValue(out needleActionFrontText) ||
                        !Enum.TryParse(needleActionFrontText, out defaultNeedleActionFrontValue))
                    {
                        if (false /* needleActionFrontText == "OutsideShape": other version */) { } // other version: defaultNeedleActionFrontValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleActionRearValue:
                    string needleActionRearText;
                    if (!node.AttribIteratorValue(out needleActionRearText) ||
                        !Enum.TryParse(needleActionRearText, out defaultNeedleActionRearValue))
                    {
                        if (false /* needleActionRearText == "OutsideShape": other version */) { } // other version: defaultNeedleActionRearValue = NeedleActionId.Transfer; (no such action here)
                        else
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                                FileReport.ErrorType.InvalidValue);
                    }

                    break;
                case XmlKind.DefaultNeedleAllocationValue:
                    string needleAllocationText;
                    // Needle allocation is parsed from text, as in all XmlKind arms.
                    if (!node.AttribIteratorValue(out needleAllocationText) ||
                        !Enum.TryParse(needleAllocationText, out defaultNeedleAllocationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultColorIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultColorIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeKeyValue:
                    if (!node.AttribIteratorValue(out defaultKeKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultKeOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultKeOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexFrontValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthIndexRearValue:
                    if (!node.AttribIteratorValue(out defaultStitchLengthIndexRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondFrontValue:
                    string stitchLengthSecondFrontText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondFrontText) ||
                        !Enum.TryParse(stitchLengthSecondFrontText, out defaultStitchLengthSecondFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultStitchLengthSecondRearValue:
                    string stitchLengthSecondRearText;
                    if (!node.AttribIteratorValue(out stitchLengthSecondRearText) ||
                        !Enum.TryParse(stitchLengthSecondRearText, out defaultStitchLengthSecondRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKey:
                    if (!node.AttribIteratorValue(out defaultFormModuleKey))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormModuleKeyL1:
                    if (!node.AttribIteratorValue(out defaultFormModuleKeyL1))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsValue:
                    string formFlagsText;
                    // Form flags go through FormFlagsEncoder here as in every version from 4 on.
                    if (!node.AttribIteratorValue(out formFlagsText) ||
                        !FormFlagsEncoder.TryParse(formFlagsText, out defaultFormFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormFlagsL1Value:
                    string formFlagsL1Text;
                    if (!node.AttribIteratorValue(out formFlagsL1Text) ||
                        !FormFlagsEncoder.TryParse(formFlagsL1Text, out defaultFormFlagsL1Value))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransferBlockingValue:
                    if (!node.AttribIteratorValue(out defaultTransferBlockingValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTechnicInsertionValue:
                    if (!node.AttribIteratorValue(out defaultTechnicInsertionValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultExpandFlagValue:
                    string expandFlagText;
                    if (!node.AttribIteratorValue(out expandFlagText) ||
                        !Enum.TryParse(expandFlagText, out defaultExpandFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceRowValue:
                    if (!node.AttribIteratorValue(out defaultSourceRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSourceNeedleValue:
                    if (!node.AttribIteratorValue(out defaultSourceNeedleValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultTransparencyValue:
                    string transparencyText;
                    if (!node.AttribIteratorValue(out transparencyText) ||
                        !Enum.TryParse(transparencyText, out defaultTransparencyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyLeftValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyLeftValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyRightValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyRightValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyTopValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyTopValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultShapeLineKeyBottomValue:
                    if (!node.AttribIteratorValue(out defaultShapeLineKeyBottomValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYarnAreaValue:
                    if (!node.AttribIteratorValue(out defaultYarnAreaValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRangeMarkValue:
                    string rangeMarkText;
                    if (!node.AttribIteratorValue(out rangeMarkText) ||
                        !Enum.TryParse(rangeMarkText, out defaultRangeMarkValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterReferenceKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterReferenceKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultProtectionFlagValue:
                    if (!node.AttribIteratorValue(out defaultProtectionFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultChangedFlagValue:
                    if (!node.AttribIteratorValue(out defaultChangedFlagValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultJacquardKeyValue:
                    if (!node.AttribIteratorValue(out defaultJacquardKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyFrontValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultYcDefinitionColorKeyRearValue:
                    if (!node.AttribIteratorValue(out defaultYcDefinitionColorKeyRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetXValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetXValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultCaOffsetYValue:
                    if (!node.AttribIteratorValue(out defaultCaOffsetYValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultDesignVisualRowValue:
                    if (!node.AttribIteratorValue(out defaultDesignVisualRowValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultRasterNarrowingKeyValue:
                    if (!node.AttribIteratorValue(out defaultRasterNarrowingKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpYcColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultWarpYcColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultWarpRotationValue:
                    string warpRotationText;
                    if (!node.AttribIteratorValue(out warpRotationText) ||
                        !Enum.TryParse(warpRotationText, out defaultWarpRotationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DeleteFlagsValue:
                    string deleteFlagsText;
                    if (!node.AttribIteratorValue(out deleteFlagsText) ||
                        !Enum.TryParse(deleteFlagsText, out defaultDeleteFlagsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationFrontValue:
                    string systemModificationFrontText;
                    if (!node.AttribIteratorValue(out systemModificationFrontText) ||
                        !Enum.TryParse(systemModificationFrontText, out defaultSystemModificationFrontValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultSystemModificationRearValue:
                    string systemModificationRearText;
                    if (!node.AttribIteratorValue(out systemModificationRearText) ||
                        !Enum.TryParse(systemModificationRearText, out defaultSystemModificationRearValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormBorderColorKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormBorderColorKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormMarkKeyValue:
                    if (!node.AttribIteratorValue(out defaultFormMarkKeyValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // From version 11, the row layer is text. Both a member name and numeric text such
                // as 3 are accepted, so files that store the layer as a number still load.
                case XmlKind.DefaultRowLayerValue:
                    string rowLayerText;
                    // Unlike the byte read of versions 9 and 10, a parse failure here writes the
                    // zero value of KwLayer into defaultRowLayerValue before the error is logged.
                    if (!node.AttribIteratorValue(out rowLayerText) ||
                        !Enum.TryParse(rowLayerText, out defaultRowLayerValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                case XmlKind.DefaultFormPieceSeparationValue:
                    string formPieceSeparationText;
                    if (!node.AttribIteratorValue(out formPieceSeparationText) ||
                        !Enum.TryParse(formPieceSeparationText, out defaultFormPieceSeparationValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Distortions are read directly, as in version 10.
                case XmlKind.DefaultDistortionsValue:
                    if (!node.AttribIteratorValue(out defaultDistortionsValue))
                        FileReportWriter.AddError(node.Name.LocalName, xmlKind,
                            FileReport.ErrorType.InvalidValue);
                    break;
                // Kinds version 11 does not list are reported as ValueIgnored and skipped.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind,
                        FileReport.WarningType.ValueIgnored);
                    break;
                }

            // The version 11 loop ends, and AllocDefaultBuffers follows.
            break;
        // This arm handles every version without a label, such as 0, 3 or 12. One InvalidValue
        // error is logged against the name VersionAttribute with a false flag, and no attribute of
        // the node is read.
        default:
            // Even on this path the method goes on to AllocDefaultBuffers and returns true. The
            // element keeps every default value it had before the call, and the file report holds
            // the only record of the problem.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue,
                false);
            break;
        }

        // AllocDefaultBuffers runs only after every attribute has been handled, so it sees the
        // final needles value. In the XmlKind arms, DefaultNeedles may come anywhere among the
        // attributes. Moving this call before the switch would size the buffers from the needles
        // value of a previous load.
        AllocDefaultBuffers(needles);
        // true means only that the node was not rejected as the wrong kind. Errors and warnings
        // for individual values, or for an unknown version, do not change the result.
        return true;
    }
}
