using System;
using System.Xml.Linq;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // A technical workflow names the expand and technic units a pattern's processing runs. A file
    // without a version or older than version 2 is refused; a unit name that no type holds refuses
    // a workflow stored in a pattern, and a workflow file with one is an error.
    public class WorkflowTests
    {
        private static XElement Workflow(string version, string unit) =>
            XElement.Parse($"<Workflow Name=\"W\"{(version == null ? "" : $" Version=\"{version}\"")}><Technic>{(unit == null ? "" : $"<{unit} Text=\"u\" />")}</Technic></Workflow>");

        [Fact]
        public void Workflow_IsRefusedWithoutVersionTwo_AndForAUnitNoTypeHolds()
        {
            var processing = new TechnicalProcessing();

            Assert.False(new Workflow(processing).Load(Workflow(null, null), false));
            Assert.False(new Workflow(processing).Load(Workflow("1", null), false));

            var empty = new Workflow(processing);
            Assert.True(empty.Load(Workflow("2", null), false));
            Assert.Equal("W", empty.Name);
            Assert.Equal(2, empty.Version);

            Assert.False(new Workflow(processing).Load(Workflow("2", "IProcessUnitNoSuchUnit"), true));
            Assert.Throws<InvalidOperationException>(() => new Workflow(processing).Load(Workflow("2", "IProcessUnitNoSuchUnit"), false));
            Assert.Empty(processing.AutoTechnicProcess.ProcessUnits);
        }

        [Fact]
        public void SavedWorkflow_LoadsAgain()
        {
            var processing = new TechnicalProcessing();

            var reloaded = new Workflow(processing);
            Assert.True(reloaded.Load(new Workflow(processing) { Name = "W" }.Save(), false));
            Assert.Equal("W", reloaded.Name);
        }
    }
}
