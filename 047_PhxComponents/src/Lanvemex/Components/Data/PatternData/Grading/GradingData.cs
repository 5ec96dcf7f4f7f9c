/*
 * Holds the grading part of a shape collection: a grading configuration, grading properties, a
 * grading definition, nine table-reference parts and the id of the selected shape size. Each part
 * is exposed twice, once through an explicit IGradingData member and once through a typed internal
 * property. Changing the selected id records an undo task when a transaction is open, may publish
 * a GradingDataChangedMessage, marks the shape collection modified and raises Changed; Process
 * replays undo and redo through that same setter. SetModified and the Update…Used calls are passed
 * straight on to the shape collection. Save writes schema version 3, and Load reads versions 2 and
 * 3, merging version 2's combined old table element into the separate tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.Grading
{
  /// <summary>
  /// grading data
  /// </summary>
  internal class GradingData : IGradingData, IModifyEnqueue
  {
    #region Attributes

    /// <summary>
    /// Backs the Changed event. FireChangedEvent raises it, and in this class that happens only
    /// when the selected shape size id actually changes.
    /// </summary>
    private readonly WeakEvent changedEvent= new WeakEvent();

    /// <summary>
    /// shape collection
    /// </summary>
    private readonly ShapeCollection shapeCollection;

    /// <summary>
    /// grading configuration
    /// </summary>
    private readonly GradingConfiguration gradingConfiguration;

    /// <summary>
    /// grading properties
    /// </summary>
    private readonly GradingPropertiesData gradingProperties;

    /// <summary>
    /// grading definition
    /// </summary>
    private readonly GradingDefinition gradingDefinition;

    /// <summary>
    /// table measurement
    /// </summary>
    private readonly TableRefMeasurement tableMeasurement;

    /// <summary>
    /// table stitch density
    /// </summary>
    private readonly TableRefStitchDensity tableStitchDensity;

    /// <summary>
    /// table gradingpoint
    /// </summary>
    private readonly TableRefGradingPoint tableGradingPoint;

    /// <summary>
    /// table grading point grouping
    /// </summary>
    private readonly TableRefGradingPointGrouping tableGradingPointGrouping;

    /// <summary>
    /// table fabricPiece
    /// </summary>
    private readonly TableRefFabricPiece tableFabricPiece;

    /// <summary>
    /// table control dimensioning
    /// </summary>
    private readonly TableRefControlDimensioning tableControlDimensioning;

    /// <summary>
    /// table knitting range
    /// </summary>
    private readonly TableRefKnittingRange tableKnittingRange;

    /// <summary>
    /// table formula
    /// </summary>
    private readonly TableRefFormula tableFormula;

    /// <summary>
    /// table dimnensioning
    /// </summary>
    private readonly TableRefDimensioning tableDimensioning;

    /// <summary>
    /// Id of the selected shape size
    /// </summary>
    private Guid selectedShapeSizeId;

    #endregion Attributes


    /// <summary>
    /// constructor
    /// </summary>
    public GradingData([NotNull] ShapeCollection shapeCollection)
    {
      // Assigned before any part is created, so a part that reaches back through its owner while
      // it is being built already sees the shape collection.
      this.shapeCollection= shapeCollection;
      // Every part receives this instance as its owner. The order in which the tables are built
      // here differs from the order in which Save writes them.
      gradingConfiguration= new GradingConfiguration(this);
      gradingProperties= new GradingPropertiesData(this);
      gradingDefinition= new GradingDefinition(this);
      tableMeasurement= new TableRefMeasurement(this);
      tableStitchDensity= new TableRefStitchDensity(this);
      tableGradingPoint= new TableRefGradingPoint(this);
      tableGradingPointGrouping= new TableRefGradingPointGrouping(this);
      tableFabricPiece= new TableRefFabricPiece(this);
      tableKnittingRange= new TableRefKnittingRange(this);
      tableControlDimensioning= new TableRefControlDimensioning(this);
      tableFormula= new TableRefFormula(this);
      tableDimensioning= new TableRefDimensioning(this);
    }


    /// <inheritdoc />
    public event EventHandler<EventArgs<GradingDataProperties>> Changed
    {
      // Subscriptions are kept in changedEvent rather than in a field-like event, so add and
      // remove only forward the handler to it.
      add { changedEvent.Add(value);}
      remove { changedEvent.Remove(value);}
    }

    #region IGradingData Members

    /// <inheritdoc />
    IGradingConfiguration IGradingData.GradingConfiguration => gradingConfiguration;

    /// <summary>
    /// grading configuration
    /// </summary>
    [NotNull]
    internal GradingConfiguration GradingConfiguration => gradingConfiguration;

    /// <inheritdoc />
    IGradingPropertiesData IGradingData.GradingProperties => gradingProperties;

    /// <summary>
    /// grading properties
    /// </summary>
    [NotNull]
    internal GradingPropertiesData GradingProperties => gradingProperties;

    /// <inheritdoc />
    IGradingDefinition IGradingData.GradingDefinition => gradingDefinition;

    /// <summary>
    /// grading definition
    /// </summary>
    [NotNull]
    internal GradingDefinition GradingDefinition => gradingDefinition;

    #endregion IGradingData Members


    #region IModifyEnqueue Members

    /// <inheritdoc />
    public void SetModified()
    {
      // Modification tracking belongs to the shape collection, and grading data keeps no modified
      // flag of its own.
      shapeCollection.SetModified();
    }

    #endregion IModifyEnqueue Members


    #region IModuleUsing Members

    /// <inheritdoc />
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
      // Usage updates for modules, color and module arrangements, pattern and yarn elements and
      // tables are all forwarded unchanged, with the same source, so the shape collection handles
      // them.
      shapeCollection.UpdateModuleUsed(oldValue, newValue, source);
    }

    #endregion IModuleUsing Members


    #region IUsedColorArrangement Members

    /// <inheritdoc />
    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      shapeCollection.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    #endregion IUsedColorArrangement Members


    #region IUsedModuleArrangement Members

    /// <inheritdoc />
    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      shapeCollection.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    #endregion IUsedModuleArrangement Members


    #region IUsedPatternElement Members

    /// <inheritdoc />
    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      shapeCollection.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    #endregion IUsedPatternElement Members


    #region IUsedYarnElement Members

    /// <inheritdoc />
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
      shapeCollection.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    #endregion IUsedYarnElement Members


    #region IUsedTable Members

    /// <inheritdoc />
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
      shapeCollection.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    #endregion IUsedTable Members


    #region IGradingData Members

    /// <inheritdoc />
    ITableRefMeasurement IGradingData.TableMeasurement => tableMeasurement;

    /// <summary>
    /// measurement table
    /// </summary>
    [NotNull]
    internal TableRefMeasurement TableMeasurement => tableMeasurement;

    /// <inheritdoc />
    ITableRefStitchDensity IGradingData.TableStitchDensity => tableStitchDensity;

    /// <summary>
    /// stitch density table
    /// </summary>
    [NotNull]
    internal TableRefStitchDensity TableStitchDensity => tableStitchDensity;

    /// <inheritdoc />
    ITableRefGradingPoint IGradingData.TableGradingPoint => tableGradingPoint;

    /// <summary>
    /// grading points table
    /// </summary>
    [NotNull]
    internal TableRefGradingPoint TableGradingPoint => tableGradingPoint;

    /// <inheritdoc />
    ITableRefGradingPointGrouping IGradingData.TableGradingPointGrouping => tableGradingPointGrouping;

    /// <summary>
    /// grading point grouping table
    /// </summary>
    [NotNull]
    internal TableRefGradingPointGrouping TableGradingPointGrouping  => tableGradingPointGrouping;

    /// <inheritdoc />
    ITableRefFabricPiece IGradingData.TableFabricPiece => tableFabricPiece;

    /// <summary>
    /// fabric piece table
    /// </summary>
    [NotNull]
    internal TableRefFabricPiece TableFabricPiece => tableFabricPiece;

    /// <inheritdoc />
    ITableRefControlDimensioning IGradingData.TableControlDimensioning => tableControlDimensioning;

    /// <summary>
    /// control dimensioning table
    /// </summary>
    [NotNull]
    internal TableRefControlDimensioning TableControlDimensioning => tableControlDimensioning;

    /// <inheritdoc />
    ITableRefKnittingRange IGradingData.TableKnittingRange => tableKnittingRange;

    /// <summary>
    /// knitting range table
    /// </summary>
    [NotNull]
    internal TableRefKnittingRange TableKnittingRange => tableKnittingRange;

    /// <inheritdoc />
    ITableRefFormula IGradingData.TableFormula => tableFormula;

    /// <summary>
    /// formula table
    /// </summary>
    [NotNull]
    internal TableRefFormula TableFormula => tableFormula;

    /// <inheritdoc />
    ITableRefDimensioning IGradingData.TableDimensioning => tableDimensioning;

    /// <summary>
    /// dimensioning table
    /// </summary>
    [NotNull]
    internal TableRefDimensioning TableDimensioning => tableDimensioning;

    /// <inheritdoc />
    public Guid SelectedShapeSizeId
    {
      // Guid.Empty means no id was set or loaded, and Save then omits the attribute.
      get => selectedShapeSizeId;
      set
      {
        // Setting the same id again does nothing: no undo task, no message, no modified mark and
        // no Changed event.
        if(selectedShapeSizeId != value)
        {
          // Recorded before the field is overwritten, so the task captures the previous id as its
          // old value, which Process restores on undo.
          AddTransactionTask(selectedShapeSizeId, value, GradingDataProperties.SelectedShapeSizeId);
          selectedShapeSizeId= value;

          // The message goes out only when the application configuration allows data change
          // events. The Changed event below is raised either way.
          if(ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
          {
            // notify change to others
            EventAggregator.Publish(new GradingDataChangedMessage(this, GradingDataChangedMessage.ChangeKind.SelectedShapeSizeChanged, value));
          }

          // support for modification tracking
          shapeCollection?.SetModified();
          // Raised last, after the field, the message and the modified mark, so handlers that read
          // SelectedShapeSizeId see the new id.
          FireChangedEvent(GradingDataProperties.SelectedShapeSizeId);
        }
      }
    }

    /// <inheritdoc />
    public IShapeSizeData SelectedShapeSize
    {
      // Resolved on each read by asking the shape collection for the size with the stored id.
      get => shapeCollection.GetShapeSize(selectedShapeSizeId);
      // Goes through the id setter, so assigning a size object records undo, notifies and raises
      // Changed just as assigning the id does.
      set => SelectedShapeSizeId= value.Id;
    }

    /// <inheritdoc />
    IShapeCollection IGradingData.ShapeCollection => shapeCollection;

    /// <summary>
    /// shape collection of pattern data with this grading data
    /// </summary>
    [NotNull]
    internal ShapeCollection ShapeCollection => shapeCollection;

    /// <inheritdoc />
    IPatternProjectData IGradingData.PatternProject => shapeCollection.PatternProject;

    /// <summary>
    /// pattern project
    /// </summary>
    [NotNull]
    internal PatternProjectData PatternProject => shapeCollection.PatternProject;


    #endregion IGradingData Members


    #region Methods


    /// <inheritdoc />
    public void CopyTo(IGradingData targetGradingData)
    {
      // Assigned through the target's SelectedShapeSizeId property, so whatever that setter does
      // also happens on the copy; for a GradingData target that means an undo task, a message and
      // Changed when the id differs.
      targetGradingData.SelectedShapeSizeId= selectedShapeSizeId;
      // Each part copies into the matching part of the target, reached through the IGradingData
      // members. The target keeps its own part instances, and only their contents are filled.
      GradingConfiguration.CopyTo(targetGradingData.GradingConfiguration);
      GradingDefinition.CopyTo(targetGradingData.GradingDefinition);
      GradingProperties.CopyTo(targetGradingData.GradingProperties);
      tableKnittingRange.CopyTo(targetGradingData.TableKnittingRange);
      tableMeasurement.CopyTo(targetGradingData.TableMeasurement);
      tableStitchDensity.CopyTo(targetGradingData.TableStitchDensity);
      tableGradingPoint.CopyTo(targetGradingData.TableGradingPoint);
      tableGradingPointGrouping.CopyTo(targetGradingData.TableGradingPointGrouping);
      tableFabricPiece.CopyTo(targetGradingData.TableFabricPiece);
      tableControlDimensioning.CopyTo(targetGradingData.TableControlDimensioning);
      tableFormula.CopyTo(targetGradingData.TableFormula);
      tableDimensioning.CopyTo(targetGradingData.TableDimensioning);
    }
   

    /// <summary>
    ///   fire changed event
    /// </summary>
    /// <param name="property"></param>
    private void FireChangedEvent(GradingDataProperties property)
    {
      // Wraps the property enum value so handlers can tell which member changed.
      // SelectedShapeSizeId is the only value passed in this class.
      changedEvent.FireEvent(this, new EventArgs<GradingDataProperties>(property));
    }

    #endregion Methods 
   

    #region IDataContractRef Members

    /// <inheritdoc />
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      // Tasks whose Property is not a GradingDataProperties value are ignored without any error.
      if(dataTaskRef.Property is GradingDataProperties property)
      {
        switch(property)
        {
          case GradingDataProperties.SelectedShapeSizeId:
          {
            // Undo restores OldValue, and any other process type applies NewValue. For example, a
            // task from id A to id B sets A on undo and B on redo. The value goes through the
            // setter, so it marks the collection modified, raises Changed, and adds a new task if
            // a transaction is open at that time.
            SelectedShapeSizeId= (processType == ProcessType.Undo) ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
            break;
          }
          default:
            // Only SelectedShapeSizeId is recorded by this class, so any other member of the enum
            // that reaches here is rejected.
            throw new ArgumentOutOfRangeException();
        }
      }
    }


    /// <summary>
    /// add a new data task element to open transaction if any, nothing is done otherwise
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    /// <param name="property"></param>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      // The property is stored as Enum so that Process can later match it against
      // GradingDataProperties.
      TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #endregion IDataContractRef Members 


    #region XmlContract Members

    /// <inheritdoc />
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // The schema maps this dataset to a format version. A value of -1 means grading data is not
      // stored at all, 3 is the only format written, and any other value throws.
      switch(schema[StorageDataIdentifier.dataset051])
      {
        case -1:
        {
          return null;
        }
        case 3:
        {
          // An empty id is left out. On load, a missing attribute leaves the field at its current
          // value.
          if(selectedShapeSizeId != Guid.Empty)
          {
            targetNode.SetAttributeValue("s0", selectedShapeSizeId);
          }
          // Each part saves into a new child element with a fixed name. The grading point grouping
          // table is written last as t8, even though it comes fourth among the fields.
          targetNode.Add(gradingConfiguration.Save(schema, new YElement("n1")));
          targetNode.Add(gradingProperties.Save(schema, new YElement("n2")));
          targetNode.Add(gradingDefinition.Save(schema, new YElement("n3")));
          targetNode.Add(tableMeasurement.Save(schema, new YElement("t0")));
          targetNode.Add(tableStitchDensity.Save(schema, new YElement("t1"))); 
          targetNode.Add(tableGradingPoint.Save(schema, new YElement("t2"))); 
          targetNode.Add(tableFabricPiece.Save(schema, new YElement("t3"))); 
          targetNode.Add(tableControlDimensioning.Save(schema, new YElement("t4")));
          targetNode.Add(tableKnittingRange.Save(schema, new YElement("t5")));
          targetNode.Add(tableFormula.Save(schema, new YElement("t6"))); 
          targetNode.Add(tableDimensioning.Save(schema, new YElement("t7"))); 
          targetNode.Add(tableGradingPointGrouping.Save(schema, new YElement("t8")));

          // The version stamp is added only when something was written. For example, an empty id
          // with no child output leaves the node bare.
          if(targetNode.HasElements || targetNode.HasAttributes)
          {
            targetNode.SetAttributeValue("v", 3);
          }
          break;
        }
        default:
        {
          throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset051]}");
        }
      }
      // A node without attributes got neither the id nor the version stamp, so null is returned.
      // Whenever anything was written, "v" is present and the node is returned.
      return targetNode.HasAttributes ? targetNode : null;
    }


    /// <inheritdoc />
    [SuppressMessage("ReSharper", "SimplifyStringInterpolation")]
    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeEnumCasesNoDefault")]
    public bool Load(YElement node)
    {
      // The version attribute selects the reader. A value of -1 is reported as a wrong node and
      // stops the load with false.
      switch(node.VersionAttribute())
      {
        case -1:
        {
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;
        }
        case 2:
        {
          // Version 2 attributes are matched by name. "s0" and "C" both carry the selected shape
          // size id, and every other attribute is passed over without a warning.
          for(var attrExists= node.AttribIteratorFirst();attrExists; attrExists= node.AttribIteratorNext())
          { 
            switch(node.AttribIteratorName)
            {
              case "s0":
              case "C":
              {
                // Parsed straight into the field, bypassing the setter, so loading records no undo
                // task, raises no Changed event and does not mark the collection modified.
                // Guid.TryParse sets its output to Guid.Empty on failure, so an unparsable value
                // clears the selection while the error is reported and loading goes on.
                if(!node.AttribIteratorValue(out string value) || !Guid.TryParse(value, out selectedShapeSizeId))
                {
                  FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                }

                break;
              }
            }
          }
          XmlKind elementId;
          // Children are dispatched by XmlKind. A part whose Load fails ends the whole load with
          // false, and parts read before it stay filled in.
          for(elementId= node.ElementIteratorXmlKindFirst(out var childNode);elementId != XmlKind.Unknown; elementId= node.ElementIteratorXmlKindNext(childNode))
          {
            switch(elementId)
            {
              case XmlKind.K004:
              {
                if(!gradingConfiguration.Load(childNode))
                {
                  return false;
                }
                break;
              }
              case XmlKind.K005:
              {
                if(!gradingProperties.Load(childNode))
                {
                  return false;
                }

                // Applies only when the project was loaded from schema "3.0" and the properties
                // say hand knitting. Each stitch density entry with a value gets
                // RowsAfterKnitForChecking doubled, so 12 becomes 24, while null entries stay
                // null. Only entries already in the stitch density table when this element is read
                // are changed.
                if(PatternProject.MetaData.LoadedSchemaVersion == "3.0" && gradingProperties.IsHandKnittingMethod)
                {
                  foreach(var ti in TableStitchDensity)
                  {
                    if(ti.RowsAfterKnitForChecking != null)
                    {
                      ti.RowsAfterKnitForChecking *= 2;
                    }
                  }
                }
                break;
              }
              case XmlKind.K006:
              {
                if(!gradingDefinition.Load(childNode))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2449262):
              {
                // This older element holds several table kinds together. It is loaded into a
                // temporary emulator, and then each kind's entries are merged into the matching
                // table with AddOrCopyTo; measurement rows come from TableKind.Measurement2.
                OldTableDataEmulator oldTableData= new OldTableDataEmulator();
                if(!oldTableData.Load(childNode))
                {
                  return false;
                }

                oldTableData.TableOfRef<ITableRefMeasurement>(TableKind.Measurement2).ForEach(a => tableMeasurement.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefStitchDensity>(TableKind.StitchDensity).ForEach(a => tableStitchDensity.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefGradingPoint>(TableKind.GradingPoint).ForEach(a => tableGradingPoint.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefGradingPointGrouping>(TableKind.GradingPointGrouping).ForEach(a => tableGradingPointGrouping.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefFabricPiece>(TableKind.FabricPiece).ForEach(a => tableFabricPiece.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefControlDimensioning>(TableKind.ControlDimensioning).ForEach(a => tableControlDimensioning.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefKnittingRange>(TableKind.KnittingRangeType).ForEach(a => tableKnittingRange.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefFormula>(TableKind.Formula).ForEach(a => tableFormula.AddOrCopyTo(a));
                oldTableData.TableOfRef<ITableRefDimensioning>(TableKind.Dimensioning).ForEach(a => tableDimensioning.AddOrCopyTo(a));

                break;
              }
              default:
              {
                // Unknown children are logged as ignored values, and loading continues.
                FileReportWriter.AddWarning(node.Name.LocalName, elementId, FileReport.WarningType.ValueIgnored);
                break;
              }
            }
          }

          break;
        }
        case 3:
        {
          // Version 3 attributes are matched by XmlKind instead of by name.
          for(var attrId= node.AttribIteratorXmlKindFirst();attrId != XmlKind.Unknown; attrId= node.AttribIteratorXmlKindNext())
          {
            switch(attrId)
            {
              // XmlKind.V is passed over without a warning, unlike other unrecognised attributes.
              case XmlKind.V:
              { 
                break;
              }
              case XmlKind.K032:
              {
                // Same parse as in version 2, with the same effect: the setter is bypassed, and a
                // bad value leaves Guid.Empty and an error entry.
                if(!node.AttribIteratorValue(out string value) || !Guid.TryParse(value, out selectedShapeSizeId))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attrId, FileReport.ErrorType.InvalidValue);
                }

                break;
              }
              default:
              {
                FileReportWriter.AddWarning(node.Name.LocalName, attrId, FileReport.WarningType.ValueIgnored);
                break;
              }
            }
          }

          // Each recognised child kind goes to exactly one part. As in version 2, the first part
          // that fails to load stops the load with false.
          for(var elementId= node.ElementIteratorXmlKindFirst(out var childElement);elementId != XmlKind.Unknown; elementId= node.ElementIteratorXmlKindNext(childElement))
          {
            switch(elementId)
            {
              case XmlKind.K004:
              {
                if(!gradingConfiguration.Load(childElement))
                {
                  return false;
                }
                break;
              }
              case XmlKind.K005:
              {
                if(!gradingProperties.Load(childElement))
                {
                  return false;
                }
                break;
              }
              case XmlKind.K006:
              {
                if(!gradingDefinition.Load(childElement))
                {
                  return false;
                }

                break;
              }
              // In this format each table has its own element kind, instead of the combined old
              // table element used by version 2.
              case ((XmlKind)2582468):
              {
                if(!tableMeasurement.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2582617):
              {
                if(!tableStitchDensity.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2582766):
              {
                if(!tableGradingPoint.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2582915):
              {
                if(!tableFabricPiece.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2583064):
              {
                if(!tableControlDimensioning.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2583213):
              {
                if(!tableKnittingRange.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2583362):
              {
                if(!tableFormula.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2583511):
              {
                if(!tableDimensioning.Load(childElement))
                {
                  return false;
                }

                break;
              }
              case ((XmlKind)2583660):
              {
                if(!tableGradingPointGrouping.Load(childElement))
                {
                  return false;
                }

                break;
              }
              default:
              {
                // Unlike the version 2 branch, the warning names the child element by its local
                // name rather than by its kind.
                FileReportWriter.AddWarning(node.Name.LocalName, childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                break;
              }
            }
          }

          break;
        }
        default:
        {
          // An unsupported version is only reported as an error: no attributes or children are
          // read, and control reaches the final return true.
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
          break;
        }
      }
      // True means no part failed to load. Errors and warnings reported for single attributes or
      // children do not change the result.
      return true;
    }

    #endregion XmlContract Members  
  }
}
