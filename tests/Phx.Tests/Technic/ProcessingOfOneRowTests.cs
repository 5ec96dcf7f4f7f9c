using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using Xunit;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Tests.Technic
{
    // Stroke generation tries each row with each system and direction against the machine's cam
    // table (system, bed, direction, cam function, as the machine data fill it). A system without a
    // function that another system has only drops this combination (NotPossible), unless the row is
    // bound to that system (Failed); a left-to-right row reads the mirrored system's cams.
    public class ProcessingOfOneRowTests
    {
        [Fact]
        public void FrontLoopSinking_NeedsTheCamOfTheRequestedSystemReadMirroredFromTheLeft()
        {
            // Two systems; only system 2 has the front loop sinking cam, in both directions.
            var cams = new bool[6, 2, 2, 20];
            cams[1, (int)SmdNeedleBeds.Front, (int)CarriageDirection.LeftToRight, (int)SysFunction.LoopSinking] = true;
            cams[1, (int)SmdNeedleBeds.Front, (int)CarriageDirection.RightToLeft, (int)SysFunction.LoopSinking] = true;
            var accessor = Accessor(cams, systems: 2);

            Assert.True(Check(accessor, Row(null), KnittingSystem.S2, CarriageDirection.RightToLeft).ok);
            Assert.True(Check(accessor, Row(null), KnittingSystem.S1, CarriageDirection.LeftToRight).ok);

            var dropped = Check(accessor, Row(null), KnittingSystem.S1, CarriageDirection.RightToLeft);
            Assert.False(dropped.ok);
            Assert.Equal(ProcessingAndErrorState.ProcessingStatus.NotPossible, dropped.state.Status);

            var bound = Check(accessor, Row(KnittingSystem.S1), KnittingSystem.S1, CarriageDirection.RightToLeft);
            Assert.False(bound.ok);
            Assert.Equal(ProcessingAndErrorState.ProcessingStatus.Failed, bound.state.Status);
            Assert.Equal(ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable, bound.state.ErrorNumber);
        }

        private static (bool ok, ProcessingAndErrorState state) Check(StrokeGenGlobAccessor accessor, RowDataCache row, KnittingSystem system, CarriageDirection direction)
        {
            var request = new RequestedParameters { KnitSys = system, CarriageDir = direction, RowId = 7 };
            var state = new ProcessingAndErrorState();
            return (ProcessingOfOneRow.CheckNeedleDataInRow(request, accessor, null, state, row, null), state);
        }

        private static RowDataCache Row(KnittingSystem? boundSystem)
        {
            var row = (RowDataCache)RuntimeHelpers.GetUninitializedObject(typeof(RowDataCache));
            Set(row, "HasFrontLoopSinking", true);
            Set(row, "KnitSys", boundSystem);
            // No used needle span: the carriage reach test is left out.
            Set(row, "LeftmostUsedNeedleActionPosition", int.MaxValue);
            return row;
        }

        private static StrokeGenGlobAccessor Accessor(bool[,,,] cams, int systems)
        {
            var config = (StrokeGenMcConfigData)RuntimeHelpers.GetUninitializedObject(typeof(StrokeGenMcConfigData));
            Set(config, "CamFunctions", cams);
            Set(config, "CamModifications", new bool[6, 2, 2, 4]);
            Set(config, "MaxUsableKnitSys", systems);
            Set(config, "MachineData", Fake<IMachineData>(("Attrib", Fake<IMcAttrib>(("CamModification", Fake<IMcAttribCamModification>())))));
            var accessor = (StrokeGenGlobAccessor)RuntimeHelpers.GetUninitializedObject(typeof(StrokeGenGlobAccessor));
            Set(accessor, "McConfigData", config);
            return accessor;
        }

        private static void Set(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!.SetValue(target, value);

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
