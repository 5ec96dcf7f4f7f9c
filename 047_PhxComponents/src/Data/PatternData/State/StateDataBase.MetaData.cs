using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.Pattern;

using static Phx.Components.Data.PatternData.FileReport;
using static Phx.Components.Data.PatternData.StorageDataIdentifier;

namespace Phx.Components.Data.PatternData.State {
    internal abstract partial class StateDataBase : IStateDataBase, IDataContractRef, IDataContract, IUsedInformationPresenter, IFilter<IRowData>, ITransactionClient, IModifyEnqueue {
        /// <summary>
        /// Full name of the assembly that holds this code, fixed once when the type is first used.
        /// </summary>
        public static string AssemblyFullName { get; } = Assembly.GetExecutingAssembly().FullName!;

        /// <summary>
        /// Switch named "StateData" with an empty description; tracing output tied to it stays off
        /// unless the switch is turned on in configuration.
        /// </summary>
        private static readonly BooleanSwitch TraceSwitch = new("StateData", string.Empty);
        /// <summary>
        /// Resolved once from the dependency injection factory and shared by every state instance,
        /// so all states use the same booster object.
        /// </summary>
        public static Native.NativeExtensions.INeedleDataBooster NeedleDataBooster { get; } =
            DependencyInjectionFactory.GetInstance<Native.NativeExtensions.INeedleDataBooster>();

