/*
 * Technic-partition counterpart of the expand process: it tags added units with
 * WorkflowPartition.Technic and exposes them as a read-only snapshot typed to the interface.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Phx.Components.Technic
{
  public class AutoTechnicProcess : AutoProcessBase, IAutoTechnicProcess, INotifyPropertyChanged
  {
    public AutoTechnicProcess(TechnicalProcessing techProcess) : base(techProcess)
    {
      Partion = WorkflowPartition.Technic;
    }

    public new ReadOnlyCollection<IProcessUnitItemWrapper> ProcessUnits
    {
      get
      {
        return new ReadOnlyCollection<IProcessUnitItemWrapper>(base.ProcessUnits.Cast<IProcessUnitItemWrapper>().ToList());
      }
    }


  }

}
