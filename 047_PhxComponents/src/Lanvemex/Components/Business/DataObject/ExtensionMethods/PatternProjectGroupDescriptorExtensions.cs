/*
 * Turns the serialized descriptors of a pattern project group into loaded data objects, one typed
 * list per kind. Every loader follows the same path: it filters the group's descriptors, wraps
 * each descriptor's byte content in a memory stream and asks a factory-created data object to load
 * from it. Each loader records either the loaded object with null errors, or a null object with
 * the errors gathered in the shared static FileReport. Because FileReport is shared, it is
 * initialised before every single load rather than once per call.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Phx.Components.Data.PatternData.FileReport;

namespace Phx.Components.Business.DataObject.ExtensionMethods
{
    public static class PatternProjectGroupDescriptorExtensions
    {
        /// <summary>
        /// Fills all six outputs by running the per-kind loaders one after another. Each loader
        /// handles its own FileReport initialisation, so their order does not change which errors
        /// end up in which entry.
        /// </summary>
        public static void GetPatternProjects(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IModuleData ModuleData, IEnumerable<ErrorItem>? Errors)> knittingElements,
                                                                                              out IEnumerable<(string Name, IPatternElementData PatternElement, IEnumerable<ErrorItem>? Errors)> patternElements,
                                                                                              out IEnumerable<(string Name, IColorArrangementData ColorArrangement, IEnumerable<ErrorItem>? Errors)> colorArrangeElements,
                                                                                              out IEnumerable<(string Name, IModuleArrangementData KnittingArrangement, IEnumerable<ErrorItem>? Errors)> knittingArrangeElements,
                                                                                              out IEnumerable<(string Name, IYarnTypeData YarnType, IEnumerable<ErrorItem>? Errors)> yarnTypeElements,
                                                                                              out IEnumerable<(string Name, IYarnTextureData YarnTexture, IEnumerable<ErrorItem>? Errors)> yarnTextureElements)

        {
            // Calls run in sequence, and each one touches FileReport. These calls are not safe to
            // interleave with other code that loads through FileReport at the same time.
            groupDescription.GetKnittingElements(out knittingElements);
            groupDescription.GetPatternElements(out patternElements);
            groupDescription.GetColorArrangeElements(out colorArrangeElements);
            groupDescription.GetKnittingArrangeElements(out knittingArrangeElements);
            groupDescription.GetYarnTypeElements(out yarnTypeElements);
            groupDescription.GetYarnTextureElements(out yarnTextureElements);
        }

        /// <summary>
        /// Selects descriptors whose ProjectKind is KnittingElement and loads each into an
        /// IModuleData. A group with no such descriptors yields an empty list, not null.
        /// </summary>
        public static void GetKnittingElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IModuleData KnittingElement, IEnumerable<ErrorItem>? Errors)> knittingElements)
        {
            List<(string Name, IModuleData KnittingElement, IEnumerable<ErrorItem>? Errors)> kes = new List<(string Name, IModuleData KnittingElement, IEnumerable<ErrorItem>? Errors)>();
            // The out parameter receives the list itself, so entries added inside the loop below
            // are what the caller reads.
            knittingElements = kes;
            groupDescription.Descriptors
               .Where(a => a.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.KnittingElement)
               .ForEach(a =>
               {
                   // Initialises the shared error report before this descriptor is loaded, so a
                   // failed load reports its own errors and not those of an earlier descriptor.
                   FileReport.Init();
                   // The data object comes from the dependency injection factory, so the concrete
                   // IModuleData type and its loading format are decided by whatever is registered
                   // there.
                   IModuleData me2 = DependencyInjectionFactory.GetInstance<IModuleData>();
                   // The using block disposes the stream once the load has finished. The loaded
                   // object is kept in the list, but the stream is not.
                   using (var stream = new MemoryStream(a.ProjectContentAsByteArray()))
                   {
                       // Moves the reader to the first byte before the load reads from it.
                       stream.Seek(0, SeekOrigin.Begin);
                       // On success the entry carries the object and null errors. On failure it
                       // carries a null object and an array copied from FileReport.Errors, so
                       // later Init calls cannot change errors already stored. A descriptor named
                       // A that fails gives (A, null, [its errors]).
                       if (me2.LoadFromFileStream(stream))
                           kes.Add((a.NameOrIdentifier, me2, null));
                       else
                           kes.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                   }
               });
        }

        /// <summary>
        /// Same load pattern as the knitting loader, but it selects descriptors whose ProjectKind
        /// is PatternElement and loads them into IPatternElementData.
        /// </summary>
        public static void GetPatternElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IPatternElementData PatternElement, IEnumerable<ErrorItem>? Errors)> patternElements)
        {
            List<(string Name, IPatternElementData PatternElement, IEnumerable<ErrorItem>? Errors)> pes = new List<(string Name, IPatternElementData PatternElement, IEnumerable<ErrorItem>? Errors)>();
            patternElements = pes;
            groupDescription.Descriptors
                .Where(a => a.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.PatternElement)
                .ForEach(a =>
                {
                    // Init comes first here as well, so a failure captures only this pattern
                    // element's errors.
                    FileReport.Init();
                    IPatternElementData pe2 = DependencyInjectionFactory.GetInstance<IPatternElementData>();
                    using (var stream = new MemoryStream(a.ProjectContentAsByteArray()))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        // A true result means the element loaded. Anything else records the
                        // current FileReport errors as a copied array.
                        if (pe2.LoadFromFileStream(stream))
                            pes.Add((a.NameOrIdentifier, pe2, null));
                        else
                            pes.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                    }
                });
        }

        /// <summary>
        /// Filters on RepositoryItemType.YarnTexture instead of ProjectKind. A descriptor is chosen
        /// here by its repository item type, whatever its project kind is.
        /// </summary>
        public static void GetYarnTextureElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IYarnTextureData YarnTexture, IEnumerable<ErrorItem>? Errors)> yarnTextureElements)
        {
            List<(string Name, IYarnTextureData YarnTexture, IEnumerable<ErrorItem>? Errors)> textureElements = new List<(string Name, IYarnTextureData YarnTexture, IEnumerable<ErrorItem>? Errors)>();
            yarnTextureElements = textureElements;
            groupDescription.Descriptors
                .Where(a => a.RepositoryItemType == Data.RepositoryItemType.YarnTexture)
                .ForEach(a =>
                {
                    // Init runs before every yarn texture load, so each failed entry's errors come
                    // from that texture alone.
                    FileReport.Init();
                    IYarnTextureData pe2 = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
                    using (var stream = new MemoryStream(a.ProjectContentAsByteArray()))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        // A successful load stores the texture with null errors, and a failed one
                        // stores null with the copied errors.
                        if (pe2.LoadFromFileStream(stream))
                            textureElements.Add((a.NameOrIdentifier, pe2, null));
                        else
                            textureElements.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                    }
                });
        }

        /// <summary>
        /// Like the texture loader, it filters on RepositoryItemType, here YarnType, and loads each
        /// match into IYarnTypeData.
        /// </summary>
        public static void GetYarnTypeElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IYarnTypeData YarnType, IEnumerable<ErrorItem>? Errors)> yarnTypeElements)
        {
            List<(string Name, IYarnTypeData YarnType, IEnumerable<ErrorItem>? Errors)> yarnTypes = new List<(string Name, IYarnTypeData YarnType, IEnumerable<ErrorItem>? Errors)>();
            yarnTypeElements = yarnTypes;
            groupDescription.Descriptors
                .Where(a => a.RepositoryItemType == Data.RepositoryItemType.YarnType)
                .ForEach(a =>
                {
                    // Init runs per yarn type descriptor so the shared error list starts over for
                    // each load.
                    FileReport.Init();
                    IYarnTypeData pe2 = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
                    using (MemoryStream stream = new MemoryStream(a.ProjectContentAsByteArray()))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        // Each matching descriptor adds exactly one entry, whether or not it
                        // loaded, so the output count equals the number of YarnType descriptors.
                        if (pe2.LoadFromFileStream(stream))
                            yarnTypes.Add((a.NameOrIdentifier, pe2, null));
                        else
                            yarnTypes.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                    }
                });
        }

        /// <summary>
        /// Loads descriptors of kind ColorArrangement into IColorArrangementData, one entry per
        /// descriptor, with either the data or the errors.
        /// </summary>
        public static void GetColorArrangeElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IColorArrangementData ColorArrangement, IEnumerable<ErrorItem>? Errors)> colorArrangeElements)
        {
            // The list is created before the filter runs, so a group with no ColorArrangement
            // descriptors still returns an empty list.
            List<(string Name, IColorArrangementData ColorArrangement, IEnumerable<ErrorItem>? Errors)> cas = new List<(string Name, IColorArrangementData ColorArrangementata, IEnumerable<ErrorItem>? Errors)>();
            colorArrangeElements = cas;
            groupDescription.Descriptors
                .Where(a => a.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.ColorArrangement)
                .ForEach(a =>
                {
                    // Init runs before this arrangement loads, so errors from the earlier loaders
                    // in GetPatternProjects do not carry over into these entries.
                    FileReport.Init();
                    IColorArrangementData me2 = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                    using (var stream = new MemoryStream(a.ProjectContentAsByteArray()))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        if (me2.LoadFromFileStream(stream))
                            cas.Add((a.NameOrIdentifier, me2, null));
                        else
                            cas.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                    }
                });
        }

        /// <summary>
        /// Selects descriptors whose ProjectKind is ModuleArrangement and loads them into
        /// IModuleArrangementData. The output names this knitting arrangement, but the filter uses
        /// the module arrangement kind.
        /// </summary>
        public static void GetKnittingArrangeElements(this IPatternProjectGroupDescriptor groupDescription, out IEnumerable<(string Name, IModuleArrangementData KnittingArrangement, IEnumerable<ErrorItem>? Errors)> knittingArrangeElements)
        {
            List<(string Name, IModuleArrangementData KnittingArrangement, IEnumerable<ErrorItem>? Errors)> kas = new List<(string Name, IModuleArrangementData KnittingArrangement, IEnumerable<ErrorItem>? Errors)>();
            knittingArrangeElements = kas;
            groupDescription.Descriptors
                .Where(a => a.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.ModuleArrangement)
                .ForEach(a =>
                {
                    // Init runs per descriptor, as in the other loaders.
                    FileReport.Init();
                    IModuleArrangementData me2 = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
                    using (var stream = new MemoryStream(a.ProjectContentAsByteArray()))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        // Either branch adds one entry, so the caller can tell a failed
                        // arrangement apart by its null data and non-null errors.
                        if (me2.LoadFromFileStream(stream))
                            kas.Add((a.NameOrIdentifier, me2, null));
                        else
                            kas.Add((a.NameOrIdentifier, null, FileReport.Errors.ToArray()));
                    }
                });
        }
    }
}
