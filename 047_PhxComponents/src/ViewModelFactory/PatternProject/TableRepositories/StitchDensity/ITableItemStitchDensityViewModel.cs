using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System;
using System.Windows.Media;
using Color = System.Windows.Media.Color;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity
{
   /// <summary>
   /// Stitch density entry. Its values after the test knit are optional overrides of Needles and
   /// Rows.
   /// </summary>
   public interface ITableItemStitchDensityViewModel : ITableItemRefBaseViewModel<ITableItemRefStitchDensity>
   {
      /// <summary>
      /// Farbbild
      /// </summary>
      Color Color
      {
         // The preferred color member. ItemColor is kept only for the legacy version.
         get;
         set;
      }

      /// <summary>
      /// Einsatzbereich
      /// </summary>
      string Description
      {
         // The getter never returns null. The setter carries no such annotation.
         [NotNull]
         get;
         set;
      }

      /// <summary>
      /// Farbcode
      /// <para/>Verwenden Sie statt dieser Eigenschaft bitte <see cref="Color"/>. Diese Eigenschaft wird ausschließlich in der Legacy Version verwendet.
      /// </summary>
      [NotNull]
      DataColor ItemColor
      {
         // Kept for the legacy version only. Use Color in new code.
         get;
         set;
      }

      /// <summary>
      /// Noppenzahl
      /// </summary>
      double Needles
      {
         get;
         set;
      }

      /// <summary>
      /// Noppenzahl nach Strickprobe korrigiert
      /// </summary>
      double? NeedlesAfterKnitForChecking
      {
         // Null means no test-knit correction, so Needles applies.
         get;
         set;
      }

      /// <summary>
      /// Gang-/Reihenzahl
      /// </summary>
      double Rows
      {
         get;
         set;
      }

      /// <summary>
      /// Reihenzahl nach Strickprobe korrigiert
      /// </summary>
      double? RowsAfterKnitForChecking
      {
         // Null means no test-knit correction, so Rows applies.
         get;
         set;
      }

      /// <summary>
      /// Verweis auf den Wechselrahmeneintrag.
      /// </summary>
      IShapeCollectionViewModel ShapeCollectionViewModel
      {
         get;
      }

      /// <summary>
      /// Zugehörige Vorderrahmenansicht.
      /// </summary>
      ITableStitchDensityViewModel TableStitchDensityViewModel
      {
         get;
      }

      /// <summary>
      /// Gibt den Index dieser Maschenprobe aus der Tabelle wieder.
      /// <para/>Die Indexierung des Dictionarys beginnt bei 0, während bei der Maschenprobe der Index bei 1 beginnt.
      /// </summary>
      int MainIndex
      {
         // Starts at 1, while the dictionary index starts at 0. For example, dictionary slot 0 has
         // MainIndex 1.
         get;
      }

      /// <summary>
      /// Sobald ein Eintrag innerhalb des DataItems verändert wird, feuert der Event
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefStitchDensityProperties>> ItemChanged;
   }
}
