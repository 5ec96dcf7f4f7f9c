/*
 * Keeps a plain list of a project's modules, with no keys, locking, change events or undo support.
 * Adding rejects a module whose Id is already in the list, and Process throws
 * NotSupportedException. Save writes each module as a k0 element under schema dataset304, and Load
 * rebuilds the list from KnitModule child elements.
 */
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data.PatternData.PatternProject;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System.Diagnostics;
using System.Data;
namespace Phx.Components.Data.PatternData.KnittingElements;

[DebuggerDisplay("ModuleCollectionForLargeBackup: {modules.Count} Module")]
internal class ModuleCollectionForLargeBackup : IModuleCollectionForLargeBackup
{
  #region ctor

  public ModuleCollectionForLargeBackup([NotNull] PatternProjectData patternProject) => this.patternProject = patternProject;

  #endregion // ctor

  #region members

  private readonly PatternProjectData patternProject;
  /// <summary>
  /// Keeps insertion order; the only uniqueness rule is the Id check in AddKnittingElement.
  /// </summary>
  private readonly List<ModuleData>  modules = new();

  #endregion // members

  #region IModuleCollectionForLargeBackup

  IPatternProjectData IModuleCollectionForLargeBackup.PatternProject => this.patternProject;

  [NotNull]
  internal PatternProjectData PatternProject => this.patternProject;

  bool IModuleCollectionForLargeBackup.AddModule(IModuleData module) => this.AddKnittingElement((ModuleData)module);

  /// <summary>
  /// Returns false when a module with the same Id is found by a linear scan; otherwise appends the
  /// module.
  /// </summary>
  internal bool AddKnittingElement([NotNull] ModuleData module)
  {
    if(this.modules.Any(m => m.Id == module.Id))
    {
      return false;
    }
    this.modules.Add(module);
    return true;
  }

  /// <summary>
  /// Both Modules properties return a new list copy, so callers cannot change the stored list
  /// through them.
  /// </summary>
  IReadOnlyList<IModuleData> IModuleCollectionForLargeBackup.Modules => this.modules.ToList();

  [NotNull]
  internal IReadOnlyList<ModuleData> Modules => this.modules.ToList();

  /// <summary>
  /// A module that is not in the list is ignored; one that is in the list is cast to ModuleData
  /// before removal.
  /// </summary>
  public void RemoveModule(IModuleData module)
  {
    if(this.modules.Contains(module))
    {
      this.modules.Remove((ModuleData)module);
    }
  }

  #endregion // IModuleCollectionForLargeBackup

  #region IDataContract

  /// <summary>
  /// This collection records no transaction tasks, and replaying one throws.
  /// </summary>
  public virtual void Process([SuppressMessage("ReSharper", "RedundantNameQualifier")] IDataTaskRef dataTaskRef,
                              ProcessType                                                       processType) => throw new NotSupportedException("Not available for undo");

  #endregion // IDataContract

  #region IDataContractRef

  public string? WorkingDirectory => this.patternProject.WorkingDirectory;

  #endregion // IDataContractRef

  #region Load / Save

  /// <summary>
  /// Schema version -1 omits the collection, and any version other than 1 throws. Version 1 writes
  /// one k0 element per module and sets v only if something was written, so an empty list with a
  /// bare target node returns null.
  /// </summary>
  public YElement? Save(IStorageSchema schema,
                        YElement       targetNode)
  {
    int localVersion = schema[StorageDataIdentifier.dataset304];

    switch(localVersion)
    {
      case -1:
        return null;

      case 1:
      {
        foreach(ModuleData module in this.modules)
        {
          targetNode.Add(module.Save(schema, new YElement("k0")));
        }

        if(targetNode.HasAttributes || targetNode.HasElements)
        {
          targetNode.SetAttributeValue("v", localVersion);
        }

        break;
      }
      default:
        throw new VersionNotFoundException(GetType().FullName + ": " + localVersion);
    }

    return targetNode.HasAttributes
             ? targetNode
             : null;
  }

  /// <summary>
  /// Version handling matches the module arrangement collection: -1 fails, an unsupported version
  /// reports an error and returns true. Modules are appended directly, without the Id check in
  /// AddKnittingElement. A module that fails to load stops with false and keeps those read before
  /// it.
  /// </summary>
  public bool Load(YElement node)
  {
    int version = node.VersionAttribute();

    switch(version)
    {
      case -1:
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
        return false;

      case 1:
        break;

      default:
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        return true;
    }

    for(XmlKind iterator = node.ElementIteratorXmlKindFirst(out YElement? childNode);
        iterator != XmlKind.Illegal;
        iterator = node.ElementIteratorXmlKindNext(childNode))
    {
      switch(iterator)
      {
        case XmlKind.KnitModule:
        {
          ModuleData module = new(this.patternProject);

          if(!module.Load(childNode))
          {
            return false;
          }

          this.modules.Add(module);
          break;
        }
        default:
          FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
          break;
      }
    }

    return true;
  }

  #endregion // Load / Save
}
