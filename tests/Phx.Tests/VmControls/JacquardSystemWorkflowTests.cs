using System.Linq;
using Phx;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The jacquard table's system sequence column offers the known workflows by id (0 = none). The
  // catalogue's rules: a workflow's cycle is CycleHeightInKnitRows rows that go through the colours
  // in order, each (colour, carrier) pair has exactly one base position, and an unknown id is none.
  public class JacquardSystemWorkflowTests
  {
    private static IJacquardSystemWorkflows Workflows => DependencyInjectionFactory.GetInstance<IJacquardSystemWorkflows>();

    [Fact]
    public void EveryWorkflow_KeepsTheCatalogueRules()
    {
      Assert.NotEmpty(Workflows.AllWorkflows);
      foreach (IJacquardSystemWorkflow workflow in Workflows.AllWorkflows)
      {
        Assert.Equal(workflow.CycleHeightInKnitRows, workflow.Workflow.Length);
        Assert.All(workflow.Workflow.Select((row, i) => (row, i)),
          r => Assert.Equal(r.i % workflow.JacquardColors + 1, r.row.ingSystemIndex));
        var pairs = workflow.BasePositionsLeft.Concat(workflow.BasePositionsRight).ToList();
        Assert.Equal(workflow.JacquardColors * workflow.YarnCarriersByColor, pairs.Distinct().Count());
        Assert.Equal(pairs.Count, pairs.Distinct().Count());
        Assert.Same(workflow, Workflows.GetWorkflow(workflow.Id));
      }
    }

    [Fact]
    public void NoWorkflow_IsNone()
    {
      Assert.Null(Workflows.GetWorkflow(0));
    }
  }
}
