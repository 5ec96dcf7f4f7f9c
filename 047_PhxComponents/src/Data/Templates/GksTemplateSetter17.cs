/*
 * Writes a fixed starting set of grading data into a shape collection. It sets one selected shape
 * size, a printable measurement under key 5300 with a 34.6 cm length for that size, and formula
 * 16900, which reads that measurement together with keys 5000 and 5500. As in the neighbouring
 * setters, each item gets its properties and a single size entry before AddOrSet, and the
 * measurement table is filled first.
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
    [Guid("e41ebfe6-b72b-40dd-90d8-366def4919cc")]
    public sealed class GksTemplateSetter17  : IGksTemplateSetter 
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



                    var f17_28 = temMeasurement.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f17_28.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // [M5300] evaluates to 34.6 for the selected size, the one whose GUID is set
                    // on this entry.
                    f17_28.LengthInCm	=   34.60000000;

                    
                    temMeasurement.AddSizeSpecificMeasurementOrFormulaData (  f17_28  );


                    tMeasurement.AddOrSet  (  temMeasurement  )  ; 

 	
                
                    tFormula										=	shapeData.Grading.TableFormula;
                    temFormula										=	tFormula.CreateItem();
                    // Sqrt([M5300]^2 - [M5000]^2/4) is the leg of a right triangle whose
                    // hypotenuse is [M5300] and whose other leg is half of [M5000]. For example,
                    // [M5000] = 40 gives sqrt(1197.16 - 400) ≈ 28.23, from which [M5500] and
                    // [P1.0] are subtracted. The argument stays non-negative only while [M5000] is
                    // at most 69.2.
                    temFormula.FormulaExpression					=	"Sqrt([M5300]*[M5300]-[M5000]*[M5000]/4)-[M5500]-[P1.0]";
                    // There are five entries, one per measurement token in the expression: 5300
                    // and 5000 appear twice each, and 5500 once.
                    temFormula.UsedMeasurementOrFormula				=	new UsedMeasurementOrFormulaReference[]												
                                                                        {
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5000 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5000 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5500 ) )
                                                                        };
                    temFormula.ShapeTypeControlId					=	Guid.Parse( @"bed19400-f0e6-436d-807e-9c9100a12f9d" );
                    temFormula.Key									=	Key16.Parse( @"16900" );
                    temFormula.Description							=	@"gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";



                    var f17_29 = temFormula.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f17_29.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // The formula's size entry stores -1, as in the other setters' formula
                    // entries.
                    f17_29.LengthInCm	=   -1.00000000;

                    
                    temFormula.AddSizeSpecificMeasurementOrFormulaData (  f17_29  );


                    tFormula.AddOrSet  (  temFormula  )  ; 

 	
             	
             	
             	
             	
             	
             	
             	
             	

        }
 
    }
}
