using System.Windows;
using System.Xml.Linq;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Helpers;

/// <summary>
/// The paste of the drawing views and the ribbon: the reverse of the drawing views' copy, which
/// saves the pattern element under the PatternElement clipboard format and sets it as the pattern
/// element drawing attribute of the global status. Paste loads the element from the clipboard
/// and sets it as that drawing attribute again, so the drawing tools place it.
/// </summary>
public class ClipboardPasteToGlobalStatus : IClipboardPasteToGlobalStatus
{
   public bool CanPaste => Clipboard.ContainsData(ClipboardDefinitions.CF_PatternElement);

   public bool Paste()
   {
      // Clipboard content that is not the saved text is not pasted, as in the other
      // pattern element pastes.
      if (!CanPaste || Clipboard.GetData(ClipboardDefinitions.CF_PatternElement) is not string patternElementText)
      {
         return false;
      }

      IPatternElementData patternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
      if (!patternElement.PatternProject.Load(YElement.Parse(patternElementText)))
      {
         return false;
      }

      IDrawingAttributePatternElement drawingAttributePatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
      drawingAttributePatternElement.SourcePatternElementData = patternElement;
      DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.Add(DrawingAttributeKind.PatternElement, drawingAttributePatternElement);

      return true;
   }
}
