using System;
using System.Linq;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // Module flattening: each variant of the carriage directions is solved on its own, and a
    // solution keeps the directions of the variant it was found for.
    public class ConnectionModuleFlatteningTests
    {
        [Fact]
        public void EachVariantGivesOnlySolutionsInItsDirections()
        {
            // One colour comes in in row 0 and goes out in row 1; the variants fix row 1 to the
            // left and to the right.
            var data = (ConnectionModuleData)Activator.CreateInstance(typeof(ConnectionModuleData), nonPublic: true)!;
            data.numColors = 1;
            data.numRows = data.numDesignRows = data.numKnitRows = 2;
            data.designRowPerKnitRow = new[] { 0, 1 };
            data.incomingConnectionColor = new ushort[] { 1, 0 };
            data.outgoingConnectionColor = new ushort[] { 0, 1 };
            data.colorToUse = new ushort[] { 1, 1 };
            data.carriageDirectionsForExpand = new CarriageDirectionForExpand[2];
            data.carriageDirections1 = new[] { CarriageDirectionForExpand.unknown, CarriageDirectionForExpand.toTheLeft };
            data.carriageDirections2 = new[] { CarriageDirectionForExpand.unknown, CarriageDirectionForExpand.toTheRight };

            data.CalculateAllSolutions();

            Assert.Equal(new[] { (false, true), (true, false) }, data.AllSolutions.Select(s => (s[0].left, s[1].left)));
        }
    }
}
