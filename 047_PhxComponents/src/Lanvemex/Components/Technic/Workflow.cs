/*
 * Reads and writes XML workflow definitions that fill the expand and technic process nodes of the
 * TechnicalProcessing passed to the constructor. Load(string) resolves a path, or a workflow name
 * matched against the files in the workflow directory, and falls back to an embedded resource. It
 * then hands the root element to Load(XElement, bool). That method creates one process unit per
 * child of each recognized section through reflection and dependency injection, then adds the
 * wrapped units to the matching node. Save reads those same nodes back out into Expand and Technic
 * elements.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Technic
{
    public class Workflow
    {
        /// <summary>
        /// Shared target of loading and source of saving; loading adds units to its nodes without
        /// clearing them first.
        /// </summary>
        private readonly TechnicalProcessing technicalProcessing;

        public Workflow(TechnicalProcessing tp)
        {
            technicalProcessing = tp;
        }

        /// <summary>
        /// Holds the raw Name attribute value, untranslated, whereas GetNameOfWorkflowFile returns
        /// the translated text.
        /// </summary>
        public string Name { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// Treats the root's Name attribute as a GID and returns its translation, or an empty
        /// string if the file or the attribute is missing.
        /// </summary>
        public static string GetNameOfWorkflowFile(string filename)
        {
            if (File.Exists(filename))
            {
                XElement root = XDocument.Load(filename).FirstElement();
                XAttribute attr = root.Attribute("Name");
                if (attr != null)
                {
                    return TranslationManager.GetTextByGID(attr.Value);
                }
            }

            return string.Empty;
        }

        public bool Load(string fileName)
        {
            // Without an extension, the argument is a workflow name: every XML file in the
            // directory is loaded and its translated name compared, and the first match becomes
            // the path, or null if none matches.
            if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                fileName = Directory.GetFiles(ApplicationSettings.Directories.TechnicalWorkflowDirectory, "*.xml").FirstOrDefault(s => GetNameOfWorkflowFile(s) == fileName);
            }
            XDocument doc;
            // A missing file, including an unmatched name, is looked up as an embedded resource
            // under the workflows namespace by file name; if no such resource exists, false is
            // returned.
            if (!File.Exists(fileName))
            {
                Trace.TraceError($"Workflow Configuration '{fileName}' not found");
                Assembly assembly = Assembly.GetExecutingAssembly();
                string resourceName = "Phx.Components.Technic.workflows." + Path.GetFileName(fileName);
                using Stream? embeddedFile = assembly.GetManifestResourceStream(resourceName);
                if (embeddedFile == null)
                    return false;
                using StreamReader reader = new StreamReader(embeddedFile);
                doc = XDocument.Parse(reader.ReadToEnd());
            }
            else
            {
                doc = XDocument.Load(fileName ?? "");
            }
            return Load(doc.FirstElement(), false);
        }

        /// <summary>
        /// fromInsidePattern only changes how an unknown element type is reported: false instead of
        /// an exception.
        /// </summary>
        public bool Load(XElement workflowNode, bool fromInsidePattern)
        {
            XAttribute nameAttribute = workflowNode.Attribute("Name");
            if (nameAttribute != null)
            {
                Name = nameAttribute.Value;
            }

            // A Version attribute of at least 2 is required; Version="1" returns false, though
            // Name has already been set. A non-numeric value makes int.Parse throw.
            XAttribute versionAttribute = workflowNode.Attribute("Version");
            if (versionAttribute != null)
            {
                Version = int.Parse(versionAttribute.Value);
                if (Version < 2)
                    return false;
            }
            else
            {
                return false;
            }

            // The counter runs across both sections in document order, so two Expand units and one
            // Technic unit get ids 1, 2 and 3.
            int unitId = 0;
            foreach (XElement child in workflowNode.Elements())
            {
                // Children whose local name is not exactly Expand or Technic (case-sensitive) are
                // skipped.
                if (!Enum.TryParse(child.Name.LocalName, out XTagNames xTagName))
                    continue;

                foreach (XElement element in child.Elements())
                {
                    Type? type = Assembly.GetExecutingAssembly().GetType("Phx.Components.Technic." + element.Name);
                    if (type == null)
                    {
                        if (fromInsidePattern)
                            return false;
                        throw new InvalidOperationException();
                    }

                    // On this failure, units already added to the nodes stay there.
                    if (DependencyInjectionFactory.GetInstance(type) is not ProcessUnitBase unit)
                    {
                        Trace.TraceError("Unknown process unit: " + element.Name.LocalName);
                        return false;
                    }

                    // The partition and the IsExpand and IsTechnic flags come from the section
                    // tag, and ContractType records the resolved type.
                    ProcessUnitItemWrapperWrapper unitWrapper = new ProcessUnitItemWrapperWrapper(technicalProcessing, unit, ++unitId, element.Name.LocalName, xTagName == XTagNames.Expand ? WorkflowPartition.Expand : WorkflowPartition.Technic)
                                                                {ContractType = type, IsExpand = xTagName == XTagNames.Expand, IsTechnic = xTagName != XTagNames.Expand};
                    // A Text attribute sets only the unit name; otherwise the wrapper reads its
                    // settings from the element itself.
                    XAttribute attr = element.Attribute("Text");
                    if (attr != null)
                    {
                        unitWrapper.UnitName = attr.Value;
                    }
                    else
                    {
                        // alte Definition
                        unitWrapper.Load(element);
                    }

                    if (xTagName == XTagNames.Expand)
                    {
                        if (unitWrapper.IsExpand)
                        {
                            technicalProcessing.AutoExpandProcessNode.AddUnit(unitWrapper);
                        }
                        else
                        {
                            Trace.TraceError("process unit " + element.Name.LocalName + " does not support expanding");
                        }
                    }
                    else if (xTagName == XTagNames.Technic)
                    {
                        if (unitWrapper.IsTechnic)
                        {
                            technicalProcessing.AutoTechnicProcessNode.AddUnit(unitWrapper);
                        }
                        else
                        {
                            Trace.TraceError("process unit " + element.Name.LocalName + " does not support technic");
                        }
                    }
                }
            }

            return true;
        }

        public bool Save(string fileName)
        {
            // Returns true whenever writing does not throw.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "true"));
            doc.Add(Save());
            doc.Save(fileName);
            return true;
        }

        public XElement Save()
        {
            // <Workflow Name="filename">

            XElement rootNode = new XElement("Workflow");
            // A Version attribute is written here, since Load(XElement, bool) rejects a node
            // without one or with a value below 2.
            rootNode.Add(new XAttribute("Name", Name));
            // A Workflow that was never loaded has Version 0 and is written as 2, so the file can
            // be loaded again.
            rootNode.Add(new XAttribute("Version", Math.Max(Version, 2)));

            // expand aktions

            XElement expandNode = new XElement("Expand");

            foreach (ProcessUnitItemWrapperWrapper unitWrapper in technicalProcessing.AutoExpandProcessNode.ProcessUnits)
            {
                // Expand entries are named by InterfaceName, while technic entries below use "I"
                // plus the unit's runtime type name, such as IFoo for type Foo. Load resolves
                // these names as types in Phx.Components.Technic.
                XElement en = new XElement(unitWrapper.InterfaceName);
                unitWrapper.Save(en);
                expandNode.Add(en);
            }
            rootNode.Add(expandNode);

            // technic aktions

            XElement technicNode = new XElement("Technic");

            foreach (ProcessUnitItemWrapperWrapper unitWrapper in technicalProcessing.AutoTechnicProcessNode.ProcessUnits)
            {
                XElement tn = new XElement("I" + unitWrapper.ProcessUnit.GetType().Name);
                unitWrapper.Save(tn);
                technicNode.Add(tn);
            }

            rootNode.Add(technicNode);

            return rootNode;
        }

        /// <summary>
        /// Section element names recognized by Load; they are parsed from the local name.
        /// </summary>
        private enum XTagNames
        {
            Expand,
            Technic,
        }
    }
}
