/*
 * Writes a fixed starting set of grading data into a shape collection. It selects one shape size,
 * adds a printable measurement under key 5300 with a length for that size, then adds formula 16900
 * that reads it. Each item is created by its own table, filled in, given one size-specific entry
 * and passed to that table's AddOrSet only once complete. The measurement is stored before the
 * formula that names its key.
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
    [Guid("578113d9-f756-493b-b246-6e97a0bd3cc6")]
    public sealed class GksTemplateSetter14  : IGksTemplateSetter 
    {
 
        public  void SetTemplateData  (  IShapeCollection shapeData  )  
        {
             	
             	
            // Every size-specific entry below repeats this same GUID, so changing the selected
            // size means changing them too.
            shapeData.Grading.SelectedShapeSizeId	=	Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

 	
                

                    ITableRefMeasurement					tMeasurement		=	shapeData.Grading.TableMeasurement;
                    ITableItemRefMeasurement				temMeasurement		=	tMeasurement.CreateItem();
                    temMeasurement.IsPrintOut								=	true;
                    temMeasurement.ShapeTypeControlId						=	Guid.Parse(@"bed19400-f0e6-436d-807e-9c9100a12f9d");
                    // The formula below reads this key both as [M5300] and as new Key16(5300); all
                    // three must match.
                    temMeasurement.Key										=	Key16.Parse(@"5300");
                    temMeasurement.Description								=	@"gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
                    ITableRefFormula						tFormula;
                    ITableItemRefFormula					temFormula;



                    var f14_247 = temMeasurement.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f14_247.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    f14_247.LengthInCm	=   24.00000000;

                    
                    temMeasurement.AddSizeSpecificMeasurementOrFormulaData (  f14_247  );


                    tMeasurement.AddOrSet  (  temMeasurement  )  ; 

 	
                
                    tFormula										=	shapeData.Grading.TableFormula;
                    temFormula										=	tFormula.CreateItem();
                    // With [M5300] at 24 from this template, the result is 24 minus the value
                    // under key 5500 minus what [P1.0] resolves to.
                    temFormula.FormulaExpression					=	"[M5300]-[M5500]-[P1.0]";
                    // There is one reference per measurement token in the expression; the [P1.0]
                    // term gets no entry.
                    temFormula.UsedMeasurementOrFormula				=	new UsedMeasurementOrFormulaReference[]												
                                                                        {
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) ),
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5500 ) )
                                                                        };
                    temFormula.ShapeTypeControlId					=	Guid.Parse( @"bed19400-f0e6-436d-807e-9c9100a12f9d" );
                    temFormula.Key									=	Key16.Parse( @"16900" );
                    temFormula.Description							=	@"gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";



                    var f14_248 = temFormula.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f14_248.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // The formula's entry for this size holds -1 where the measurement's entry
                    // holds 24.
                    f14_248.LengthInCm	=   -1.00000000;

                    
                    temFormula.AddSizeSpecificMeasurementOrFormulaData (  f14_248  );


                    tFormula.AddOrSet  (  temFormula  )  ; 

 	
             	
             	
             	
             	
             	
             	
             	
         }
 
     }
}
