using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The stroke generation picks the system that clamps a carrier from its reachability: the
    // first system that can clamp it, then the next one after the system used last, and no system
    // (None) when no later one can; with no system flagged the first is its last clamp system.
    public class YcClampReachabilityTests
    {
        private static readonly Type Reachability = typeof(ProcessUnitStrokeGeneration).Assembly.GetType("Phx.Components.TechnicStrokeGeneration.YcClampReachability")!;

        [Fact]
        public void ClampSystems_FirstThenNextFlaggedThenNone()
        {
            var reachability = Activator.CreateInstance(Reachability)!;
            var toClamp = (bool[])Reachability.GetField("LogicSystemsToClamp")!.GetValue(reachability)!;
            toClamp[2] = true;
            toClamp[4] = true;

            Assert.Equal(IControlDataEnums.KnittingSystem.S2, First(reachability));
            Assert.Equal(IControlDataEnums.KnittingSystem.S4, Next(reachability, IControlDataEnums.KnittingSystem.S2));
            Assert.Equal(IControlDataEnums.KnittingSystem.None, Next(reachability, IControlDataEnums.KnittingSystem.S4));

            toClamp[2] = toClamp[4] = false;
            Reachability.GetField("LastSystemToClamp")!.SetValue(reachability, 3);
            Assert.Equal(IControlDataEnums.KnittingSystem.S3, First(reachability));
        }

        private static IControlDataEnums.KnittingSystem First(object reachability) =>
            (IControlDataEnums.KnittingSystem)Reachability.GetMethod("GetFirstSystemToClamp")!.Invoke(reachability, null)!;

        private static IControlDataEnums.KnittingSystem Next(object reachability, IControlDataEnums.KnittingSystem current) =>
            (IControlDataEnums.KnittingSystem)Reachability.GetMethod("GetNextFollowingSystemToClamp")!.Invoke(reachability, new object[] { current })!;
    }
}
