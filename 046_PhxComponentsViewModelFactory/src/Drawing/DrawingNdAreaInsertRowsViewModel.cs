/*
 * Presents an insert-rows drawing object's settings (copy mode, insert count, direction and mode)
 * as bindable properties that read and write straight through to the wrapped object, raising
 * notifications only when a value really changes. Boolean properties split the copy-mode flags and
 * the insert mode into separate switches, and the mode switches also set or clear the needle-data
 * flag. Changes reported by the drawing come in through OnDrawingPropertyChanged, which
 * re-notifies every property derived from the changed setting. Load and Save round-trip the four
 * settings through one XML element that carries a content version of 1.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public class DrawingNdAreaInsertRowsViewModel(IDrawing2InsertRows drawing)
    : DrawingNdAreaBaseViewModel<IDrawing2InsertRows>(drawing),
        IDrawingNdAreaInsertRowsViewModel
{
    /// <summary>
    /// The equality check keeps bindings from looping and avoids notifications when the value is
    /// unchanged. The same pattern is used by InsertCount, InsertDirection and InsertMode.
    /// </summary>
    public CopyModeKind CopyMode
    {
        get => Drawing.CopyMode;
        set
        {
            if (Drawing.CopyMode != value)
            {
                Drawing.CopyMode = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public ushort InsertCount
    {
        get => Drawing.InsertCount;
        set
        {
            if (Drawing.InsertCount != value)
            {
                Drawing.InsertCount = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public InsertDirectionVerticalKind InsertDirection
    {
        get => Drawing.InsertDirection;
        set
        {
            if (Drawing.InsertDirection != value)
            {
                Drawing.InsertDirection = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public InsertModeKind InsertMode
    {
        get => Drawing.InsertMode;
        set
        {
            if (Drawing.InsertMode != value)
            {
                Drawing.InsertMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Reads one bit of CopyMode, and is false while Drawing is null. The setter sets or clears
    /// only that bit and keeps the others: with ControlData and NeedleData both set, assigning
    /// false leaves only NeedleData.
    /// </summary>
    public bool IsCopyControlData
    {
        get => Drawing is not null &&
               ((Drawing.CopyMode & CopyModeKind.ControlData) != 0);
        set
        {
            if (IsCopyControlData == value)
                return;
            if (value)
            {
                Drawing.CopyMode |= CopyModeKind.ControlData;
            }
            else
            {
                Drawing.CopyMode &= ~CopyModeKind.ControlData;
            }
        }
    }
    /// <summary>
    /// Same bit handling as IsCopyControlData, for the NeedleData flag; the insert-mode switches
    /// below write to this property.
    /// </summary>
    public bool IsCopyNeedleData
    {
        get => Drawing is not null &&
               ((Drawing.CopyMode & CopyModeKind.NeedleData) != 0);
        set
        {
            if (IsCopyNeedleData == value)
                return;
            if (value)
            {
                Drawing.CopyMode |= CopyModeKind.NeedleData;
            }
            else
            {
                Drawing.CopyMode &= ~CopyModeKind.NeedleData;
            }
        }
    }
    /// <summary>
    /// Assigning false does nothing, so the mode can only be changed by turning another option on.
    /// The three mode booleans therefore work as one exclusive choice. Choosing Duplicate also
    /// turns on needle-data copying.
    /// </summary>
    public bool IsDuplicate
    {
        get => Drawing.InsertMode == InsertModeKind.Duplicate;
        set
        {
            if (IsDuplicate == value)
                return;
            if (value)
            {
                Drawing.InsertMode = InsertModeKind.Duplicate;
                IsCopyNeedleData = true;
                // The other two mode booleans derive from the same InsertMode value, so they are
                // re-notified here as well as this one.
                OnPropertyChanged(() => IsInsertDrawingAttributes);
                OnPropertyChanged(() => IsInsertEmpty);
                OnAutoPropertyChanged();
            }
        }
    }
    /// <summary>
    /// Choosing this mode clears the needle-data copy flag, unlike Duplicate, which sets it.
    /// </summary>
    public bool IsInsertDrawingAttributes
    {
        get => Drawing.InsertMode == InsertModeKind.InsertDrawingAttributes;
        set
        {
            if (IsInsertDrawingAttributes == value)
                return;
            if (value)
            {
                Drawing.InsertMode = InsertModeKind.InsertDrawingAttributes;
                IsCopyNeedleData = false;
                OnPropertyChanged(() => IsDuplicate);
                OnPropertyChanged(() => IsInsertEmpty);
                OnAutoPropertyChanged();
            }
        }
    }
    /// <summary>
    /// Mirrors IsInsertDrawingAttributes for the Empty mode and likewise clears needle-data
    /// copying.
    /// </summary>
    public bool IsInsertEmpty
    {
        get => Drawing.InsertMode == InsertModeKind.Empty;
        set
        {
            if (IsInsertEmpty == value)
                return;
            if (value)
            {
                Drawing.InsertMode = InsertModeKind.Empty;
                IsCopyNeedleData = false;
                OnPropertyChanged(() => IsDuplicate);
                OnPropertyChanged(() => IsInsertDrawingAttributes);
                OnAutoPropertyChanged();
            }
        }
    }

    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
    }

    /// <summary>
    /// Turns a change reported by the drawing into notifications for every property that reads that
    /// setting. A CopyMode change also refreshes both flag booleans, and an InsertMode change
    /// refreshes all three mode booleans. Any other kind goes to the base class.
    /// </summary>
    protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.InsertRows_CopyMode:
                OnPropertyChanged(() => CopyMode);
                OnPropertyChanged(() => IsCopyControlData);
                OnPropertyChanged(() => IsCopyNeedleData);
                break;
            case Drawing2PropertyKind.InsertRows_InsertCount:
                OnPropertyChanged(() => InsertCount);
                break;
            case Drawing2PropertyKind.InsertRows_InsertDirection:
                OnPropertyChanged(() => InsertDirection);
                break;
            case Drawing2PropertyKind.InsertRows_InsertMode:
                OnPropertyChanged(() => InsertMode);
                OnPropertyChanged(() => IsInsertDrawingAttributes);
                OnPropertyChanged(() => IsInsertEmpty);
                OnPropertyChanged(() => IsDuplicate);
                break;
            default:
                base.OnDrawingPropertyChanged(e);
                break;
        }
    }

    /// <summary>
    /// Returns false when the element name differs, the v attribute is missing or v is not an
    /// integer. Any version other than 1 returns true without reading anything.
    /// </summary>
    protected override bool Load(XElement node)
    {
        const string modelTagName = nameof(XAttributeNames.DrawingInsertRowsViewModel);
        if (node.Name != modelTagName) return false;
        var xContentVersionAttribute = node.Attribute(XAttributeNames.v.ToString());
        if (xContentVersionAttribute is null)
        {
            return false;
        }

        if (!int.TryParse(xContentVersionAttribute.Value, out var contentVersion)) return false;

        if (contentVersion == 1)
        {
            var xAttributeName = XAttributeNames.CopyMode;
            // The property name and the enum member name are the same text, so the fallback lookup
            // finds the same attribute as the first lookup.
            var xAttribute = node.Attribute(nameof(CopyMode)) ??
                             node.Attribute(xAttributeName.ToString());
            if (xAttribute is not null)
            {
                // Enum.TryParse accepts member names as well as numeric text. The first missing or
                // invalid attribute ends loading through AddError, and settings applied before it
                // stay in place.
                if (!Enum.TryParse(xAttribute.Value, out CopyModeKind newValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                // The value goes through the property setter, so the drawing is updated and a
                // notification is raised only if the value differs.
                CopyMode = newValue;
            }
            else
            {
                return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            xAttributeName = XAttributeNames.InsertCount;
            xAttribute = node.Attribute(nameof(InsertCount)) ??
                             node.Attribute(xAttributeName.ToString());
            if (xAttribute is not null)
            {
                if (!ushort.TryParse(xAttribute.Value, out var newValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                InsertCount = newValue;
            }
            else
            {
                return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            xAttributeName = XAttributeNames.InsertDirection;
            xAttribute = node.Attribute(nameof(InsertDirection)) ??
                             node.Attribute(xAttributeName.ToString());
            if (xAttribute is not null)
            {
                if (!Enum.TryParse(xAttribute.Value, out InsertDirectionVerticalKind newValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                InsertDirection = newValue;
            }
            else
            {
                return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
            }

            xAttributeName = XAttributeNames.InsertMode;
            xAttribute = node.Attribute(nameof(InsertMode)) ??
                             node.Attribute(xAttributeName.ToString());
            if (xAttribute is not null)
            {
                if (!Enum.TryParse(xAttribute.Value, out InsertModeKind newValue))
                    return AddError(xAttributeName.ToString(), FileReport.ErrorType.InvalidValue);
                // Setting InsertMode directly, rather than through the mode booleans, leaves the
                // CopyMode just loaded untouched. The needle flag is not forced on or off here.
                InsertMode = newValue;
            }
            else
            {
                return AddError(xAttributeName.ToString(), FileReport.ErrorType.AttributeMissing);
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the same tag, version and attribute names that Load reads, so a saved element loads
    /// back under the version-1 branch. The version is formatted with the invariant culture.
    /// </summary>
    protected override XElement Save(IStorageSchema schema)
    {
        const string modelTagName = nameof(XAttributeNames.DrawingInsertRowsViewModel);
        var modelNode = new XElement(modelTagName);
        modelNode.SetAttributeValue(XAttributeNames.v.ToString(), 1.ToString(System.Globalization.CultureInfo.InvariantCulture));
        modelNode.SetAttributeValue(nameof(CopyMode), CopyMode.ToString());
        modelNode.SetAttributeValue(nameof(InsertCount), InsertCount.ToString());
        modelNode.SetAttributeValue(nameof(InsertDirection), InsertDirection.ToString());
        modelNode.SetAttributeValue(nameof(InsertMode), InsertMode.ToString());
        return modelNode;
    }

    /// <summary>
    /// Reads and writes the option XML through InterProcessData rather than through this object's
    /// own state. The setter passes the value on with a null-forgiving operator.
    /// </summary>
    protected override XElement? OptionSerialize
    {
        get
        {
            return InterProcessData.GetDrawingInsertRowOptionV2();
        }
        set
        {
            InterProcessData.SetDrawingInsertRowOptionV2(value!);
        }
    }

    /// <summary>
    /// Member names are used through nameof and ToString as XML tag and attribute names, so
    /// renaming a member changes the stored format.
    /// </summary>
    private enum XAttributeNames
    {
        DrawingInsertRowsViewModel = 0,
        v = 1,
        CopyMode = 2,
        InsertCount = 3,
        InsertDirection = 4,
        InsertMode = 5,
    }
}