        /// <summary>
        /// Decides from one change report whether the used information must be rebuilt, and
        /// rebuilds it at most once however many kinds changed. A size change always forces the
        /// rebuild; otherwise only the needle and control data kinds listed in the first case
        /// groups below do.
        /// </summary>
        private void UpdateUsedInformation(StateDataChangedMessage currentReport) {
            var needToRefreshInformation = (currentReport.Kind & StateDataChangedMessage.ChangeKind.SizeChanged) != 0;

            // The needle data scan is skipped when a size change has already decided the answer.
            if (!needToRefreshInformation) {
                // The loop keeps running after a match; once the flag is true, later kinds can no
                // longer reset it to false.
                foreach (var needleChange in currentReport.ChangedNeedleData) {
                    switch (needleChange) {
                        // These needle data kinds feed the used information, so a change to any
                        // one of them triggers a refresh.
                        // other version: case NeedleDataKind.NeedleAction: (no such kind here)
                        // other version: case NeedleDataKind.ActiveBedSide: (no such kind here)
                        // other version: case NeedleDataKind.Needle: (no such kind here)
                        // other version: case NeedleDataKind.Yarn: (no such kind here)
                        // other version: case NeedleDataKind.PresentYarns: (no such kind here)
                        // other version: case NeedleDataKind.MotifNumbers: (no such kind here)
                        // other version: case NeedleDataKind.SymbolSequence: (no such kind here)
                        // other version: case NeedleDataKind.YarnInlay: (no such kind here)
                        // other version: case NeedleDataKind.MachineAction: (no such kind here)
                        // other version: case NeedleDataKind.YarnTension: (no such kind here)
                        // other version: case NeedleDataKind.YarnSpeed: (no such kind here)
                        // other version: case NeedleDataKind.YarnRollStop: (no such kind here)
                        // other version: case NeedleDataKind.YarnRollStopForce: (no such kind here)
                        // other version: case NeedleDataKind.StitchSpeed: (no such kind here)
                            // needToRefreshInformation = true;
                            // break;
                        // These needle data kinds are known but never affect the used information.
                        // A new NeedleDataKind must be added to one of the two groups, or the
                        // assertion below fires in debug builds.
                        // other version: case NeedleDataKind.ViolationStatus: (no such kind here)
                        // other version: case NeedleDataKind.Draft: (no such kind here)
                        // other version: case NeedleDataKind.Sinker: (no such kind here)
                        // other version: case NeedleDataKind.DrawStatus: (no such kind here)
                        // other version: case NeedleDataKind.RackBottomNeedleDelay: (no such kind here)
                        // other version: case NeedleDataKind.RackTopNeedleDelay: (no such kind here)
                        // other version: case NeedleDataKind.DoubleRack: (no such kind here)
                        // other version: case NeedleDataKind.FreeWidthLeft: (no such kind here)
                        // other version: case NeedleDataKind.FreeWidthRight: (no such kind here)
                        // other version: case NeedleDataKind.StopMotion: (no such kind here)
                        // other version: case NeedleDataKind.IndividualRackingSetting: (no such kind here)
                        // other version: case NeedleDataKind.UserColumn1: (no such kind here)
                        // other version: case NeedleDataKind.UserColumn2: (no such kind here)
                        // other version: case NeedleDataKind.UserColumn3: (no such kind here)
                        // other version: case NeedleDataKind.UserColumn4: (no such kind here)
                        // other version: case NeedleDataKind.ColorRepetition: (no such kind here)
                        // other version: case NeedleDataKind.YarnConveyor: (no such kind here)
                        // other version: case NeedleDataKind.CastOnNeedle: (no such kind here)
                        // other version: case NeedleDataKind.ViolationType: (no such kind here)
                        // other version: case NeedleDataKind.BoosterStroke: (no such kind here)
                        // other version: case NeedleDataKind.TensionZone: (no such kind here)
                        // other version: case NeedleDataKind.SessionColor: (no such kind here)
                        // other version: case NeedleDataKind.CourseNumberRight: (no such kind here)
                        // other version: case NeedleDataKind.CourseNumberLeft: (no such kind here)
                        // other version: case NeedleDataKind.GageCorrectionAscending: (no such kind here)
                        // other version: case NeedleDataKind.GageCorrectionDescending: (no such kind here)
                        // other version: case NeedleDataKind.HeightCorrectionAscending: (no such kind here)
                        // other version: case NeedleDataKind.HeightCorrectionDescending: (no such kind here)
                        // other version: case NeedleDataKind.NominalCourseLengthAscending: (no such kind here)
                        // other version: case NeedleDataKind.NominalCourseLengthDescending: (no such kind here)
                        // other version: case NeedleDataKind.StsCorrectionFactorAscending: (no such kind here)
                        // other version: case NeedleDataKind.StsCorrectionFactorDescending: (no such kind here)
                        // other version: case NeedleDataKind.CorrNeedleGroup: (no such kind here)
                        // other version: case NeedleDataKind.CustomData1: (no such kind here)
                        // other version: case NeedleDataKind.CustomData2: (no such kind here)
                        // other version: case NeedleDataKind.CustomData3: (no such kind here)
                        // other version: case NeedleDataKind.CustomData4: (no such kind here)
                        // other version: case NeedleDataKind.CustomData5: (no such kind here)
                        // other version: case NeedleDataKind.CustomData6: (no such kind here)
                        // other version: case NeedleDataKind.CustomData7: (no such kind here)
                        // other version: case NeedleDataKind.CustomData8: (no such kind here)
                        // other version: case NeedleDataKind.CustomData9: (no such kind here)
                            // break;
                        default:
                            // Only debug builds stop here; in release builds an unlisted kind is
                            // ignored and causes no refresh.
                            Debug.Assert(false);
                            break;
                    }
                }
            }

            // Control data is checked only when neither the size nor any needle data kind has
            // already required a refresh.
            if (!needToRefreshInformation) {
                foreach (var controlChange in currentReport.ChangedControlData) {
                    switch (controlChange) {
                        // Changes to motif, color scale, RCS yarn, measurement and symbol sequence
                        // control data alter the used information.
                        // other version: case ControlDataKind.MotifSymbol: (no such kind here)
                        // other version: case ControlDataKind.MotifNumberAssignment: (no such kind here)
                        // other version: case ControlDataKind.MotifNumberSymbol: (no such kind here)
                        // other version: case ControlDataKind.RcsYarnNo: (no such kind here)
                        // other version: case ControlDataKind.ColorScaleAssignment: (no such kind here)
                        // other version: case ControlDataKind.ColorScaleSymbol: (no such kind here)
                        // other version: case ControlDataKind.SymbolTraverseMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolRowMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolBlankMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolOpenMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolOpenPartMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolBackAndForthRowMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolSlipRowMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolTransferLastRowMeasurement: (no such kind here)
                        // other version: case ControlDataKind.SymbolTraverseMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolRowMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolBlankMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolOpenMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolOpenPartMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolBackAndForthRowMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolSlipRowMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolTransferLastRowMeasurementMachineSpecific: (no such kind here)
                        // other version: case ControlDataKind.SymbolSequence: (no such kind here)
                        // other version: case ControlDataKind.SymbolSequencePatternRow: (no such kind here)
                            // needToRefreshInformation = true;
                            // break;
                        // These control kinds, and any kind not listed, never trigger a refresh,
                        // and unlike the needle data switch there is no debug assertion for
                        // unlisted values.
                        // other version: case ControlDataKind.HeaderRow: (no such kind here)
                        // other version: case ControlDataKind.Position: (no such kind here)
                        // other version: case ControlDataKind.MachineSetting: (no such kind here)
                        // other version: case ControlDataKind.KfsPattern: (no such kind here)
                        // other version: case ControlDataKind.GaugeDensity: (no such kind here)
                        // other version: case ControlDataKind.StitchDensity: (no such kind here)
                        // other version: case ControlDataKind.RcsYarnBatchType: (no such kind here)
                        // other version: case ControlDataKind.UsedMachine: (no such kind here)
                        // other version: case ControlDataKind.CommentRepetitionStateAllYarnBatches: (no such kind here)
                        // other version: case ControlDataKind.CommentRepetitionMachineAllYarnBatches: (no such kind here)
                        // other version: case ControlDataKind.SymbolSequenceRowNumbers: (no such kind here)
                        // other version: case ControlDataKind.EditFlags: (no such kind here)
                        // other version: case ControlDataKind.Coordinates: (no such kind here)
                        // other version: case ControlDataKind.RollStep: (no such kind here)
                        // other version: case ControlDataKind.RollContinue: (no such kind here)
                        // other version: case ControlDataKind.RollPatternFlags: (no such kind here)
                        // other version: case ControlDataKind.FullscreenRollFlags: (no such kind here)
                        // other version: case ControlDataKind.StateData: (no such kind here)
                        // other version: case ControlDataKind.StateDataXml: (no such kind here)
                        // other version: case ControlDataKind.ReportRow: (no such kind here)
                        default:
                            break;
                    }
                }
            }

            // A report with no size change and empty change lists leaves the used information as
            // it is.
            if (needToRefreshInformation) {
                UpdateUsedInformation();
            }
        }

