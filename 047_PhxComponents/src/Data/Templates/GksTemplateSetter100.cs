/*
 * Fills a shape collection's grading tables with one template measurement and one template formula
 * for a single shape size. That size's GUID is first made the selected size and is then reused as
 * the ShapeSizeId of both rows' size-specific data. The measurement row (key 6600, 76 cm, marked
 * for printout) is added before the formula row (key 16700), whose expression reads measurement
 * 6600 and formula 15300. Both rows share one ShapeTypeControlId, and each row gets its Key before
 * it is passed to AddOrSet.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives this setter class a fixed GUID, distinct from the one on
    /// GksTemplateSetter99.
    /// </summary>
    [System.Runtime.InteropServices.Guid("4b7a4df5-5712-45aa-ae3e-c081199bf123")]
    public sealed class GksTemplateSetter100 : IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Table Measurement Data

            ITableRefMeasurement meas = shapeData.Grading.TableMeasurement;

            var me = meas.CreateItem();
            me.IsPrintOut = true;
            me.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
            me.Key = Key16.Parse("6600");
            me.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
            var ms = me.CreateSizeSpecificMeasurementOrFormulaData();
            ms.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ms.LengthInCm = 76;
            me.AddSizeSpecificMeasurementOrFormulaData(ms);
            meas.AddOrSet(me);

            #endregion Table Measurement Data

            #region Table Formula Data

            ITableRefFormula fo = shapeData.Grading.TableFormula;

            var fm = fo.CreateItem();
            // The M6600 and F15300 terms name the same two keys listed in UsedMeasurementOrFormula
            // below, one as a measurement and one as a formula, so editing the expression means
            // editing that list too.
            fm.FormulaExpression = "([M6600]-[F15300]/2)-[P1.45]";
            fm.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(6600)),
                                                                                   new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(15300)) };
            fm.ShapeTypeControlId = Guid.Parse("39f52eac-5cfe-4cdd-87ff-65f9ca0511bb");
            fm.Key = Key16.Parse("16700");
            fm.Description = "gid:{1e4b9d92-eee3-4494-b328-964a0d0db41c}";
            var sz = fm.CreateSizeSpecificMeasurementOrFormulaData();
            sz.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sz.LengthInCm = -1.0;
            fm.AddSizeSpecificMeasurementOrFormulaData(sz);
            fo.AddOrSet(fm);

            #endregion Table Formula Data
        }
    }
}
