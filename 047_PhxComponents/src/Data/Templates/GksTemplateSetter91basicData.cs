/*
 * Fills a shape collection with one fixed template. It writes grading tables for measurements, two
 * derived formulas, dimensioning, grading points and three fabric pieces, then an ordered
 * measurement list in custom metadata, the base size, and one single shape per fabric piece with
 * its outline lines and a mark. Rows refer to each other by Key16 values and one size GUID, not by
 * object references, so a row often names a grading point, measurement, formula or piece that is
 * only added further down. All keys, lengths and identifiers are literals; the collection is the
 * only input. Table rows go through AddOrSet, but the metadata list grows with AddRange and every
 * shape comes from CreateNewSingleShape, so a second call on the same collection repeats those
 * parts.
 */
namespace Phx.Components.Data.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// Sets template data: 91basicData
    /// </summary>
    public sealed class GksTemplateSetter91basicData : IGksTemplateSetter
    {
        /// <summary>
        /// Sets default data to the specified shape.
        /// </summary>
        /// <param name="shapeData">The shape.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
    // === MeasurementTable === //
    shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // The measurement table is fetched once and reused for every row. Each row goes through the
    // same steps: CreateItem, set flags, control id, key and description, build one size-specific
    // entry for the single size GUID, attach it, then AddOrSet. The 25 keys written here, 5000 to
    // 6700 and 7200 to 7800, are the measurement keys that the sequence metadata lists later. A
    // new measurement row therefore also needs its key added there, or it is left out of that
    // order.
    var table_45ced371_5c9e_42c0_b391_3c8db18ddd1f = shapeData.Grading.TableMeasurement;
    // First measurement row. Keys step by 100 from 5000, which leaves free numbers between them.
    // The dimensioning keys further down build on this scheme: measurement 6300 on piece 51 gives
    // dimension key 6351.
    var item_41b04ca1_8331_4e36_b3ab_f254ed4e430d = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    // IsPrintOut is set true on the 18 rows from 5000 to 6700. The seven rows from 7200 to 7800
    // skip this assignment and keep whatever value CreateItem gives them.
    item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.IsPrintOut = true;
    // Every measurement and formula row carries this same control id. Dimensioning, grading point
    // and fabric piece rows use other ids, so copy this one when adding a measurement or formula
    // row.
    item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Other data refers to a measurement through this key: the sequence metadata, the
    // MeasurementKey of dimensioning rows, and the bracketed [M…] references inside formula
    // expressions. Renumbering a row here without changing those places leaves them naming a key
    // that no row holds.
    item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.Key = Key16.Parse("5000");
    // The description is kept exactly as written and is not parsed or checked here. Each
    // measurement row carries a different one.
    item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.Description = "gid:{ebb57bc1-c73d-479c-b426-4440c9de947a}";
    // The size-specific entry is created by the row itself and holds the length for one size. It
    // only belongs to the row once AddSizeSpecificMeasurementOrFormulaData attaches it further
    // down.
    var sizeSpecificData_2b9d51dc_7df1_4858_b424_c01d79657059 = item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.CreateSizeSpecificMeasurementOrFormulaData();
    // The size GUID must equal the one stored in SelectedShapeSizeId and the one looked up in
    // ShapeSizes near the end. All three are written as the same literal. Guid.Parse and new Guid
    // read this string form alike. If one copy differs, the length is filed under a size the rest
    // of the template never uses.
    sizeSpecificData_2b9d51dc_7df1_4858_b424_c01d79657059.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // LengthInCm takes a double (see the 0.8 assignment further down). Here it holds whole
    // centimetres for the one size; across the table the values run from 0.8 to 62.
    sizeSpecificData_2b9d51dc_7df1_4858_b424_c01d79657059.LengthInCm = 50;
    // The entry is attached only after its ShapeSizeId and LengthInCm are set, so the row receives
    // a complete entry.
    item_41b04ca1_8331_4e36_b3ab_f254ed4e430d.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_2b9d51dc_7df1_4858_b424_c01d79657059);
    // AddOrSet comes last, after key, description and size data are in place, so the table
    // receives a finished row.
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_41b04ca1_8331_4e36_b3ab_f254ed4e430d);
    // Row 5100 with 40 cm. From here to 6700 the block repeats the same steps; only the variable
    // names, key, description and length change.
    var item_4cc5d1a8_95e1_4cea_8767_77aa300f271f = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.IsPrintOut = true;
    item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.Key = Key16.Parse("5100");
    item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.Description = "gid:{3cb9ff39-7725-4f83-aad9-6ffcd31976a6}";
    var sizeSpecificData_c85c0fde_3d91_486e_8805_03b59cb66fae = item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_c85c0fde_3d91_486e_8805_03b59cb66fae.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_c85c0fde_3d91_486e_8805_03b59cb66fae.LengthInCm = 40;
    item_4cc5d1a8_95e1_4cea_8767_77aa300f271f.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_c85c0fde_3d91_486e_8805_03b59cb66fae);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_4cc5d1a8_95e1_4cea_8767_77aa300f271f);
    var item_75f84675_54b1_4e33_a409_9dd5c98da067 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_75f84675_54b1_4e33_a409_9dd5c98da067.IsPrintOut = true;
    item_75f84675_54b1_4e33_a409_9dd5c98da067.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_75f84675_54b1_4e33_a409_9dd5c98da067.Key = Key16.Parse("5200");
    item_75f84675_54b1_4e33_a409_9dd5c98da067.Description = "gid:{c86bb8e2-0b3f-4236-9a38-c264bd5494ba}";
    var sizeSpecificData_c274a37e_ff8b_4d44_8203_295046d2dac8 = item_75f84675_54b1_4e33_a409_9dd5c98da067.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_c274a37e_ff8b_4d44_8203_295046d2dac8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_c274a37e_ff8b_4d44_8203_295046d2dac8.LengthInCm = 62;
    item_75f84675_54b1_4e33_a409_9dd5c98da067.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_c274a37e_ff8b_4d44_8203_295046d2dac8);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_75f84675_54b1_4e33_a409_9dd5c98da067);
    var item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.IsPrintOut = true;
    item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.Key = Key16.Parse("5300");
    item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.Description = "gid:{0ce66b4d-7b73-4a71-9e0e-f99c1e9df108}";
    var sizeSpecificData_d89c0f2c_aa29_4689_a71e_feab8b16a2d3 = item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_d89c0f2c_aa29_4689_a71e_feab8b16a2d3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_d89c0f2c_aa29_4689_a71e_feab8b16a2d3.LengthInCm = 21;
    item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_d89c0f2c_aa29_4689_a71e_feab8b16a2d3);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_7abd4c2f_cbfa_4807_b123_49e3c6ae7d15);
    var item_376aa064_86e5_461b_8b74_5a7ff9d279a1 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_376aa064_86e5_461b_8b74_5a7ff9d279a1.IsPrintOut = true;
    item_376aa064_86e5_461b_8b74_5a7ff9d279a1.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_376aa064_86e5_461b_8b74_5a7ff9d279a1.Key = Key16.Parse("5400");
    item_376aa064_86e5_461b_8b74_5a7ff9d279a1.Description = "gid:{22e4d824-d958-4d63-9c3b-2c6fb06ef99e}";
    var sizeSpecificData_15cdffcb_8be7_4ad1_9b83_7b366bca54d5 = item_376aa064_86e5_461b_8b74_5a7ff9d279a1.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_15cdffcb_8be7_4ad1_9b83_7b366bca54d5.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_15cdffcb_8be7_4ad1_9b83_7b366bca54d5.LengthInCm = 37;
    item_376aa064_86e5_461b_8b74_5a7ff9d279a1.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_15cdffcb_8be7_4ad1_9b83_7b366bca54d5);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_376aa064_86e5_461b_8b74_5a7ff9d279a1);
    var item_7bf80880_4e90_4467_9077_bde020aee90d = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_7bf80880_4e90_4467_9077_bde020aee90d.IsPrintOut = true;
    item_7bf80880_4e90_4467_9077_bde020aee90d.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_7bf80880_4e90_4467_9077_bde020aee90d.Key = Key16.Parse("5500");
    item_7bf80880_4e90_4467_9077_bde020aee90d.Description = "gid:{3cef5342-fd0c-4436-9b05-c3e47197e9dd}";
    var sizeSpecificData_e4fa9d69_dc30_49bd_b888_e1246889064a = item_7bf80880_4e90_4467_9077_bde020aee90d.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_e4fa9d69_dc30_49bd_b888_e1246889064a.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Row 5500 holds 3 cm. Several rows share small lengths: 3 cm also appears at 6200, 7300 and
    // 7800.
    sizeSpecificData_e4fa9d69_dc30_49bd_b888_e1246889064a.LengthInCm = 3;
    item_7bf80880_4e90_4467_9077_bde020aee90d.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_e4fa9d69_dc30_49bd_b888_e1246889064a);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_7bf80880_4e90_4467_9077_bde020aee90d);
    var item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.IsPrintOut = true;
    item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.Key = Key16.Parse("5600");
    item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.Description = "gid:{8622165d-9a11-46fa-aacd-6b6411c4626e}";
    var sizeSpecificData_d542d2b7_9556_40d3_be92_5045cb1ec5c0 = item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_d542d2b7_9556_40d3_be92_5045cb1ec5c0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_d542d2b7_9556_40d3_be92_5045cb1ec5c0.LengthInCm = 16;
    item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_d542d2b7_9556_40d3_be92_5045cb1ec5c0);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_0a26a8fa_0f23_488f_8d7e_eb7fb27ea2a2);
    var item_b4d8629c_8c71_4a91_1a61_509e73445142 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_b4d8629c_8c71_4a91_1a61_509e73445142.IsPrintOut = true;
    item_b4d8629c_8c71_4a91_1a61_509e73445142.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_b4d8629c_8c71_4a91_1a61_509e73445142.Key = Key16.Parse("5700");
    item_b4d8629c_8c71_4a91_1a61_509e73445142.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
    var sizeSpecificData_6b25ddef_a9cc_42a4_9ccc_22030a8555f3 = item_b4d8629c_8c71_4a91_1a61_509e73445142.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_6b25ddef_a9cc_42a4_9ccc_22030a8555f3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_6b25ddef_a9cc_42a4_9ccc_22030a8555f3.LengthInCm = 7;
    item_b4d8629c_8c71_4a91_1a61_509e73445142.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_6b25ddef_a9cc_42a4_9ccc_22030a8555f3);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_b4d8629c_8c71_4a91_1a61_509e73445142);
    var item_7eae5dda_c8a6_4d32_9156_8f588e711af2 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_7eae5dda_c8a6_4d32_9156_8f588e711af2.IsPrintOut = true;
    item_7eae5dda_c8a6_4d32_9156_8f588e711af2.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_7eae5dda_c8a6_4d32_9156_8f588e711af2.Key = Key16.Parse("5800");
    item_7eae5dda_c8a6_4d32_9156_8f588e711af2.Description = "gid:{f3ec2a73-5850-4aa0-bc84-d4778839d60c}";
    var sizeSpecificData_f5dab039_81ab_4cb2_a570_45a373f7b063 = item_7eae5dda_c8a6_4d32_9156_8f588e711af2.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_f5dab039_81ab_4cb2_a570_45a373f7b063.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Row 5800 holds 2 cm, the smallest whole-number length in the table.
    sizeSpecificData_f5dab039_81ab_4cb2_a570_45a373f7b063.LengthInCm = 2;
    item_7eae5dda_c8a6_4d32_9156_8f588e711af2.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_f5dab039_81ab_4cb2_a570_45a373f7b063);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_7eae5dda_c8a6_4d32_9156_8f588e711af2);
    var item_8f5da846_91ae_4412_addd_d6a04b380157 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_8f5da846_91ae_4412_addd_d6a04b380157.IsPrintOut = true;
    item_8f5da846_91ae_4412_addd_d6a04b380157.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_8f5da846_91ae_4412_addd_d6a04b380157.Key = Key16.Parse("5900");
    item_8f5da846_91ae_4412_addd_d6a04b380157.Description = "gid:{f5765b6a-8bac-4830-8c9e-84be78b319b5}";
    var sizeSpecificData_2b9a1b04_d22b_4b5a_8076_25b6849a02a8 = item_8f5da846_91ae_4412_addd_d6a04b380157.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_2b9a1b04_d22b_4b5a_8076_25b6849a02a8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_2b9a1b04_d22b_4b5a_8076_25b6849a02a8.LengthInCm = 46;
    item_8f5da846_91ae_4412_addd_d6a04b380157.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_2b9a1b04_d22b_4b5a_8076_25b6849a02a8);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_8f5da846_91ae_4412_addd_d6a04b380157);
    var item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.IsPrintOut = true;
    item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6000 holds 42 cm. No dimensioning row or formula names it; it appears only here and in
    // the sequence metadata.
    item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.Key = Key16.Parse("6000");
    item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.Description = "gid:{248149ab-5872-45f8-96c7-c9afc06be880}";
    var sizeSpecificData_e543a8b3_ce8f_4be2_8c63_fe09606effb0 = item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_e543a8b3_ce8f_4be2_8c63_fe09606effb0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_e543a8b3_ce8f_4be2_8c63_fe09606effb0.LengthInCm = 42;
    item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_e543a8b3_ce8f_4be2_8c63_fe09606effb0);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_7f0b525a_7a98_4def_ac6b_4aafe55e82ae);
    var item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.IsPrintOut = true;
    item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6100 holds 48 cm. The horizontal dimensioning rows 6151 and 6152 name this key as their
    // MeasurementKey.
    item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.Key = Key16.Parse("6100");
    item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.Description = "gid:{967282bb-59c0-4e16-a291-f382ebcb4e3a}";
    var sizeSpecificData_3bf970fc_1ba3_49bf_929a_5aa929f276b6 = item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_3bf970fc_1ba3_49bf_929a_5aa929f276b6.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_3bf970fc_1ba3_49bf_929a_5aa929f276b6.LengthInCm = 48;
    item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_3bf970fc_1ba3_49bf_929a_5aa929f276b6);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_1c1f73e3_577e_4efe_904c_1a23ea67c4a2);
    var item_77c23c70_de0d_45b3_be52_378d4ec6adbe = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_77c23c70_de0d_45b3_be52_378d4ec6adbe.IsPrintOut = true;
    item_77c23c70_de0d_45b3_be52_378d4ec6adbe.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_77c23c70_de0d_45b3_be52_378d4ec6adbe.Key = Key16.Parse("6200");
    item_77c23c70_de0d_45b3_be52_378d4ec6adbe.Description = "gid:{e151aba2-8ade-4db7-ba04-3ab5ef7e5cf2}";
    var sizeSpecificData_6c1abed7_5c63_4b5c_8f79_dbec96260632 = item_77c23c70_de0d_45b3_be52_378d4ec6adbe.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_6c1abed7_5c63_4b5c_8f79_dbec96260632.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_6c1abed7_5c63_4b5c_8f79_dbec96260632.LengthInCm = 3;
    item_77c23c70_de0d_45b3_be52_378d4ec6adbe.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_6c1abed7_5c63_4b5c_8f79_dbec96260632);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_77c23c70_de0d_45b3_be52_378d4ec6adbe);
    var item_9ab56c38_7c78_42c3_95c9_3d0fe281b220 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.IsPrintOut = true;
    item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6300 holds 5 cm. It is named by dimensioning rows 6351 and 6352, the spans from x302 to
    // x304 on pieces 51 and 52.
    item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.Key = Key16.Parse("6300");
    item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.Description = "gid:{48ad3076-ff33-45d2-9b79-62e5fe2e21c0}";
    var sizeSpecificData_6cb9d70b_b732_4228_8714_1a87fded914b = item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_6cb9d70b_b732_4228_8714_1a87fded914b.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_6cb9d70b_b732_4228_8714_1a87fded914b.LengthInCm = 5;
    item_9ab56c38_7c78_42c3_95c9_3d0fe281b220.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_6cb9d70b_b732_4228_8714_1a87fded914b);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_9ab56c38_7c78_42c3_95c9_3d0fe281b220);
    var item_589c2f69_7672_4a28_8a99_4b26c94a38d4 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_589c2f69_7672_4a28_8a99_4b26c94a38d4.IsPrintOut = true;
    item_589c2f69_7672_4a28_8a99_4b26c94a38d4.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6400, also 5 cm, is named only by dimensioning row 6453 on piece 53.
    item_589c2f69_7672_4a28_8a99_4b26c94a38d4.Key = Key16.Parse("6400");
    item_589c2f69_7672_4a28_8a99_4b26c94a38d4.Description = "gid:{572c5066-b7a4-4c5e-94c6-f133eb5a816b}";
    var sizeSpecificData_a65cd557_93b4_4c82_9f26_a7228a61e27a = item_589c2f69_7672_4a28_8a99_4b26c94a38d4.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_a65cd557_93b4_4c82_9f26_a7228a61e27a.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_a65cd557_93b4_4c82_9f26_a7228a61e27a.LengthInCm = 5;
    item_589c2f69_7672_4a28_8a99_4b26c94a38d4.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_a65cd557_93b4_4c82_9f26_a7228a61e27a);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_589c2f69_7672_4a28_8a99_4b26c94a38d4);
    var item_8e19213d_afde_4fdc_8085_13f1d80814fe = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_8e19213d_afde_4fdc_8085_13f1d80814fe.IsPrintOut = true;
    item_8e19213d_afde_4fdc_8085_13f1d80814fe.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6500 holds 10 cm and feeds formula 15400. If [M6500] reads this stored 10, the
    // expression gives 10 * 2 * 1.25 = 25.
    item_8e19213d_afde_4fdc_8085_13f1d80814fe.Key = Key16.Parse("6500");
    item_8e19213d_afde_4fdc_8085_13f1d80814fe.Description = "gid:{0c5614c8-51e6-4186-bbc4-4bc29e487b53}";
    var sizeSpecificData_6d21f517_a158_4349_8713_89d91dd585aa = item_8e19213d_afde_4fdc_8085_13f1d80814fe.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_6d21f517_a158_4349_8713_89d91dd585aa.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_6d21f517_a158_4349_8713_89d91dd585aa.LengthInCm = 10;
    item_8e19213d_afde_4fdc_8085_13f1d80814fe.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_6d21f517_a158_4349_8713_89d91dd585aa);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_8e19213d_afde_4fdc_8085_13f1d80814fe);
    var item_7be82204_3839_495b_891d_6c1146ba64ea = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_7be82204_3839_495b_891d_6c1146ba64ea.IsPrintOut = true;
    item_7be82204_3839_495b_891d_6c1146ba64ea.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_7be82204_3839_495b_891d_6c1146ba64ea.Key = Key16.Parse("6600");
    item_7be82204_3839_495b_891d_6c1146ba64ea.Description = "gid:{8484f5e5-a544-45b8-bd87-27262d5b9a57}";
    var sizeSpecificData_89346151_8382_41ac_bee5_998dc72e863f = item_7be82204_3839_495b_891d_6c1146ba64ea.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_89346151_8382_41ac_bee5_998dc72e863f.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Row 6600 holds 56 cm, the second largest length after 5200's 62 cm.
    sizeSpecificData_89346151_8382_41ac_bee5_998dc72e863f.LengthInCm = 56;
    item_7be82204_3839_495b_891d_6c1146ba64ea.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_89346151_8382_41ac_bee5_998dc72e863f);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_7be82204_3839_495b_891d_6c1146ba64ea);
    var item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.IsPrintOut = true;
    item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Row 6700 holds 17 cm and feeds formula 15500. With [M6700] read as 17, the expression gives
    // 17 * 2 * 1.05 = 35.7.
    item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.Key = Key16.Parse("6700");
    item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.Description = "gid:{1578136b-89ca-4814-b50d-5d4186f70c2c}";
    var sizeSpecificData_f189890b_e847_43a5_8570_fbc714f11ff3 = item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_f189890b_e847_43a5_8570_fbc714f11ff3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_f189890b_e847_43a5_8570_fbc714f11ff3.LengthInCm = 17;
    item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_f189890b_e847_43a5_8570_fbc714f11ff3);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_184a6be0_54f6_4cee_870e_3b5ad1ed8af7);
    // Rows 7200 to 7800 set no IsPrintOut. Otherwise they are built the same way as the rows
    // above, and their keys still appear in the sequence metadata after 6700.
    var item_2c439f91_eef4_4e1c_a713_d9d293392db7 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_2c439f91_eef4_4e1c_a713_d9d293392db7.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_2c439f91_eef4_4e1c_a713_d9d293392db7.Key = Key16.Parse("7200");
    item_2c439f91_eef4_4e1c_a713_d9d293392db7.Description = "gid:{fadb9590-5967-4754-9b3a-2ad230883399}";
    var sizeSpecificData_19aacee9_908b_4cce_89d6_cfee0c84ba9b = item_2c439f91_eef4_4e1c_a713_d9d293392db7.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_19aacee9_908b_4cce_89d6_cfee0c84ba9b.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_19aacee9_908b_4cce_89d6_cfee0c84ba9b.LengthInCm = 7;
    item_2c439f91_eef4_4e1c_a713_d9d293392db7.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_19aacee9_908b_4cce_89d6_cfee0c84ba9b);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_2c439f91_eef4_4e1c_a713_d9d293392db7);
    var item_caff8154_c668_45f3_93e6_e3eaab7b07be = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_caff8154_c668_45f3_93e6_e3eaab7b07be.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_caff8154_c668_45f3_93e6_e3eaab7b07be.Key = Key16.Parse("7300");
    item_caff8154_c668_45f3_93e6_e3eaab7b07be.Description = "gid:{374e6478-1e66-407f-be0b-ea52dbe3e332}";
    var sizeSpecificData_33f73258_e533_4ed6_ae55_8f05946abbc4 = item_caff8154_c668_45f3_93e6_e3eaab7b07be.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_33f73258_e533_4ed6_ae55_8f05946abbc4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_33f73258_e533_4ed6_ae55_8f05946abbc4.LengthInCm = 3;
    item_caff8154_c668_45f3_93e6_e3eaab7b07be.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_33f73258_e533_4ed6_ae55_8f05946abbc4);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_caff8154_c668_45f3_93e6_e3eaab7b07be);
    var item_f3a2f5eb_6548_4376_8d9a_14efe7e27679 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_f3a2f5eb_6548_4376_8d9a_14efe7e27679.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_f3a2f5eb_6548_4376_8d9a_14efe7e27679.Key = Key16.Parse("7400");
    item_f3a2f5eb_6548_4376_8d9a_14efe7e27679.Description = "gid:{ab05b22a-d71d-4a80-b00d-3ee6076617fe}";
    var sizeSpecificData_638920f4_3cf3_493f_8f7f_dfe0a2d5e8f5 = item_f3a2f5eb_6548_4376_8d9a_14efe7e27679.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_638920f4_3cf3_493f_8f7f_dfe0a2d5e8f5.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_638920f4_3cf3_493f_8f7f_dfe0a2d5e8f5.LengthInCm = 6;
    item_f3a2f5eb_6548_4376_8d9a_14efe7e27679.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_638920f4_3cf3_493f_8f7f_dfe0a2d5e8f5);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_f3a2f5eb_6548_4376_8d9a_14efe7e27679);
    var item_2b60c001_edbb_42e6_885b_c4a441455b70 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_2b60c001_edbb_42e6_885b_c4a441455b70.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_2b60c001_edbb_42e6_885b_c4a441455b70.Key = Key16.Parse("7500");
    item_2b60c001_edbb_42e6_885b_c4a441455b70.Description = "gid:{abae6647-0e1e-425c-a0ea-bed7a5f90d12}";
    var sizeSpecificData_f8f0d076_b3ff_48e3_9ffe_88a16afdc1dd = item_2b60c001_edbb_42e6_885b_c4a441455b70.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_f8f0d076_b3ff_48e3_9ffe_88a16afdc1dd.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Row 7500 holds 1 cm.
    sizeSpecificData_f8f0d076_b3ff_48e3_9ffe_88a16afdc1dd.LengthInCm = 1;
    item_2b60c001_edbb_42e6_885b_c4a441455b70.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_f8f0d076_b3ff_48e3_9ffe_88a16afdc1dd);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_2b60c001_edbb_42e6_885b_c4a441455b70);
    var item_dcffa161_5e93_4847_9eee_41b0698fc271 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_dcffa161_5e93_4847_9eee_41b0698fc271.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_dcffa161_5e93_4847_9eee_41b0698fc271.Key = Key16.Parse("7600");
    item_dcffa161_5e93_4847_9eee_41b0698fc271.Description = "gid:{76384f82-6c92-4637-b5b4-fa6aae134957}";
    var sizeSpecificData_06845c34_b9c8_4ecf_9662_d9bf4419ccaa = item_dcffa161_5e93_4847_9eee_41b0698fc271.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_06845c34_b9c8_4ecf_9662_d9bf4419ccaa.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // 0.8 is the only fractional length in the table. The literal has no suffix, which compiles
    // only because LengthInCm is a double.
    sizeSpecificData_06845c34_b9c8_4ecf_9662_d9bf4419ccaa.LengthInCm = 0.8;
    item_dcffa161_5e93_4847_9eee_41b0698fc271.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_06845c34_b9c8_4ecf_9662_d9bf4419ccaa);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_dcffa161_5e93_4847_9eee_41b0698fc271);
    var item_65ec720c_fff7_494f_a94d_56810dbd2154 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_65ec720c_fff7_494f_a94d_56810dbd2154.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_65ec720c_fff7_494f_a94d_56810dbd2154.Key = Key16.Parse("7700");
    item_65ec720c_fff7_494f_a94d_56810dbd2154.Description = "gid:{6132420e-8f5e-4998-bcb0-2251d53c70c6}";
    var sizeSpecificData_af873c78_673b_4d6e_a066_3f25cbe40ab9 = item_65ec720c_fff7_494f_a94d_56810dbd2154.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_af873c78_673b_4d6e_a066_3f25cbe40ab9.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Row 7700 holds 12 cm.
    sizeSpecificData_af873c78_673b_4d6e_a066_3f25cbe40ab9.LengthInCm = 12;
    item_65ec720c_fff7_494f_a94d_56810dbd2154.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_af873c78_673b_4d6e_a066_3f25cbe40ab9);
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_65ec720c_fff7_494f_a94d_56810dbd2154);
    var item_99cbed23_5905_484e_aceb_c5cb251dc522 = table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.CreateItem();
    item_99cbed23_5905_484e_aceb_c5cb251dc522.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_99cbed23_5905_484e_aceb_c5cb251dc522.Key = Key16.Parse("7800");
    item_99cbed23_5905_484e_aceb_c5cb251dc522.Description = "gid:{6ede75f2-aacc-4abf-898e-e0b7e16acaed}";
    var sizeSpecificData_f37dc1f7_c60c_4fef_bc6b_2c2469941c01 = item_99cbed23_5905_484e_aceb_c5cb251dc522.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_f37dc1f7_c60c_4fef_bc6b_2c2469941c01.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    sizeSpecificData_f37dc1f7_c60c_4fef_bc6b_2c2469941c01.LengthInCm = 3;
    item_99cbed23_5905_484e_aceb_c5cb251dc522.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_f37dc1f7_c60c_4fef_bc6b_2c2469941c01);
    // The last measurement row. The sequence metadata lists 7800 just before the two formula keys.
    table_45ced371_5c9e_42c0_b391_3c8db18ddd1f.AddOrSet(item_99cbed23_5905_484e_aceb_c5cb251dc522);

    // === FormulaTable === //
    var table_f173c95e_1ba8_4073_92bb_7a36791861f0 = shapeData.Grading.TableFormula;
    // The formula table is filled after the measurement table, so the measurement keys 6500 and
    // 6700 that the formulas read already have rows. The formula keys 15400 and 15500 lie far
    // above the measurement range. Horizontal dimensioning rows on piece 53 name them through
    // FormulaKey.
    var item_2b74d759_0214_454a_a31a_1adfc8e9d89c = table_f173c95e_1ba8_4073_92bb_7a36791861f0.CreateItem();
    // The expression names the measurement in brackets, as M followed by its key. With 6500 at 10
    // cm the value traces to 10 * 2 * 1.25 = 25. If the bracketed key changes, the reference array
    // on the next line must change with it.
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.FormulaExpression = "[M6500]*2*1.25";
    // The reference array lists each key the expression reads, flagged as a measurement. It is
    // built with new Key16(6500) rather than Key16.Parse, from the same number as the bracket. An
    // expression that reads more keys needs one entry per key here.
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(6500)) };
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    // Dimensioning row 15453 names 15400 as its FormulaKey, and the key appears in the sequence
    // metadata after the measurements.
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.Key = Key16.Parse("15400");
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.Description = "gid:{70dde7c6-37a6-4a2c-b3e8-b147fc0bdc19}";
    var sizeSpecificData_a6a5894a_f930_4383_979b_123aae12ecaf = item_2b74d759_0214_454a_a31a_1adfc8e9d89c.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_a6a5894a_f930_4383_979b_123aae12ecaf.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Formula rows still get a size-specific entry for the same size GUID. They store -1 here,
    // whereas every measurement row stores a length of 0.8 or more.
    sizeSpecificData_a6a5894a_f930_4383_979b_123aae12ecaf.LengthInCm = -1;
    item_2b74d759_0214_454a_a31a_1adfc8e9d89c.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_a6a5894a_f930_4383_979b_123aae12ecaf);
    table_f173c95e_1ba8_4073_92bb_7a36791861f0.AddOrSet(item_2b74d759_0214_454a_a31a_1adfc8e9d89c);
    var item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f = table_f173c95e_1ba8_4073_92bb_7a36791861f0.CreateItem();
    // Built like the first formula, with a different measurement and factor. With [M6700] read as
    // the stored 17, the expression gives 17 * 2 * 1.05 = 35.7.
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.FormulaExpression = "[M6700]*2*1.05";
    // The single reference names 6700 as a measurement, matching the bracketed key in the
    // expression.
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(6700)) };
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.ShapeTypeControlId = Guid.Parse("c729bd38-647c-44c6-8ed9-7333e5f47716");
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.Key = Key16.Parse("15500");
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.Description = "gid:{535a6e6c-0f3c-4565-b551-7a3c131ae7b8}";
    var sizeSpecificData_2fafe353_35c0_4d52_a478_915172f20408 = item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.CreateSizeSpecificMeasurementOrFormulaData();
    sizeSpecificData_2fafe353_35c0_4d52_a478_915172f20408.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    // Like the first formula row, the size entry holds -1 rather than a measured length.
    sizeSpecificData_2fafe353_35c0_4d52_a478_915172f20408.LengthInCm = -1;
    item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData_2fafe353_35c0_4d52_a478_915172f20408);
    // Row 15500 is named by dimensioning row 15553 and closes the sequence metadata list.
    table_f173c95e_1ba8_4073_92bb_7a36791861f0.AddOrSet(item_6a3ae625_501e_4e98_bd79_2b1079f8cd6f);

    // === DimensioningTable === //
    var table_72953c85_f68d_4386_855a_63ece4fd333e = shapeData.Grading.TableDimensioning;
    // Dimensioning rows tie a measurement or formula key to a fabric piece and to one or more
    // spans between grading points. A row's key is the measured key with the piece key in its last
    // two digits: measurement 6300 on piece 51 gives 6351, formula 15400 on piece 53 gives 15453.
    // The grading points these rows name are added later, in the grading point table.
    var item_54343199_8b0f_4b69_b641_6c17ae201fa7 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    // Piece 51 is defined in the fabric piece table at the end of the grading section, where it is
    // the Front, Individual piece.
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.FabricPieceKey = Key16.Parse("51");
    // Dimensioning rows for pieces 51 and 52 share this control id, and so do the grading points
    // of those pieces from x303 on. Piece 53 uses a different one.
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    // 6351 is 6300 with piece 51 in the last two digits.
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.Key = Key16.Parse("6351");
    // Rows without IsHorizontal name 6300 or 6400 (5 cm each) and span x302 to x304. Rows with
    // IsHorizontal name 6100 or a formula.
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.MeasurementKey = Key16.Parse("6300");
    // Each dimensioning row gets a size-specific entry for the one size. Unlike measurement rows,
    // only the size GUID is set before it is attached; no length is stored on it.
    var sizeSpecificData_889b0eb3_205d_46f6_bf4d_293460fd24a1 = item_54343199_8b0f_4b69_b641_6c17ae201fa7.CreateSizeSpecificDimensioningData();
    sizeSpecificData_889b0eb3_205d_46f6_bf4d_293460fd24a1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.AddSizeSpecificDimensioningData(sizeSpecificData_889b0eb3_205d_46f6_bf4d_293460fd24a1);
    // The concrete data is one span between two grading points, both on piece 51 (keys 13xx), with
    // a factor and an offset. A row can hold several spans, as the horizontal rows below do.
    var concreteData_6cc97897_a563_4a37_b116_373dc3550d3d = item_54343199_8b0f_4b69_b641_6c17ae201fa7.CreateConcreteDimensioningData();
    concreteData_6cc97897_a563_4a37_b116_373dc3550d3d.StartGradingPointKey = Key16.Parse("1302");
    concreteData_6cc97897_a563_4a37_b116_373dc3550d3d.EndGradingPointKey = Key16.Parse("1304");
    // Factor 1 and offset 4 are used on every non-horizontal span (6351, 6352, 6453). The
    // horizontal rows use offset -4 on their x301–x302 span and 0 on their other span.
    concreteData_6cc97897_a563_4a37_b116_373dc3550d3d.Factor = 1;
    concreteData_6cc97897_a563_4a37_b116_373dc3550d3d.Offset = 4;
    // The span is attached to the row before the row goes to AddOrSet, so the table receives the
    // row with its span.
    item_54343199_8b0f_4b69_b641_6c17ae201fa7.AddConcreteDimensioningData(concreteData_6cc97897_a563_4a37_b116_373dc3550d3d);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_54343199_8b0f_4b69_b641_6c17ae201fa7);
    // The same as the row above, for piece 52: measurement 6300, factor 1 and offset 4, with the
    // points renumbered from 13xx to 23xx.
    var item_fc16163b_dfd5_4476_988d_b83ef7795513 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    item_fc16163b_dfd5_4476_988d_b83ef7795513.FabricPieceKey = Key16.Parse("52");
    item_fc16163b_dfd5_4476_988d_b83ef7795513.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_fc16163b_dfd5_4476_988d_b83ef7795513.Key = Key16.Parse("6352");
    item_fc16163b_dfd5_4476_988d_b83ef7795513.MeasurementKey = Key16.Parse("6300");
    var sizeSpecificData_d07aeffb_f619_4a61_98d4_baf2f354d9b5 = item_fc16163b_dfd5_4476_988d_b83ef7795513.CreateSizeSpecificDimensioningData();
    sizeSpecificData_d07aeffb_f619_4a61_98d4_baf2f354d9b5.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_fc16163b_dfd5_4476_988d_b83ef7795513.AddSizeSpecificDimensioningData(sizeSpecificData_d07aeffb_f619_4a61_98d4_baf2f354d9b5);
    var concreteData_6a848477_0feb_407f_a295_d538feb92178 = item_fc16163b_dfd5_4476_988d_b83ef7795513.CreateConcreteDimensioningData();
    concreteData_6a848477_0feb_407f_a295_d538feb92178.StartGradingPointKey = Key16.Parse("2302");
    concreteData_6a848477_0feb_407f_a295_d538feb92178.EndGradingPointKey = Key16.Parse("2304");
    concreteData_6a848477_0feb_407f_a295_d538feb92178.Factor = 1;
    concreteData_6a848477_0feb_407f_a295_d538feb92178.Offset = 4;
    item_fc16163b_dfd5_4476_988d_b83ef7795513.AddConcreteDimensioningData(concreteData_6a848477_0feb_407f_a295_d538feb92178);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_fc16163b_dfd5_4476_988d_b83ef7795513);
    // Horizontal row for measurement 6100 on piece 51. It holds two spans, 1301–1302 and
    // 1303–1304. Each span comes from its own CreateConcreteDimensioningData and
    // AddConcreteDimensioningData pair on this row.
    var item_360c338d_93ba_4e16_912c_5a42c5e99861 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    // IsHorizontal is set only on rows that name 6100 or a formula. The 6300 and 6400 rows leave
    // it unset.
    item_360c338d_93ba_4e16_912c_5a42c5e99861.IsHorizontal = true;
    item_360c338d_93ba_4e16_912c_5a42c5e99861.FabricPieceKey = Key16.Parse("51");
    item_360c338d_93ba_4e16_912c_5a42c5e99861.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_360c338d_93ba_4e16_912c_5a42c5e99861.Key = Key16.Parse("6151");
    item_360c338d_93ba_4e16_912c_5a42c5e99861.MeasurementKey = Key16.Parse("6100");
    var sizeSpecificData_6aeb762a_396f_4e99_8bc4_ef81b0fdf7dc = item_360c338d_93ba_4e16_912c_5a42c5e99861.CreateSizeSpecificDimensioningData();
    sizeSpecificData_6aeb762a_396f_4e99_8bc4_ef81b0fdf7dc.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_360c338d_93ba_4e16_912c_5a42c5e99861.AddSizeSpecificDimensioningData(sizeSpecificData_6aeb762a_396f_4e99_8bc4_ef81b0fdf7dc);
    // First span: 1301 and 1302, which are each other's mirror partners in the grading point
    // table, with offset -4.
    var concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2 = item_360c338d_93ba_4e16_912c_5a42c5e99861.CreateConcreteDimensioningData();
    concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2.StartGradingPointKey = Key16.Parse("1301");
    concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2.EndGradingPointKey = Key16.Parse("1302");
    concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2.Factor = 1;
    concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2.Offset = -4;
    item_360c338d_93ba_4e16_912c_5a42c5e99861.AddConcreteDimensioningData(concreteData_f2c384d1_acd9_45d0_91eb_981a4eaa32d2);
    // Second span on the same row: 1303 and 1304, also mirror partners, with offset 0. It is
    // created from the same item and added to it, so it belongs to this row and not to the
    // previous one.
    var concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd = item_360c338d_93ba_4e16_912c_5a42c5e99861.CreateConcreteDimensioningData();
    concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd.StartGradingPointKey = Key16.Parse("1303");
    concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd.EndGradingPointKey = Key16.Parse("1304");
    concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd.Factor = 1;
    concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd.Offset = 0;
    item_360c338d_93ba_4e16_912c_5a42c5e99861.AddConcreteDimensioningData(concreteData_b3c31ec8_2ff1_4d85_822f_0f9dee2513dd);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_360c338d_93ba_4e16_912c_5a42c5e99861);
    // The same as row 6151, for piece 52, with 23xx points and the same two offsets.
    var item_71feb455_7571_4d6a_a31c_a5f91f14dab0 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.IsHorizontal = true;
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.FabricPieceKey = Key16.Parse("52");
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.Key = Key16.Parse("6152");
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.MeasurementKey = Key16.Parse("6100");
    var sizeSpecificData_191c255d_8d99_4768_9dd8_06ead55bf6ff = item_71feb455_7571_4d6a_a31c_a5f91f14dab0.CreateSizeSpecificDimensioningData();
    sizeSpecificData_191c255d_8d99_4768_9dd8_06ead55bf6ff.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.AddSizeSpecificDimensioningData(sizeSpecificData_191c255d_8d99_4768_9dd8_06ead55bf6ff);
    var concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016 = item_71feb455_7571_4d6a_a31c_a5f91f14dab0.CreateConcreteDimensioningData();
    concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016.StartGradingPointKey = Key16.Parse("2301");
    concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016.EndGradingPointKey = Key16.Parse("2302");
    concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016.Factor = 1;
    concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016.Offset = -4;
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.AddConcreteDimensioningData(concreteData_372b60b9_4eaf_4da1_aba3_20e7c0971016);
    var concreteData_776d291b_9f3b_4813_8928_749f1f1103c9 = item_71feb455_7571_4d6a_a31c_a5f91f14dab0.CreateConcreteDimensioningData();
    concreteData_776d291b_9f3b_4813_8928_749f1f1103c9.StartGradingPointKey = Key16.Parse("2303");
    concreteData_776d291b_9f3b_4813_8928_749f1f1103c9.EndGradingPointKey = Key16.Parse("2304");
    concreteData_776d291b_9f3b_4813_8928_749f1f1103c9.Factor = 1;
    concreteData_776d291b_9f3b_4813_8928_749f1f1103c9.Offset = 0;
    item_71feb455_7571_4d6a_a31c_a5f91f14dab0.AddConcreteDimensioningData(concreteData_776d291b_9f3b_4813_8928_749f1f1103c9);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_71feb455_7571_4d6a_a31c_a5f91f14dab0);
    // The only row on piece 53 that names a measurement key. Its control id differs from the rows
    // of pieces 51 and 52; the 33xx grading points from 3303 on use this same id.
    var item_55b9cddf_a983_430d_9440_caf67d7e897d = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    item_55b9cddf_a983_430d_9440_caf67d7e897d.FabricPieceKey = Key16.Parse("53");
    item_55b9cddf_a983_430d_9440_caf67d7e897d.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_55b9cddf_a983_430d_9440_caf67d7e897d.Key = Key16.Parse("6453");
    // 6400 is used only here, while pieces 51 and 52 share 6300.
    item_55b9cddf_a983_430d_9440_caf67d7e897d.MeasurementKey = Key16.Parse("6400");
    var sizeSpecificData_dcc00672_db92_44cb_98c7_92793ff3b635 = item_55b9cddf_a983_430d_9440_caf67d7e897d.CreateSizeSpecificDimensioningData();
    sizeSpecificData_dcc00672_db92_44cb_98c7_92793ff3b635.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_55b9cddf_a983_430d_9440_caf67d7e897d.AddSizeSpecificDimensioningData(sizeSpecificData_dcc00672_db92_44cb_98c7_92793ff3b635);
    var concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a = item_55b9cddf_a983_430d_9440_caf67d7e897d.CreateConcreteDimensioningData();
    concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a.StartGradingPointKey = Key16.Parse("3302");
    concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a.EndGradingPointKey = Key16.Parse("3304");
    concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a.Factor = 1;
    concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a.Offset = 4;
    item_55b9cddf_a983_430d_9440_caf67d7e897d.AddConcreteDimensioningData(concreteData_52f458d2_8eaa_4db4_9efe_7c5a5eb5871a);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_55b9cddf_a983_430d_9440_caf67d7e897d);
    // Piece 53 takes its horizontal measure from formulas rather than from 6100. Under the trace
    // given at the formula table, this row's FormulaKey 15400 yields 25.
    var item_671b721b_db11_4e71_8f93_a82bfd1c09f5 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.IsHorizontal = true;
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.FabricPieceKey = Key16.Parse("53");
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    // 15453 is 15400 with piece 53 in the last two digits.
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.Key = Key16.Parse("15453");
    // FormulaKey takes the place of MeasurementKey on this row. Only the two rows on formulas set
    // it.
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.FormulaKey = Key16.Parse("15400");
    var sizeSpecificData_d25fc288_3086_49be_9f3f_bde0ef1cb823 = item_671b721b_db11_4e71_8f93_a82bfd1c09f5.CreateSizeSpecificDimensioningData();
    sizeSpecificData_d25fc288_3086_49be_9f3f_bde0ef1cb823.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.AddSizeSpecificDimensioningData(sizeSpecificData_d25fc288_3086_49be_9f3f_bde0ef1cb823);
    var concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253 = item_671b721b_db11_4e71_8f93_a82bfd1c09f5.CreateConcreteDimensioningData();
    concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253.StartGradingPointKey = Key16.Parse("3301");
    concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253.EndGradingPointKey = Key16.Parse("3302");
    concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253.Factor = 1;
    concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253.Offset = -4;
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.AddConcreteDimensioningData(concreteData_a8b41d5f_100e_43a8_ac9a_a64d75e8a253);
    var concreteData_8f381557_fa45_42b2_84ae_566b50e0978d = item_671b721b_db11_4e71_8f93_a82bfd1c09f5.CreateConcreteDimensioningData();
    concreteData_8f381557_fa45_42b2_84ae_566b50e0978d.StartGradingPointKey = Key16.Parse("3303");
    concreteData_8f381557_fa45_42b2_84ae_566b50e0978d.EndGradingPointKey = Key16.Parse("3304");
    concreteData_8f381557_fa45_42b2_84ae_566b50e0978d.Factor = 1;
    concreteData_8f381557_fa45_42b2_84ae_566b50e0978d.Offset = 0;
    item_671b721b_db11_4e71_8f93_a82bfd1c09f5.AddConcreteDimensioningData(concreteData_8f381557_fa45_42b2_84ae_566b50e0978d);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_671b721b_db11_4e71_8f93_a82bfd1c09f5);
    // Second formula row on piece 53, for 15500 (35.7 under the trace above). Unlike the other
    // horizontal rows it holds a single span.
    var item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0 = table_72953c85_f68d_4386_855a_63ece4fd333e.CreateItem();
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.IsHorizontal = true;
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.FabricPieceKey = Key16.Parse("53");
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    // 15553 is 15500 with piece 53 in the last two digits.
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.Key = Key16.Parse("15553");
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.FormulaKey = Key16.Parse("15500");
    var sizeSpecificData_e620e526_af04_4881_a95d_0b3a21ff1d63 = item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.CreateSizeSpecificDimensioningData();
    sizeSpecificData_e620e526_af04_4881_a95d_0b3a21ff1d63.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.AddSizeSpecificDimensioningData(sizeSpecificData_e620e526_af04_4881_a95d_0b3a21ff1d63);
    var concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac = item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.CreateConcreteDimensioningData();
    concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac.StartGradingPointKey = Key16.Parse("3321");
    concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac.EndGradingPointKey = Key16.Parse("3322");
    concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac.Factor = 1;
    concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac.Offset = 0;
    item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0.AddConcreteDimensioningData(concreteData_04a262a4_4fd9_4b93_87f8_b13dd0c0cbac);
    table_72953c85_f68d_4386_855a_63ece4fd333e.AddOrSet(item_3b1cbca3_5c57_4d7c_ba35_12ae6e0290f0);

    // === GradingPointTable === //
    var table_d46b1449_a358_494f_8473_6bc9b0f79c72 = shapeData.Grading.TableGradingPoint;
    // Grading points are defined per piece: the first digit of a 4-digit x3yy key gives the piece
    // (1, 2, 3 for 51, 52, 53). The first three rows, 65484, 65483 and 65482, are one base point
    // per piece. The other 24 points come in mirror pairs, eight per piece.
    var item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.FabricPieceKey = Key16.Parse("51");
    // Only the three base points use this control id.
    item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
    // OriginKind.BaseElement is set only on these three base points. The shape marks at the end
    // use BaseElement as OriginPointAllSizes and sit on these same keys.
    item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.OriginKind = OriginKind.BaseElement;
    // A dependency is created from the row with its kind, filled in, and then attached with
    // AddDependency. The base point names 1301 as its position point.
    var dependency_6a99dbc1_6637_44d0_a1e9_8910f520b228 = item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.CreateDependency(GradingPointDependendyKind.Position);
    dependency_6a99dbc1_6637_44d0_a1e9_8910f520b228.KindPositionGradingPoint = Key16.Parse("1301");
    item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.AddDependency(dependency_6a99dbc1_6637_44d0_a1e9_8910f520b228);
    // The key is set after the dependency is attached. Point 1301's position dependency and the
    // first shape's mark both name 65484, so a new number has to be written in all three places.
    item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33.Key = Key16.Parse("65484");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_ec80f000_a4b2_428c_9cd7_6c43c36e4e33);
    // Base point for piece 52, key 65483, tied to 2301 in the same way.
    var item_bfdab679_b18e_44e0_9856_b81408cd4f56 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_bfdab679_b18e_44e0_9856_b81408cd4f56.FabricPieceKey = Key16.Parse("52");
    item_bfdab679_b18e_44e0_9856_b81408cd4f56.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
    item_bfdab679_b18e_44e0_9856_b81408cd4f56.OriginKind = OriginKind.BaseElement;
    var dependency_e70842cf_fa6e_43d0_95db_6765595774fd = item_bfdab679_b18e_44e0_9856_b81408cd4f56.CreateDependency(GradingPointDependendyKind.Position);
    dependency_e70842cf_fa6e_43d0_95db_6765595774fd.KindPositionGradingPoint = Key16.Parse("2301");
    item_bfdab679_b18e_44e0_9856_b81408cd4f56.AddDependency(dependency_e70842cf_fa6e_43d0_95db_6765595774fd);
    item_bfdab679_b18e_44e0_9856_b81408cd4f56.Key = Key16.Parse("65483");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_bfdab679_b18e_44e0_9856_b81408cd4f56);
    // Base point for piece 53, key 65482, tied to 3301.
    var item_2c15c4aa_badd_4ddd_bdae_076845eea658 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_2c15c4aa_badd_4ddd_bdae_076845eea658.FabricPieceKey = Key16.Parse("53");
    item_2c15c4aa_badd_4ddd_bdae_076845eea658.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
    item_2c15c4aa_badd_4ddd_bdae_076845eea658.OriginKind = OriginKind.BaseElement;
    var dependency_ec6b4e49_1427_4898_8cbd_b194dbd8015b = item_2c15c4aa_badd_4ddd_bdae_076845eea658.CreateDependency(GradingPointDependendyKind.Position);
    dependency_ec6b4e49_1427_4898_8cbd_b194dbd8015b.KindPositionGradingPoint = Key16.Parse("3301");
    item_2c15c4aa_badd_4ddd_bdae_076845eea658.AddDependency(dependency_ec6b4e49_1427_4898_8cbd_b194dbd8015b);
    item_2c15c4aa_badd_4ddd_bdae_076845eea658.Key = Key16.Parse("65482");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_2c15c4aa_badd_4ddd_bdae_076845eea658);
    // Point 1301 carries two dependencies. The first is a mirror on the vertical axis naming 1302.
    // The second is a position dependency naming base point 65484, which in turn names 1301, so
    // both keys must change together.
    var item_a280d832_64c1_4726_985b_4c92e59edd43 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_a280d832_64c1_4726_985b_4c92e59edd43.FabricPieceKey = Key16.Parse("51");
    var dependency_2f0302d3_2a1c_4044_a1b5_6f39c5e9a4fc = item_a280d832_64c1_4726_985b_4c92e59edd43.CreateDependency(GradingPointDependendyKind.Mirror);
    // Every mirror dependency in this table uses OnVerticalAxis. The partners always name each
    // other: 1301 names 1302 and 1302 names 1301.
    dependency_2f0302d3_2a1c_4044_a1b5_6f39c5e9a4fc.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_2f0302d3_2a1c_4044_a1b5_6f39c5e9a4fc.KindMirrorGradingPointMirrored = Key16.Parse("1302");
    item_a280d832_64c1_4726_985b_4c92e59edd43.AddDependency(dependency_2f0302d3_2a1c_4044_a1b5_6f39c5e9a4fc);
    // The x301 and x302 points of all three pieces share this control id. The other points take
    // the id of their piece's dimensioning rows.
    item_a280d832_64c1_4726_985b_4c92e59edd43.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    var dependency_06934cd8_6ffd_49a6_af62_5127b1e21560 = item_a280d832_64c1_4726_985b_4c92e59edd43.CreateDependency(GradingPointDependendyKind.Position);
    dependency_06934cd8_6ffd_49a6_af62_5127b1e21560.KindPositionGradingPoint = Key16.Parse("65484");
    item_a280d832_64c1_4726_985b_4c92e59edd43.AddDependency(dependency_06934cd8_6ffd_49a6_af62_5127b1e21560);
    item_a280d832_64c1_4726_985b_4c92e59edd43.Key = Key16.Parse("1301");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_a280d832_64c1_4726_985b_4c92e59edd43);
    // Point 1302 has only the mirror dependency. Of each x301/x302 pair, only x301 also gets a
    // position dependency on its piece's base point.
    var item_b608f512_265c_42cd_9649_b85633545c89 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_b608f512_265c_42cd_9649_b85633545c89.FabricPieceKey = Key16.Parse("51");
    var dependency_ca15efd8_c7f7_4d72_a192_1e3097e0fd41 = item_b608f512_265c_42cd_9649_b85633545c89.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_ca15efd8_c7f7_4d72_a192_1e3097e0fd41.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_ca15efd8_c7f7_4d72_a192_1e3097e0fd41.KindMirrorGradingPointMirrored = Key16.Parse("1301");
    item_b608f512_265c_42cd_9649_b85633545c89.AddDependency(dependency_ca15efd8_c7f7_4d72_a192_1e3097e0fd41);
    item_b608f512_265c_42cd_9649_b85633545c89.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    item_b608f512_265c_42cd_9649_b85633545c89.Key = Key16.Parse("1302");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_b608f512_265c_42cd_9649_b85633545c89);
    // The same as 1301, for piece 52: mirror partner 2302, and a position dependency on base point
    // 65483.
    var item_73608d42_d4b1_42fb_b4c7_81cf06686e60 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_73608d42_d4b1_42fb_b4c7_81cf06686e60.FabricPieceKey = Key16.Parse("52");
    var dependency_7b01bf0c_b593_43c0_9e82_800bfb29a95f = item_73608d42_d4b1_42fb_b4c7_81cf06686e60.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_7b01bf0c_b593_43c0_9e82_800bfb29a95f.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_7b01bf0c_b593_43c0_9e82_800bfb29a95f.KindMirrorGradingPointMirrored = Key16.Parse("2302");
    item_73608d42_d4b1_42fb_b4c7_81cf06686e60.AddDependency(dependency_7b01bf0c_b593_43c0_9e82_800bfb29a95f);
    item_73608d42_d4b1_42fb_b4c7_81cf06686e60.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    var dependency_646c586f_a7ad_40a0_b164_c212c320bb17 = item_73608d42_d4b1_42fb_b4c7_81cf06686e60.CreateDependency(GradingPointDependendyKind.Position);
    dependency_646c586f_a7ad_40a0_b164_c212c320bb17.KindPositionGradingPoint = Key16.Parse("65483");
    item_73608d42_d4b1_42fb_b4c7_81cf06686e60.AddDependency(dependency_646c586f_a7ad_40a0_b164_c212c320bb17);
    item_73608d42_d4b1_42fb_b4c7_81cf06686e60.Key = Key16.Parse("2301");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_73608d42_d4b1_42fb_b4c7_81cf06686e60);
    var item_bf5a493b_3252_4b8b_8dd9_c844779ea668 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_bf5a493b_3252_4b8b_8dd9_c844779ea668.FabricPieceKey = Key16.Parse("52");
    var dependency_0c49e21b_6c87_4b13_a8bb_cd6d7f2951bd = item_bf5a493b_3252_4b8b_8dd9_c844779ea668.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_0c49e21b_6c87_4b13_a8bb_cd6d7f2951bd.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_0c49e21b_6c87_4b13_a8bb_cd6d7f2951bd.KindMirrorGradingPointMirrored = Key16.Parse("2301");
    item_bf5a493b_3252_4b8b_8dd9_c844779ea668.AddDependency(dependency_0c49e21b_6c87_4b13_a8bb_cd6d7f2951bd);
    item_bf5a493b_3252_4b8b_8dd9_c844779ea668.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    item_bf5a493b_3252_4b8b_8dd9_c844779ea668.Key = Key16.Parse("2302");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_bf5a493b_3252_4b8b_8dd9_c844779ea668);
    // The same as 1301, for piece 53: mirror partner 3302, and a position dependency on base point
    // 65482.
    var item_898aa313_0010_4d37_a01f_45a70c51cafb = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_898aa313_0010_4d37_a01f_45a70c51cafb.FabricPieceKey = Key16.Parse("53");
    var dependency_8a8330f4_eca5_4244_887c_4729ecfe1a94 = item_898aa313_0010_4d37_a01f_45a70c51cafb.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_8a8330f4_eca5_4244_887c_4729ecfe1a94.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_8a8330f4_eca5_4244_887c_4729ecfe1a94.KindMirrorGradingPointMirrored = Key16.Parse("3302");
    item_898aa313_0010_4d37_a01f_45a70c51cafb.AddDependency(dependency_8a8330f4_eca5_4244_887c_4729ecfe1a94);
    item_898aa313_0010_4d37_a01f_45a70c51cafb.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    var dependency_3fd84837_5a4c_4930_a0ff_c7d8dd7f0eb3 = item_898aa313_0010_4d37_a01f_45a70c51cafb.CreateDependency(GradingPointDependendyKind.Position);
    dependency_3fd84837_5a4c_4930_a0ff_c7d8dd7f0eb3.KindPositionGradingPoint = Key16.Parse("65482");
    item_898aa313_0010_4d37_a01f_45a70c51cafb.AddDependency(dependency_3fd84837_5a4c_4930_a0ff_c7d8dd7f0eb3);
    item_898aa313_0010_4d37_a01f_45a70c51cafb.Key = Key16.Parse("3301");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_898aa313_0010_4d37_a01f_45a70c51cafb);
    var item_6c1c2063_e673_4a39_a0bc_f30f32c30158 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_6c1c2063_e673_4a39_a0bc_f30f32c30158.FabricPieceKey = Key16.Parse("53");
    var dependency_dbf8e0bd_63a7_4eae_a194_11f411b43680 = item_6c1c2063_e673_4a39_a0bc_f30f32c30158.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_dbf8e0bd_63a7_4eae_a194_11f411b43680.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_dbf8e0bd_63a7_4eae_a194_11f411b43680.KindMirrorGradingPointMirrored = Key16.Parse("3301");
    item_6c1c2063_e673_4a39_a0bc_f30f32c30158.AddDependency(dependency_dbf8e0bd_63a7_4eae_a194_11f411b43680);
    item_6c1c2063_e673_4a39_a0bc_f30f32c30158.ShapeTypeControlId = Guid.Parse("56c4f476-4677-4c2f-9b60-8ff97f99ebe5");
    item_6c1c2063_e673_4a39_a0bc_f30f32c30158.Key = Key16.Parse("3302");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_6c1c2063_e673_4a39_a0bc_f30f32c30158);
    var item_44b75adc_0377_4baa_b557_b52bd659f666 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_44b75adc_0377_4baa_b557_b52bd659f666.FabricPieceKey = Key16.Parse("51");
    var dependency_8eb6ccff_e5b7_402d_b030_baec09d7fb94 = item_44b75adc_0377_4baa_b557_b52bd659f666.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_8eb6ccff_e5b7_402d_b030_baec09d7fb94.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_8eb6ccff_e5b7_402d_b030_baec09d7fb94.KindMirrorGradingPointMirrored = Key16.Parse("1304");
    item_44b75adc_0377_4baa_b557_b52bd659f666.AddDependency(dependency_8eb6ccff_e5b7_402d_b030_baec09d7fb94);
    // From x303 on, the points of pieces 51 and 52 use the same control id as those pieces'
    // dimensioning rows.
    item_44b75adc_0377_4baa_b557_b52bd659f666.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_44b75adc_0377_4baa_b557_b52bd659f666.Key = Key16.Parse("1303");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_44b75adc_0377_4baa_b557_b52bd659f666);
    var item_d5803808_f960_436c_b607_4461f2e9f3e7 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_d5803808_f960_436c_b607_4461f2e9f3e7.FabricPieceKey = Key16.Parse("51");
    var dependency_048c3e89_e55f_421c_958f_ed0b7af21339 = item_d5803808_f960_436c_b607_4461f2e9f3e7.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_048c3e89_e55f_421c_958f_ed0b7af21339.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_048c3e89_e55f_421c_958f_ed0b7af21339.KindMirrorGradingPointMirrored = Key16.Parse("1303");
    item_d5803808_f960_436c_b607_4461f2e9f3e7.AddDependency(dependency_048c3e89_e55f_421c_958f_ed0b7af21339);
    item_d5803808_f960_436c_b607_4461f2e9f3e7.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_d5803808_f960_436c_b607_4461f2e9f3e7.Key = Key16.Parse("1304");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_d5803808_f960_436c_b607_4461f2e9f3e7);
    var item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd.FabricPieceKey = Key16.Parse("52");
    var dependency_4d94d8d4_2483_404c_aa4e_839a396ba071 = item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_4d94d8d4_2483_404c_aa4e_839a396ba071.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_4d94d8d4_2483_404c_aa4e_839a396ba071.KindMirrorGradingPointMirrored = Key16.Parse("2304");
    item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd.AddDependency(dependency_4d94d8d4_2483_404c_aa4e_839a396ba071);
    item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd.Key = Key16.Parse("2303");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_870a4aeb_8b46_42a5_8d69_cb8acaf3c6bd);
    var item_3fd18075_bf09_4faa_bb74_540f5d567294 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_3fd18075_bf09_4faa_bb74_540f5d567294.FabricPieceKey = Key16.Parse("52");
    var dependency_0b0559ff_5dab_4f31_be9c_f52a8a20d34b = item_3fd18075_bf09_4faa_bb74_540f5d567294.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_0b0559ff_5dab_4f31_be9c_f52a8a20d34b.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_0b0559ff_5dab_4f31_be9c_f52a8a20d34b.KindMirrorGradingPointMirrored = Key16.Parse("2303");
    item_3fd18075_bf09_4faa_bb74_540f5d567294.AddDependency(dependency_0b0559ff_5dab_4f31_be9c_f52a8a20d34b);
    item_3fd18075_bf09_4faa_bb74_540f5d567294.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_3fd18075_bf09_4faa_bb74_540f5d567294.Key = Key16.Parse("2304");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_3fd18075_bf09_4faa_bb74_540f5d567294);
    var item_b9f77762_6b50_4bf8_91d9_fe92d35c3136 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_b9f77762_6b50_4bf8_91d9_fe92d35c3136.FabricPieceKey = Key16.Parse("51");
    var dependency_89414d2e_c53f_4e73_b73c_76d1c8c63198 = item_b9f77762_6b50_4bf8_91d9_fe92d35c3136.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_89414d2e_c53f_4e73_b73c_76d1c8c63198.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_89414d2e_c53f_4e73_b73c_76d1c8c63198.KindMirrorGradingPointMirrored = Key16.Parse("1322");
    item_b9f77762_6b50_4bf8_91d9_fe92d35c3136.AddDependency(dependency_89414d2e_c53f_4e73_b73c_76d1c8c63198);
    item_b9f77762_6b50_4bf8_91d9_fe92d35c3136.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_b9f77762_6b50_4bf8_91d9_fe92d35c3136.Key = Key16.Parse("1321");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_b9f77762_6b50_4bf8_91d9_fe92d35c3136);
    var item_f9da9d84_053d_47ec_bf2b_361585b28e75 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_f9da9d84_053d_47ec_bf2b_361585b28e75.FabricPieceKey = Key16.Parse("51");
    var dependency_ec700261_203d_478f_a963_92635bbff429 = item_f9da9d84_053d_47ec_bf2b_361585b28e75.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_ec700261_203d_478f_a963_92635bbff429.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_ec700261_203d_478f_a963_92635bbff429.KindMirrorGradingPointMirrored = Key16.Parse("1321");
    item_f9da9d84_053d_47ec_bf2b_361585b28e75.AddDependency(dependency_ec700261_203d_478f_a963_92635bbff429);
    item_f9da9d84_053d_47ec_bf2b_361585b28e75.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_f9da9d84_053d_47ec_bf2b_361585b28e75.Key = Key16.Parse("1322");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_f9da9d84_053d_47ec_bf2b_361585b28e75);
    var item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251.FabricPieceKey = Key16.Parse("52");
    var dependency_a6ab7321_9265_4631_92f8_6e0b1039139d = item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_a6ab7321_9265_4631_92f8_6e0b1039139d.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_a6ab7321_9265_4631_92f8_6e0b1039139d.KindMirrorGradingPointMirrored = Key16.Parse("2322");
    item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251.AddDependency(dependency_a6ab7321_9265_4631_92f8_6e0b1039139d);
    item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251.Key = Key16.Parse("2321");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_485fe4ce_dfa6_4e1a_ba80_6bceb9425251);
    var item_d52a2fe5_eaaf_4930_bf90_c2062955df5b = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_d52a2fe5_eaaf_4930_bf90_c2062955df5b.FabricPieceKey = Key16.Parse("52");
    var dependency_bb082ec3_97e3_44f6_a61f_ee054e52ee20 = item_d52a2fe5_eaaf_4930_bf90_c2062955df5b.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_bb082ec3_97e3_44f6_a61f_ee054e52ee20.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_bb082ec3_97e3_44f6_a61f_ee054e52ee20.KindMirrorGradingPointMirrored = Key16.Parse("2321");
    item_d52a2fe5_eaaf_4930_bf90_c2062955df5b.AddDependency(dependency_bb082ec3_97e3_44f6_a61f_ee054e52ee20);
    item_d52a2fe5_eaaf_4930_bf90_c2062955df5b.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_d52a2fe5_eaaf_4930_bf90_c2062955df5b.Key = Key16.Parse("2322");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_d52a2fe5_eaaf_4930_bf90_c2062955df5b);
    var item_d468fca3_4d33_4db9_bf5d_177c6fb2728b = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_d468fca3_4d33_4db9_bf5d_177c6fb2728b.FabricPieceKey = Key16.Parse("51");
    var dependency_5a3bd2b1_1ad5_49b7_83a6_aa0aca07d814 = item_d468fca3_4d33_4db9_bf5d_177c6fb2728b.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_5a3bd2b1_1ad5_49b7_83a6_aa0aca07d814.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_5a3bd2b1_1ad5_49b7_83a6_aa0aca07d814.KindMirrorGradingPointMirrored = Key16.Parse("1342");
    item_d468fca3_4d33_4db9_bf5d_177c6fb2728b.AddDependency(dependency_5a3bd2b1_1ad5_49b7_83a6_aa0aca07d814);
    item_d468fca3_4d33_4db9_bf5d_177c6fb2728b.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_d468fca3_4d33_4db9_bf5d_177c6fb2728b.Key = Key16.Parse("1341");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_d468fca3_4d33_4db9_bf5d_177c6fb2728b);
    var item_3c0599cb_a040_41bf_9731_f7df44ab02c2 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_3c0599cb_a040_41bf_9731_f7df44ab02c2.FabricPieceKey = Key16.Parse("51");
    var dependency_a84a999c_464a_43a9_a146_675e359c90d0 = item_3c0599cb_a040_41bf_9731_f7df44ab02c2.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_a84a999c_464a_43a9_a146_675e359c90d0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_a84a999c_464a_43a9_a146_675e359c90d0.KindMirrorGradingPointMirrored = Key16.Parse("1341");
    item_3c0599cb_a040_41bf_9731_f7df44ab02c2.AddDependency(dependency_a84a999c_464a_43a9_a146_675e359c90d0);
    item_3c0599cb_a040_41bf_9731_f7df44ab02c2.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_3c0599cb_a040_41bf_9731_f7df44ab02c2.Key = Key16.Parse("1342");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_3c0599cb_a040_41bf_9731_f7df44ab02c2);
    var item_bd07b1d7_f708_4481_a1ca_2537296a2f5f = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_bd07b1d7_f708_4481_a1ca_2537296a2f5f.FabricPieceKey = Key16.Parse("52");
    var dependency_7f4fc234_0491_46a0_8252_a57da246b905 = item_bd07b1d7_f708_4481_a1ca_2537296a2f5f.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_7f4fc234_0491_46a0_8252_a57da246b905.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_7f4fc234_0491_46a0_8252_a57da246b905.KindMirrorGradingPointMirrored = Key16.Parse("2342");
    item_bd07b1d7_f708_4481_a1ca_2537296a2f5f.AddDependency(dependency_7f4fc234_0491_46a0_8252_a57da246b905);
    item_bd07b1d7_f708_4481_a1ca_2537296a2f5f.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_bd07b1d7_f708_4481_a1ca_2537296a2f5f.Key = Key16.Parse("2341");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_bd07b1d7_f708_4481_a1ca_2537296a2f5f);
    var item_1a025038_3fb5_4b4e_9b30_04a99d454a70 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_1a025038_3fb5_4b4e_9b30_04a99d454a70.FabricPieceKey = Key16.Parse("52");
    var dependency_f21363b6_ad40_498a_9ec2_37fd5125e012 = item_1a025038_3fb5_4b4e_9b30_04a99d454a70.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_f21363b6_ad40_498a_9ec2_37fd5125e012.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_f21363b6_ad40_498a_9ec2_37fd5125e012.KindMirrorGradingPointMirrored = Key16.Parse("2341");
    item_1a025038_3fb5_4b4e_9b30_04a99d454a70.AddDependency(dependency_f21363b6_ad40_498a_9ec2_37fd5125e012);
    item_1a025038_3fb5_4b4e_9b30_04a99d454a70.ShapeTypeControlId = Guid.Parse("cc8c9635-9d3c-4c0d-a482-20cbe152ab46");
    item_1a025038_3fb5_4b4e_9b30_04a99d454a70.Key = Key16.Parse("2342");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_1a025038_3fb5_4b4e_9b30_04a99d454a70);
    // Piece 53's points from 3303 on use piece 53's own control id, matching its dimensioning
    // rows, and repeat the same mirror pairs with 33xx keys.
    var item_b3726e21_d00d_4a52_8804_5fe6706d8add = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_b3726e21_d00d_4a52_8804_5fe6706d8add.FabricPieceKey = Key16.Parse("53");
    var dependency_64d26061_6a36_4e50_9aa5_21d8e1433e30 = item_b3726e21_d00d_4a52_8804_5fe6706d8add.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_64d26061_6a36_4e50_9aa5_21d8e1433e30.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_64d26061_6a36_4e50_9aa5_21d8e1433e30.KindMirrorGradingPointMirrored = Key16.Parse("3304");
    item_b3726e21_d00d_4a52_8804_5fe6706d8add.AddDependency(dependency_64d26061_6a36_4e50_9aa5_21d8e1433e30);
    item_b3726e21_d00d_4a52_8804_5fe6706d8add.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_b3726e21_d00d_4a52_8804_5fe6706d8add.Key = Key16.Parse("3303");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_b3726e21_d00d_4a52_8804_5fe6706d8add);
    var item_c3701dd7_2685_47c8_a555_cd516c9de35a = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_c3701dd7_2685_47c8_a555_cd516c9de35a.FabricPieceKey = Key16.Parse("53");
    var dependency_86e2fef8_899d_4f81_ae88_f82103aed3ae = item_c3701dd7_2685_47c8_a555_cd516c9de35a.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_86e2fef8_899d_4f81_ae88_f82103aed3ae.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_86e2fef8_899d_4f81_ae88_f82103aed3ae.KindMirrorGradingPointMirrored = Key16.Parse("3303");
    item_c3701dd7_2685_47c8_a555_cd516c9de35a.AddDependency(dependency_86e2fef8_899d_4f81_ae88_f82103aed3ae);
    item_c3701dd7_2685_47c8_a555_cd516c9de35a.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_c3701dd7_2685_47c8_a555_cd516c9de35a.Key = Key16.Parse("3304");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_c3701dd7_2685_47c8_a555_cd516c9de35a);
    var item_b86b3612_cacb_4374_9bb2_154eebac4895 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_b86b3612_cacb_4374_9bb2_154eebac4895.FabricPieceKey = Key16.Parse("53");
    var dependency_b499db41_c29c_4203_9764_13adfbdeb7ae = item_b86b3612_cacb_4374_9bb2_154eebac4895.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_b499db41_c29c_4203_9764_13adfbdeb7ae.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_b499db41_c29c_4203_9764_13adfbdeb7ae.KindMirrorGradingPointMirrored = Key16.Parse("3322");
    item_b86b3612_cacb_4374_9bb2_154eebac4895.AddDependency(dependency_b499db41_c29c_4203_9764_13adfbdeb7ae);
    item_b86b3612_cacb_4374_9bb2_154eebac4895.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_b86b3612_cacb_4374_9bb2_154eebac4895.Key = Key16.Parse("3321");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_b86b3612_cacb_4374_9bb2_154eebac4895);
    var item_4c10c2a5_9472_411a_bc53_77fd2642d6a6 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_4c10c2a5_9472_411a_bc53_77fd2642d6a6.FabricPieceKey = Key16.Parse("53");
    var dependency_6f1cac8d_6bde_4897_803b_0815eeee374c = item_4c10c2a5_9472_411a_bc53_77fd2642d6a6.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_6f1cac8d_6bde_4897_803b_0815eeee374c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_6f1cac8d_6bde_4897_803b_0815eeee374c.KindMirrorGradingPointMirrored = Key16.Parse("3342");
    item_4c10c2a5_9472_411a_bc53_77fd2642d6a6.AddDependency(dependency_6f1cac8d_6bde_4897_803b_0815eeee374c);
    item_4c10c2a5_9472_411a_bc53_77fd2642d6a6.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_4c10c2a5_9472_411a_bc53_77fd2642d6a6.Key = Key16.Parse("3341");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_4c10c2a5_9472_411a_bc53_77fd2642d6a6);
    // 3321 and 3322 are also the ends of the single span on dimensioning row 15553.
    var item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0.FabricPieceKey = Key16.Parse("53");
    var dependency_63f52bff_2ef2_4a92_8e2c_7705af027a65 = item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_63f52bff_2ef2_4a92_8e2c_7705af027a65.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_63f52bff_2ef2_4a92_8e2c_7705af027a65.KindMirrorGradingPointMirrored = Key16.Parse("3321");
    item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0.AddDependency(dependency_63f52bff_2ef2_4a92_8e2c_7705af027a65);
    item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0.Key = Key16.Parse("3322");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_38ac871b_3bd6_4d9f_b6c7_cb2a62b672d0);
    var item_e74f0481_88f1_45af_badc_7eb7927f2a04 = table_d46b1449_a358_494f_8473_6bc9b0f79c72.CreateItem();
    item_e74f0481_88f1_45af_badc_7eb7927f2a04.FabricPieceKey = Key16.Parse("53");
    var dependency_3d870296_1cba_4954_9bc3_a854bfeef871 = item_e74f0481_88f1_45af_badc_7eb7927f2a04.CreateDependency(GradingPointDependendyKind.Mirror);
    dependency_3d870296_1cba_4954_9bc3_a854bfeef871.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
    dependency_3d870296_1cba_4954_9bc3_a854bfeef871.KindMirrorGradingPointMirrored = Key16.Parse("3341");
    item_e74f0481_88f1_45af_badc_7eb7927f2a04.AddDependency(dependency_3d870296_1cba_4954_9bc3_a854bfeef871);
    item_e74f0481_88f1_45af_badc_7eb7927f2a04.ShapeTypeControlId = Guid.Parse("d9f9de27-e3ac-4afc-8db7-facbe3d5bb32");
    item_e74f0481_88f1_45af_badc_7eb7927f2a04.Key = Key16.Parse("3342");
    table_d46b1449_a358_494f_8473_6bc9b0f79c72.AddOrSet(item_e74f0481_88f1_45af_badc_7eb7927f2a04);

    // === FabricPieceTable === //
    var table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c = shapeData.Grading.TableFabricPiece;
    // Fabric pieces are keyed 51, 52 and 53, the values every other table uses as FabricPieceKey.
    // This table is filled last in the grading section, after all the rows that name these keys.
    var item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75 = table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.CreateItem();
    // Pieces 51 and 52 are Individual; piece 53 is DoublePack.
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.ShapeKind = SingleShapeKind.Individual;
    // Only pieces 51 and 53 set PositionAtBody (Front and Rear). Piece 52 keeps whatever
    // CreateItem gives.
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.PositionAtBody = SingleShapePositionAtBody.Front;
    // All three pieces share this control id, which is not used by any other table.
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.VerticalReferenceGradingPointKey = Key16.Parse("1303");
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.Key = Key16.Parse("51");
    item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75.Name = "gid:{9706c5cf-df30-445c-94eb-b28e8d74ac46}";
    table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.AddOrSet(item_c2af5a69_1fec_4fe2_8ea2_9d83938a6d75);
    var item_603ac740_a6d0_4717_af03_2b06dc34dec4 = table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.CreateItem();
    item_603ac740_a6d0_4717_af03_2b06dc34dec4.ShapeKind = SingleShapeKind.Individual;
    item_603ac740_a6d0_4717_af03_2b06dc34dec4.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
    // Piece 52 refers to its own 2303 point in the same role.
    item_603ac740_a6d0_4717_af03_2b06dc34dec4.VerticalReferenceGradingPointKey = Key16.Parse("2303");
    item_603ac740_a6d0_4717_af03_2b06dc34dec4.Key = Key16.Parse("52");
    item_603ac740_a6d0_4717_af03_2b06dc34dec4.Name = "gid:{c13a3604-f9a5-4d09-8995-0ac25f621eac}";
    table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.AddOrSet(item_603ac740_a6d0_4717_af03_2b06dc34dec4);
    var item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261 = table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.CreateItem();
    // DoublePack goes with CountOfPiecesToKnit 2 below; no other piece sets a count.
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.ShapeKind = SingleShapeKind.DoublePack;
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.PositionAtBody = SingleShapePositionAtBody.Rear;
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.ShapeTypeControlId = Guid.Parse("13a68841-3e2c-419e-afa2-ae35aba5abb2");
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.VerticalReferenceGradingPointKey = Key16.Parse("3303");
    // Set only on the DoublePack piece.
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.CountOfPiecesToKnit = 2;
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.Key = Key16.Parse("53");
    item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261.Name = "gid:{70b828a5-ff5a-4b7d-a907-692a517c87ab}";
    table_3a1e18b5_53ce_48b3_8742_e59ef95c0d3c.AddOrSet(item_c2ddf2ff_9ad9_4a24_a4fb_533d2eb44261);

    // === Explicit custom meta data sequence === //
    var metaData_9fe3c0d9_f637_3fa8_bac4_d02db0dfa3c2 = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
    // When no entry exists, a new one with an empty List<Key16> is made. It is not stored until
    // SetCustomMetaData further down.
    if (metaData_9fe3c0d9_f637_3fa8_bac4_d02db0dfa3c2 == null)
    {
        metaData_9fe3c0d9_f637_3fa8_bac4_d02db0dfa3c2 = new CustomMetaDataItem { Value = new List<Key16>() };
    }

    // The cast uses as, so an entry whose Value is not a List<Key16> gives null here, and the
    // AddRange call then throws a NullReferenceException. An existing entry must therefore hold
    // this list type.
    var value_0ca25a72_0476_3421_9a28_93a3a894bc76 = metaData_9fe3c0d9_f637_3fa8_bac4_d02db0dfa3c2.Value as List<Key16>;
    // The 27 keys are appended in display order: the 25 measurement keys in ascending order, then
    // formulas 15400 and 15500. Dimensioning keys are not listed. AddRange keeps keys that are
    // already present, so running this on a list that already holds them duplicates every key.
    value_0ca25a72_0476_3421_9a28_93a3a894bc76.AddRange(new[]
    {
        new Key16(5000),
        new Key16(5100),
        new Key16(5200),
        new Key16(5300),
        new Key16(5400),
        new Key16(5500),
        new Key16(5600),
        new Key16(5700),
        new Key16(5800),
        new Key16(5900),
        new Key16(6000),
        new Key16(6100),
        new Key16(6200),
        new Key16(6300),
        new Key16(6400),
        new Key16(6500),
        new Key16(6600),
        new Key16(6700),
        new Key16(7200),
        new Key16(7300),
        new Key16(7400),
        new Key16(7500),
        new Key16(7600),
        new Key16(7700),
        new Key16(7800),
        new Key16(15400),
		new Key16(15500),
    });
    // The same list object is written back in a new CustomMetaDataItem. The entry is therefore
    // stored even when it was created fresh above.
    shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = value_0ca25a72_0476_3421_9a28_93a3a894bc76 });

    // === ShapeSizes === //
    var shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
    if (shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b == null)
    {
        // A size named "M" is created only when none matched. Its Id is then set to the template
        // GUID, so the grading data above points at it.
        shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b = shapeData.CreateShapeSize("M");
        // IsBase is set true only on a size created here.
        shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b.IsBase = true;
        shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
    }

    // === Create SingleShape === //
    var singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa = shapeData.CreateNewSingleShape(shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b);
    // BaseShapeElement is read further down, only after this call.
    singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.CreateBaseShapeElement();
    // The three shapes use the dimension pairs (150, 187), (150, 190) and (108, 192).
    singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.SetDimension(150, 187);

    // === ShapeElement === //
    singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.ShapeInputType = ShapeInputType.Grading;
    // The piece key links the shape to fabric piece 51, and so to the 13xx grading points its
    // lines name.
    singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.FabricPieceKey = Key16.Parse("51");
    // The element is read after CreateBaseShapeElement above, and its mirror type and line list
    // are set on it.
    var shapeElement1 = singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.BaseShapeElement;
    // The geometry mirror stays None. Both halves are listed as explicit lines instead, with the
    // right-half lines marked LineLocation.RightHalf.
    shapeElement1.GeometryMirrorType = MirrorKind.None;
    shapeElement1.AddShapeLineKey(new Key16(30100));
    shapeElement1.AddShapeLineKey(new Key16(30300));
    shapeElement1.AddShapeLineKey(new Key16(32100));
    shapeElement1.AddShapeLineKey(new Key16(34100));
    shapeElement1.AddShapeLineKey(new Key16(30200));
    shapeElement1.AddShapeLineKey(new Key16(30400));
    shapeElement1.AddShapeLineKey(new Key16(32200));
    shapeElement1.AddShapeLineKey(new Key16(34200));
    // The line table is read from this shape. The next two shapes read TableShapeLine from their
    // own objects and reuse the same eight keys.
    var tableShapeLine = singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.TableShapeLine;
    var item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c = tableShapeLine.CreateItem();
    // All 24 lines in the template use AngularInsideForm.
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    // On every line the stepping values equal the size values. Stitches and centimetres keep a
    // ratio of 3 to 1: 72 to 24, 15 to 5 and 171 to 57 here, and 54 to 18 and 153 to 51 on the
    // third shape.
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSteppingXInStitches = 72;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSteppingYInStitches = 0;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSizeXInStitches = 72;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSizeYInStitches = 0;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSizeXInCm = 24;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.LineSizeYInCm = 0;
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.SteppingFactorHandKnitting = 0;
    // Every line in the template has IsDynamicLineFunction true and SteppingFactorHandKnitting 0.
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.IsDynamicLineFunction = true;
    // Each line key maps to the same grading point in every shape: 30100 to x301, 30200 to x302,
    // 30300 to x303, 30400 to x304, 32100 to x321, 32200 to x322, 34100 to x341 and 34200 to x342.
    // Here x is 1 for piece 51.
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.GradingPointKey = Key16.Parse("1301");
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.Key = Key16.Parse("30100");
    item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine.AddOrSet(item_8fe29e6e_56fc_3c5c_8531_c9fd6067fd2c);
    var item_ddb6d552_b935_31cc_a74e_a48980b8eea6 = tableShapeLine.CreateItem();
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    // RightHalf is set only on the four right-half lines. The left lines leave
    // LineLocationForMainLine unset.
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineLocationForMainLine = LineLocation.RightHalf;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSteppingXInStitches = 72;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSteppingYInStitches = 0;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSizeXInStitches = 72;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSizeYInStitches = 0;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSizeXInCm = 24;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.LineSizeYInCm = 0;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.SteppingFactorHandKnitting = 0;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.IsDynamicLineFunction = true;
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.GradingPointKey = Key16.Parse("1302");
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.Key = Key16.Parse("30200");
    item_ddb6d552_b935_31cc_a74e_a48980b8eea6.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine.AddOrSet(item_ddb6d552_b935_31cc_a74e_a48980b8eea6);
    var item_af69c523_50a2_31cd_93b7_517f3ceaf116 = tableShapeLine.CreateItem();
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSteppingXInStitches = 0;
    // The start lines rise 15 stitches (5 cm) with no horizontal step.
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSteppingYInStitches = 15;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSizeXInStitches = 0;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSizeYInStitches = 15;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSizeXInCm = 0;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.LineSizeYInCm = 5;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.SteppingFactorHandKnitting = 0;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.IsDynamicLineFunction = true;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.GradingPointKey = Key16.Parse("1303");
    // IsStartForMainLine is set only on 30300 and 30400, the lines on the x303 and x304 points.
    // x303 is also the piece's vertical reference point.
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.IsStartForMainLine = true;
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.Key = Key16.Parse("30300");
    item_af69c523_50a2_31cd_93b7_517f3ceaf116.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine.AddOrSet(item_af69c523_50a2_31cd_93b7_517f3ceaf116);
    var item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378 = tableShapeLine.CreateItem();
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineLocationForMainLine = LineLocation.RightHalf;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSteppingXInStitches = 0;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSteppingYInStitches = 15;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSizeXInStitches = 0;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSizeYInStitches = 15;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSizeXInCm = 0;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.LineSizeYInCm = 5;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.SteppingFactorHandKnitting = 0;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.IsDynamicLineFunction = true;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.GradingPointKey = Key16.Parse("1304");
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.IsStartForMainLine = true;
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.Key = Key16.Parse("30400");
    item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine.AddOrSet(item_9eb2b7b2_f4b3_362c_86d8_c2a85b554378);
    var item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66 = tableShapeLine.CreateItem();
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSteppingXInStitches = 0;
    // The long lines run 171 stitches (57 cm). Together with the 15-stitch start line, each side
    // totals 186 stitches on the first two shapes.
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSteppingYInStitches = 171;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSizeXInStitches = 0;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSizeYInStitches = 171;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSizeXInCm = 0;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.LineSizeYInCm = 57;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.SteppingFactorHandKnitting = 0;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.IsDynamicLineFunction = true;
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.GradingPointKey = Key16.Parse("1321");
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.Key = Key16.Parse("32100");
    item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66.ItemColor = new DataColor("#ff4040e0");
    tableShapeLine.AddOrSet(item_553f4aa0_c7f8_39e0_9eac_8ce8a347ac66);
    var item_29c2b403_978c_37f0_b868_6e57ef921046 = tableShapeLine.CreateItem();
    item_29c2b403_978c_37f0_b868_6e57ef921046.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineLocationForMainLine = LineLocation.RightHalf;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSteppingXInStitches = 0;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSteppingYInStitches = 171;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSizeXInStitches = 0;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSizeYInStitches = 171;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSizeXInCm = 0;
    item_29c2b403_978c_37f0_b868_6e57ef921046.LineSizeYInCm = 57;
    item_29c2b403_978c_37f0_b868_6e57ef921046.SteppingFactorHandKnitting = 0;
    item_29c2b403_978c_37f0_b868_6e57ef921046.IsDynamicLineFunction = true;
    item_29c2b403_978c_37f0_b868_6e57ef921046.GradingPointKey = Key16.Parse("1322");
    item_29c2b403_978c_37f0_b868_6e57ef921046.Key = Key16.Parse("32200");
    item_29c2b403_978c_37f0_b868_6e57ef921046.ItemColor = new DataColor("#ff408080");
    tableShapeLine.AddOrSet(item_29c2b403_978c_37f0_b868_6e57ef921046);
    var item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7 = tableShapeLine.CreateItem();
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSteppingXInStitches = -72;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSteppingYInStitches = 0;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSizeXInStitches = -72;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSizeYInStitches = 0;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSizeXInCm = -24;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.LineSizeYInCm = 0;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.SteppingFactorHandKnitting = 0;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.IsDynamicLineFunction = true;
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.GradingPointKey = Key16.Parse("1341");
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.Key = Key16.Parse("34100");
    item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7.ItemColor = new DataColor("#ffc04000");
    tableShapeLine.AddOrSet(item_e8b8aaf9_33fe_3eac_8d6a_bfb8bc5df9d7);
    var item_e13cec6d_75a8_394d_b975_2667e8ac1c28 = tableShapeLine.CreateItem();
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineLocationForMainLine = LineLocation.RightHalf;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSteppingXInStitches = -72;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSteppingYInStitches = 0;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSizeXInStitches = -72;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSizeYInStitches = 0;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSizeXInCm = -24;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.LineSizeYInCm = 0;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.SteppingFactorHandKnitting = 0;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.IsDynamicLineFunction = true;
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.GradingPointKey = Key16.Parse("1342");
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.Key = Key16.Parse("34200");
    item_e13cec6d_75a8_394d_b975_2667e8ac1c28.ItemColor = new DataColor("#ff8c632b");
    tableShapeLine.AddOrSet(item_e13cec6d_75a8_394d_b975_2667e8ac1c28);

    // === Table shape mark === //
    var tableShapeMark = singleShapeData_1d768f98_005f_3c3a_99d7_a1cb5786dbfa.TableShapeMark;
    var item_1a4389dd_28e2_3af8_bc12_31af3cfc9221 = tableShapeMark.CreateItem();
    // 65484 is the base point of piece 51, the one with OriginKind.BaseElement in the grading
    // point table.
    item_1a4389dd_28e2_3af8_bc12_31af3cfc9221.GradingPointKey = Key16.Parse("65484");
    // KnittingElement is the content kind of all three marks.
    item_1a4389dd_28e2_3af8_bc12_31af3cfc9221.MarkContentKind = MarkContentKind.KnittingElement;
    item_1a4389dd_28e2_3af8_bc12_31af3cfc9221.OriginPointAllSizes = OriginKind.BaseElement;
    // Key 1 is used for the mark on all three shapes, each in the table read from its own shape.
    item_1a4389dd_28e2_3af8_bc12_31af3cfc9221.Key = Key16.Parse("1");
    tableShapeMark.AddOrSet(item_1a4389dd_28e2_3af8_bc12_31af3cfc9221);

    // === Create SingleShape === //
    var singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d = shapeData.CreateNewSingleShape(shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b);
    singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.CreateBaseShapeElement();
    // Same first number as the first shape, with the second raised from 187 to 190.
    singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.SetDimension(150, 190);

    // === ShapeElement === //
    singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.ShapeInputType = ShapeInputType.Grading;
    // Ties the shape to piece 52 and its 23xx points.
    singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.FabricPieceKey = Key16.Parse("52");
    var shapeElement2 = singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.BaseShapeElement;
    shapeElement2.GeometryMirrorType = MirrorKind.None;
    shapeElement2.AddShapeLineKey(new Key16(30100));
    shapeElement2.AddShapeLineKey(new Key16(30300));
    shapeElement2.AddShapeLineKey(new Key16(32100));
    shapeElement2.AddShapeLineKey(new Key16(34100));
    shapeElement2.AddShapeLineKey(new Key16(30200));
    shapeElement2.AddShapeLineKey(new Key16(30400));
    shapeElement2.AddShapeLineKey(new Key16(32200));
    shapeElement2.AddShapeLineKey(new Key16(34200));
    // Line table of the second shape: the same eight keys, stitch counts and colours as the first
    // shape, with the grading points moved to 23xx.
    var tableShapeLine2 = singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.TableShapeLine;
    var item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde = tableShapeLine2.CreateItem();
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSteppingXInStitches = 72;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSteppingYInStitches = 0;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSizeXInStitches = 72;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSizeYInStitches = 0;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSizeXInCm = 24;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.LineSizeYInCm = 0;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.SteppingFactorHandKnitting = 0;
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.IsDynamicLineFunction = true;
    // 2301 takes the place of 1301; the stitch and centimetre values stay 72 and 24.
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.GradingPointKey = Key16.Parse("2301");
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.Key = Key16.Parse("30100");
    item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine2.AddOrSet(item_8382eb5f_6311_33ad_8ca3_e7cf8c6e9bde);
    var item_cae87399_0f93_3994_9a5d_25e947f2ba9d = tableShapeLine2.CreateItem();
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineLocationForMainLine = LineLocation.RightHalf;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSteppingXInStitches = 72;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSteppingYInStitches = 0;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSizeXInStitches = 72;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSizeYInStitches = 0;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSizeXInCm = 24;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.LineSizeYInCm = 0;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.SteppingFactorHandKnitting = 0;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.IsDynamicLineFunction = true;
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.GradingPointKey = Key16.Parse("2302");
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.Key = Key16.Parse("30200");
    item_cae87399_0f93_3994_9a5d_25e947f2ba9d.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine2.AddOrSet(item_cae87399_0f93_3994_9a5d_25e947f2ba9d);
    var item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd = tableShapeLine2.CreateItem();
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSteppingXInStitches = 0;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSteppingYInStitches = 15;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSizeXInStitches = 0;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSizeYInStitches = 15;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSizeXInCm = 0;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.LineSizeYInCm = 5;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.SteppingFactorHandKnitting = 0;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.IsDynamicLineFunction = true;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.GradingPointKey = Key16.Parse("2303");
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.IsStartForMainLine = true;
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.Key = Key16.Parse("30300");
    item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine2.AddOrSet(item_a1fc7f53_fd16_3feb_9d44_f2b64b670dfd);
    var item_cca44614_50c7_366c_bdd0_37b7be270cb5 = tableShapeLine2.CreateItem();
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineLocationForMainLine = LineLocation.RightHalf;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSteppingXInStitches = 0;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSteppingYInStitches = 15;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSizeXInStitches = 0;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSizeYInStitches = 15;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSizeXInCm = 0;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.LineSizeYInCm = 5;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.SteppingFactorHandKnitting = 0;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.IsDynamicLineFunction = true;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.GradingPointKey = Key16.Parse("2304");
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.IsStartForMainLine = true;
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.Key = Key16.Parse("30400");
    item_cca44614_50c7_366c_bdd0_37b7be270cb5.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine2.AddOrSet(item_cca44614_50c7_366c_bdd0_37b7be270cb5);
    var item_fc82c39b_0b14_32dd_8258_147599fe293a = tableShapeLine2.CreateItem();
    item_fc82c39b_0b14_32dd_8258_147599fe293a.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSteppingXInStitches = 0;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSteppingYInStitches = 171;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSizeXInStitches = 0;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSizeYInStitches = 171;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSizeXInCm = 0;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.LineSizeYInCm = 57;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.SteppingFactorHandKnitting = 0;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.IsDynamicLineFunction = true;
    item_fc82c39b_0b14_32dd_8258_147599fe293a.GradingPointKey = Key16.Parse("2321");
    item_fc82c39b_0b14_32dd_8258_147599fe293a.Key = Key16.Parse("32100");
    item_fc82c39b_0b14_32dd_8258_147599fe293a.ItemColor = new DataColor("#ff4040e0");
    tableShapeLine2.AddOrSet(item_fc82c39b_0b14_32dd_8258_147599fe293a);
    var item_18036f1f_949f_3a2f_ae29_eb8701e018f2 = tableShapeLine2.CreateItem();
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineLocationForMainLine = LineLocation.RightHalf;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSteppingXInStitches = 0;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSteppingYInStitches = 171;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSizeXInStitches = 0;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSizeYInStitches = 171;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSizeXInCm = 0;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.LineSizeYInCm = 57;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.SteppingFactorHandKnitting = 0;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.IsDynamicLineFunction = true;
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.GradingPointKey = Key16.Parse("2322");
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.Key = Key16.Parse("32200");
    item_18036f1f_949f_3a2f_ae29_eb8701e018f2.ItemColor = new DataColor("#ff408080");
    tableShapeLine2.AddOrSet(item_18036f1f_949f_3a2f_ae29_eb8701e018f2);
    var item_f820b205_d32a_3484_8d1b_d41a80d237ae = tableShapeLine2.CreateItem();
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSteppingXInStitches = -72;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSteppingYInStitches = 0;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSizeXInStitches = -72;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSizeYInStitches = 0;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSizeXInCm = -24;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.LineSizeYInCm = 0;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.SteppingFactorHandKnitting = 0;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.IsDynamicLineFunction = true;
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.GradingPointKey = Key16.Parse("2341");
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.Key = Key16.Parse("34100");
    item_f820b205_d32a_3484_8d1b_d41a80d237ae.ItemColor = new DataColor("#ffc04000");
    tableShapeLine2.AddOrSet(item_f820b205_d32a_3484_8d1b_d41a80d237ae);
    var item_689f454e_023b_38a6_9fd0_4e710c911c47 = tableShapeLine2.CreateItem();
    item_689f454e_023b_38a6_9fd0_4e710c911c47.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineLocationForMainLine = LineLocation.RightHalf;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSteppingXInStitches = -72;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSteppingYInStitches = 0;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSizeXInStitches = -72;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSizeYInStitches = 0;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSizeXInCm = -24;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.LineSizeYInCm = 0;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.SteppingFactorHandKnitting = 0;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.IsDynamicLineFunction = true;
    item_689f454e_023b_38a6_9fd0_4e710c911c47.GradingPointKey = Key16.Parse("2342");
    item_689f454e_023b_38a6_9fd0_4e710c911c47.Key = Key16.Parse("34200");
    item_689f454e_023b_38a6_9fd0_4e710c911c47.ItemColor = new DataColor("#ff8c632b");
    tableShapeLine2.AddOrSet(item_689f454e_023b_38a6_9fd0_4e710c911c47);

    // === Table shape mark === //
    var tableShapeMark2 = singleShapeData_d7eabf47_3039_398a_8a45_bc42a8f01e6d.TableShapeMark;
    var item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44 = tableShapeMark2.CreateItem();
    // 65483 is the base point of piece 52.
    item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44.GradingPointKey = Key16.Parse("65483");
    item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44.MarkContentKind = MarkContentKind.KnittingElement;
    item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44.OriginPointAllSizes = OriginKind.BaseElement;
    item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44.Key = Key16.Parse("1");
    tableShapeMark2.AddOrSet(item_5d29bf7e_5c2c_3eff_a87e_1d3e0134eb44);

    // === Create SingleShape === //
    var singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35 = shapeData.CreateNewSingleShape(shapeSizeData_e63803bb_b863_36ca_be3e_d40fa3ed803b);
    singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.CreateBaseShapeElement();
    // The only shape whose first dimension is not 150.
    singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.SetDimension(108, 192);

    // === ShapeElement === //
    singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.ShapeInputType = ShapeInputType.Grading;
    // Ties the shape to piece 53 and its 33xx points.
    singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.FabricPieceKey = Key16.Parse("53");
    var shapeElement3 = singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.BaseShapeElement;
    shapeElement3.GeometryMirrorType = MirrorKind.None;
    shapeElement3.AddShapeLineKey(new Key16(30100));
    shapeElement3.AddShapeLineKey(new Key16(30300));
    shapeElement3.AddShapeLineKey(new Key16(32100));
    shapeElement3.AddShapeLineKey(new Key16(34100));
    shapeElement3.AddShapeLineKey(new Key16(30200));
    shapeElement3.AddShapeLineKey(new Key16(30400));
    shapeElement3.AddShapeLineKey(new Key16(32200));
    shapeElement3.AddShapeLineKey(new Key16(34200));
    // Line table of the third shape, with the same eight keys as the other two shapes.
    var tableShapeLine3 = singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.TableShapeLine;
    var item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0 = tableShapeLine3.CreateItem();
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    // At 3 stitches per cm, 54 stitches match the 18 cm set below.
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSteppingXInStitches = 54;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSteppingYInStitches = 0;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSizeXInStitches = 54;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSizeYInStitches = 0;
    // 54 stitches are given as 18 cm on the left line, as on the right line 30200, so the two
    // halves are equal in cm as well as in stitch count.
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSizeXInCm = 18;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.LineSizeYInCm = 0;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.SteppingFactorHandKnitting = 0;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.IsDynamicLineFunction = true;
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.GradingPointKey = Key16.Parse("3301");
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.Key = Key16.Parse("30100");
    item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine3.AddOrSet(item_bf9016fb_0148_3d27_bbc8_83d9d2abb7e0);
    var item_0f0141ce_e7c6_36f3_827b_93b06353f062 = tableShapeLine3.CreateItem();
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineLocationForMainLine = LineLocation.RightHalf;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSteppingXInStitches = 54;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSteppingYInStitches = 0;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSizeXInStitches = 54;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSizeYInStitches = 0;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSizeXInCm = 18;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.LineSizeYInCm = 0;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.SteppingFactorHandKnitting = 0;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.IsDynamicLineFunction = true;
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.GradingPointKey = Key16.Parse("3302");
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.Key = Key16.Parse("30200");
    item_0f0141ce_e7c6_36f3_827b_93b06353f062.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine3.AddOrSet(item_0f0141ce_e7c6_36f3_827b_93b06353f062);
    var item_1f27f78c_62c6_36d9_957f_6049b95205c6 = tableShapeLine3.CreateItem();
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSteppingXInStitches = 0;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSteppingYInStitches = 15;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSizeXInStitches = 0;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSizeYInStitches = 15;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSizeXInCm = 0;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.LineSizeYInCm = 5;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.SteppingFactorHandKnitting = 0;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.IsDynamicLineFunction = true;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.GradingPointKey = Key16.Parse("3303");
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.IsStartForMainLine = true;
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.Key = Key16.Parse("30300");
    item_1f27f78c_62c6_36d9_957f_6049b95205c6.ItemColor = new DataColor("#ffe9ae5f");
    tableShapeLine3.AddOrSet(item_1f27f78c_62c6_36d9_957f_6049b95205c6);
    var item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47 = tableShapeLine3.CreateItem();
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineLocationForMainLine = LineLocation.RightHalf;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSteppingXInStitches = 0;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSteppingYInStitches = 15;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSizeXInStitches = 0;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSizeYInStitches = 15;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSizeXInCm = 0;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.LineSizeYInCm = 5;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.SteppingFactorHandKnitting = 0;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.IsDynamicLineFunction = true;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.GradingPointKey = Key16.Parse("3304");
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.IsStartForMainLine = true;
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.Key = Key16.Parse("30400");
    item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47.ItemColor = new DataColor("#ffffffa4");
    tableShapeLine3.AddOrSet(item_82a9e44e_22e8_3ad9_bd9f_26ceb750fc47);
    var item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a = tableShapeLine3.CreateItem();
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSteppingXInStitches = 0;
    // At 3 stitches per cm, 153 stitches give 51 cm. With the 15-stitch start line, each side
    // totals 168 stitches, against 186 on the first two shapes.
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSteppingYInStitches = 153;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSizeXInStitches = 0;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSizeYInStitches = 153;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSizeXInCm = 0;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.LineSizeYInCm = 51;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.SteppingFactorHandKnitting = 0;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.IsDynamicLineFunction = true;
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.GradingPointKey = Key16.Parse("3321");
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.Key = Key16.Parse("32100");
    // The long and closing lines of this shape use other colour values than the first two shapes,
    // while 30100 to 30400 keep the same ones.
    item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a.ItemColor = new DataColor("#ff80ff00");
    tableShapeLine3.AddOrSet(item_6b01a574_c14e_3fdc_97f3_30fb54e9f48a);
    var item_71c9a375_2dd6_3c91_a056_d53c2ead0ded = tableShapeLine3.CreateItem();
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSteppingXInStitches = -54;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSteppingYInStitches = 0;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSizeXInStitches = -54;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSizeYInStitches = 0;
    // The return line mirrors the left top line at -18 cm, as its right-half counterpart
    // does.
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSizeXInCm = -18;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.LineSizeYInCm = 0;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.SteppingFactorHandKnitting = 0;
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.IsDynamicLineFunction = true;
    // 3341 takes the place of x341 for piece 53.
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.GradingPointKey = Key16.Parse("3341");
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.Key = Key16.Parse("34100");
    item_71c9a375_2dd6_3c91_a056_d53c2ead0ded.ItemColor = new DataColor("#ff80c0c0");
    tableShapeLine3.AddOrSet(item_71c9a375_2dd6_3c91_a056_d53c2ead0ded);
    var item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4 = tableShapeLine3.CreateItem();
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineLocationForMainLine = LineLocation.RightHalf;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSteppingXInStitches = 0;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSteppingYInStitches = 153;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSizeXInStitches = 0;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSizeYInStitches = 153;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSizeXInCm = 0;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.LineSizeYInCm = 51;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.SteppingFactorHandKnitting = 0;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.IsDynamicLineFunction = true;
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.GradingPointKey = Key16.Parse("3322");
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.Key = Key16.Parse("32200");
    item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4.ItemColor = new DataColor("#ffa0a0e0");
    tableShapeLine3.AddOrSet(item_cde17395_1289_3fa5_b68b_4b3c56b7f9d4);
    var item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4 = tableShapeLine3.CreateItem();
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineLocationForMainLine = LineLocation.RightHalf;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSteppingXInStitches = -54;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSteppingYInStitches = 0;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSizeXInStitches = -54;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSizeYInStitches = 0;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSizeXInCm = -18;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.LineSizeYInCm = 0;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.SteppingFactorHandKnitting = 0;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.IsDynamicLineFunction = true;
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.GradingPointKey = Key16.Parse("3342");
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.Key = Key16.Parse("34200");
    item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4.ItemColor = new DataColor("#ffff40c0");
    tableShapeLine3.AddOrSet(item_eca6cb56_903c_3a69_948c_0dc5e4cd2fc4);

    // === Table shape mark === //
    var tableShapeMark3 = singleShapeData_61849b1e_0a7a_3647_8beb_1cc3b4e4bf35.TableShapeMark;
    var item_9e976900_5b70_3691_8522_8fe3bd8aa308 = tableShapeMark3.CreateItem();
    // 65482 is the base point of piece 53.
    item_9e976900_5b70_3691_8522_8fe3bd8aa308.GradingPointKey = Key16.Parse("65482");
    item_9e976900_5b70_3691_8522_8fe3bd8aa308.MarkContentKind = MarkContentKind.KnittingElement;
    item_9e976900_5b70_3691_8522_8fe3bd8aa308.OriginPointAllSizes = OriginKind.BaseElement;
    // Key 1 again, as on the other two shapes.
    item_9e976900_5b70_3691_8522_8fe3bd8aa308.Key = Key16.Parse("1");
    tableShapeMark3.AddOrSet(item_9e976900_5b70_3691_8522_8fe3bd8aa308);
}
    }
}
