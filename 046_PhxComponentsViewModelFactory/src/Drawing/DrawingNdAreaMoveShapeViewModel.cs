/*
 * Presents a move-shape drawing as a view model whose only stored state is a version stamp. Save
 * writes an empty element tagged with version 1, and Load accepts any element of that name whose
 * version is an integer. The option property neither stores nor returns anything, so nothing
 * beyond the element itself round-trips.
 */
using System.Globalization;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaMoveShapeViewModel : DrawingNdAreaBaseViewModel<IDrawing2MoveShape>, IDrawingNdAreaMoveShapeViewModel
{
    #region Construction

    public DrawingNdAreaMoveShapeViewModel(IDrawing2MoveShape drawing) : base(drawing) { }

    #endregion Construction

    #region Cleanup

    public override void Cleanup() { }

    #endregion Cleanup

    #region Translations

    public override void ChangeLanguage() { }

    #endregion Translations

    #region Properties

    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        base.OnDrawingPropertyChanged(e);
    }

    #endregion Properties

    #region IXmlRepositoryPerson : XML serialization

    /// <summary>
    /// Succeeds only if the element name matches and v parses as an integer; the number itself is
    /// discarded, so v="7" loads just as v="1" does.
    /// </summary>
    protected override bool Load(XElement node)
    {
        var nameDrawingMoveShapeVM = XAttributeNames.DrawingMoveShapeViewModel.ToString();
        if (node.Name != nameDrawingMoveShapeVM) return false;

        var attrVersion = node.Attribute(XAttributeNames.v.ToString());
        if (attrVersion is null) return false;

        if (int.TryParse(attrVersion.Value, out _)) return true;
        return false;
    }

    /// <summary>
    /// Produces exactly what Load checks for, with the version formatted in the invariant culture
    /// so it does not depend on the locale.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {
        const int iVersion = 1;
        var xElement = new XElement(XAttributeNames.DrawingMoveShapeViewModel.ToString());

        xElement.SetAttributeValue(XAttributeNames.v.ToString(), iVersion.ToString(CultureInfo.InvariantCulture));

        return xElement;
    }

    #endregion IXmlRepositoryPerson : XML serialization

    #region Option

    protected override XElement? OptionSerialize
    {
        get
        {
            return null;
        }
        set
        {
            
        }
    }

    #endregion Option

    #region Enumeration

    private enum XAttributeNames
    {
        DrawingMoveShapeViewModel,
        v
    }

    #endregion Enumeration
}