        /// <summary>
        /// Renumbers the visible rows from the given row to the end, continuing from the visual
        /// number that row already has. An index outside 0..rows.Count-1 does nothing. Every row in
        /// one visual range gets the same number, and the number goes up by one per range; for
        /// example, ranges 3..4 and 5..5 starting at number 7 give rows 3 and 4 the number 7 and
        /// row 5 the number 8.
        /// </summary>
        public virtual void UpdateVisualRowNumbers(int fromRowIndex) {
            if (fromRowIndex >= rows.Count || fromRowIndex < 0) {
                return;
            }
            // The start row's own number is the seed, so rows before fromRowIndex keep their
            // numbers and the sequence continues without a gap.
            var currentRowNumber = rows[fromRowIndex].VisualRowNumber;
            var rowIndex = fromRowIndex;
            foreach (var cdRange in GetVisualRowRanges(rowIndex, NrOfRows - 1)) {
                // Rows are matched by their RowIndex property rather than by list position, and
                // the whole list is scanned once for each range.
                foreach (var rowData in rows.Where(entry => entry.RowIndex >= cdRange.From && entry.RowIndex <= cdRange.To)) {
                    ((IRowData)rowData).VisualRowNumber = currentRowNumber;
                }
                currentRowNumber++;
            }
        }

        /// <summary>
        /// Renumbers every visible row starting at 1, using the same rule of one number per visual
        /// row range.
        /// </summary>
        public virtual void UpdateVisualRowNumbers() {
            var currentRowNumber = 1;
            var rowIndex = 0;
            foreach (var cdRange in GetVisualRowRanges(rowIndex, NrOfRows - 1)) {
                foreach (var rowData in rows.Where(entry => entry.RowIndex >= cdRange.From && entry.RowIndex <= cdRange.To)) {
                    ((IRowData)rowData).VisualRowNumber = currentRowNumber;
                }
                currentRowNumber++;
            }
        }

