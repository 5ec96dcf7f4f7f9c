/*
 * Connects an IDrawing2InsertModuleInMa drawing to the drawing view-model framework without bound
 * settings of its own. Save writes only a DrawingInsertModuleInMaViewModel element stamped v=1.
 * Load accepts such an element with any integer v and reads nothing more. Every drawing change
 * goes to the base handler.
 */
using System.Globalization;
using System.Xml.Linq;
using ActiproSoftware.Shared;
using ActiproSoftware.Windows;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaInsertModuleInMaViewModel : DrawingNdAreaBaseViewModel<IDrawing2InsertModuleInMa>, IDrawingNdAreaInsertModuleInMaViewModel
{

    #region  Load And  Save
    private enum XAttributeNames
    {
        DrawingInsertModuleInMaViewModel,
        v,
    }
    /// <summary>
    /// Returns false for a wrong element name or for a v that is missing or not an integer, and
    /// true otherwise. The parsed version is not used, so "1" and "7" load alike.
    /// </summary>
    protected override bool Load(XElement node)
    {
        if (node.Name != XAttributeNames.DrawingInsertModuleInMaViewModel.ToString())
            return false;
        var attrvalidation = node.Attribute(nameof(XAttributeNames.v));
        if (attrvalidation == null) return false;
        if (!int.TryParse(attrvalidation.Value, out int intValidation)) return false;

        return true;
    }

    protected override XElement Save(IStorageSchema schema)
    {         
        XElement drawingInsertModuleInMaViewModel = new XElement(XAttributeNames.DrawingInsertModuleInMaViewModel.ToString());
        drawingInsertModuleInMaViewModel.SetAttributeValue(nameof(XAttributeNames.v), 1.ToString(CultureInfo.InvariantCulture));
        return drawingInsertModuleInMaViewModel;
    }


    #endregion


    #region Binding
    #endregion
    public DrawingNdAreaInsertModuleInMaViewModel(IDrawing2InsertModuleInMa drawing) : base(drawing)
    {
    }


    /// <summary>
    /// The switch has only a default branch, so every change kind reaches the base handler
    /// unchanged.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }
}
