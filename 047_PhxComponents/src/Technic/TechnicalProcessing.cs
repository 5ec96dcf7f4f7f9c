using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
  /// <summary>
  /// Runs a workflow on one single pattern: first the expand units, which build the expanded state
  /// from the design state, then the technic units, which build the technic state from the expanded
  /// state. The run goes on a worker task; its start, stops and end are published as
  /// <see cref="TechnicalProcessingStatusMessage"/>. A unit marked as pause before rule stops the run
  /// before it (ContinueWorkflow goes on from there); in the assistant mode the run stops after each
  /// unit. A technic unit with an error message ends the run as failed; expand errors are left to
  /// the technic units, which read them from the expanded state.
  /// </summary>
  public class TechnicalProcessing : ITechnicalProcessing
  {
    private readonly object runLock = new object();
    private Workflow workflow;
    private IProcessUnitItemWrapper currentProcessUnit;
    private IExpandedStateData partialExpandedState;
    private ProcessingWorkingMode workingMode;
    private InstanceIdentification instanceId;
    private IPatternProjectData patternData;
    private ISinglePatternData singlePattern;
    private bool isRunning;
    private bool stopRequested;
    private bool cancelRequested;
    private int nextUnit;
    private bool hasRunBefore;
    private readonly List<EvidenceMessage> expandMessages = new List<EvidenceMessage>();
    private readonly List<EvidenceMessage> technicMessages = new List<EvidenceMessage>();

    public event EventHandler<EventArgs<IProcessUnitItemWrapper>> ProcessUnitChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    public TechnicalProcessing()
    {
      AutoExpandProcessNode = new AutoExpandProcess(this);
      AutoTechnicProcessNode = new AutoTechnicProcess(this);
      workflow = new Workflow(this);
    }

    internal AutoExpandProcess AutoExpandProcessNode { get; }

    internal AutoTechnicProcess AutoTechnicProcessNode { get; }

    public IAutoExpandProcess AutoExpandProcess => AutoExpandProcessNode;

    public IAutoTechnicProcess AutoTechnicProcess => AutoTechnicProcessNode;

    public IPatternProjectData PatternData
    {
      get => patternData;
      set { patternData = value; OnPropertyChanged(nameof(PatternData)); }
    }

    public ISinglePatternData SinglePattern
    {
      get => singlePattern;
      set { singlePattern = value; OnPropertyChanged(nameof(SinglePattern)); }
    }

    public ProcessingWorkingMode WorkingMode
    {
      get => workingMode;
      set { workingMode = value; OnPropertyChanged(nameof(WorkingMode)); }
    }

    public InstanceIdentification InstanceId
    {
      get => instanceId;
      set { instanceId = value; OnPropertyChanged(nameof(InstanceId)); }
    }

    public IProcessUnitItemWrapper CurrentProcessUnit
    {
      get => currentProcessUnit;
      set
      {
        currentProcessUnit = value;
        OnPropertyChanged(nameof(CurrentProcessUnit));
        if (value != null)
        {
          ProcessUnitChanged?.Invoke(this, new EventArgs<IProcessUnitItemWrapper>(value));
        }
      }
    }

    /// <summary>
    /// The names of the workflow files in the workflow directory.
    /// </summary>
    public IEnumerable<string> DefaultWorkflows
    {
      get
      {
        string directory = ApplicationSettings.Directories.TechnicalWorkflowDirectory;
        if (!Directory.Exists(directory))
          return Enumerable.Empty<string>();
        return Directory.GetFiles(directory, "*.xml").Select(Workflow.GetNameOfWorkflowFile).Where(name => !string.IsNullOrEmpty(name)).ToList();
      }
    }

    public string WorkflowName
    {
      get => workflow.Name;
      set { workflow.Name = value; OnPropertyChanged(nameof(WorkflowName)); }
    }

    /// <summary>
    /// The partial state given for a preview, else the expanded state of the pattern.
    /// </summary>
    public IExpandedStateData ExpandedState => partialExpandedState ?? SinglePattern?.ExpandedState;

    public ITechnicStateData TechnicState => SinglePattern?.TechnicState;

    public void SetPartialExpandedState(IExpandedStateData workingState)
    {
      partialExpandedState = workingState;
    }

    #region Workflow methods

    public bool LoadWorkflow(string filename)
    {
      ClearUnits();
      workflow = new Workflow(this);
      bool loaded = workflow.Load(filename);
      OnPropertyChanged(nameof(WorkflowName));
      return loaded;
    }

    public bool LoadWorkflow(XElement xmlWorkflow)
    {
      ClearUnits();
      workflow = new Workflow(this);
      bool loaded = workflow.Load(xmlWorkflow, true);
      OnPropertyChanged(nameof(WorkflowName));
      return loaded;
    }

    public bool SaveWorkflow(string filename) => workflow.Save(filename);

    /// <summary>
    /// Runs the workflow from its first unit; a run already going on is left alone.
    /// </summary>
    public void StartWorkflow()
    {
      lock (runLock)
      {
        if (isRunning)
          return;
        isRunning = true;
      }

      // Units gather their messages over their runs, so a new run starts with new instances.
      if (hasRunBefore)
      {
        AutoExpandProcessNode.ReinstanceProcessUnits();
        AutoTechnicProcessNode.ReinstanceProcessUnits();
      }

      hasRunBefore = true;
      nextUnit = 0;
      expandMessages.Clear();
      technicMessages.Clear();
      foreach (ProcessUnitItemWrapperWrapper unit in AllUnits)
      {
        unit.Reset();
      }

      RunOnWorker(resumeAtPause: false);
    }

    /// <summary>
    /// Stops the run after the current unit.
    /// </summary>
    public void StopWorkflow()
    {
      stopRequested = true;
    }

    /// <summary>
    /// Goes on with the unit the run stopped before.
    /// </summary>
    public void ContinueWorkflow()
    {
      lock (runLock)
      {
        if (isRunning || nextUnit >= AllUnits.Count)
          return;
        isRunning = true;
      }

      RunOnWorker(resumeAtPause: true);
    }

    /// <summary>
    /// Ends the run after the current unit, as failed.
    /// </summary>
    public void CancelWorkflow()
    {
      cancelRequested = true;
      (CurrentProcessUnit as ProcessUnitItemWrapperWrapper)?.Cancel();
      lock (runLock)
      {
        // A stopped run has no worker left to end it.
        if (!isRunning && nextUnit > 0 && nextUnit < AllUnits.Count)
        {
          nextUnit = AllUnits.Count;
          Publish(TechnicalProcessingStatusMessage.Status.Completed, true);
        }
      }
    }

    /// <summary>
    /// A unit cannot be aborted inside its work: the run is canceled and ends when the unit returns.
    /// </summary>
    public void KillCurrentTechnicRulethread()
    {
      CancelWorkflow();
    }

    public void RemoveProcessUnit(IProcessUnitItemWrapper itemWrapper)
    {
      if (itemWrapper is ProcessUnitItemWrapperWrapper unit)
      {
        if (!AutoExpandProcessNode.RemoveUnit(unit))
        {
          AutoTechnicProcessNode.RemoveUnit(unit);
        }
      }
    }

    public void InsertProcessUnit(WorkflowPartition partition, int index, IProcessUnitItemWrapper itemWrapper)
    {
      if (itemWrapper is ProcessUnitItemWrapperWrapper unit)
      {
        AutoProcessBase node = NodeOf(partition);
        if (node != null)
        {
          node.InsertProcessUnit(Math.Min(Math.Max(index, 0), UnitsOf(node).Count()), unit);
        }
      }
    }

    /// <summary>
    /// Moves the source unit to the place of the target unit, within one partition or into the
    /// target's partition.
    /// </summary>
    public void MoveProcessUnit(IProcessUnitItemWrapper sourceItemWrapper, IProcessUnitItemWrapper targetItemWrapper)
    {
      if (sourceItemWrapper is not ProcessUnitItemWrapperWrapper source || targetItemWrapper is not ProcessUnitItemWrapperWrapper target || source == target)
        return;

      AutoProcessBase targetNode = NodeOf(target.Partition);
      if (targetNode == null)
        return;

      int targetIndex = UnitsOf(targetNode).ToList().IndexOf(target);
      if (source.Partition == target.Partition)
      {
        targetNode.Move(source, targetIndex);
      }
      else
      {
        RemoveProcessUnit(source);
        targetNode.AddUnit(source);
        targetNode.Move(source, targetIndex);
      }
    }

    /// <summary>
    /// One line per unit that ran, with its run time, and the total.
    /// </summary>
    public string GetRuntimeReport()
    {
      StringBuilder report = new StringBuilder();
      TimeSpan total = TimeSpan.Zero;
      foreach (ProcessUnitItemWrapperWrapper unit in AllUnits.Where(u => u.RunTime.HasValue))
      {
        total += unit.RunTime.Value;
        report.AppendLine($"{unit.ProcessUnit.UnitAbbreviation} {unit.UnitName}: {unit.RunTime.Value.TotalMilliseconds:F0} ms");
      }

      report.Append($"{WorkflowName}: {total.TotalMilliseconds:F0} ms");
      return report.ToString();
    }

    #endregion

    #region Process unit calls

    public bool StartCurrentProcessUnit()
    {
      return CurrentProcessUnit?.StartAndWait() ?? false;
    }

    #endregion

    /// <summary>
    /// Forwards a change of a unit of either partition.
    /// </summary>
    internal void OnProcessUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (sender is IProcessUnitItemWrapper unit)
      {
        ProcessUnitChanged?.Invoke(this, new EventArgs<IProcessUnitItemWrapper>(unit));
      }
    }

    /// <summary>
    /// The state a unit runs on. The first expand unit of a run starts the expanded state anew from
    /// the design state's rows, the first technic unit the technic state (sized by the expanded
    /// state); a partial expanded state given for a preview is used as it is.
    /// </summary>
    internal ISinglePatternStateDataBase GetStateFor(ProcessUnitItemWrapperWrapper unit)
    {
      if (unit.Partition == WorkflowPartition.Technic)
      {
        if (TechnicState == null || UnitsOf(AutoTechnicProcessNode).FirstOrDefault() == unit)
        {
          ITechnicStateData technicState = SinglePattern.CreateTechnicState();
          if (SinglePattern.ExpandedState != null)
          {
            technicState.EvidenceMessagesOfExpandedState = SinglePattern.ExpandedState.EvidenceMessages;
          }
        }

        return TechnicState;
      }

      if (partialExpandedState != null)
        return partialExpandedState;

      if (SinglePattern.ExpandedState == null || UnitsOf(AutoExpandProcessNode).FirstOrDefault() == unit)
      {
        SinglePattern.CreateExpandedState(SinglePattern.DesignState.NrOfRows);
      }

      return SinglePattern.ExpandedState;
    }

    private List<ProcessUnitItemWrapperWrapper> AllUnits => UnitsOf(AutoExpandProcessNode).Concat(UnitsOf(AutoTechnicProcessNode)).ToList();

    private static IEnumerable<ProcessUnitItemWrapperWrapper> UnitsOf(AutoProcessBase node) => node.ProcessUnits;

    private AutoProcessBase NodeOf(WorkflowPartition partition)
    {
      switch (partition)
      {
        case WorkflowPartition.Expand:
          return AutoExpandProcessNode;
        case WorkflowPartition.Technic:
          return AutoTechnicProcessNode;
        default:
          return null;
      }
    }

    private void ClearUnits()
    {
      foreach (ProcessUnitItemWrapperWrapper unit in UnitsOf(AutoExpandProcessNode).ToList())
        AutoExpandProcessNode.RemoveUnit(unit);
      foreach (ProcessUnitItemWrapperWrapper unit in UnitsOf(AutoTechnicProcessNode).ToList())
        AutoTechnicProcessNode.RemoveUnit(unit);
      hasRunBefore = false;
    }

    private void RunOnWorker(bool resumeAtPause)
    {
      stopRequested = false;
      cancelRequested = false;
      Task.Factory.StartNew(() => Run(resumeAtPause), TaskCreationOptions.LongRunning);
    }

    private void Run(bool resumeAtPause)
    {
      Publish(TechnicalProcessingStatusMessage.Status.Started, null);
      List<ProcessUnitItemWrapperWrapper> units = AllUnits;
      bool failed = false;
      try
      {
        while (nextUnit < units.Count)
        {
          ProcessUnitItemWrapperWrapper unit = units[nextUnit];
          if (cancelRequested)
          {
            failed = true;
            break;
          }

          if (stopRequested || unit.IsPauseBeforeRule && !resumeAtPause)
          {
            EndRun(TechnicalProcessingStatusMessage.Status.Stopped, null);
            return;
          }

          resumeAtPause = false;
          CurrentProcessUnit = unit;
          bool succeeded = unit.StartAndWait();
          nextUnit++;
          if (unit.Partition == WorkflowPartition.Expand)
          {
            expandMessages.AddRange(unit.EvidenceMessages);
            if (nextUnit == UnitsOf(AutoExpandProcessNode).Count() && ExpandedState != null)
            {
              ExpandedState.EvidenceMessages = expandMessages.Select(msg => msg.Data).ToArray();
            }
          }
          else
          {
            technicMessages.AddRange(unit.EvidenceMessages);
            if (TechnicState != null)
            {
              TechnicState.EvidenceMessages = technicMessages.Select(msg => msg.Data).ToArray();
            }

            if (!succeeded)
            {
              failed = true;
              break;
            }
          }

          if (WorkingMode == ProcessingWorkingMode.Assistent && nextUnit < units.Count)
          {
            EndRun(TechnicalProcessingStatusMessage.Status.SingleStep, null);
            return;
          }
        }
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.TraceError(e.ToString());
        failed = true;
      }

      nextUnit = units.Count;
      EndRun(TechnicalProcessingStatusMessage.Status.Completed, failed || cancelRequested);
    }

    private void EndRun(TechnicalProcessingStatusMessage.Status status, bool? isFailed)
    {
      lock (runLock)
      {
        isRunning = false;
      }

      Publish(status, isFailed);
    }

    private void Publish(TechnicalProcessingStatusMessage.Status status, bool? isFailed)
    {
      EventAggregator.MultiPublish(new TechnicalProcessingStatusMessage(this, status, isFailed));
    }

    private void OnPropertyChanged(string name)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}
