/*
 * Writes one pattern's data into a storage node for schema 12, the only layout handled here. Plain
 * fields become short-named attributes, each written only when it differs from its empty or zero
 * default, and nested objects add their own child elements through their Save methods. The design,
 * technic, yarn-carrier and expanded states are not put in the node; they are saved to the
 * project's working directory instead. A schema number of -1 returns null, and any other unknown
 * number throws.
 */
using System;
using System.Data;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Pattern
{
  internal partial class SinglePatternData : ISinglePatternData, IDataContractRef, IDataContract, IUsedInformationPresenter, IFormDataTablePresenter, IModifyEnqueue, ICleanup, IEventAggregatorConsumer<TableItemModifyMessage>
  {
    //----------------------------------------------------------------------------
    #region public methods

    /// <summary>
    /// Save data.
    /// </summary>
    /// <param name="schema">The schema.</param>
    /// <param name="targetNode">The target node.</param>
    /// <returns></returns>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      // The schema maps each dataset identifier to a layout number; -1 means this dataset is not
      // stored under that schema.
      int schemaNumber = schema[StorageDataIdentifier.dataset257];
      if (schemaNumber == -1)
      {
        return null;
      }

      switch (schemaNumber)
      {
        case 12:

          // Zero keys are omitted, so an absent s0 attribute stands for a key of 0. The same rule
          // applies to the other numeric and Guid attributes below.
          if (key.Key != 0)
          {
            targetNode.SetAttributeValue("s0", (int)key.Key);
          }

          if (!string.IsNullOrEmpty(name))
          {
            targetNode.SetAttributeValue("s1", name);
          }

          if (!string.IsNullOrEmpty(description))
          {
            targetNode.SetAttributeValue("s2", description);
          }

          if (runtime != null)
          {
            // Only a runtime that has a value is written, stored as text formatted with "c".
            targetNode.SetAttributeValue("s3", runtime.Value.ToString("c"));
          }

          if (true /* knittingTechnology != KnittingTechnology.Undefined: other version, no such member here */)
          {
            // The condition is the constant true, so s4 is written for every save, including
            // default values.
            targetNode.SetAttributeValue("s4", knittingTechnology);
          }

          if (countOfPiecesToKnit != 0)
          {
            targetNode.SetAttributeValue("s5", countOfPiecesToKnit);
          }

          if (sortIndexInOrder != 0)
          {
            targetNode.SetAttributeValue("s6", (int)sortIndexInOrder);
          }

          // Boolean flags are only written when true, so a missing attribute means false.
          if (isMasterSetup)
          {
            targetNode.SetAttributeValue("s7", isMasterSetup);
          }

          if (!string.IsNullOrEmpty(technicalProcessingWorkflowCurrentPUName))
          {
            targetNode.SetAttributeValue("s8", technicalProcessingWorkflowCurrentPUName);
          }

          if (!pickingUpElementKeyOrId.IsEmpty)
          {
            targetNode.SetAttributeValue("s9", pickingUpElementKeyOrId);
          }

          if (isCurrent)
          {
            targetNode.SetAttributeValue("t0", isCurrent);
          }
          if (IsDesignStateExisting)
          {
            targetNode.SetAttributeValue("t1", IsDesignStateExisting);
          }
          if (IsTechnicStateExisting)
          {
            targetNode.SetAttributeValue("t2", IsTechnicStateExisting);
          }
          if (IsYcStateExisting)
          {
            targetNode.SetAttributeValue("t3", IsYcStateExisting);
          }

          if (expandedStateId != Guid.Empty)
          {
            targetNode.SetAttributeValue("t4", expandedStateId);
          }

          if (technicStateId != Guid.Empty)
          {
            targetNode.SetAttributeValue("t5", technicStateId);
          }
          
          if (groupKey.Key != 0)
          {
            targetNode.SetAttributeValue("t6", (int)groupKey.Key);
          }

          if (sortIndexInGroup != 0)
          {
            targetNode.SetAttributeValue("t7", sortIndexInGroup);
          }

          if (stitchDensityKey.Key != 0)
          {
            targetNode.SetAttributeValue("t8", (int)stitchDensityKey.Key);
          }

          if (!string.IsNullOrEmpty(sintralName))
          {
            targetNode.SetAttributeValue("t9", sintralName);
          }

          // config data
          if (configurationData.IsAnyValueChanged)
          {
            // Configuration is only nested when some value differs from its default; otherwise no
            // n0 element exists.
            targetNode.Add(configurationData.Save(schema, new YElement("n0")));
          }

          // tables
          targetNode.Add(tableFormBorderColor.Save(schema, new YElement("n1")));

          if (technicalProcessingWorkflow != null)
          {
            // The workflow object is wrapped inside an n3 container rather than added directly to
            // the node.
            YElement dataset = new YElement("n3");
            dataset.Add(new YElement(technicalProcessingWorkflow));
            targetNode.Add(dataset);
          }

          foreach (PendingFormData form in pendingForms)
          {
            // Each pending form gets its own n4 element, so the node can hold several siblings
            // with that name, kept in list order.
            targetNode.Add(form.Save(schema, new YElement("n4")));
          }

          targetNode.Add(startData.Save(schema, new YElement("n5")));

          // design state and technic state thumbnails
          targetNode.Add(designStateThumbnail.Save(schema, new YElement("n6")));
          targetNode.Add(technicStateThumbnail.Save(schema, new YElement("n7")));

          targetNode.Add(knitProgram.Save(schema, new YElement("n9")));
          targetNode.Add(state3d.Save(schema, new YElement("m0")));

          if(ColorsAndSettingsForExpandedState!=null)
            targetNode.Add(ColorsAndSettingsForExpandedState.Save(schema, new YElement("m1")));
          if (ColorsAndSettingsForTechnicState != null)
            targetNode.Add(ColorsAndSettingsForTechnicState.Save(schema, new YElement("m2")));

          // These states go to files under the project working directory rather than into the
          // node; a null state is skipped by the null-conditional call.
          designState?.SaveTemporary(schema, Order.PatternCollection.PatternProject.WorkingDirectory);
          technicState?.SaveTemporary(schema, Order.PatternCollection.PatternProject.WorkingDirectory);
          ycStateData?.SaveTemporary(schema, Order.PatternCollection.PatternProject.WorkingDirectory);

          // The expanded state is only written when the PatternExpand right is granted and the
          // state exists.
          if (AccessSecurity.IsRightGranted(SecurityRights.PatternExpand) && ExpandedState!=null)
            ExpandedState.SaveTemporary(schema, Order.PatternCollection.PatternProject.WorkingDirectory);
          targetNode.Add(yarnConsumption.Save(schema, new YElement("m3")));

          targetNode.Add(tableColorCombination.Save(schema, new YElement("m4")));
          targetNode.Add(tableFormMarks.Save(schema, new YElement("m5")));
          targetNode.Add(tableFormPiece.Save(schema, new YElement("m6")));

          foreach (var dataset in kwStartTypes)
          {
            // As with the forms, each start type yields one m7 element and each start tube one m8
            // element.
            targetNode.Add(dataset.Save(schema, new YElement("m7")));
          }

          foreach (var dataset in kwStartTubes)
          {
            targetNode.Add(dataset.Save(schema, new YElement("m8")));
          }

          if (targetNode.HasAttributes || targetNode.HasElements)
          {
            // The version stamp is only added when something was written. A node with only child
            // elements gets "v" here, so it still counts as having attributes at the final check.
            targetNode.SetAttributeValue("v", schemaNumber);
          }
      
          break;
        default:
          // The exception message combines the runtime type name and the unsupported schema
          // number.
          throw new VersionNotFoundException(GetType().FullName + ": " + schemaNumber);
      }

      // The result is null when nothing was written at all. Any written field or child element
      // causes the "v" attribute to be set, so the node is returned.
      return targetNode.HasAttributes ? targetNode : null;
    }
    #endregion
  }
}
