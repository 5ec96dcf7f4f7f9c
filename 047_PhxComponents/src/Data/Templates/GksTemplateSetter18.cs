/*
 * Writes a fixed set of dimensioning items into a shape collection's grading data after selecting
 * one shape size. Five items are built in turn, for fabric pieces 61, 61, 63, 63 and 64. Each gets
 * horizontal orientation, a shared control GUID, its own key and a formula key. Each also gets one
 * size-specific entry and one or more concrete entries pairing start and end grading point keys
 * with a factor and an offset. The single temDimensioning variable is reused, so each item must
 * reach AddOrSet before the next CreateItem replaces it.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute pins the class's Type.GUID to this value instead of one generated from the
    /// type.
    /// </summary>
    [Guid("8f733c3f-8d67-42e2-864b-cce25e912cbc")]
    public sealed class GksTemplateSetter18  : IGksTemplateSetter 
    {
 
        public  void SetTemplateData  (  IShapeCollection shapeData  )  
        {
             	
             	
             	
             	
             	
             	
            // Each of the five size-specific entries below repeats this GUID and sets nothing
            // else, so they stay tied to the selected size.
            shapeData.Grading.SelectedShapeSizeId	=	Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

 	
                

                    // Unlike the measurement and formula setters, this one touches only the
                    // dimensioning table and uses a different ShapeTypeControlId.
                    ITableRefDimensioning					tDimensioning		=	shapeData.Grading.TableDimensioning;
                    ITableItemRefDimensioning				temDimensioning		=	tDimensioning.CreateItem();
                    temDimensioning.IsHorizontal							=	true;
                    temDimensioning.FabricPieceKey							=	Key16.Parse(@"61");
                    temDimensioning.ShapeTypeControlId						=	Guid.Parse(@"c55d49dd-62f5-4963-80cb-562d9f50f73d");
                    // Each key in this file is the first three digits of its formula key followed
                    // by the fabric piece key: 183 and 61 give 18361, and 188 and 64 give 18864.
                    temDimensioning.Key										=	Key16.Parse(@"18361");
                    temDimensioning.FormulaKey								=	Key16.Parse(@"18300");



                    // The size entry carries only the size GUID; no length is set on it, unlike
                    // the measurement entries of the other setters.
                    var f18_38 = temDimensioning.CreateSizeSpecificDimensioningData  (  )  
                    ;  

                    f18_38.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    temDimensioning.AddSizeSpecificDimensioningData (  f18_38  );




                    // Grading point keys for piece 61 start with 113, for piece 63 with 133 and
                    // for piece 64 with 143, so a copied block must have its point keys renumbered
                    // along with its piece.
                    IConcreteDimensioningData		cdd18_23	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_23.StartGradingPointKey				=   Key16.Parse ( @"11305" );
                    cdd18_23.EndGradingPointKey				    =   Key16.Parse ( @"11307" );
                    // Both piece-61 items use factor 2 and offset 1.5, while every entry for
                    // pieces 63 and 64 uses factor 1.
                    cdd18_23.Factor				                =   2.000000000;
                    cdd18_23.Offset		    	                =   1.500000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_23 );

                    // The item is complete here; the next statement replaces temDimensioning with
                    // a fresh item, so anything set after this call lands on the new one.
                    tDimensioning.AddOrSet  (  temDimensioning  )  ; 

 	
                
                    // This item is for the same piece 61 as the first item but uses a different
                    // key and formula key, 18261 and 18200.
                    temDimensioning										=	tDimensioning.CreateItem();
                    temDimensioning.IsHorizontal						=	true;
                    temDimensioning.FabricPieceKey						=	Key16.Parse(@"61");
                    temDimensioning.ShapeTypeControlId					=	Guid.Parse(@"c55d49dd-62f5-4963-80cb-562d9f50f73d");
                    temDimensioning.Key									=	Key16.Parse(@"18261");
                    temDimensioning.FormulaKey							=	Key16.Parse(@"18200");



                    var f18_41 = temDimensioning.CreateSizeSpecificDimensioningData  (  )  
                    ;  

                    f18_41.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    temDimensioning.AddSizeSpecificDimensioningData (  f18_41  );




                    IConcreteDimensioningData		cdd18_24	=	temDimensioning.CreateConcreteDimensioningData();
                    // Start and end are given as 11310 then 11308, in descending order, whereas
                    // the first item's entry runs from 11305 to 11307.
                    cdd18_24.StartGradingPointKey				=   Key16.Parse ( @"11310" );
                    cdd18_24.EndGradingPointKey				    =   Key16.Parse ( @"11308" );
                    cdd18_24.Factor				                =   2.000000000;
                    cdd18_24.Offset		    	                =   1.500000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_24 );

                    tDimensioning.AddOrSet  (  temDimensioning  )  ; 

 	
                
                    // Piece 63 gets three concrete entries, one per consecutive point pair
                    // 13301-13302, 13303-13304 and 13305-13306, with offsets -4, 6 and 10.
                    temDimensioning										=	tDimensioning.CreateItem();
                    temDimensioning.IsHorizontal						=	true;
                    temDimensioning.FabricPieceKey						=	Key16.Parse(@"63");
                    temDimensioning.ShapeTypeControlId					=	Guid.Parse(@"c55d49dd-62f5-4963-80cb-562d9f50f73d");
                    temDimensioning.Key									=	Key16.Parse(@"18763");
                    temDimensioning.FormulaKey							=	Key16.Parse(@"18700");



                    var f18_46 = temDimensioning.CreateSizeSpecificDimensioningData  (  )  
                    ;  

                    f18_46.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    temDimensioning.AddSizeSpecificDimensioningData (  f18_46  );




                    IConcreteDimensioningData		cdd18_28	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_28.StartGradingPointKey				=   Key16.Parse ( @"13301" );
                    cdd18_28.EndGradingPointKey				    =   Key16.Parse ( @"13302" );
                    cdd18_28.Factor				                =   1.000000000;
                    cdd18_28.Offset		    	                =   -4.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_28 );

                    IConcreteDimensioningData		cdd18_29	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_29.StartGradingPointKey				=   Key16.Parse ( @"13303" );
                    cdd18_29.EndGradingPointKey				    =   Key16.Parse ( @"13304" );
                    cdd18_29.Factor				                =   1.000000000;
                    cdd18_29.Offset		    	                =   6.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_29 );

                    IConcreteDimensioningData		cdd18_30	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_30.StartGradingPointKey				=   Key16.Parse ( @"13305" );
                    cdd18_30.EndGradingPointKey				    =   Key16.Parse ( @"13306" );
                    cdd18_30.Factor				                =   1.000000000;
                    cdd18_30.Offset		    	                =   10.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_30 );

                    tDimensioning.AddOrSet  (  temDimensioning  )  ; 

 	
                
                    // This item shares formula key 18800 with the piece-64 item below; their keys
                    // differ only in the piece digits, 18863 and 18864.
                    temDimensioning										=	tDimensioning.CreateItem();
                    temDimensioning.IsHorizontal						=	true;
                    temDimensioning.FabricPieceKey						=	Key16.Parse(@"63");
                    temDimensioning.ShapeTypeControlId					=	Guid.Parse(@"c55d49dd-62f5-4963-80cb-562d9f50f73d");
                    temDimensioning.Key									=	Key16.Parse(@"18863");
                    temDimensioning.FormulaKey							=	Key16.Parse(@"18800");



                    var f18_49 = temDimensioning.CreateSizeSpecificDimensioningData  (  )  
                    ;  

                    f18_49.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    temDimensioning.AddSizeSpecificDimensioningData (  f18_49  );




                    // Point 13305, already the start of the last entry of item 18763, is reused as
                    // a start here, now paired with 13307 and offset 1.5.
                    IConcreteDimensioningData		cdd18_31	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_31.StartGradingPointKey				=   Key16.Parse ( @"13305" );
                    cdd18_31.EndGradingPointKey				    =   Key16.Parse ( @"13307" );
                    cdd18_31.Factor				                =   1.000000000;
                    cdd18_31.Offset		    	                =   1.500000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_31 );

                    tDimensioning.AddOrSet  (  temDimensioning  )  ; 

 	
                
                    // Piece 64 combines both piece-63 patterns: the three entries of item 18763
                    // with points renumbered to 143xx, plus the 14305-14307 entry of item 18863.
                    temDimensioning										=	tDimensioning.CreateItem();
                    temDimensioning.IsHorizontal						=	true;
                    temDimensioning.FabricPieceKey						=	Key16.Parse(@"64");
                    temDimensioning.ShapeTypeControlId					=	Guid.Parse(@"c55d49dd-62f5-4963-80cb-562d9f50f73d");
                    temDimensioning.Key									=	Key16.Parse(@"18864");
                    temDimensioning.FormulaKey							=	Key16.Parse(@"18800");



                    var f18_50 = temDimensioning.CreateSizeSpecificDimensioningData  (  )  
                    ;  

                    f18_50.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    temDimensioning.AddSizeSpecificDimensioningData (  f18_50  );




                    IConcreteDimensioningData		cdd18_32	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_32.StartGradingPointKey				=   Key16.Parse ( @"14301" );
                    cdd18_32.EndGradingPointKey				    =   Key16.Parse ( @"14302" );
                    cdd18_32.Factor				                =   1.000000000;
                    cdd18_32.Offset		    	                =   -4.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_32 );

                    IConcreteDimensioningData		cdd18_33	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_33.StartGradingPointKey				=   Key16.Parse ( @"14303" );
                    cdd18_33.EndGradingPointKey				    =   Key16.Parse ( @"14304" );
                    cdd18_33.Factor				                =   1.000000000;
                    cdd18_33.Offset		    	                =   6.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_33 );

                    IConcreteDimensioningData		cdd18_34	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_34.StartGradingPointKey				=   Key16.Parse ( @"14305" );
                    cdd18_34.EndGradingPointKey				    =   Key16.Parse ( @"14306" );
                    cdd18_34.Factor				                =   1.000000000;
                    cdd18_34.Offset		    	                =   10.000000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_34 );

                    // Two entries in this item start at 14305; they differ in end point and
                    // offset, 14306 with 10 and 14307 with 1.5.
                    IConcreteDimensioningData		cdd18_35	=	temDimensioning.CreateConcreteDimensioningData();
                    cdd18_35.StartGradingPointKey				=   Key16.Parse ( @"14305" );
                    cdd18_35.EndGradingPointKey				    =   Key16.Parse ( @"14307" );
                    cdd18_35.Factor				                =   1.000000000;
                    cdd18_35.Offset		    	                =   1.500000000;

                    temDimensioning.AddConcreteDimensioningData ( cdd18_35 );

                    // This is the last of the five AddOrSet calls; nothing else is changed after
                    // it.
                    tDimensioning.AddOrSet  (  temDimensioning  )  ; 

 	
             	

        }
 
    }
}
