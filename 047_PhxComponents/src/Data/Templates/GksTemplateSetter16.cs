/*
 * Writes a fixed starting set of grading data into a shape collection. It sets one selected shape
 * size, a printable measurement under key 5300 with a 21.5 cm length for that size, and formula
 * 16900, which combines that measurement with keys 5000 and 5100 through a square root. The
 * measurement is created, filled, given its size entry and passed to AddOrSet before the formula
 * is built the same way.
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
    [Guid("b0211b6e-4fb1-4927-aa18-ad7e6c9c7093")]
    public sealed class GksTemplateSetter16  : IGksTemplateSetter 
    {
 
        public  void SetTemplateData  (  IShapeCollection shapeData  )  
        {
             	
             	
            shapeData.Grading.SelectedShapeSizeId	=	Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

 	
                

                    ITableRefMeasurement					tMeasurement		=	shapeData.Grading.TableMeasurement;
                    ITableItemRefMeasurement				temMeasurement		=	tMeasurement.CreateItem();
                    temMeasurement.IsPrintOut								=	true;
                    temMeasurement.ShapeTypeControlId						=	Guid.Parse(@"bed19400-f0e6-436d-807e-9c9100a12f9d");
                    temMeasurement.Key										=	Key16.Parse(@"5300");
                    temMeasurement.Description								=	@"gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
                    ITableRefFormula						tFormula;
                    ITableItemRefFormula					temFormula;



                    var f16_24 = temMeasurement.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f16_24.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // 21.5 is the value [M5300] takes when the formula below is evaluated for the
                    // selected size.
                    f16_24.LengthInCm	=   21.50000000;

                    
                    temMeasurement.AddSizeSpecificMeasurementOrFormulaData (  f16_24  );


                    tMeasurement.AddOrSet  (  temMeasurement  )  ; 

 	
                
                    tFormula										=	shapeData.Grading.TableFormula;
                    temFormula										=	tFormula.CreateItem();
                    // By Pythagoras, this is the leg of a right triangle whose hypotenuse is
                    // [M5300] and whose other leg is half of [M5000]-[M5100]. For example, a
                    // difference of 10 gives sqrt(462.25 - 25) ≈ 20.91, and then [P1.0] is
                    // subtracted. The root's argument stays non-negative only while the difference
                    // is at most 43, twice 21.5.
                    temFormula.FormulaExpression					=	"Sqrt([M5300]*[M5300]-([M5000]-[M5100])*([M5000]-[M5100])/4)-[P1.0]";
                    // There are six entries, one per token occurrence in the expression, so 5300,
                    // 5000 and 5100 each appear twice.
                    temFormula.UsedMeasurementOrFormula				=	new UsedMeasurementOrFormulaReference[]												
                                                                        {
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5000 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5100 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5000 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5100 ) )
                                                                        };
                    temFormula.ShapeTypeControlId					=	Guid.Parse( @"bed19400-f0e6-436d-807e-9c9100a12f9d" );
                    temFormula.Key									=	Key16.Parse( @"16900" );
                    temFormula.Description							=	@"gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";



                    var f16_25 = temFormula.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f16_25.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // The formula's size entry stores -1, not a length.
                    f16_25.LengthInCm	=   -1.00000000;

                    
                    temFormula.AddSizeSpecificMeasurementOrFormulaData (  f16_25  );


                    tFormula.AddOrSet  (  temFormula  )  ; 

 	
             	
             	
             	
             	
             	
             	
             	
             	

        }
 
    }
}
