namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Phx.Components.Business;
    using Phx.Components.Data;

    /// <summary>
    /// Hilfsklasse zur Unterstützung des Drag&amp;Drop von Elemeneten.
    /// </summary>
    internal static class DropKnittingActionHelper
    {
        /// <summary>
        /// Repository types that a drag from a pattern project may carry; any other type is
        /// refused.
        /// </summary>
        private static readonly List<RepositoryItemType> allowedDropTypes = [RepositoryItemType.ColorArrangement, /* RepositoryItemType.Needle, RepositoryItemType.Cylinder: other version, no such item types here */ RepositoryItemType.PatternElement /* , RepositoryItemType.SliderStationModule: other version */];

        /// <summary>
        /// Handles the control drag over.
        /// </summary>
        /// <param name="dropKnittingActionHandler">Das Element, welches ein Drag-Ereignis auslöste.</param>
        /// <param name="dragEventArgs">Die Argumente des Ereignisses.</param>
        public static void DragOver(IDropKnittingActionHandler dropKnittingActionHandler, DragEventArgs dragEventArgs)
        {
            if (dropKnittingActionHandler is null)
            {
                return;
            }

            // Defaults to no effect and marks the event handled, so every early return below shows
            // a refused drop and stops further handling.
            dragEventArgs.Effects = DragDropEffects.None;
            dragEventArgs.Handled = true;

            // Targets that do not take drops refuse everything, including files.
            if (!dropKnittingActionHandler.GetSupportDrop())
            {
                return;
            }

            var formats = dragEventArgs.Data.GetFormats();

            // Wird eine Datei per Drop übergeben
            if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Prüfen, ob lokale Elemente unterstützt werden
                if (!dropKnittingActionHandler.GetCanLocalizeElements())
                {
                    return; // Keine lokalen Elemente
                }

                // FileDrop data is a string array of paths.
                var files = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop);

                if (files is null)
                {
                    return;
                }

                // Only a single file is accepted; zero or several files are refused.
                if (files.Length != 1)
                {
                    return;
                }

                // Nur einzelne Dateien unterstützt
                var file = files[0];
                // The extension check is case-sensitive; a path ending ".SCAF" does not match.
                if (file.EndsWith(".scaf") && dropKnittingActionHandler.GetShowColorArrangements())
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
                else if (file.EndsWith(".spef") && dropKnittingActionHandler.GetShowPatternElements())
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
                else if (file.EndsWith(".smf"))
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
            }

            // Wird vom Resource Explorer aus der Grid ein Element gezogen
            else if (formats.Length == 2 && formats.Contains("RepositoryId") && formats.Contains("RepositoryType"))
            {
                // GetDataEx may return a value of another type; "as" then gives null and the drag
                // is refused.
                var id = dragEventArgs.Data.GetDataEx("RepositoryId") as Guid?;
                var repositoryType = dragEventArgs.Data.GetDataEx("RepositoryType") as RepositoryItemType?;

                if (id is null || repositoryType is null)
                {
                    return;
                }

                // Cylinders are accepted from the repository grid without asking the target.
                if (false /* repositoryType == RepositoryItemType.Cylinder: other version, no such item type here */)
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }

                var allowedTypes = dropKnittingActionHandler.GetAllowedKnittingElementTypes();

                // Slider station modules need the target to allow ModuleTypes.Undefined.
                if (false /* repositoryType == RepositoryItemType.SliderStationModule: other version, no such item type here */ && allowedTypes.Contains(Data.PatternData.KnittingElements.ModuleTypes.Undefined))
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
            }

            // Wird von einem Pattern Project in der Explorer View das Element gezogen
            else if (formats.Any(a => a == "PatternProjectGroupDescriptor"))
            {
                var groupDescriptor = dragEventArgs.Data.GetPatterProjectGroupData();

                // Only a drag of exactly one descriptor can be accepted; a group with several is
                // refused.
                if (groupDescriptor.Descriptors is not null && groupDescriptor.Descriptors.Count() == 1)
                {
                    var patternProjectDescriptor = groupDescriptor.Descriptors.First();

                    // Elementtypen unterscheiden
                    if (!allowedDropTypes.Contains(patternProjectDescriptor.RepositoryItemType))
                    {
                        return;
                    }

                    // When the target shows color arrangements, every other item type is refused.
                    if (patternProjectDescriptor.RepositoryItemType != RepositoryItemType.ColorArrangement && dropKnittingActionHandler.GetShowColorArrangements())
                    {
                        // Nur Colorarrangements erlaubt
                        return;
                    }

                    if (patternProjectDescriptor.RepositoryItemType == RepositoryItemType.PatternElement && !dropKnittingActionHandler.GetShowPatternElements())
                    {
                        // Keine Pattern Elemente erlaubt
                        return;
                    }

                    // Reached only after the type checks above have passed.
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Behandelt das OnDrop-Ereignis.
        /// </summary>
        /// <param name="dropKnittingActionHandler">Das Element, welches ein Drag-Ereignis auslöste.</param>
        /// <param name="dragEventArgs">Die Argumente des Ereignisses.</param>
        public static void OnDrop(IDropKnittingActionHandler dropKnittingActionHandler, DragEventArgs dragEventArgs)
        {
            if (dropKnittingActionHandler is null)
            {
                return;
            }

            // The target reads the dropped data itself; this helper does not check acceptance
            // again on drop.
            dropKnittingActionHandler.DropElements(dragEventArgs);
            // Marked handled after the target has run, so an exception in DropElements leaves the
            // event unhandled.
            dragEventArgs.Handled = true;
        }
    }
}
