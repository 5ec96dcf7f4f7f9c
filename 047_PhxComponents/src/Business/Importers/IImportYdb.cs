/*
 * Declares a disposable importer that reads one file by name, either into a pattern project's data
 * or into the database through a repository provider.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business.Importers;

/// <summary>
///   Defines the interface of an importer
/// </summary>
[Guid("7CD623D0-CEB8-40E6-81B9-41791EFE314D")]
public interface IImportYdb : IDisposable
{
    void ImportToProject(IPatternProjectData data, string filename);
        
    void ImportToDatabase(IRepositoryProvider repositoryProvider, string filename);
}