        /// <summary>
        /// Kinds of change a transaction can report for a state.
        /// </summary>
        internal enum TransactionChangedTopic {
            Regions,
            AssociatedEndRow,
            AssociatedStartRow,
            Rows,
            Columns,
            Range,
            Order,
            Comments
        }
    }

    /// <summary>
    /// Holds the column and row collections from before and after a size change; any of them may be
    /// null.
    /// </summary>
    internal class StateSizeChangedArgument {
        public IReadOnlyCollection<IColumnData>? NewColumns { get; set; }
        public IReadOnlyCollection<IRowData>? NewRows { get; set; }
        public IReadOnlyCollection<IColumnData>? OldColumns { get; set; }
        public IReadOnlyCollection<IRowData>? OldRows { get; set; }
    }

    /// <summary>
    /// Saves and loads a state's stitch density, the unit flag for that density, and the state id
    /// as custom metadata.
    /// </summary>
    internal class StateMetaData : CustomMetaDataBase {
      private readonly StateDataBase state;

      public StateMetaData(StateDataBase state) {
         this.state = state;
      }

      /// <summary>
      /// Writes the state values as attributes on targetNode in the layout required by the schema's
      /// dataset060 version. Version -1 means nothing is written and null is returned; any version
      /// other than -1 or 2 throws.
      /// </summary>
      public YElement? Save(IStorageSchema schema, YElement targetNode) {
         var docVersion = schema[dataset060];
         switch (docVersion) {
            case -1:
               return null;
            case 2:
               targetNode.SetAttributeValue("t0", state.StitchDensityNeedles);
               targetNode.SetAttributeValue("t1", state.StitchDensityRows);
               // The inch flag is written only when it is true; a missing t2 attribute therefore
               // stands for false.
               if (state.IsStitchDensityInInch) {
                  targetNode.SetAttributeValue("t2", state.IsStitchDensityInInch);
               }

               targetNode.SetAttributeValue("t4", state.Id);
               // The version is written as an attribute so the loader can choose how to parse the
               // node.
               targetNode.SetAttributeValue("v", docVersion);
               break;
            default:
               throw new VersionNotFoundException(GetType().FullName + ": " + docVersion);
         }

         // Because version 2 always sets t0, t1, t4 and v, this returns null only when targetNode
         // has no attributes at all.
         return targetNode.HasAttributes ? targetNode : null;
      }

