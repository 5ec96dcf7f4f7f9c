using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business.Importers;

public class ImportYdb : IImportYdb
{
    private bool isDisposed;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public ImportYdb()
    {
        isDisposed = false;
    }
    
    /// <summary>
    /// Releases managed state; nothing to release
    /// </summary>
    private void ReleaseManaged()
    {
    }
    
    /// <summary>
    /// Cleanup reached without a previous Dispose()
    /// </summary>
    private void FinalizeInstance()
    {
        if (!isDisposed)
        {
            Trace.TraceError("!!!! ImportYdb::Finalizer() without previous Dispose() !!!!!");
            // Dispose(true) returns at once, so this call never re-enters FinalizeInstance.
            this?.Dispose();
        }
    }
    
    
    /// <summary>
    /// Runs the finalizer cleanup when not disposing
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only the disposing == false path reaches FinalizeInstance; an explicit Dispose() returns
        // here without cleanup.
        if (disposing)
        {
            return;
        }
        
        FinalizeInstance();
    }
    
    public void Dispose()
    {
        Dispose(true);
        // Stops the runtime from finalizing this object after an explicit release.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Adds the yarns of the yarn database file to the project's yarns.
    /// </summary>
    public void ImportToProject(IPatternProjectData data, string filename)
    {
        global::Module1.ImportYdbToProject(data, filename);
    }

    /// <summary>
    /// Adds the yarns of the yarn database file to the repository's yarns.
    /// </summary>
    public void ImportToDatabase(IRepositoryProvider repositoryProvider, string filename)
    {
        global::Module1.ImportYdbToDatabase(repositoryProvider, filename);
    }
    
}
