using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Importers.Nodes
{
  internal sealed class YpiNode
    : NodeBase
  {
    public void Add(ITableItemRefYpi item)
    {
      items.Add(item);
    }

    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
    {
      var targetTable = patternCollection.PatternProject.TableYpi;

      // Falls mehr als ein Punterbild vorhanden ist, wird überprüft, auf welchem Muster der Datensatz verwendet und
      // an welchem Index genutzt wird. Stimmen Index und Muster überein, so wird der in den Kernaten gespeicherte 
      // Datensatz verwendet. Es wird dementsprechend ein neuer Tabellenknoten erzeugt bzw. ein existierender aktuallisiert.

      var singlePatternCount = CountExistingSinglePatterns(patternCollection);

      foreach (var sourceItem in items)
      {
        if (singlePatternCount > 1)
        {
          foreach (var singlePattern in singlePatterns)
          {
            // The first record with the same YpiIndex that this pattern uses, or that is in setup,
            // wins. Without one, this pattern gets nothing, because there is no project-wide
            // fallback here.
            var item = targetTable.FirstOrDefault(it => (it.YpiIndex == sourceItem.YpiIndex &&
              (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, it.Key) || it.IsInSetup)));

            if (item != null)
            {
              // ggf. existierenden Knoten aktuallisieren

              var existingNode = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == singlePattern.Key.Key);

              if (existingNode != null)
              {
                sourceItem.MainNode.CopyTo(existingNode, false);

                // A node equal to the main record is dropped, so only real per-pattern differences
                // are kept.
                if (!existingNode.IsDifferentToMainNode(item.MainNode))
                {
                  item.RemoveNode(existingNode);
                }
              }
              else
              {
                var node = item.CreateNode(singlePattern.Key);

                sourceItem.MainNode.CopyTo(node, false);

                // A new node is added only if it differs. Otherwise it is discarded unattached.
                if (node.IsDifferentToMainNode(item.MainNode))
                {
                  item.AddNode(node);
                }
              }
            }
          }
        }
        else
        {
          var singlePattern = singlePatterns.FirstOrDefault();

          if (singlePattern != null)
          {
            var item = targetTable.FirstOrDefault(it => (it.YpiIndex == sourceItem.YpiIndex && 
              (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, it.Key) || it.IsInSetup)));

            // Falls noch kein Datensatz für das Muster vorhanden ist, wird versucht, einen durch irgendein 
            // Muster oder irgendwo in der Maschine genutzten Eintrag zu finden. Die Abfragereihenfolge im Übrigen ist so gewählt, dass,
            // zuerst eventuell in Punterbildern eintragene Datensätze (deren zu 99 % wahrscheinlichste Verwendung)
            // verwendet werden. Es wird daher in den meisten Fällen im nachfolgenden Block kein Datensatz zu finden sein

            if (item == null)
            {
              // This falls back to any record used anywhere in the project.
              item = targetTable.FirstOrDefault(it => (it.YpiIndex == sourceItem.YpiIndex && 
                (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, it.Key) || it.IsInSetup)));

              if (item == null)
              {
                // Nothing is created here, so a source item without a matching record is dropped.
                continue;
              }
            }

            // ggf. existierenden Knoten aktuallisieren

            var node = item.Nodes.FirstOrDefault(it => it.SinglePatternKey.Key == singlePattern.Key.Key);

            if (node != null)
            {
              sourceItem.MainNode.CopyTo(node, false);

              if (!node.IsDifferentToMainNode(item.MainNode))
              {
                item.RemoveNode(node);
              }
            }
            else
            {
              // With a single pattern and no per-pattern node, the main record itself is
              // overwritten, so changes reach every user of that record.
              sourceItem.MainNode.CopyTo(item.MainNode, false);
            }
          }
        }
      }

      return true;
    }

    public override bool WriteData(IPatternProjectData patternProjectData)
    {
      var targetTable = patternProjectData.TableYpi;

      foreach (var sourceItem in items)
      {
        var item = targetTable.CreateItem();

        // Each imported item gets a fresh key and is never merged with an existing record.
        item.Key = targetTable.GetNextFreeKey();

        sourceItem.CopyTo(item, false);

        // Wird ein Datensatz als "Maschinendaten /Beim Import ... Konflikt-/Einrichtdaten einführen" (IsInSetup) ausgewählt, so wird
        // er in den Kerndaten gespeichert und er wird am Muster + Index-Nr. genutzt sobald ein passender Datensatz am Punterbild genutzt wird.
        // Beim Laden des Musters wird in diesem Fall ein solcher Datensatz dann neu angefügt falls einer gefunden wird.

        item.IsInSetup = true;

        targetTable.Add(item);
      }

      return true;
    }

    private readonly List<ITableItemRefYpi> items = new();
  }
}
