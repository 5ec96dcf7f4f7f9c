using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.KnitProgramm;

/// <summary>
///   Definiert die Schnittstelle für eine Strickprogrammansicht.
/// </summary>
public interface IKnitProgramDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
#region Properties

  /// <summary>
  ///   Zeigt an, dass die Knitprogram out of date ist.
  /// </summary>
  bool IsKnitProgramOutOfDate
  {
    // Set when data the knit program depends on has changed, so the program has to be generated
    // again.
    get;
    set;
  }

  /// <summary>
  ///   Gibt an ob das Sintralprogramm out of date ist.
  /// </summary>
  bool IsKnitProgramSintralCheckOutOfDate
  {
    // Set when the last Sintral check no longer matches the program; the
    // IsKnitProgramSintralChecked results are then stale.
    get;
    set;
  }

  /// <summary>
  ///   Zeigt an, dass die Knitprogram modifiziert wurde.
  /// </summary>
  bool IsKnitProgramModified
  {
    // Records that the user has edited the knit program, as distinct from it being out of date.
    get;
    set;
  }

  /// <summary>
  ///   Gibt den Dateinamen für die Sintral-Datei wieder.
  /// </summary>
  /// <remarks>
  ///   Der Dateiname soll einzigartig sein und Informationen enthalten um eine Zuordnung zu ermöglichen.
  /// </remarks>
  [NotNull]
  string SintralFileName { get; }

  /// <summary>
  ///   Zeigt an, ob die Datei mit dem Namen in <see cref="SintralFileName" /> existiert.
  /// </summary>
  bool IsSintralFileExist { get; }

  /// <summary>
  ///   Gibt den Dateinamen für die Jacquard-Datei wieder.
  /// </summary>
  /// <remarks>
  ///   Der Dateiname soll einzigartig sein und Informationen enthalten um eine Zuordnung zu ermöglichen.
  /// </remarks>
  [NotNull]
  string JacquardFileName { get; }

  /// <summary>
  ///   Zeigt an, ob die Datei mit dem Namen in <see cref="JacquardFileName" /> existiert.
  /// </summary>
  bool IsJacquardFileExist { get; }

  /// <summary>
  ///   Gibt den Dateinamen für die Setup-Datei wieder.
  /// </summary>
  /// <remarks>
  ///   Der Dateiname soll einzigartig sein und Informationen enthalten um eine Zuordnung zu ermöglichen.
  /// </remarks>
  [NotNull]
  string SetupFileName { get; }

  /// <summary>
  ///   Zeigt an, ob die Datei mit dem Namen in <see cref="SetupFileName" /> existiert.
  /// </summary>
  bool IsSetupFileExist { get; }

  /// <summary>
  ///   Ruft den Dateinamen der Sintral-Prüfdatei ab.
  /// </summary>
  /// <remarks>
  ///   Der Dateiname soll einzigartig sein und Informationen enthalten um eine Zuordnung zu ermöglichen.
  /// </remarks>
  /// <value>Der Dateiname des Wickelplan-Textdatei.</value>
  string WktFileName { get; }

  /// <summary>
  ///   Zeigt an, ob die Datei mit dem Namen in <see cref="WktFileName" /> existiert.
  /// </summary>
  bool IsWktFileExist { get; }

  /// <summary>
  ///   Zeigt an, dass die Daten des Strickprogramm per Sintralcheck geprüft wurden.
  /// </summary>
  bool IsKnitProgramSintralChecked { get; }

  /// <summary>
  ///   Zeigt an, wenn Fehler beim letzten Sintralcheck gefunden wurden.
  /// </summary>
  bool IsKnitProgramSintralCheckErrorFree { get; }

  /// <summary>
  /// The pattern that owns this knit program, linked back to from this view model.
  /// </summary>
  ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

  /// <summary>
  ///   <see cref="IKnitProgramData" />.
  /// </summary>
  IKnitProgramData KnitProgram { get; }

#endregion

#region Events

  /// <summary>
  /// Raised with the name of the knit-program property that changed, in addition to
  /// PropertyChanged.
  /// </summary>
  event EventHandler<EventArgs<KnitProgramProperties>> Changed;

#endregion
}
