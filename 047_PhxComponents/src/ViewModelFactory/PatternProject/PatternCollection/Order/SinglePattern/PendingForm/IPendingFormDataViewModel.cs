using System.ComponentModel;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;

/// <summary>
///   Definiert die Schnittstelle für eine Formenspeicher.
/// </summary>
public interface IPendingFormDataViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged, IUsedKnittingElementInformation
{
#region Properties

  /// <summary>
  /// Removes this placement from the pattern's pending-form store, and with it from
  /// PendingFormCollection.
  /// </summary>
  ActionRibbonCommand RemovePendingFormCommand { get; }

  /// <summary>
  ///   Gibt den Spaltenindex der Position für die Platzierung der Form wieder an. (0-basiert)
  /// </summary>
  int ColumnIndexOfAnchor { get; }

  /// <summary>
  ///   Gibt die Spalte der Position für die Platzierung der Form wieder.
  /// </summary>
  IColumnData ColumnOfAnchor { get; }

  /// <summary>
  ///   Eintrag im Formenspeicher.
  /// </summary>
  IPendingFormData PendingFormData { get; }

  /// <summary>
  ///   Die Shape im Raster.
  /// </summary>
  IPatternElementData RasteredForm { get; }

  /// <summary>
  ///   Schnittentform
  /// </summary>
  Position<int> LeftBottomFormLocation { get; }

  /// <summary>
  ///   Gibt an ob es unterhalb der unteren Begrenzung einen Teil der Anker Form gibt wieder.
  /// </summary>
  int MiddleOfBaseRow { get; }

  /// <summary>
  ///   Gibt den Reihenindex der Position für die Platzierung der Form wieder. (0-basiert)
  /// </summary>
  int RowIndexOfAnchor { get; }

  /// <summary>
  ///   Gibt die Reihe der Position für die Platzierung der Form wieder.
  /// </summary>
  IRowData RowOfAnchor { get; }

  /// <summary>
  ///   Schlüssel der Shape.
  /// </summary>
  Key16 SingleShapeKey { get; }

  /// <summary>
  ///   Wählt die zu platzierende Form aus.
  /// </summary>
  /// <param name="column">
  ///   Ankerspalte für die Form.
  /// </param>
  /// <param name="row">
  ///   Ankerreihe für die Form.
  /// </param>
  void SetLocation(IColumnData column, IRowData row);

  /// <summary>
  /// The shape that this entry places, matching SingleShapeKey.
  /// </summary>
  ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

  /// <summary>
  ///   Einzelmusterinstanz, in der der Eintrag des Formenspeichers enthalten ist.
  /// </summary>
  ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

  /// <summary>
  ///   Einfaches Strickmuster.
  /// </summary>
  ISinglePatternData SinglePattern { get; }

#endregion
}
