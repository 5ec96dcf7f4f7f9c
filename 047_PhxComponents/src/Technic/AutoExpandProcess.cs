/*
 * Runs the expand partition's process units over one pattern and stores their evidence messages on
 * the pattern's expanded state. Update replaces the units with fresh instances on each call after
 * the first. It runs them in list order on a worker task, under the order's write lock for
 * expanded states. It then stores the messages and publishes status.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Phx.Components.Technic
{
  public class AutoExpandProcess : AutoProcessBase, IAutoExpandProcess, INotifyPropertyChanged
  {
    /// <summary>
    /// Stays true until the first Update finishes its run, so the units as configured run once
    /// before being reinstanced.
    /// </summary>
    private bool isFirstRun = true;

    #region Properties
    public bool DoUIUpdates { get; set; } = true;

    public bool PublishProcessingMessages { get; set; } = true;
    #endregion


    public AutoExpandProcess(TechnicalProcessing techProcess) : base(techProcess)
    {
      Partion = WorkflowPartition.Expand;
    }

    public new ReadOnlyCollection<IProcessUnitItemWrapper> ProcessUnits
    {
      get
      {
        // A copied snapshot: units added or removed later do not appear in a collection already
        // returned.
        return new ReadOnlyCollection<IProcessUnitItemWrapper>(base.ProcessUnits.Cast<IProcessUnitItemWrapper>().ToList());
      }
    }


    public async Task Update(ISinglePatternData singlePattern)
    {
      if (!isFirstRun)
      {
        ReinstanceProcessUnits();
      }

      // Started needs both flags, while Completed below needs only PublishProcessingMessages.
      if (DoUIUpdates && PublishProcessingMessages)
      {
        EventAggregator.MultiPublish(new TechnicalProcessingStatusMessage(TechnicalProcessing, TechnicalProcessingStatusMessage.Status.Started));
      }

      List<EvidenceMessage> messages = new List<EvidenceMessage>();
      await Task.Factory.StartNew(() =>
      {
        // Held across the whole chain so readers of expanded states wait for the full run; finally
        // releases it even when a unit throws.
        singlePattern.Order.LockForExpandedStates.EnterWriteLock();
        try
        {
          foreach (ProcessUnitItemWrapperWrapper unit in base.ProcessUnits)
          {
            TechnicalProcessing.CurrentProcessUnit = unit;
            unit.StartAndWait();
            messages.AddRange(unit.EvidenceMessages.ToArray());
          }
        }
        finally
        {
          singlePattern.Order.LockForExpandedStates.ExitWriteLock();
        }
      });

      isFirstRun = false;

      if (singlePattern.ExpandedState != null)
      {
        singlePattern.ExpandedState.EvidenceMessages = messages.Select(msg => msg.Data).ToArray();
      }

      if (DoUIUpdates)
      {
        if (singlePattern.ExpandedState != null)
        {
          singlePattern.ExpandedState.UpdateTransactionClient();
        }
      }

      if (PublishProcessingMessages)
      {
        EventAggregator.MultiPublish(new TechnicalProcessingStatusMessage(TechnicalProcessing, TechnicalProcessingStatusMessage.Status.Completed, false));
      }
    }
  }
}
