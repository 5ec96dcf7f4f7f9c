/*
 * Holds the bindable state of one drawing-attribute entry: a header and a detail object, a header
 * icon resource string, delete and view-incompatibility flags, a close-button visibility and a
 * list of repository items. Each setter stores its value and then calls OnAutoPropertyChanged.
 * Most setters skip that call when the value is unchanged, while CloseButtonVisibility and Items
 * call it on every assignment. BackgroundColor is not stored but worked out on each read from
 * DrawingAttributeKind and ItemHeader.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer;

public class DrawingAttributeItemViewModel : BindingBase
{
    private Visibility closeButtonVisibility;

    private string headerIconResourceString;
    private bool isDelete;
    private bool isIncompatibleWithView;

    private object itemDetails;

    private object itemHeader;

    private List<IControlDataRepositoryItem<IControlDataBaseRw>> items;

    public Color BackgroundColor
    {
        // None and KwLayer map to fixed colors, and any other kind takes its color from the
        // header. IRepositoryBase is tried before IIndicatorWithIconResourceViewModel, so a header
        // that implements both yields the repository background, and a null or unrelated header
        // gives Transparent.
        get =>
            DrawingAttributeKind switch
            {
                DrawingAttributeKind.None => Colors.Transparent,
                // other version: DrawingAttributeKind.IntarsiaStripes => DefaultColors.ColorGroupIntarsia, (no such kind here)
                // other version: DrawingAttributeKind.TransferStitches => DefaultColors.ColorGroupTransfer, (no such kind here)
                DrawingAttributeKind.KwLayer => DefaultColors.ColorGroupKwLayer,
                // other version: DrawingAttributeKind.StitchLengthPlainKnitting or DrawingAttributeKind.StitchLengthPattern or
                    // DrawingAttributeKind.StitchLengthInbetweenRenewal
                    // or DrawingAttributeKind.StitchLengthRenewal => DefaultColors.ColorGroupStitchLength, (no such kinds here)
                _ => ItemHeader is IRepositoryBase repositoryBase
                    ? repositoryBase.BackgroundColor
                    : ItemHeader is IIndicatorWithIconResourceViewModel indicatorWithIconResource
                        ? indicatorWithIconResource.IndicatorColor
                        : Colors.Transparent
            };
    }


    public Visibility CloseButtonVisibility
    {
        get => closeButtonVisibility;
        set
        {
            closeButtonVisibility = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Plain auto-property whose setter calls no notification, though BackgroundColor reads it on
    /// every get.
    /// </summary>
    public DrawingAttributeKind DrawingAttributeKind { get; set; }


    public string HeaderIconResourceString
    {
        get => headerIconResourceString;
        set
        {
            // Strings compare by content here, so assigning an equal string raises no
            // notification.
            if (headerIconResourceString != value)
            {
                headerIconResourceString = value;
                OnAutoPropertyChanged();
            }
        }
    }


    public bool IsDelete
    {
        get => isDelete;
        set
        {
            if (isDelete != value)
            {
                isDelete = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsIncompatibleWithView
    {
        get => isIncompatibleWithView;
        set
        {
            if (isIncompatibleWithView != value)
            {
                isIncompatibleWithView = value;
                OnAutoPropertyChanged();
            }
        }
    }

    
    public object ItemDetails
    {
        get => itemDetails;
        set
        {
            // Both operands are typed object, so != compares references: two separately boxed
            // equal values, such as two boxed 5s, still count as a change.
            if (itemDetails != value)
            {
                itemDetails = value;
                OnAutoPropertyChanged();
            }
        }
    }

    
    public object ItemHeader
    {
        get => itemHeader;
        set
        {
            // Reference comparison as in ItemDetails; a new header also changes what
            // BackgroundColor returns for kinds other than None and KwLayer.
            if (itemHeader != value)
            {
                itemHeader = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public List<IControlDataRepositoryItem<IControlDataBaseRw>> Items
    {
        get => items;
        set
        {
            // Notifies even when the same list instance is assigned again, while adding or
            // removing elements inside the list goes through no setter.
            items = value;
            OnAutoPropertyChanged();
        }
    }
}
