/*
 * Holds six line-related values for a table item and sends every change down the same path: record
 * an undo/redo task with old and new value, store the field, mark the parent modified, then raise
 * a change event. CopyTo copies the values through that path onto another item. Save writes only
 * non-default values as attributes of a version-1 node, with the inherited data nested in a "pi"
 * child, and Load reads that layout back, reporting bad values instead of stopping. Process
 * replays a recorded task by assigning its old or new value through the matching setter.
 */
#nullable enable
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Derived classes must supply FireTableItemChangedEvent, which every setter here calls as its
    /// last step.
    /// </summary>
    internal abstract class TableItemRefPositionInfoLineBase : TableItemRefPositionInfoBase, ITableItemRefPositionInfoLineBase
    {
        #region constructors

        protected TableItemRefPositionInfoLineBase(TableRefBase modifyParent) : base(modifyParent) { }

        #endregion
        
        #region fields

        /// <summary>
        /// Load writes these fields directly rather than through the setters, so loading records no
        /// transaction, does not mark the parent modified and raises no change events.
        /// </summary>
        private bool isStartGeometry;
        private Position<int> deviationPositionInStitches;
        private double effectiveCurveLengthInCm;
        private bool isMonitoringDistanceExceed;
        private ShapeLineErrorState errorState;
        private Position<int> targetPositionInStitches;

        #endregion

        #region properties
        
        public bool IsStartGeometry
        {
            get => isStartGeometry;
            set
            {
                // Assigning the current value is a no-op, so repeated equal assignments add no
                // undo entry and raise no event.
                if (isStartGeometry != value)
                {
                    // The task is recorded before the field is overwritten because it needs the
                    // old value for undo.
                    AddTransactionTask(isStartGeometry, value, TableItemRefPositionInfoLineBaseProperties.IsStartGeometry);
                    isStartGeometry = value;
                    // The parent is optional; without one the change is still recorded and the
                    // event still fires.
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.IsStartGeometry);
                }
            }
        }
        
        public Position<int> DeviationPositionInStitches
        {
            get => deviationPositionInStitches;
            set
            {
                if (deviationPositionInStitches != value)
                {
                    AddTransactionTask(deviationPositionInStitches, value, TableItemRefPositionInfoLineBaseProperties.DeviationPositionInStitches);
                    deviationPositionInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.DeviationPositionInStitches);
                }
            }
        }
        
        public double EffectiveCurveLengthInCm
        {
            get => effectiveCurveLengthInCm;
            set
            {
                // Equals is used rather than != so that assigning NaN over a stored NaN counts as
                // unchanged; with != every such assignment would record a task and fire an event.
                if (!effectiveCurveLengthInCm.Equals(value))
                {
                    AddTransactionTask(effectiveCurveLengthInCm, value, TableItemRefPositionInfoLineBaseProperties.EffectiveCurveLengthInCm);
                    effectiveCurveLengthInCm = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.EffectiveCurveLengthInCm);
                }
            }
        }
        
        public bool IsMonitoringDistanceExceed
        {
            get => isMonitoringDistanceExceed;
            set
            {
                if (isMonitoringDistanceExceed != value)
                {
                    AddTransactionTask(isMonitoringDistanceExceed, value, TableItemRefPositionInfoLineBaseProperties.IsMonitoringDistanceExceed);
                    isMonitoringDistanceExceed = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.IsMonitoringDistanceExceed);
                }
            }
        }
        
        public ShapeLineErrorState ErrorState
        {
            get => errorState;
            set
            {
                if (errorState != value)
                {
                    AddTransactionTask(errorState, value, TableItemRefPositionInfoLineBaseProperties.ErrorState);
                    errorState = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.ErrorState);
                }
            }
        }
        
        public Position<int> TargetPositionInStitches
        {
            get => targetPositionInStitches;
            set
            {
                if (targetPositionInStitches != value)
                {
                    AddTransactionTask(targetPositionInStitches, value, TableItemRefPositionInfoLineBaseProperties.TargetPositionInStitches);
                    targetPositionInStitches = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties.TargetPositionInStitches);
                }
            }
        }

        #endregion

        #region methods
        
        /// <summary>
        /// Called after the field already holds the new value, so handlers read the updated state.
        /// </summary>
        protected abstract void FireTableItemChangedEvent(TableItemRefPositionInfoLineBaseProperties property);
        
        public override void CopyTo(TableItemRefBase item, bool withKey)
        {
            // The base part is copied first; a target that is not of this type receives only that
            // part.
            base.CopyTo(item, withKey);
            if (item is TableItemRefPositionInfoLineBase)
            {
                var t = item as TableItemRefPositionInfoLineBase;
                // Copying goes through the setters, so the target records a transaction task and
                // raises an event for every value that actually differs.
                t!.IsStartGeometry = isStartGeometry;
                t.DeviationPositionInStitches = deviationPositionInStitches;
                t.EffectiveCurveLengthInCm = effectiveCurveLengthInCm;
                t.IsMonitoringDistanceExceed = isMonitoringDistanceExceed;
                t.ErrorState = errorState;            
                t.TargetPositionInStitches = targetPositionInStitches;
            }
        }

        public override YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// A version of -1 means this dataset is not to be written; the method then returns
			// null and leaves the node untouched.
			var datasetVersion = schema[StorageDataIdentifier.dataset189];
			if (datasetVersion != -1)
			{
				switch (datasetVersion)
				{
					case 1:
						// Only non-default values are written, for example a curve length of 0.0
						// or a false flag is omitted, which keeps the file small; Load leaves a
						// field as it was when its attribute is absent.
						if (isStartGeometry) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_815, isStartGeometry);
						if (deviationPositionInStitches != Position<int>.Empty) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_1120, deviationPositionInStitches);
						if (!effectiveCurveLengthInCm.Equals(0.0)) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_1425.ToString(), effectiveCurveLengthInCm);
						if (isMonitoringDistanceExceed != false) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_1730, isMonitoringDistanceExceed);
						if (errorState != default) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_2035, errorState);
						if (targetPositionInStitches != Position<int>.Empty) targetNode.SetAttributeValue(XmlKind.Xml_Attribute_2340, targetPositionInStitches);
						
						// The inherited data goes into its own "pi" child, which Load hands back
						// to base.Load.
						targetNode.Add(base.Save(schema, new YElement("pi")));
						
						// The dataset attribute is added only when something was written, so an
						// item with nothing to store gets no version marker.
						if (targetNode.HasElements || targetNode.HasAttributes)
						{
							targetNode.SetAttributeValue(XmlKind.dataset, datasetVersion);
						}
						break;
					default:
						// Any version this code does not know how to write is rejected outright
						// rather than written in an unknown layout.
						throw new VersionNotFoundException(GetType().FullName + ": " + datasetVersion.ToString());
				}
				
				// Whenever a child was added, the dataset attribute is also present, so the node
				// is returned; null signals an empty node the caller can skip.
				return targetNode.HasAttributes ? targetNode : null;
			}

			return null;
		}

		public override bool Load(YElement node)
		{
			int datasetVersion = node.VersionAttribute();
			// A missing version attribute means the node is not this item's data; this is the only
			// attribute-level case that makes Load return false.
			if (datasetVersion == -1)
			{
				FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
				return false; // wrong node
			}
			else if (datasetVersion == 1)
			{
				// Walks the node's attributes as XmlKind values until the iterator yields -1.
				for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1; attribute = node.AttribIteratorXmlKindNext())
				{
					switch (attribute)
					{
						case XmlKind.dataset:
							continue; // known already
						
						case XmlKind.Xml_Attribute_815:
							// A value that fails to read is reported as InvalidValue and the loop
							// continues, so one bad attribute does not abort the load.
							if (node.AttribIteratorValue(out isStartGeometry) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_1120:
							// The position is read as a string and then parsed; failing at either
							// step is reported the same way.
							if (node.AttribIteratorValue(out var deviationPositionInStitchesString) == false || Position<int>.TryParse(deviationPositionInStitchesString, out deviationPositionInStitches) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_1425:
							if (node.AttribIteratorValue(out effectiveCurveLengthInCm) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_1730:
							if (node.AttribIteratorValue(out isMonitoringDistanceExceed) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_2035:
							// The error state is stored as text and parsed back into the enum.
							if (node.AttribIteratorValue(out var errorStateString) == false || Enum.TryParse(errorStateString, out errorState) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_2340:
							if (node.AttribIteratorValue(out var targetPositionInStitchesString) == false || Position<int>.TryParse(targetPositionInStitchesString, out targetPositionInStitches) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							continue;
						case XmlKind.Xml_Attribute_2645:
							// Unlike the others, this value is assigned through the
							// AbsolutePositionInStitches property rather than a field, and only
							// when parsing succeeded.
							if (node.AttribIteratorValue(out var absolutePositionString) == false || Position<int>.TryParse(absolutePositionString, out var absolutePosition) == false) FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
							else AbsolutePositionInStitches = absolutePosition;
							continue;
						default:
							// Unknown attributes are reported as ignored instead of failing the
							// load.
							FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
							continue;
					}
				}

				foreach (var e in node.Elements())
				{
					if (e.Name.LocalName == "pi")
					{
						// A failure in the inherited data aborts the whole load with false.
						if (base.Load(e) == false) return false;
					}
					else
					{
						// Unexpected child elements are reported as ignored and skipped.
						FileReportWriter.AddWarning(node.Name.LocalName, e.Name.LocalName, FileReport.WarningType.ValueIgnored);
					}
				}
			}
			else
			{
				// A version other than 1 is reported as unsupported, yet Load still returns true
				// with no fields changed.
				FileReportWriter.AddError(GetType().Name, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
			}

			return true;
		}
        
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first; for those, the cast below yields null and
            // this level does nothing.
            base.Process(dataTaskRef, processType);

            var property = dataTaskRef.Property as TableItemRefPositionInfoLineBaseProperties?;
            if (property is not null)
            {
                switch (property.Value)
                {
                    case TableItemRefPositionInfoLineBaseProperties.IsStartGeometry:
                        // Undo restores OldValue and any other process type applies NewValue,
                        // assigned through the setter so the parent is marked modified and the
                        // event fires; the task must carry the property's own type, here bool, or
                        // the cast throws.
                        IsStartGeometry = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoLineBaseProperties.DeviationPositionInStitches:
                        DeviationPositionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoLineBaseProperties.EffectiveCurveLengthInCm:
                        EffectiveCurveLengthInCm = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoLineBaseProperties.IsMonitoringDistanceExceed:
                        IsMonitoringDistanceExceed = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoLineBaseProperties.ErrorState:
                        ErrorState = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeLineErrorState>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeLineErrorState>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPositionInfoLineBaseProperties.TargetPositionInStitches:
                        TargetPositionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        break;
                    // AbsolutePositionInStitches is listed in this enum and replayed here even
                    // though its property is not declared in this class.
                    case TableItemRefPositionInfoLineBaseProperties.AbsolutePositionInStitches:
                        AbsolutePositionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        break;
                    default:
                        // An enum value without a case here throws, so each property added to the
                        // enum needs a matching case.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
		#endregion
    }
}
