/*
 * Drives the internal shape-from-pattern creator through reflection, calling its private steps one
 * at a time on small hand-made grids. Each creator is built without running a constructor, and
 * only the fields the called step reads are set. Cells are indexed as y * width + x, with the
 * outer row and column forming the frame. Each check reads back the shape-info and piece arrays
 * the step changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
    // Shape from pattern: the piece map of a raster pattern (one frame cell around it) is split into
    // outside, pieces and the openings a piece gets as its own shape elements.
    public class CreateShapeFromPatternTests
    {
        /// <summary>
        /// The types are looked up by full name because they are internal. If one is renamed, this
        /// gives null and every test in the class fails when the class is first used.
        /// </summary>
        private static readonly Type Creator = typeof(ICreateShapeFromPattern).Assembly.GetType("Phx.Components.Business.CreateShapeFromPattern")!;
        private static readonly Type InfoType = typeof(ICreateShapeFromPattern).Assembly.GetType("Phx.Components.Business.ShapeInfoType")!;

        private static object Create(int width, int height, Array shapeInfo, byte[] pieces)
        {
            // GetUninitializedObject runs no constructor or field initializer, so every field the
            // called step reads must be set here or it stays null or zero.
            var creator = RuntimeHelpers.GetUninitializedObject(Creator);
            Set(creator, "_enlargedWidth", width);
            Set(creator, "_enlargedHeight", height);
            Set(creator, "_shapeInfoArray", shapeInfo);
            Set(creator, "_fabricPieceArray", pieces);
            return creator;
        }

        private static void Set(object target, string field, object value) =>
            Creator.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(target, value);

        /// <summary>
        /// Invoke wraps any exception thrown by the step in a TargetInvocationException, so
        /// failures show up as that type.
        /// </summary>
        private static object Call(object target, string method, params object[] args) =>
            Creator.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(target, args)!;

        /// <summary>
        /// Enum.Parse returns a boxed value of the real enum, so Assert.Equal compares enum values,
        /// not names.
        /// </summary>
        private static object Info(string name) => Enum.Parse(InfoType, name);

        [Fact]
        public void OutsideFillStopsAtTheFormAndLeavesEnclosedCells()
        {
            // 5 x 5 with the frame; a 3 x 3 ring of inside cells around one empty cell.
            var shapeInfo = Array.CreateInstance(InfoType, 25);
            // In the 5 x 5 grid this marks cells 6–8, 11, 13 and 16–18 as the ring and leaves 12,
            // the centre at (2,2), unset.
            for (int y = 1; y <= 3; y++)
                for (int x = 1; x <= 3; x++)
                    if (x != 2 || y != 2)
                        shapeInfo.SetValue(Info("InsideShape"), y * 5 + x);
            var creator = Create(5, 5, shapeInfo, new byte[25]);

            // The index returned by MinimizeFillArea is where FillOutsideForm starts. Only the
            // cells it changes are checked afterwards.
            int start = (int)Call(creator, "MinimizeFillArea");
            Call(creator, "FillOutsideForm", start, 0, Info("None"), Info("OutsideForm"));

            // Frame corners 0 and 24 must be reached by the outside fill. Ring cell 6 must keep
            // its InsideShape mark, and centre 12, closed in by the ring, must stay None.
            Assert.Equal(Info("OutsideForm"), shapeInfo.GetValue(0));
            Assert.Equal(Info("OutsideForm"), shapeInfo.GetValue(24));
            Assert.Equal(Info("InsideShape"), shapeInfo.GetValue(6));
            Assert.Equal(Info("None"), shapeInfo.GetValue(12));
        }

        [Fact]
        public void StartHoleBetweenTwoLegsBecomesPartOfThePieceWithoutLeakingBelow()
        {
            // 7 x 5 with the frame: two legs (columns 1-2 and 4-5) in rows 1-2, joined in row 3.
            var pieces = new byte[35];
            // With width 7, row 1 is 7 + x, row 2 is 14 + x and row 3 is 21 + x. Column 3 is left
            // empty in rows 1 and 2 to form the hole between the legs.
            foreach (var x in new[] { 1, 2, 4, 5 })
            {
                pieces[7 + x] = 1;
                pieces[14 + x] = 1;
            }
            for (int x = 1; x <= 5; x++)
                pieces[21 + x] = 1;
            var shapeInfo = Array.CreateInstance(InfoType, 35);
            var creator = Create(7, 5, shapeInfo, pieces);

            Assert.True((bool)Call(creator, "HandleStartHole", (byte)1));

            // Gap cells 10 and 17 must join piece 1, while frame cell 3, in row 0 above the gap,
            // must stay 0.
            Assert.Equal(1, pieces[7 + 3]);
            Assert.Equal(1, pieces[14 + 3]);
            Assert.Equal(0, pieces[3]);
            // The unbox to ushort only works if the enum's underlying type is ushort. The cell
            // must carry both flags at once, InsideShape OR Hole.
            Assert.Equal((ushort)((ushort)Info("InsideShape") | (ushort)Info("Hole")), Convert.ToUInt16(shapeInfo.GetValue(7 + 3)));
        }

        [Fact]
        public void ConcaveHoleKeepsItsStepInsteadOfTracingItsBoundingBox()
        {
            // 7 x 6 with the frame, piece 1 in columns 1-5 and rows 1-4; an L-shaped hole: row 1
            // columns 2-4, rows 2-3 column 2 only.
            var pieces = new byte[42];
            var shapeInfo = Array.CreateInstance(InfoType, 42);
            for (int y = 1; y <= 4; y++)
                for (int x = 1; x <= 5; x++)
                    pieces[y * 7 + x] = 1;
            // Hole cells are 9, 10 and 11 (row 1, columns 2–4), then 16 and 23 (column 2 in rows 2
            // and 3). This forms the L whose notch a bounding box would fill.
            foreach (var i in new[] { 7 + 2, 7 + 3, 7 + 4, 14 + 2, 21 + 2 })
                shapeInfo.SetValue(Info("Hole"), i);
            var creator = Create(7, 6, shapeInfo, pieces);
            // These are the fields GetShapeElements reads: only Hole is a used element type, and
            // the separation set is empty. The parameter object is built through its non-public
            // constructor.
            var used = Array.CreateInstance(InfoType, 1);
            used.SetValue(Info("Hole"), 0);
            Set(creator, "_usedShapeElementTypes", used);
            Set(creator, "_shapeElementDependentSeparationHashSet", new HashSet<int>());
            Set(creator, "_parameter", Activator.CreateInstance(Creator.Assembly.GetType("Phx.Components.Business.CreateShapeFromPatternParameter")!, true)!);
            var listType = typeof(List<>).MakeGenericType(Creator.Assembly.GetType("Phx.Components.Business.BorderDataExchangeRange")!);

            // The second argument is an empty list of BorderDataExchangeRange, so no exchange
            // ranges affect the result.
            var elements = (IEnumerable)Call(creator, "GetShapeElements", (byte)1, Activator.CreateInstance(listType)!);

            int stepsDown = 0;
            // This counts every step with a negative StepY in the left and right form data of
            // every element returned.
            foreach (var element in elements)
                foreach (var side in new[] { "LeftElementFormDataSteps", "RightElementFormDataSteps" })
                    foreach (var line in (IEnumerable)Field(element, side))
                        if ((int)Field(Field(line, "StepWithFormData"), "StepY") < 0)
                            stepsDown++;
            // The outline follows the notch of the L back down; the bounding box never steps down.
            Assert.NotEqual(0, stepsDown);
        }

        /// <summary>
        /// GetField without binding flags finds only public instance fields, so these members must
        /// stay public fields; as properties they would give null and fail.
        /// </summary>
        private static object Field(object target, string name) =>
            target.GetType().GetField(name)!.GetValue(target)!;
    }
}
