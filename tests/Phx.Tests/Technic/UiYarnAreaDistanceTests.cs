using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Technic
{
    // The yarn area identification compares two areas by the vectors to the other areas of each
    // shared colour (UiYarnAreaCore.CalculateDistanceToOtherArea): the vectors are matched one to
    // one at the least total cost, whatever order they were found in.
    public class UiYarnAreaDistanceTests
    {
        private static readonly Type Core = typeof(Key16).Assembly.GetType("Phx.Components.Technic.UiYarnAreaCore")!;
        private static readonly Type DistAndAngle = Core.GetNestedType("DistAndAngle", BindingFlags.NonPublic)!;

        [Fact]
        public void CalculateDistanceToOtherArea_MatchesVectorsAtLeastCost()
        {
            var a = ByColor(5, (10, 0), (5, Math.PI / 2));
            var b = ByColor(5, (5, Math.PI / 2), (10, 0));
            var fewer = ByColor(5, (10, 0));
            var otherColor = ByColor(6, (1, 1));

            Assert.Equal(0L, Distance(a, b));       // in order each pair would cost 100
            Assert.Equal(0L, Distance(a, fewer));   // the extra vector is unmatched, free
            Assert.Equal(0L, Distance(a, otherColor));
            Assert.Equal(100L, Distance(ByColor(5, (10, 0)), ByColor(5, (5, Math.PI / 2))));
        }

        private static long Distance(object a, object b)
        {
            var method = Core.GetMethod("CalculateDistanceToOtherArea", BindingFlags.NonPublic | BindingFlags.Static)!;
            return (long)method.Invoke(null, new[] { a, b })!;
        }

        private static object ByColor(int color, params (double dist, double angle)[] vectors)
        {
            Array array = Array.CreateInstance(DistAndAngle, vectors.Length);
            for (int i = 0; i < vectors.Length; i++)
            {
                object v = Activator.CreateInstance(DistAndAngle)!;
                DistAndAngle.GetField("dist", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(v, vectors[i].dist);
                DistAndAngle.GetField("angle", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(v, vectors[i].angle);
                array.SetValue(v, i);
            }
            var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(int), array.GetType()))!;
            dictionary.Add(color, array);
            return dictionary;
        }
    }
}
