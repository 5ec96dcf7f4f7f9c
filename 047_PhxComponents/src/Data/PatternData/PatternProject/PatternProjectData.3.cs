/*
 * Reads one stored project node into this object. The node's version number selects a single
 * branch, which first checks the root attributes and then passes each known child element to the
 * Load of the member that matches its kind. A failed check or a failed child load writes to
 * FileReportWriter and returns false at once, and members loaded before that point keep what they
 * loaded. An accepted schema value is copied onto metaData and the static IoStatus during the
 * attribute pass, before any child is read. When a branch finishes, its own conversion and cleanup
 * steps run, followed by project-wide conversions driven by IoStatus and the pattern
 * configuration.
 */
using System;
using System.Globalization;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using static Phx.Components.Data.PatternData.Shape.SingleShapeData;
using Phx.Components.UI;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.PatternProject;

internal partial class PatternProjectData : IPatternProjectData {

    #region I/O

    /// <summary>
    /// Returns true only when a version branch reaches its break and the steps after the switch
    /// complete. Every failure returns false right after its report and skips all later steps,
    /// including the conversions after the switch. The branches differ in four ways: which
    /// attributes they check, which child kinds they accept, how strictly they treat projectType,
    /// and which of ConvertKnitInAndOut and CleanupParameterTables they run. A child kind that the
    /// chosen branch has no case for gives only a ValueIgnored warning, so its data is dropped but
    /// the load does not fail.
    /// </summary>
    public bool Load (YElement node) {

        // Holds the result of the most recent child Load and is tested right after each
        // assignment, so no value carries over from one element to the next. On every path that
        // reads it, an assignment comes first, which is why it needs no initial value. It is the
        // only value shared across the element cases; the attribute cases do not use it.
        bool ret;
        // This starts as the newest schema and only the schema attribute case overwrites it. The
        // fileSchema comparisons in each version read it, so they see the file's value only when
        // the schema attribute came earlier in the attribute order.
        string readFileSchema = new StorageSchema ().LatestSchemaVersion;
        // The int from VersionAttribute picks exactly one case below, and -1 is treated as a wrong
        // node. Each branch lists only the attributes and child kinds it knows. A stored version
        // number without its own case therefore lands in the default branch and is rejected as
        // incompatible, even when its content would fit a neighbouring branch. Supporting a new
        // stored version means adding a case here.
        int versionAttibute = node.VersionAttribute ();
        // Versions 3 and 5 to 15 have their own branches, and -1 has its own error branch. Every
        // other number, for example 0, 4 or 16, reaches default.
        switch (versionAttibute) {
            case -1: {
                    // This is reported before anything is read: no attribute is examined, no
                    // member of this object changes, and IoStatus stays as it was. The report gets
                    // both the node's local name and its full name text, so a qualified name shows
                    // in both forms.
                    FileReportWriter.AddError (node.Name.LocalName, node.Name.ToString (), FileReport.ErrorType.WrongNode, true);
                    return false;
                }
            // Version 3 is the lowest positive version with its own branch. Its attribute switch
            // knows only fileSchema, projectKind and schema, so name and projectType are passed
            // over without a report. It is the only branch that sets IsWorkingWithOrders from the
            // order counts, and the only one with a tableYcTrack case.
            case 3: {
                    // Attributes are handled in the order the iterator yields them. This order
                    // matters because the fileSchema case reads readFileSchema, which only the
                    // schema case can change. The whole attribute pass ends before the first child
                    // element is loaded, so a schema value stored on IoStatus here is already in
                    // place for every child loader of the branch.
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        // This switch has no default, so an attribute kind without a case is
                        // skipped without any report. Apart from a double.Parse exception, only
                        // the three kinds below can stop the load.
                        switch (attribute) {
                            // Two gates decide whether this release may open the file. The first
                            // is IsPossibleToLoad on the fileSchema text; the second compares the
                            // number in readFileSchema with the newest schema this build knows. If
                            // either gate fails, OnlyForNewerRelease is reported with the
                            // fileSchema text and Load returns false.
                            case XmlKind.fileSchema: {
                                    // AttribIteratorValue yields the value of the attribute the
                                    // loop currently stands on. When it returns false, both gates
                                    // are skipped and the loop moves to the next attribute, so an
                                    // unreadable fileSchema value does not stop the load.
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        // IsPossibleToLoad judges the fileSchema text on its own,
                                        // without the schema number. A value it rejects never
                                        // reaches the double.Parse calls below.
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            // Returning here leaves every later attribute unread
                                            // and no child loaded. The report carries the rejected
                                            // fileSchema text as its detail.
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            // Both parses use the invariant culture and allow only
                                            // a leading sign and a decimal point. Example: "6.5"
                                            // reads as 6.5 on any system locale. "6,5", " 6.5"
                                            // with a leading space, or "6.5e0" make double.Parse
                                            // throw FormatException, and nothing in this method
                                            // catches it, so the exception leaves Load.
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            // A new StorageSchema is created only to read
                                            // LatestSchemaVersion, the same text readFileSchema
                                            // started from. The parse rules match the line above,
                                            // so both numbers are read the same way.
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            // Example: if the newest schema were 7.0 and a schema
                                            // attribute of 7.5 had been handled earlier, 7.5 > 7.0
                                            // and the load stops. The test is strictly greater, so
                                            // a file at exactly the newest schema passes.
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                // The report names the fileSchema text, not the
                                                // number that failed the comparison, so the two
                                                // values in the report and the comparison can
                                                // differ.
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            // The projectKind attribute is read here as a lock name, not as a
                            // PatternProjectKind. It passes when it equals
                            // SchemaLock.StoryStreamLockName or when IsObsoleteLock accepts it.
                            // Any other text stops the load with a StreamLock error.
                            case XmlKind.projectKind: {
                                    // When no value can be read, the check is skipped, so a file
                                    // without a readable lock name is not refused for its lock.
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        // The != test on strings is ordinal and case-sensitive. A
                                        // name that differs from StoryStreamLockName only in
                                        // letter case fails here unless IsObsoleteLock accepts it.
                                        // IsObsoleteLock is consulted only when the first test has
                                        // already found a difference.
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            // The StreamLock report carries the rejected text, so
                                            // the report shows which lock name the file holds. The
                                            // error goes in under the label "Stream Lock" rather
                                            // than the attribute kind.
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            // readFileSchema is passed as out, so the callee must assign it even
                            // when it returns false. Meeting a schema attribute therefore always
                            // replaces the starting value, and any fileSchema attribute handled
                            // after it compares against this file's text.
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        // Schema values below 6.5 are refused. Example: "6.4"
                                        // parses to 6.4, and 6.4 < 6.5, so VersionUnsupported is
                                        // reported and Load returns false. "6.5" gives 6.5 < 6.5,
                                        // which is false, so it goes on to the else branch. Text
                                        // that double.Parse cannot read throws instead of being
                                        // reported.
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            // This report uses a fixed message text and the label
                                            // "schema" in place of the node name that the other
                                            // errors pass. Nothing has been loaded yet, so
                                            // returning here leaves the members as they were.
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            // The accepted text is stored twice: on metaData,
                                            // which belongs to this project, and on the static
                                            // IoStatus, which any loader can read. A file without
                                            // a schema attribute leaves both holding whatever they
                                            // held before Load was called.
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            // Nothing in this method resets
                                            // CurrentLoadingSchemaVersion. It keeps this file's
                                            // value after Load returns, whether the load later
                                            // succeeds or fails, until some other code sets it
                                            // again.
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    // Children are visited in document order until the iterator yields
                    // XmlKind.None, and Next is handed the current child to find the following
                    // one. A false result from any member's Load returns false at once. Later
                    // children then stay unread and the conversion and cleanup calls after the
                    // loop do not run, while members loaded earlier keep their new content.
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        // If a kind appears twice, the same member's Load is called twice, and
                        // what the second call does to the first result is up to that member. If a
                        // kind is missing from the file, its member is not touched.
                        switch (element) {
                            // Kinds classed as other or redundant are skipped without the
                            // ValueIgnored warning that the default case writes.
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            // In this branch the pattern collection does more than load: its
                            // orders decide IsWorkingWithOrders and receive the tableYcTrack data.
                            // Its element has to come before a tableYcTrack element for that table
                            // to reach the orders this file defines.
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    // Returning here means no order-mode decision is made and no
                                    // later child is read. Children that came earlier in the file
                                    // stay loaded.
                                    if (!ret) {
                                        return false;
                                    }
                                    // Order mode turns on when there is more than one order, or
                                    // when the first order holds more than one single pattern.
                                    // Example: 1 order with 3 single patterns gives 1 > 1 false,
                                    // then 3 > 1 true, so the flag is set. 1 order with 1 pattern
                                    // leaves the flag as it was, because this code never sets it
                                    // to false. With no orders the Count test is false and First()
                                    // throws InvalidOperationException.
                                    if (this.patternCollection.Orders.Count > 1 || this.patternCollection.Orders.First ().SinglePatterns.Count > 1) {
                                        patternCollection.IsWorkingWithOrders = true;
                                    }
                                }
                                break;
                            // The module collection is routed by kind only. This method does not
                            // check it against the pattern collection or the tables; any such
                            // checks belong to the member's own Load or to the steps after the
                            // loop.
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // patternElementCollection and its edit-mode counterpart come from
                            // separate elements into separate members. Load does not copy one into
                            // the other, so a file with only one of them leaves the other as it
                            // was before.
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // metaData.Load runs after the schema attribute has already been
                            // copied onto metaData.LoadedSchemaVersion. Whether the metaData
                            // element then changes that value is decided inside metaData.Load.
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The shape collection is accepted under the same kind in every branch
                            // from 3 to 15. If the file has a schema attribute,
                            // IoStatus.CurrentLoadingSchemaVersion is already set when this loads.
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The edit-mode module collection is loaded independently of
                            // moduleCollection. If its element is missing, that member keeps its
                            // content from before Load.
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Like the module pair, the edit-mode pattern element collection is
                            // filled only from its own element and never from
                            // patternElementCollection.
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // From here on, each table reads its own element. The tables are
                            // independent of each other in this method, yet a failure in any one
                            // of them aborts the whole project load and skips the steps after the
                            // loop.
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableColor is accepted in every branch from 3 to 15 and is loaded
                            // from its own element at the point where that element appears in the
                            // file.
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableColorParameter, like the other tables, is loaded when its
                            // element is reached. The order of the cases in this switch has no
                            // effect, because each element matches exactly one kind.
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableCycle is loaded from its own element. tableColumnCycle, which
                            // later branches accept, is a separate member with its own case.
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // A table whose element is absent from the file keeps whatever content
                            // it had before Load; nothing here clears or resets it.
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableReclaiming follows the same three steps as every other table:
                            // load, test the result, and return false on failure.
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableStitchLength and tableStitchLengthSecond are separate members
                            // read from separate elements. Either can be present or absent without
                            // affecting the other.
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableTakeDownAuxiliary and tableTakeDownMain are two members read
                            // from two element kinds, and neither is derived from the other here.
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableYci, tableYdi and tableYpi are three separate members, each
                            // with its own element kind and its own case.
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableMultiSystemColor is accepted by every branch from 3 to 15.
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tablePlatingColor is accepted by every branch from 3 to 15 and is
                            // loaded only from its own element.
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Only this branch knows tableYcTrack. The element is not loaded into
                            // a member of this object: the same child element is loaded into the
                            // TableYcTrack of every order in patternCollection. Example: with
                            // three orders the element is parsed three times, once per order; with
                            // no orders nothing is loaded and no warning is written. In every
                            // later branch this kind falls to the ValueIgnored warning.
                            case XmlKind.tableYcTrack: {
                                    foreach (OrderData order in patternCollection.Orders) {
                                        // The orders used are the ones patternCollection holds at
                                        // this moment. If the patternCollection element comes
                                        // later in the file, its Load runs only after this loop
                                        // has already gone through the orders.
                                        ret = order.TableYcTrack.Load (child);
                                        // A failure for any order returns false, and the orders
                                        // after it get no data for this table.
                                        if (!ret) {
                                            return false;
                                        }
                                    }
                                }
                                break;
                            // tableSintralPrint, tableRowSintralFunctionCall and
                            // tableGlobalSintralFunctionCall are three members with their own
                            // element kinds, all accepted from version 3 on.
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableYarn and tableYarnToColorAssignment are loaded separately. This
                            // method does not check that the assignment refers to entries that
                            // exist in the yarn table.
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableJacquard is loaded like the other tables, from its own element.
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableStitchLengthGroup is a member separate from tableStitchLength
                            // and tableStitchLengthSecond.
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tablePresserFootCorrection is the last table this branch accepts.
                            // tableSinglePatternGroup and the tables that later branches add fall
                            // to the default case here.
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Any kind without a case is reported as ValueIgnored with the
                            // parent's and the child's local names, and the loop goes on. This
                            // includes tableSinglePatternGroup and every table added by later
                            // branches, so such data is dropped but the load can still succeed.
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Runs only after every child has loaded without failure, so it sees the full
                    // set of members this file provides. Branches 3 to 12 call it; branches 13, 14
                    // and 15 do not.
                    ConvertKnitInAndOut ();
                    // Wherever both run, cleanup follows the knit-in and knit-out conversion, so
                    // it works on the converted tables. Branches 3 to 14 call it; branch 15 does
                    // not.
                    CleanupParameterTables ();
                }
                // Leaving the switch by break leads to the project-wide steps after it. The return
                // paths inside the branch never reach them.
                break;
            // Version 5 keeps the version 3 attribute handling but changes the children.
            // tableSinglePatternGroup gains a case, and tableYcTrack loses its case and now gets
            // the ValueIgnored warning. The pattern collection only loads, so in this branch
            // IsWorkingWithOrders is not set from the order counts.
            case 5: {
                    // As in version 3, name and projectType have no case here and are passed over
                    // silently, so no projectType check against projectKind happens for version 5
                    // files.
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            // Same two gates as in the version 3 branch: IsPossibleToLoad on the
                            // fileSchema text, then the number in readFileSchema against the
                            // newest schema.
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            // With the invariant culture the decimal separator is
                                            // the point. A comma, as in "6,5", is neither that
                                            // separator nor allowed by these styles, so it makes
                                            // double.Parse throw.
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            // The comparison is strictly greater, so a file at the
                                            // newest schema itself still loads.
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            // projectKind holds a lock name in this branch too. The same two
                            // accepted forms apply, and a value that cannot be read passes.
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        // When the text equals StoryStreamLockName, the && stops
                                        // early and IsObsoleteLock is not called. Only other names
                                        // reach it.
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            // A version 5 file without a schema attribute leaves
                            // metaData.LoadedSchemaVersion and
                            // IoStatus.CurrentLoadingSchemaVersion unchanged.
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        // Example: "7.25" parses to 7.25, which is not below 6.5,
                                        // so it is stored. "-1" is allowed by AllowLeadingSign,
                                        // parses to -1, and is refused as below 6.5.
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            // The value is stored before any child loads, so every
                                            // child loader of this branch runs with it in place.
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    // Same routing, skipping and abort rules as the version 3 element loop; only
                    // the set of accepted kinds differs.
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.patternCollection: {
                                    // Unlike version 3, nothing is derived from the orders after
                                    // the pattern collection loads, and the order count is never
                                    // read here.
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    // Wherever the metaData element sits among the children,
                                    // LoadedSchemaVersion was already set during the attribute
                                    // pass.
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The table set of this branch is the version 3 set without
                            // tableYcTrack, plus tableSinglePatternGroup.
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch. Version 3 files carrying this element
                            // have it dropped with a warning.
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // A tableYcTrack element, which only version 3 reads, lands here and
                            // is dropped with a ValueIgnored warning.
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // The same two steps as in version 3 follow, in the same order, and only when
                    // no child failed.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 6 adds three things to version 5: explicit skipping of the name and
            // redundant attributes, a projectType check against this instance's projectKind, and a
            // moduleCollectionForLargeBackup element. The remaining children match version 5.
            case 6: {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            // name and redundant are listed only to make their skipping visible.
                            // With no default in this switch, they would be passed over anyway.
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            // The fileSchema gates are the same as in the earlier branches,
                            // including the numeric comparison that reads readFileSchema.
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            // The 6.5 lower limit applies in every version branch that reads a
                            // schema attribute, so a version 6 file with schema 6.0 is refused
                            // just like a version 3 file.
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            // The type text is parsed with Enum.TryParse into PatternProjectKind,
                            // which matches member names case-sensitively and also accepts plain
                            // numbers. A parsed kind that differs from this instance's projectKind
                            // stops the load with the translated ErrorFileProjectKind text. This
                            // happens only when both values are defined members, so a number that
                            // names no member passes without a report.
                            case XmlKind.projectType: {
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out PatternProjectKind projecKindBuffer)) {
                                        // Example: if projectKind holds one defined kind and the
                                        // file names another defined kind, all three tests are
                                        // true and Load returns false. If projectKind itself holds
                                        // an undefined value, no mismatch is reported, whatever
                                        // the file says.
                                        if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                            // The message is looked up in the translation table
                                            // under ErrorFileProjectKind and passed as the detail
                                            // of the InvalidValue report.
                                            FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                            return false;
                                        }
                                    } else if (projtectTypeString != "Shapes") { // old smp with shapes!!!!
                                        // Reached when the value could not be read or did not
                                        // parse. The text "Shapes" passes without a report. Any
                                        // other text records an InvalidValue error, but no return
                                        // follows, so loading goes on with projectKind unchanged.
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                    }
                                }
                                break;
                        }
                    }
                    // Children are routed as in version 5, with moduleCollectionForLargeBackup as
                    // one more accepted kind.
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch and kept in every later one. Versions
                            // 3 and 5 report this element as ignored.
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The table set of this branch equals the version 5 set, so a version
                            // 6 file carrying tableYcTrack still has it dropped with a warning.
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableSinglePatternGroup keeps the case it gained in version 5.
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Version 6 still runs both post-load steps after a complete element pass.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 7 repeats version 6 with two changes. tableColorSchema gets a case, and a
            // projectType value that does not parse is now reported for any text, because "Shapes"
            // is no longer exempt. That report still does not stop the load.
            case 7: {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            // Same fileSchema gates as in the earlier branches.
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            // Schema handling is unchanged: values below 6.5 are refused, and
                            // other values are stored on metaData and IoStatus.
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            // The mismatch rule is the same as in version 6: both kinds must be
                            // defined members for a difference to count.
                            case XmlKind.projectType: {
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out PatternProjectKind projecKindBuffer)) {
                                        if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                            FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                            return false;
                                        }
                                    } else {
                                        // Reports and carries on. No return follows, so in this
                                        // branch a bad projectType alone does not make Load fail.
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                    }
                                }
                                break;
                        }
                    }
                    // Children are handled as in version 6, with tableColorSchema added.
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch. Versions 3, 5 and 6 report it as
                            // ignored.
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Both post-load steps still run in this branch.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 8 adds four arrangement members and widens projectType. Besides what
            // Enum.TryParse accepts, the texts ModuleArrangeElement and ColorArrangeElement are
            // mapped to kinds, and any other value that does not parse now stops the load.
            case 8: // ColorArrangeElement, ModuleArrangeElement
            {
                    // The attribute kinds match version 7; only the projectType rules change.
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    // Declared before the if so that each branch below can assign
                                    // it. The one branch that leaves it unassigned returns, so the
                                    // mismatch test always reads a set value.
                                    PatternProjectKind projecKindBuffer;
                                    // When TryParse succeeds, the empty body keeps the parsed
                                    // kind. Otherwise, including when no value could be read, the
                                    // raw text is compared with the two fixed names using
                                    // case-sensitive string equality.
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        // Example: a text that TryParse rejects but that equals
                                        // "ModuleArrangeElement" becomes ModuleArrangement and
                                        // then faces the same mismatch test as a parsed kind.
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        // Unlike versions 6 and 7, an unknown type text here ends
                                        // the load with false.
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    // The mismatch test runs on the parsed or mapped kind. For
                                    // example, a file mapped to ColorArrangement, read into an
                                    // instance whose projectKind is another defined kind, is
                                    // rejected with the translated ErrorFileProjectKind text.
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    // Child routing gains four arrangement kinds, listed ahead of the pattern and
                    // table kinds.
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            // The arrangement members first appear in this branch. Older branches
                            // report these elements as ignored.
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Each arrangement collection has an edit-mode counterpart read from
                            // its own element, and neither is copied into the other.
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The color arrangement is loaded independently of the module
                            // arrangement. A file may carry either, both or neither.
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Like the other arrangement members, this one is loaded only when its
                            // own element is present.
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // The pattern, module and table members are still accepted next to the
                            // arrangement members, so one file can fill both groups. Load does not
                            // check which members fit projectKind.
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Both post-load steps run, as in the earlier branches.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Apart from the version number that selects it, version 9 matches version 8 and adds
            // cases for tableSfo and tableSfoInit.
            case 9: // ColorArrangeElement, ModuleArrangeElement with sfo
                {
                    // Same attributes as version 8, including the fixed-name mapping for
                    // projectType.
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.other:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch. Version 8 and older report it as
                            // ignored.
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableSfoInit is a member separate from tableSfo, with its own
                            // element kind.
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Both post-load steps run.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 10 adds tableYarnMeasureWheel and tableYarnMeasureNp. Its element switch no
            // longer lists the other kind, so elements classed as other now reach the default case
            // and produce a ValueIgnored warning instead of being skipped.
            case 10: //new measure systems
                {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            // From this branch on, redundant is the only kind skipped silently.
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch. Version 9 and older report it as
                            // ignored.
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableYarnMeasureNp is a member separate from tableYarnMeasureWheel,
                            // with its own element kind.
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // In this branch the default case also catches elements classed as
                            // other.
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Both post-load steps still run here.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 11 adds the yarnElementCollection member. Attributes and the remaining
            // children are handled as in version 10.
            case 11: {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // Accepted from this branch on; earlier branches report it as ignored.
                            // Like every child, it is loaded when its element is reached in
                            // document order, not in the order of these cases.
                            case XmlKind.yarnElementCollection: {
                                    ret = this.yarnElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Both post-load steps run.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;
            // Version 12 accepts the same attributes and child kinds as version 11 and runs the
            // same two steps afterwards. Only the number that selects the branch differs.
            case 12: //sorted jacquard colors
                {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.yarnElementCollection: {
                                    ret = this.yarnElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // The knit-in and knit-out conversion runs here for the last time; branches
                    // for higher versions skip it.
                    ConvertKnitInAndOut ();
                    CleanupParameterTables ();
                }
                break;

            // Version 13 reads the same attributes and children as version 12, but after the loop
            // it runs only CleanupParameterTables.
            case 13: // Starmark2 with URL
                {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else if (projtectTypeString == "ModuleArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ModuleArrangement;
                                    } else if (projtectTypeString == "ColorArrangeElement") {
                                        projecKindBuffer = PatternProjectKind.ColorArrangement;
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.yarnElementCollection: {
                                    ret = this.yarnElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // With no ConvertKnitInAndOut before it, cleanup works on the tables exactly
                    // as they were loaded.
                    CleanupParameterTables ();
                }
                break;
            // Version 14 adds four tables: tableFournisseurIndex, tableNeedleBedDistance,
            // tableYcli and tableColumnCycle. It also drops the fixed-name fallback for
            // projectType.
            case 14: {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    // Only values that Enum.TryParse accepts pass. A text such as
                                    // "ColorArrangeElement" that does not parse now ends the load
                                    // with InvalidValue.
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    // The mismatch rule is unchanged: both kinds must be defined
                                    // members for a difference to stop the load.
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.yarnElementCollection: {
                                    ret = this.yarnElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // First accepted in this branch, together with the three cases below.
                            // Version 13 and older report all four as ignored.
                            case XmlKind.tableFournisseurIndex: {
                                    ret = this.tableFournisseurIndex.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableNeedleBedDistance is loaded from its own element, like the
                            // other tables.
                            case XmlKind.tableNeedleBedDistance: {
                                    ret = this.tableNeedleBedDistance.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableYcli is a member separate from tableYci, with its own element
                            // kind.
                            case XmlKind.tableYcli: {
                                    ret = this.tableYcli.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            // tableColumnCycle is a member separate from tableCycle.
                            case XmlKind.tableColumnCycle: {
                                    ret = this.tableColumnCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                    // Only cleanup follows the loop in this branch.
                    CleanupParameterTables ();
                }
                break;
            // Version 15 reads the same attributes and children as version 14. After the loop it
            // runs neither ConvertKnitInAndOut nor CleanupParameterTables, but the steps after the
            // switch still run.
            case 15: {
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.name:
                            case XmlKind.redundant:
                                break;
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        } else {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectKind: {
                                    if (node.AttribIteratorValue ( out string streamlockIdBufferString)) {
                                        if (streamlockIdBufferString != SchemaLock.StoryStreamLockName && !IsObsoleteLock (streamlockIdBufferString) /* && !StartupArguments.IsOption (StartOptions.ResetProperties): other version, no such start option here */) {
                                            FileReportWriter.AddError (node.Name.LocalName, "Stream Lock", FileReport.ErrorType.StreamLock, streamlockIdBufferString, true);
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.schema: {
                                    if (node.AttribIteratorValue ( out readFileSchema)) {
                                        if (double.Parse (readFileSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 6.5) {
                                            FileReportWriter.AddError ("  FileSchema kleiner 6.5 wird nicht mehr unterstützt\n", "schema", FileReport.ErrorType.VersionUnsupported, false);
                                            return false;
                                        } else {
                                            metaData.LoadedSchemaVersion = readFileSchema;
                                            IoStatus.CurrentLoadingSchemaVersion = readFileSchema;
                                        }
                                    }
                                }
                                break;
                            case XmlKind.projectType: {
                                    PatternProjectKind projecKindBuffer;
                                    if (node.AttribIteratorValue ( out string projtectTypeString) && Enum.TryParse ( projtectTypeString, out projecKindBuffer)) {
                                    } else {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                                        return false;
                                    }
                                    if (projectKind != projecKindBuffer && Enum.IsDefined(projectKind) && Enum.IsDefined(projecKindBuffer)) {
                                        FileReportWriter.AddError (node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, Translation.TranslationManager.Translation["ErrorFileProjectKind"].ToString (), true);
                                        return false;
                                    }
                                }
                                break;
                        }
                    }
                    for (XmlKind element = node.ElementIteratorXmlKindFirst ( out YElement child); element != XmlKind.None; element = node.ElementIteratorXmlKindNext (child)) {
                        switch (element) {
                            case XmlKind.redundant:
                                break;
                            case XmlKind.moduleArrangementCollection: {
                                    ret = this.moduleArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleArrangementCollectionInEditMode: {
                                    ret = this.moduleArrangementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangementCollection: {
                                    ret = this.colorArrangementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.colorArrangeElementCollectionInEditMode: {
                                    ret = this.colorArrangeElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternCollection: {
                                    ret = this.patternCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollection: {
                                    ret = this.moduleCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollection: {
                                    ret = this.patternElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.metaData: {
                                    ret = this.metaData.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.shapeCollection: {
                                    ret = this.shapeCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionInEditMode: {
                                    ret = this.moduleCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.patternElementCollectionInEditMode: {
                                    ret = this.patternElementCollectionInEditMode.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.moduleCollectionForLargeBackup: {
                                    ret = this.moduleCollectionForLargeBackup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.yarnElementCollection: {
                                    ret = this.yarnElementCollection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCarriageSpeed: {
                                    ret = this.tableCarriageSpeed.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColor: {
                                    ret = this.tableColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorParameter: {
                                    ret = this.tableColorParameter.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableCycle: {
                                    ret = this.tableCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRackingCorrection: {
                                    ret = this.tableRackingCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableReclaiming: {
                                    ret = this.tableReclaiming.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLength: {
                                    ret = this.tableStitchLength.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthSecond: {
                                    ret = this.tableStitchLengthSecond.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownAuxiliary: {
                                    ret = this.tableTakeDownAuxiliary.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableTakeDownMain: {
                                    ret = this.tableTakeDownMain.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYci: {
                                    ret = this.tableYci.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYdi: {
                                    ret = this.tableYdi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYpi: {
                                    ret = this.tableYpi.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableMultiSystemColor: {
                                    ret = this.tableMultiSystemColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePlatingColor: {
                                    ret = this.tablePlatingColor.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSintralPrint: {
                                    ret = this.tableSintralPrint.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableRowSintralFunctionCall: {
                                    ret = this.tableRowSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableGlobalSintralFunctionCall: {
                                    ret = this.tableGlobalSintralFunctionCall.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarn: {
                                    ret = this.tableYarn.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnToColorAssignment: {
                                    ret = this.tableYarnToColorAssignment.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableJacquard: {
                                    ret = this.tableJacquard.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableStitchLengthGroup: {
                                    ret = this.tableStitchLengthGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tablePresserFootCorrection: {
                                    ret = this.tablePresserFootCorrection.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSinglePatternGroup: {
                                    ret = this.tableSinglePatternGroup.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColorSchema: {
                                    ret = this.tableColorSchema.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfo: {
                                    ret = this.tableSfo.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableSfoInit: {
                                    ret = this.tableSfoInit.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureWheel: {
                                    ret = this.tableYarnMeasureWheel.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYarnMeasureNp: {
                                    ret = this.tableYarnMeasureNp.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableFournisseurIndex: {
                                    ret = this.tableFournisseurIndex.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableNeedleBedDistance: {
                                    ret = this.tableNeedleBedDistance.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableYcli: {
                                    ret = this.tableYcli.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            case XmlKind.tableColumnCycle: {
                                    ret = this.tableColumnCycle.Load (child);
                                    if (!ret) {
                                        return false;
                                    }
                                }
                                break;
                            default: {
                                    FileReportWriter.AddWarning (node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }
                                break;
                        }
                    }
                }
                // The break leads straight to the project-wide steps, with no branch-specific step
                // before them.
                break;
            // Any number without its own case, such as 4 or anything above 15, ends up here. Only
            // fileSchema is examined, so a file that is too new can be reported as
            // OnlyForNewerRelease first. Either way the branch ends with IncomatibleFileFormat and
            // false, and no child is read.
            default: {
                    // Only fileSchema has a case here; all other attribute kinds are passed over.
                    foreach (XmlKind attribute in node.AttribIteratorXmlKindFirstToLast ()) {
                        switch (attribute) {
                            case XmlKind.fileSchema: {
                                    if (node.AttribIteratorValue ( out string fileSchema)) {
                                        if (!StorageSchema.IsPossibleToLoad (fileSchema)) {
                                            FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                            return false;
                                        }
                                        // Unlike the version cases, the number comparison here
                                        // is skipped when the schema value is empty.
                                        if (!string.IsNullOrEmpty (readFileSchema)) {
                                            double attributeBuffer = double.Parse (readFileSchema , NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            double maximumSchemaVersion = double.Parse (new StorageSchema ().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                                            if (attributeBuffer > maximumSchemaVersion) {
                                                FileReportWriter.AddError (node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, fileSchema, true);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    // Reached whenever no fileSchema gate returned first. The message text and the
                    // "schema" label are fixed.
                    FileReportWriter.AddError ("  FileSchema wird nicht unterstützt\nBitte Muster passender Version öffnen.", "schema", FileReport.ErrorType.IncomatibleFileFormat, false);
                    // Returning here skips the steps after the switch, so FormConverterDictionary
                    // and IoStatus.ConvertingDataKinds keep their content.
                    return false;
                }
        }
        // Runs once per successful load, after every child and the branch's own steps.
        // ConvertProject is called only when IoStatus.ConvertingDataKinds holds at least one
        // entry; an empty list skips it. The list lives on the static IoStatus, so it is shared
        // state rather than part of this object.
        if (IoStatus.ConvertingDataKinds.Count > 0) {
            ConvertProject ();

        }

        // Emptied on every path that reaches here, whether or not ConvertProject ran, and before
        // the 17 conversion check. Paths that returned false earlier never reach this line.
        FormConverterDictionary.Clear ();
        // The null test guards patternCollection before PatternConfiguration is read. When
        // IsConvertFrom1To17Required is true, ConvertProjectTo17 runs last, after ConvertProject,
        // so where both apply it works on data that has already been through ConvertProject.
        if (patternCollection != null && patternCollection.PatternConfiguration.IsConvertFrom1To17Required) {
            ConvertProjectTo17 ();
        }
        // The only true result. Every failure inside the switch returned false before the
        // conversions.
        return true;
    }
    #endregion
}