      /// <summary>
      /// Reads a node written as version 1 (child elements) or version 2 (attributes). An invalid
      /// value is reported and skipped while the other values are still loaded. This returns false
      /// only when the node has no version; an unsupported version is reported but still returns
      /// true.
      /// </summary>
      public bool Load(YElement node) {
         var version = node.VersionAttribute();
         switch (version) {
            case -1:
               FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
               return false;
            case 1: {
               // Unknown child element names match no case and are ignored without any report.
               foreach (var child in node.Elements()) {
                  switch (child.Name.LocalName) {
                     case var val when val == "Id":
                        if (!Guid.TryParse(child.Value, out Guid id)) {
                           FileReportWriter.AddError(node.Name.LocalName, "Id", ErrorType.InvalidValue);
                           break;
                        }
                        state.Id = id;
                        break;
                     case var val when val == nameof(state.StitchDensityNeedles):
                        // Parsed with the invariant culture, so a decimal point is always '.',
                        // whatever culture the machine uses.
                        if (!double.TryParse(child.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out double stitchDensityNeedles)) {
                           FileReportWriter.AddError(node.Name.LocalName, nameof(state.StitchDensityNeedles), ErrorType.InvalidValue);
                           break;
                        }
                        state.StitchDensityNeedles = stitchDensityNeedles;
                        break;
                     case var val when val == nameof(state.StitchDensityRows):
                        if (!double.TryParse(child.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out double stitchDensityRows)) {
                           FileReportWriter.AddError(node.Name.LocalName, nameof(state.StitchDensityRows), ErrorType.InvalidValue);
                           break;
                        }
                        state.StitchDensityRows = stitchDensityRows;
                        break;
                     case var val when val == nameof(state.IsStitchDensityInInch):
                        if (!bool.TryParse(child.Value, out bool isInInch)) {
                           FileReportWriter.AddError(node.Name.LocalName, nameof(state.IsStitchDensityInInch), ErrorType.InvalidValue);
                           break;
                        }
                        state.IsStitchDensityInInch = isInInch;
                        break;
                     // The boolean flag from older files is turned into a piece count: true gives
                     // 2 and false gives 1.
                     case "IsMultiFabricPieceMode":
                        if (!bool.TryParse(child.Value, out bool isTwoPieces)) {
                           // The error is reported under the name "isTwoPieces", not under the
                           // element name.
                           FileReportWriter.AddError(node.Name.LocalName, "isTwoPieces", ErrorType.InvalidValue);
                           break;

                        }
                        state.MultiFabricPieceCount = isTwoPieces ? 2 : 1;
                        break;

                     case "m1":
                        if (!int.TryParse(child.Value, out int widthReducedCombHook)) {
                           FileReportWriter.AddError(node.Name.LocalName, "m1", ErrorType.InvalidValue);
                           break;
                        }
                        ((ITechnicStateData)state).WidthReducedCombHook = widthReducedCombHook;
                        break;
                     case "n3":
                        if (!int.TryParse(child.Value, out int firstNeedle)) {
                           FileReportWriter.AddError(node.Name.LocalName, "n3",
                               ErrorType.InvalidValue);
                        } else {
                           (state as ITechnicStateData).FirstNeedle = firstNeedle;
                        }
                        break;
                  }
               }
               break;
            }
            case 2: {
               // Goes through the node's attributes one at a time; each is identified by its
               // XmlKind value combined with the Attrib flag.
               for (var childAttr = node.AttribIteratorXmlKindFirst();
                     childAttr != XmlKind.None;
                     childAttr = node.AttribIteratorXmlKindNext()) {

                  switch (childAttr) {
                     case var val when val == XmlKind.Xml:
                        break;
                     // This attribute is accepted without being read and without any warning.
                     case XmlKind.IsMultiFabricPieceMode | XmlKind.Attrib:
                        break;
                     // The DesignDensityRows attribute goes into StitchDensityNeedles, and
                     // DesignDensityCols goes into StitchDensityRows.
                     case XmlKind.DesignDensityRows | XmlKind.Attrib:
                        if (!node.AttribIteratorValue(out double stitchDensityNeedles)) {
                           FileReportWriter.AddError(node.Name.LocalName,
                              node.Name.LocalName, ErrorType.InvalidValue);
                           break;
                        }
                        state.StitchDensityNeedles = stitchDensityNeedles;
                        break;
                     case XmlKind.DesignDensityCols | XmlKind.Attrib:
                        if (!node.AttribIteratorValue(out double stitchDensityRows)) {
                           FileReportWriter.AddError(node.Name.LocalName,
                              node.Name.LocalName, ErrorType.InvalidValue);
                           break;
                        }
                        state.StitchDensityRows = stitchDensityRows;
                        break;
                     case var val when val == (XmlKind.StitchDensityIsInInch | XmlKind.Attrib):
                        if (!node.AttribIteratorValue(out bool isInInch)) {
                           FileReportWriter.AddError(node.Name.LocalName,
                              node.Name.LocalName, ErrorType.InvalidValue);
                           break;
                        }
                        state.IsStitchDensityInInch = isInInch;
                        break;
                     case XmlKind.Id | XmlKind.Attrib:
                        // The id has to be read as a string and also parse as a Guid; if either
                        // step fails, one error is reported and the current id is kept.
                        if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out Guid id)) {
                           FileReportWriter.AddError(node.Name.LocalName,
                              node.Name.LocalName, ErrorType.InvalidValue);
                           break;
                        }
                        state.Id = id;
                        break;
                     // An attribute not listed here is reported as a warning and ignored, and
                     // loading goes on.
                     default:
                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, WarningType.ValueIgnored);
                        break;
                  }
               }
               break;
            }
            default:
               // An unsupported version is reported, but the method still returns true and none of
               // the state values change.
               FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported);
               break;
         }

         return true;
      }
   }
}
