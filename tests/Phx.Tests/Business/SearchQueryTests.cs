/*
 * Runs the internal SearchQueryBuilder and SearchQueryParser together. The builder writes a query
 * string, and the parser's SearchNd or SearchCd runs it over SourceRows. SearchNd returns one
 * BitArray per row with one bit per needle; SearchCd returns, per row, the control data kinds to
 * set. Rows are DispatchProxy fakes whose members are looked up by name. Each row's state object
 * is created without running a constructor, so only its needle count is set. A separate theory
 * reaches the nested NeedleDataCache through reflection to test its windowed Equals.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Business
{
    // A query the search query builder writes is read back by the search query parser over the rows
    // (proxies that answer only the needle data the query names).
    public class SearchQueryTests
    {
        /// <summary>
        /// Created once through its non-public constructor and shared by all tests.
        /// </summary>
        private static readonly ISearchQueryBuilder Builder = Create<ISearchQueryBuilder>("SearchQueryBuilder");

        [Fact]
        public void RectangleAndColour_FindTheirNeedles()
        {
            // Three rows of four needles; front colour 7 sits at needles 1 and 3 of row 0, needle
            // 0 of row 1 and needle 2 of row 2.
            var parser = Parser(
                Row((NeedleDataKind.ColorIndexFront, new[] { new Key16(0), new Key16(7), new Key16(0), new Key16(7) })),
                Row((NeedleDataKind.ColorIndexFront, new[] { new Key16(7), new Key16(0), new Key16(0), new Key16(0) })),
                Row((NeedleDataKind.ColorIndexFront, new[] { new Key16(0), new Key16(0), new Key16(7), new Key16(0) })));

            // The rectangle marks needles 1 and 2 of rows 0 and 1 and nothing in row 2, regardless
            // of the colours found there.
            Assert.Equal(new[] { "0110", "0110", "0000" }, Bits(parser.SearchNd(Builder.SearchRectangleByIndex(1, 0, 2, 1))));
            // A bit is set exactly where the front colour index is 7.
            Assert.Equal(new[] { "0101", "1000", "0010" }, Bits(parser.SearchNd(Builder.SearchColor(new Key16(7)))));
        }

        [Fact]
        public void FormFlagsWithFormModule_WritesTheModuleKeyNumber()
        {
            // The module key was written as the struct (its type name), which no parser reads.
            var parser = Parser(Row(
                (NeedleDataKind.FormModuleKey, new[] { new KeKey16 { Key = 300 }, new KeKey16 { Key = 300 }, new KeKey16 { Key = 5 }, new KeKey16 { Key = 300 } }),
                (NeedleDataKind.FormFlags, new[] { FormFlags.BasicSeparation, FormFlags.Empty, FormFlags.BasicSeparation, FormFlags.BasicSeparation | (FormFlags)2 })));

            string query = Builder.SearchFormFlagsWithFormModules(new KeKey16 { Key = 300 }, FormFlags.BasicSeparation);

            // Needle 3 matches although it carries an extra flag bit, so BasicSeparation only has
            // to be contained; needle 1 lacks the flag and needle 2 has key 5.
            Assert.Equal(new[] { "1001" }, Bits(parser.SearchNd(query)));
        }

        [Fact]
        public void PreconditionQuery_NamesTheControlDataOfTheRowsById()
        {
            // The precondition messages name the rows to repair by id and the control data to set.
            var rows = new uint[] { 10, 11, 12 }.Select(id => Row(id, (NeedleDataKind.Selection, new SelectionKind[2]))).ToArray();
            // The three rows have ids 10, 11 and 12, each two needles wide.
            var parser = Parser(rows);

            // The ids are given out of order and 11 is left out.
            var result = parser.SearchCd(Builder.SearchControlDataToSetByRowId(new uint[] { 12, 10 }, ControlDataKind.KnittingSystem));

            // Counts KnittingSystem entries per row: ids 10 and 12 get one each and 11 none, so
            // results follow row order, not the order of the ids asked for.
            Assert.Equal(new[] { 1, 0, 1 }, result.Select(r => r.Count(k => k == ControlDataKind.KnittingSystem)));
            // No needle is marked by a control data query; each row keeps its two cleared bits.
            Assert.Equal(new[] { "00", "00", "00" }, Bits(parser.ResultNeedleArea));
        }

        [Theory]
        [InlineData(false)] // colours of a pattern element, where key 0 matches any colour
        [InlineData(true)]  // selection, where every stitch of the window must be selected
        public void NeedleDataCache_WindowPastTheRowEnd_DoesNotMatch(bool inSelection)
        {
            // A search row of 4 stitches tested at needle 8 of a 10-needle row has only 2 left.
            var search = Cache(inSelection, 4);
            // The state side is a full 10-needle row.
            var state = Cache(inSelection, 10);

            // The four-parameter Equals overload is fetched by its exact parameter types, since
            // every object also has Equals(object).
            var equals = search.GetType().GetMethod("Equals", new[] { search.GetType(), typeof(int), typeof(int), typeof(int) })!;

            // Every stitch would otherwise match, so the false result comes only from the window
            // running past the row end.
            Assert.False((bool)equals.Invoke(search, new object[] { state, 0, 8, 4 })!);
        }

        /// <summary>
        /// Builds a NeedleDataCache holding one row of the given width through its non-public
        /// constructor; the colour option is on only when not in selection mode.
        /// </summary>
        private static object Cache(bool inSelection, int width)
        {
            var type = typeof(ISearchQueryBuilder).Assembly.GetType("Phx.Components.Business.SearchAndReplace+NeedleDataCache")!;
            var options = new PatternElementOptions { IsOptionColor = !inSelection };
            var cache = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { options, inSelection, true }, null)!;
            // Appends a row to one of the cache's non-public list properties, found by name.
            void Add(string list, Array row) => ((IList)type.GetProperty(list, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(cache)!).Add(row);
            if (inSelection)
                Add("Selections", Enumerable.Repeat(true, width).ToArray());
            else
            {
                Add("ColorFront", new Key16[width]);
                Add("ColorRear", new Key16[width]);
            }
            return cache;
        }

        private static ISearchQueryParser Parser(params IRowData[] rows)
        {
            // SourceRows must be set before any search runs.
            var parser = Create<ISearchQueryParser>("SearchQueryParser");
            parser.SourceRows = rows;
            return parser;
        }

        private static IRowData Row(params (NeedleDataKind Kind, Array Values)[] data) => Row(0, data);

        private static IRowData Row(uint id, params (NeedleDataKind Kind, Array Values)[] data)
        {
            // A state that only knows its needle count (the interface names WPF types a proxy cannot load).
            var state = RuntimeHelpers.GetUninitializedObject(typeof(ISearchQueryParser).Assembly.GetType("Phx.Components.Data.PatternData.State.DesignFilterStateData")!);
            // nrOfNeedles is a field of the state's base type; it is set from the first data
            // array, so all arrays of one row need the same length.
            state.GetType().BaseType!.GetField("nrOfNeedles", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(state, data[0].Values.Length);
            // GetOrDefault returns a needle data proxy for any argument; its enumerator walks the
            // values of the kind passed as the first argument, and Single throws if that kind was
            // not given.
            return Fake<IRowData>(("RowId", id), ("State", state), ("GetOrDefault", (Func<object[], object>)(a =>
                Fake<INeedleData>(("GetEnumerator", (Func<object[], object>)(_ => data.Single(d => d.Kind.Equals(a[0])).Values.GetEnumerator()))))));
        }

        /// <summary>
        /// DispatchProxy needs one interface type, so this one joins INeedleDataBase with
        /// IEnumerable.
        /// </summary>
        public interface INeedleData : INeedleDataBase, IEnumerable { }

        /// <summary>
        /// Writes each BitArray as '1' and '0' characters in needle order.
        /// </summary>
        private static string[] Bits(BitArray[] result) => result.Select(r => string.Concat(r.Cast<bool>().Select(b => b ? '1' : '0'))).ToArray();

        /// <summary>
        /// Finds the class by name in T's assembly and creates it through its non-public
        /// constructor.
        /// </summary>
        private static T Create<T>(string name) => (T)Activator.CreateInstance(typeof(T).Assembly.GetType("Phx.Components.Business." + name)!, nonPublic: true)!;

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            // The member table is set right after creation, before the proxy is returned or
            // called.
            object proxy = DispatchProxy.Create<T, Technic.CreateSetup2Tests.FakeProxy>()!;
            ((Technic.CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
