/*
 * Holds the ordered list of process-unit wrappers shared by the auto process classes. AddUnit and
 * RemoveUnit keep each unit's partition and its link to the processing object's property-changed
 * handler in step with list membership. ReinstanceProcessUnits swaps every unit for a freshly
 * resolved instance of the same contract. List changes raise PropertyChanged for ProcessUnits on
 * the UI dispatcher.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.Technic
{
  public abstract class AutoProcessBase
  {
    private readonly TechnicalProcessing technicalProcessing;

    public event PropertyChangedEventHandler PropertyChanged;

    private readonly List<ProcessUnitItemWrapperWrapper> processUnits = new List<ProcessUnitItemWrapperWrapper>();

    protected AutoProcessBase(TechnicalProcessing techProcess)
    {
      technicalProcessing = techProcess;
    }

    public IEnumerable<ProcessUnitItemWrapperWrapper> ProcessUnits
    {
      get
      {
        return processUnits;
      }
    }

    public void AddUnit(ProcessUnitItemWrapperWrapper unit)
    {
      unit.PropertyChanged += new PropertyChangedEventHandler(technicalProcessing.OnProcessUnitPropertyChanged);
      processUnits.Add(unit);
      unit.Partition = Partion;
      OnPropertyChanged("ProcessUnits");
    }

    public bool RemoveUnit(ProcessUnitItemWrapperWrapper unit)
    {
      if (processUnits.Contains(unit))
      {
        unit.PropertyChanged -= new PropertyChangedEventHandler(technicalProcessing.OnProcessUnitPropertyChanged);
        processUnits.Remove(unit);
        unit.Partition = WorkflowPartition.Empty;
        OnPropertyChanged("ProcessUnits");

        return true;
      }

      return false;
    }

    public void ReinstanceProcessUnits()
    {
      List<ProcessUnitItemWrapperWrapper> newProcessUnits = new List<ProcessUnitItemWrapperWrapper>();

      var i = 0;
      foreach (ProcessUnitItemWrapperWrapper unit in processUnits)
      {
        // Resolves a new instance from the old unit's contract type, so state held by the previous
        // instance is not carried over. Filename and partition are copied, and numbering restarts
        // at 1 in list order.
        ProcessUnitBase instance = DependencyInjectionFactory.GetInstance(unit.ContractType) as ProcessUnitBase;
        ProcessUnitItemWrapperWrapper wrapper = new ProcessUnitItemWrapperWrapper(technicalProcessing, instance!, ++i, unit.BinaryFilename, unit.Partition)
        {
          ContractType = unit.ContractType
        };

        unit.PropertyChanged -= new PropertyChangedEventHandler(technicalProcessing.OnProcessUnitPropertyChanged);
        newProcessUnits.Add(wrapper);
      }

      processUnits.Clear();
      // Old wrappers were unsubscribed above; AddUnit subscribes each new one and raises one
      // ProcessUnits change per unit.
      foreach (ProcessUnitItemWrapperWrapper unit in newProcessUnits)
      {
        AddUnit(unit);
      }
    }

    public void Move(ProcessUnitItemWrapperWrapper unit, int targetIndex)
    {
      // targetIndex counts positions after removal: moving A in [A, B, C] to 2 gives [B, C, A].
      processUnits.Remove(unit);
      processUnits.Insert(targetIndex, unit);
      OnPropertyChanged("ProcessUnits");
    }


    public void InsertProcessUnit(int index, ProcessUnitItemWrapperWrapper unit)
    {
      processUnits.Insert(index, unit);
      unit.Partition = Partion;
      OnPropertyChanged("ProcessUnits");
    }

    protected WorkflowPartition Partion { get; set; }

    protected ITechnicalProcessing TechnicalProcessing
    {
      get
      {
        return technicalProcessing;
      }
    }

    protected void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
      {
        // Handlers always run on the UI thread, synchronously through Invoke when raised from
        // another thread.
        if (ApplicationSettings.UIDispatcher.CheckAccess())
        {
          PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        else
        {
          ApplicationSettings.UIDispatcher.Invoke(new Action<string>(delegate (string pname)
          {
            PropertyChanged(this, new PropertyChangedEventArgs(pname));
          }), [name]);
        }
      }
    }
  }
}
