/*
 * Wraps an IDrawing2Move as a bindable view model in which every property reads and writes
 * straight through to the drawing, so the drawing holds all the state. Setters write only when the
 * value differs and then raise a notification. Changes made on the drawing side arrive through
 * OnDrawingPropertyChanged, which fans each change kind out to every view-model property derived
 * from it. Save and Load persist four settings as attributes of one versioned XML element, and
 * OptionSerialize passes option data to and from InterProcessData.
 */
using System.Globalization;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaMoveViewModel : DrawingNdAreaBaseViewModel<IDrawing2Move>, IDrawingNdAreaMoveViewModel
{
    #region Construction

    public DrawingNdAreaMoveViewModel(IDrawing2Move drawing) : base(drawing) { }

    #endregion Construction

    /// <summary>
    /// The inequality test compares array references, so assigning a different array holding the
    /// same points still writes and notifies.
    /// </summary>
    public Position<int>[]? CloudOfPointsToMove
    {
        get { return Drawing.CloudOfPointsToMove; }
        set
        {
            if (CloudOfPointsToMove != value)
            {
                Drawing.CloudOfPointsToMove = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Position<int> DestinationPosition
    {
        get { return Drawing.DestinationPosition; }
        set
        {
            if (DestinationPosition != value)
            {
                Drawing.DestinationPosition = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole position and keeps Y, because the drawing takes a complete Position; for
    /// a destination of (3, 5), setting 7 writes (7, 5). The Y and source variants follow the same
    /// pattern.
    /// </summary>
    public int DestinationPositionX
    {
        get { return Drawing.DestinationPosition.X; }
        set
        {
            if (DestinationPositionX != value)
            {
                Drawing.DestinationPosition = new Position<int>(x: value, Drawing.DestinationPosition.Y);
                OnAutoPropertyChanged();
            }
        }
    }

    public int DestinationPositionY
    {
        get { return Drawing.DestinationPosition.Y; }
        set
        {
            if (DestinationPositionY != value)
            {
                Drawing.DestinationPosition = new Position<int>(Drawing.DestinationPosition.X, y: value);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool DoClearSource
    {
        get { return Drawing.DoClearSource; }
        set
        {
            if (DoClearSource != value)
            {
                Drawing.DoClearSource = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Read-only here; it changes only through the drawing and is announced by the
    /// Move_SourceDimension case below.
    /// </summary>
    public int HeightOfSourceDimension { get { return Drawing.SourceDimension.Height; } }

    /// <summary>
    /// Boolean view of MoveMode: true for any mode other than Overwrite. Setting true writes
    /// InsertRow only when the mode is currently Overwrite; if another non-Overwrite mode is set,
    /// the getter already reports true and nothing is written.
    /// </summary>
    public bool IsMoveModeInsert
    {
        get
        {
            // Unlike the other members, this one tolerates a null drawing, reading false and
            // ignoring writes.
            if (Drawing is null) return false;

            return Drawing.MoveMode != MoveModeKind.Overwrite;
        }
        set
        {
            if (Drawing is null) return;

            if (IsMoveModeInsert != value)
            {
                Drawing.MoveMode = value ? MoveModeKind.InsertRow : MoveModeKind.Overwrite;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsMovingOnlyFormData
    {
        get { return Drawing.IsMovingOnlyFormData; }
        set
        {
            if (IsMovingOnlyFormData != value)
            {
                Drawing.IsMovingOnlyFormData = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsShowRacking
    {
        get { return Drawing.IsShowRacking; }
        set
        {
            if (IsShowRacking != value)
            {
                Drawing.IsShowRacking = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public MoveModeKind MoveMode
    {
        get { return Drawing.MoveMode; }
        set
        {
            if (MoveMode != value)
            {
                Drawing.MoveMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public MoveRangeKindCalculation MoveRangeCalculation
    {
        get { return Drawing.MoveRangeCalculation; }
        set
        {
            if (MoveRangeCalculation != value)
            {
                Drawing.MoveRangeCalculation = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public MoveRangeKindUi MoveRangeUi
    {
        get { return Drawing.MoveRangeUi; }
        set
        {
            if (MoveRangeUi != value)
            {
                Drawing.MoveRangeUi = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Dimension<int> SourceDimension { get { return Drawing.SourceDimension; } }

    public Position<int> SourcePosition
    {
        get { return Drawing.SourcePosition; }
        set
        {
            if (SourcePosition != value)
            {
                Drawing.SourcePosition = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int SourcePositionX
    {
        get { return Drawing.SourcePosition.X; }
        set
        {
            if (SourcePositionX != value)
            {
                Drawing.SourcePosition = new Position<int>(x: value, Drawing.SourcePosition.Y);
                OnAutoPropertyChanged();
            }
        }
    }

    public int SourcePositionY
    {
        get { return Drawing.SourcePosition.Y; }
        set
        {
            if (SourcePositionY != value)
            {
                Drawing.SourcePosition = new Position<int>(Drawing.SourcePosition.X, y: value);
                OnAutoPropertyChanged();
            }
        }
    }

    public int WidthOfSourceDimension { get { return Drawing.SourceDimension.Width; } }

    #region Cleanup

    public override void Cleanup() { }

    #endregion Cleanup

    #region Translations

    public override void ChangeLanguage() { }

    #endregion Translations

    #region Properties

    /// <summary>
    /// Translates the drawing's change kinds into property names for binding. A change to a
    /// composite value also raises the names of its component properties; for example,
    /// Move_DestinationPosition raises DestinationPosition, DestinationPositionX and
    /// DestinationPositionY, so bindings to either form refresh.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.Move_CloudOfPointsToMove:
                OnPropertyChanged(nameof(CloudOfPointsToMove));
                break;
            case Drawing2PropertyKind.Move_DestinationPosition:
                OnPropertyChanged(nameof(DestinationPosition));
                OnPropertyChanged(nameof(DestinationPositionX));
                OnPropertyChanged(nameof(DestinationPositionY));
                break;
            case Drawing2PropertyKind.Move_DoClearSource:
                OnPropertyChanged(nameof(DoClearSource));
                break;
            case Drawing2PropertyKind.Move_IsMovingOnlyFormData:
                OnPropertyChanged(nameof(IsMovingOnlyFormData));
                break;
            case Drawing2PropertyKind.Move_MoveMode:
                OnPropertyChanged(nameof(MoveMode));
                OnPropertyChanged(nameof(IsMoveModeInsert));
                break;
            case Drawing2PropertyKind.Move_MoveRangeCalculation:
            // Either range kind raises both range properties, so a change to one also refreshes
            // bindings to the other.
            case Drawing2PropertyKind.Move_MoveRangeUi:
                OnPropertyChanged(nameof(MoveRangeCalculation));
                OnPropertyChanged(nameof(MoveRangeUi));
                break;
            case Drawing2PropertyKind.Move_SourceDimension:
                OnPropertyChanged(nameof(SourceDimension));
                OnPropertyChanged(nameof(HeightOfSourceDimension));
                OnPropertyChanged(nameof(WidthOfSourceDimension));
                break;
            case Drawing2PropertyKind.Move_SourcePosition:
                OnPropertyChanged(nameof(SourcePosition));
                OnPropertyChanged(nameof(SourcePositionX));
                OnPropertyChanged(nameof(SourcePositionY));
                break;
            default:
                // Kinds not listed above are passed on to the base class implementation.
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }

    #endregion Properties

    #region IXmlRepositoryPerson : XML serialization

    /// <summary>
    /// Accepts only a DrawingMoveViewModel element with an integer v attribute. For version 1 it
    /// reads MoveMode, MoveRangeUi, IsMovingOnlyFormData and DoClearSource in that order through
    /// the property setters, so each accepted value is written to the drawing and notified at once.
    /// The first missing or unparsable attribute ends the load with the result of AddError, and the
    /// values already applied stay in place.
    /// </summary>
    protected override bool Load(XElement node)
    {
        var nameDrawingMoveVM = XAttributeNames.DrawingMoveViewModel.ToString();
        if (node.Name != nameDrawingMoveVM) return false;

        var attrVersion = node.Attribute(XAttributeNames.v.ToString());
        if (attrVersion is null) return false;

        if (!int.TryParse(attrVersion.Value, out int iVersion)) return false;

        // A parsed version other than 1 skips every attribute and still returns true.
        if (iVersion == 1)
        {
            var nameMoveMode = XAttributeNames.MoveMode;
            var attrMoveMode = node.Attribute(nameMoveMode.ToString()) ?? node.Attribute(nameMoveMode.ToString());
            if (attrMoveMode is not null)
            {
                // Parses the member name that Save writes with ToString; text that Enum.TryParse
                // rejects is reported as InvalidValue, and the load ends before MoveMode is
                // changed.
                if (!Enum.TryParse(attrMoveMode.Value, out MoveModeKind value)) return AddError(nameMoveMode.ToString(), ErrorType.InvalidValue);
                MoveMode = value;
            }
            else return AddError(nameMoveMode.ToString(), ErrorType.AttributeMissing);

            var nameMoveRangeUi = XAttributeNames.MoveRangeUi;
            var attrMoveRangeUi = node.Attribute(nameMoveRangeUi.ToString()) ?? node.Attribute(nameMoveRangeUi.ToString());
            if (attrMoveRangeUi is not null)
            {
                if (!Enum.TryParse(attrMoveRangeUi.Value, out MoveRangeKindUi value)) return AddError(nameMoveRangeUi.ToString(), ErrorType.InvalidValue);
                MoveRangeUi = value;
            }
            else return AddError(nameMoveRangeUi.ToString(), ErrorType.AttributeMissing);

            var nameIsMovingOnlyFormData = XAttributeNames.IsMovingOnlyFormData;
            var attrIsMovingOnlyFormData = node.Attribute(nameIsMovingOnlyFormData.ToString()) ?? node.Attribute(nameIsMovingOnlyFormData.ToString());
            if (attrIsMovingOnlyFormData is not null)
            {
                // bool.TryParse accepts the "True" and "False" text that Save produces, in any
                // letter case.
                if (!bool.TryParse(attrIsMovingOnlyFormData.Value, out bool value)) return AddError(nameIsMovingOnlyFormData.ToString(), ErrorType.InvalidValue);
                IsMovingOnlyFormData = value;
            }
            else return AddError(nameIsMovingOnlyFormData.ToString(), ErrorType.AttributeMissing);

            var nameDoClearSource = XAttributeNames.DoClearSource;
            var attrDoClearSource = node.Attribute(nameDoClearSource.ToString()) ?? node.Attribute(nameDoClearSource.ToString());
            if (attrDoClearSource is not null)
            {
                if (!bool.TryParse(attrDoClearSource.Value, out bool value)) return AddError(nameDoClearSource.ToString(), ErrorType.InvalidValue);
                DoClearSource = value;
            }
            else return AddError(nameDoClearSource.ToString(), ErrorType.AttributeMissing);
        }

        return true;
    }

    /// <summary>
    /// Writes version 1 and the four settings Load reads back, with enums stored by member name and
    /// booleans by bool.ToString, both forms the Load parsers accept. Positions, dimensions, the
    /// point cloud, MoveRangeCalculation and IsShowRacking are not stored.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {
        const int iVersion = 1;
        var xElement = new XElement(XAttributeNames.DrawingMoveViewModel.ToString());

        xElement.SetAttributeValue(XAttributeNames.v.ToString(), iVersion.ToString(CultureInfo.InvariantCulture));
        xElement.SetAttributeValue(XAttributeNames.MoveMode.ToString(), MoveMode.ToString());
        xElement.SetAttributeValue(XAttributeNames.MoveRangeUi.ToString(), MoveRangeUi.ToString());
        xElement.SetAttributeValue(XAttributeNames.IsMovingOnlyFormData.ToString(), IsMovingOnlyFormData.ToString());
        xElement.SetAttributeValue(XAttributeNames.DoClearSource.ToString(), DoClearSource.ToString());

        return xElement;
    }

    #endregion IXmlRepositoryPerson : XML serialization

    #region Option

    /// <summary>
    /// Option data is read from and written to InterProcessData, which is dereferenced with the
    /// null-forgiving operator, so it has to be assigned before this property is used.
    /// </summary>
    protected override XElement? OptionSerialize { get { return InterProcessData!.GetDrawingMoveOptionV2(); } set { InterProcessData!.SetDrawingMoveOptionV2(value); } }

    #endregion Option

    #region Enumeration

    /// <summary>
    /// Member names double as the XML element and attribute names, so renaming a member changes the
    /// stored format and stops existing files from loading.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingMoveViewModel,
        v,
        MoveMode,
        MoveRangeUi,
        IsMovingOnlyFormData,
        DoClearSource,
    }

    #endregion Enumeration
}
