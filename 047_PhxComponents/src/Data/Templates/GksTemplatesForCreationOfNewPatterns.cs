/*
 * Fills a shape collection's grading data with fixed dimensioning entries. Each template is a
 * class implementing IGksTemplateSetter through a single SetTemplateData call. Each call first
 * sets the grading's selected shape size, then repeatedly asks the dimensioning table for a new
 * item and fills its flags and keys. It attaches one size-specific record whose size id equals
 * that selected size, plus one to four concrete records, each holding a start and an end
 * grading-point key with a factor and an offset, and hands the item back with AddOrSet. The two
 * setters share size and control ids but group the grading-point pairs into items differently. The
 * partial class declared first has no members here.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    // No piece of this setter holds its template data (SetTemplateData): TemplateManager reports it as not creatable.
    public sealed partial class GksTemplateSetter95basicData
    {
    }

    /// <summary>
    /// GuidAttribute fixes the identity this type reports through Type.GUID, so that identity does
    /// not depend on the class name; the value here differs from the one on GksTemplateSetter105.
    /// </summary>
    [Guid("8f733c3f-8d67-42e2-864b-cce25e912cbc")]
    public sealed class GksTemplateSetter104 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes six dimensioning items into the grading table, in the order they are built.
        /// shapeData, its Grading and Grading.TableDimensioning are dereferenced without checks, so
        /// a null in any of them throws NullReferenceException, and nothing here removes items
        /// already added before the failure. The Guid literals are parsed each time the method
        /// runs, so a malformed one throws FormatException only at that point.
        /// </summary>
        public void SetTemplateData( IShapeCollection shapeData )
        {
            // The size-specific record of every item below stores this same literal in
            // ShapeSizeId. Guid.Parse and the Guid(string) constructor read it identically.
            // Changing the size therefore means changing all seven occurrences in this method
            // together.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
             
            // The table is fetched once and kept in a local; every CreateItem and AddOrSet call
            // below goes through this one reference.
            var tableDimensioning = shapeData.Grading.TableDimensioning;
             

            // Each item follows one sequence: CreateItem, set the flags and keys, create and add
            // one size-specific record, create and add its concrete records, then AddOrSet.
            // AddOrSet is the last call made on each item, so all of its data is set before the
            // table receives it.
            var itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            // Every item in both setters uses this same ShapeTypeControlId and sets IsHorizontal
            // to true, so no item built here has IsHorizontal false.
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            // In every item of both setters, Key's last two digits repeat FabricPieceKey and its
            // leading digits match FormulaKey; here 18261 comes from 18200 and 61. New items that
            // keep this pattern keep Key distinct even when two items share a formula key.
            itemDimensioning.Key = Key16.Parse( "18261" );
            itemDimensioning.FormulaKey = Key16.Parse( "18200" );
            // Creating the record and adding it to the item are separate calls, and ShapeSizeId is
            // set between them so the record is complete when it is added.
            ISizeSpecificDimensioningData sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            // A concrete record pairs a start and an end grading-point key with a Factor and an
            // Offset; this method only writes those four values and never reads them back.
            IConcreteDimensioningData concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11312" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11310" );
            // In this setter, Factor is 2.0 only here and in item 18361; the other records use
            // 1.0.
            concreteDimensioningData.Factor = 2.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            tableDimensioning.AddOrSet( itemDimensioning );

            // The second item reuses the itemDimensioning, sizeSpecificDimensioningData and
            // concreteDimensioningData locals, and each is reassigned from its Create call before
            // any property is set on it.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "17561" );
            itemDimensioning.FormulaKey = Key16.Parse( "17500" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11307" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11309" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            // A second concrete record on the same item, covering a separate pair of grading
            // points with the same Factor and Offset as the first. It is declared with var because
            // only one concrete local existed before this point.
            var concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "11310" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "11308" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            tableDimensioning.AddOrSet( itemDimensioning );

            // Like the first item, this one has a single concrete record with Factor 2.0, on the
            // pair 11305 to 11307.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18361" );
            itemDimensioning.FormulaKey = Key16.Parse( "18300" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11305" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11307" );
            concreteDimensioningData.Factor = 2.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            tableDimensioning.AddOrSet( itemDimensioning );

            // First item for fabric piece 63. It carries three concrete records on the pairs
            // 13301-13302, 13303-13304 and 13305-13306, with offsets -4.0, 6.0 and 10.0, so Offset
            // takes negative as well as positive values.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "63" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18763" );
            itemDimensioning.FormulaKey = Key16.Parse( "18700" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "13301" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "13302" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = -4.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            // concreteDimensioningData2 was declared in the second item and is reassigned here,
            // while concreteDimensioningData3 appears for the first time and so needs its own
            // declaration.
            concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "13303" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "13304" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 6.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            var concreteDimensioningData3 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData3.StartGradingPointKey = Key16.Parse( "13305" );
            concreteDimensioningData3.EndGradingPointKey = Key16.Parse( "13306" );
            concreteDimensioningData3.Factor = 1.0;
            concreteDimensioningData3.Offset = 10.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData3 );
            tableDimensioning.AddOrSet( itemDimensioning );

            // Still fabric piece 63, with a different Key and FormulaKey. Its only record starts
            // at 13305, the same start point as the third record of the item above.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "63" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18863" );
            itemDimensioning.FormulaKey = Key16.Parse( "18800" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "13305" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "13307" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            tableDimensioning.AddOrSet( itemDimensioning );

            // Fabric piece 64 shares FormulaKey 18800 with the item above, so one formula key
            // serves two items while Key stays distinct. The item repeats the piece-63 offsets
            // -4.0, 6.0 and 10.0 on the 143xx points and adds a fourth record, giving four in all.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "64" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18864" );
            itemDimensioning.FormulaKey = Key16.Parse( "18800" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "14301" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "14302" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = -4.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "14303" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "14304" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 6.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            concreteDimensioningData3 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData3.StartGradingPointKey = Key16.Parse( "14305" );
            concreteDimensioningData3.EndGradingPointKey = Key16.Parse( "14306" );
            concreteDimensioningData3.Factor = 1.0;
            concreteDimensioningData3.Offset = 10.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData3 );
            // This fourth record starts at 14305 like the third, so two records on one item can
            // begin at the same grading point while ending at different ones.
            var concreteDimensioningData4 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData4.StartGradingPointKey = Key16.Parse( "14305" );
            concreteDimensioningData4.EndGradingPointKey = Key16.Parse( "14307" );
            concreteDimensioningData4.Factor = 1.0;
            concreteDimensioningData4.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData4 );
            // Last write of the method. After it, the selected size and these six items are what
            // the call leaves in the grading data.
            tableDimensioning.AddOrSet( itemDimensioning );
        }
    }

    /// <summary>
    /// A separate fixed GUID for the second setter, readable through Type.GUID in the same way as
    /// the one above.
    /// </summary>
    [Guid("a9d8144d-d70e-4e92-b18a-d4fbbe04b9e9")]
    public sealed class GksTemplateSetter105 : IGksTemplateSetter
    {
        /// <summary>
        /// Uses the same build sequence and the same unchecked dereferences as
        /// GksTemplateSetter104.SetTemplateData, but orders and groups the records differently. The
        /// piece-61 item 17561 comes first and takes two records. The piece-63 item 18863 takes
        /// four records, and no 18763 item is built. Piece 64 gets both 18764, with three records,
        /// and 18864, with one.
        /// </summary>
        public void SetTemplateData( IShapeCollection shapeData )
        {
            // The same size id literal as in the other setter; the seven occurrences in this
            // method have to stay equal to each other when the size changes.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );

            var tableDimensioning = shapeData.Grading.TableDimensioning;


            var itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            // Key and FormulaKey follow the same pattern as in the other setter: 17561 comes from
            // 17500 and piece 61.
            itemDimensioning.Key = Key16.Parse( "17561" );
            itemDimensioning.FormulaKey = Key16.Parse( "17500" );
            ISizeSpecificDimensioningData sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            IConcreteDimensioningData concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11305" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11307" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            // The second record on 17561 is the pair 11309 to 11310. In the other setter, this key
            // holds 11307-11309 and 11310-11308 instead.
            var concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "11309" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "11310" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            tableDimensioning.AddOrSet( itemDimensioning );

            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18261" );
            itemDimensioning.FormulaKey = Key16.Parse( "18200" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            // Here 18261 has a single record on 11307 to 11309 with Factor 2.0, whereas the same
            // key in the other setter uses 11312 to 11310.
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11307" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11309" );
            concreteDimensioningData.Factor = 2.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            tableDimensioning.AddOrSet( itemDimensioning );

            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "61" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18361" );
            itemDimensioning.FormulaKey = Key16.Parse( "18300" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            // 18361 spans 11310 to 11308 with Factor 2.0; in the other setter that pair sits on
            // 17561 with Factor 1.0.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "11310" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "11308" );
            concreteDimensioningData.Factor = 2.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            tableDimensioning.AddOrSet( itemDimensioning );

            // 18863 gathers all four 133xx records here, which the other setter splits between
            // 18763 and 18863.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "63" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18863" );
            itemDimensioning.FormulaKey = Key16.Parse( "18800" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "13301" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "13302" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = -4.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "13303" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "13304" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 6.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            var concreteDimensioningData3 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData3.StartGradingPointKey = Key16.Parse( "13305" );
            concreteDimensioningData3.EndGradingPointKey = Key16.Parse( "13306" );
            concreteDimensioningData3.Factor = 1.0;
            concreteDimensioningData3.Offset = 10.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData3 );
            // As in the other setter's piece-64 item, this fourth record reuses start point 13305
            // from the third record but ends at 13307.
            var concreteDimensioningData4 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData4.StartGradingPointKey = Key16.Parse( "13305" );
            concreteDimensioningData4.EndGradingPointKey = Key16.Parse( "13307" );
            concreteDimensioningData4.Factor = 1.0;
            concreteDimensioningData4.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData4 );
            tableDimensioning.AddOrSet( itemDimensioning );

            // For piece 64 this setter uses FormulaKey 18700 to carry the three offset records
            // -4.0, 6.0 and 10.0. The 14305-14307 record moves to 18864 below.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "64" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18764" );
            itemDimensioning.FormulaKey = Key16.Parse( "18700" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "14301" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "14302" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = -4.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            concreteDimensioningData2 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData2.StartGradingPointKey = Key16.Parse( "14303" );
            concreteDimensioningData2.EndGradingPointKey = Key16.Parse( "14304" );
            concreteDimensioningData2.Factor = 1.0;
            concreteDimensioningData2.Offset = 6.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData2 );
            // concreteDimensioningData3 was declared in the previous item and is reassigned here
            // rather than declared again.
            concreteDimensioningData3 = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData3.StartGradingPointKey = Key16.Parse( "14305" );
            concreteDimensioningData3.EndGradingPointKey = Key16.Parse( "14306" );
            concreteDimensioningData3.Factor = 1.0;
            concreteDimensioningData3.Offset = 10.0;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData3 );
            tableDimensioning.AddOrSet( itemDimensioning );

            // Shares FormulaKey 18800 with 18863 above and holds a single record with Factor 1.0
            // and Offset 1.5.
            itemDimensioning = tableDimensioning.CreateItem();
            itemDimensioning.IsHorizontal = true;
            itemDimensioning.FabricPieceKey = Key16.Parse( "64" );
            itemDimensioning.ShapeTypeControlId = Guid.Parse( "c55d49dd-62f5-4963-80cb-562d9f50f73d" );
            itemDimensioning.Key = Key16.Parse( "18864" );
            itemDimensioning.FormulaKey = Key16.Parse( "18800" );
            sizeSpecificDimensioningData = itemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid( "6010c7e4-e9b8-4079-98f4-7ae8c32312a8" );
            itemDimensioning.AddSizeSpecificDimensioningData( sizeSpecificDimensioningData );
            concreteDimensioningData = itemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse( "14305" );
            concreteDimensioningData.EndGradingPointKey = Key16.Parse( "14307" );
            concreteDimensioningData.Factor = 1.0;
            concreteDimensioningData.Offset = 1.5;
            itemDimensioning.AddConcreteDimensioningData( concreteDimensioningData );
            // Final write: the method ends with six items added, and each item's size-specific
            // record holds the same size id as the selected size.
            tableDimensioning.AddOrSet( itemDimensioning );
        }
    }
}
