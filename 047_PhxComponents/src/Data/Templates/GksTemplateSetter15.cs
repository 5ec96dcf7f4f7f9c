/*
 * Writes a fixed starting set of grading data into a shape collection. It selects one shape size,
 * stores a printable measurement with key 5300 and a 21 cm length for that size, and adds formula
 * 16900, which depends on that measurement alone. Both items follow the same sequence: CreateItem,
 * property setup, one size-specific entry, then AddOrSet, with the measurement added first.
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
    [Guid("59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7")]
    public sealed class GksTemplateSetter15  : IGksTemplateSetter 
    {
 
        public  void SetTemplateData  (  IShapeCollection shapeData  )  
        {
             	
             	
            shapeData.Grading.SelectedShapeSizeId	=	Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

 	
                

                    ITableRefMeasurement					tMeasurement		=	shapeData.Grading.TableMeasurement;
                    ITableItemRefMeasurement				temMeasurement		=	tMeasurement.CreateItem();
                    temMeasurement.IsPrintOut								=	true;
                    temMeasurement.ShapeTypeControlId						=	Guid.Parse(@"bed19400-f0e6-436d-807e-9c9100a12f9d");
                    // Formula 16900 refers to this key twice, as the [M5300] token and as new
                    // Key16(5300), so a change here must be made there as well.
                    temMeasurement.Key										=	Key16.Parse(@"5300");
                    temMeasurement.Description								=	@"gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
                    ITableRefFormula						tFormula;
                    ITableItemRefFormula					temFormula;



                    var f15_24 = temMeasurement.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f15_24.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // This length applies only to the selected size; it is the value [M5300] takes
                    // in the formula, giving 21 minus [P1.0].
                    f15_24.LengthInCm	=   21.00000000;

                    
                    temMeasurement.AddSizeSpecificMeasurementOrFormulaData (  f15_24  );


                    tMeasurement.AddOrSet  (  temMeasurement  )  ; 

 	
                
                    tFormula										=	shapeData.Grading.TableFormula;
                    temFormula										=	tFormula.CreateItem();
                    temFormula.FormulaExpression					=	"[M5300] - [P1.0]";
                    // There is a single reference because the expression reads only one
                    // measurement; the [P1.0] term has no entry.
                    temFormula.UsedMeasurementOrFormula				=	new UsedMeasurementOrFormulaReference[]												
                                                                        {
                                                                            new UsedMeasurementOrFormulaReference( true, new Key16( 5300 ) )
                                                                        };
                    temFormula.ShapeTypeControlId					=	Guid.Parse( @"bed19400-f0e6-436d-807e-9c9100a12f9d" );
                    temFormula.Key									=	Key16.Parse( @"16900" );
                    temFormula.Description							=	@"gid:{fdfe398b-29fb-49d3-81b7-fbcf5de3f627}";



                    var f15_25 = temFormula.CreateSizeSpecificMeasurementOrFormulaData  (  )  
                    ;  

                    f15_25.ShapeSizeId	=	new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

                    // The formula's size entry stores -1 here, as the formula entries of the other
                    // setters in this namespace do, rather than a length.
                    f15_25.LengthInCm	=   -1.00000000;

                    
                    temFormula.AddSizeSpecificMeasurementOrFormulaData (  f15_25  );


                    tFormula.AddOrSet  (  temFormula  )  ; 

 	
             	
             	
             	
             	
             	
             	
             	
             	

        }
 
    }
}
