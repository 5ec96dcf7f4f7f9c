/*
 * Copies the file at the given path into the project's working directory under a fixed temporary
 * name, then builds a DxfImportViewModel on that copy, all during construction. The constructor
 * must store the project data and the path before calling LoadFile, because LoadFile derives the
 * working directory and the extension from both. WorkFileName and InternalDxfFile both end up
 * pointing at the copy, never at the source file.
 */
using System.IO;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.DxfImport;

public class DxfFileImportViewModel : ViewModelBase
{
    #region Fields

    private DxfImportViewModel? dxfImportViewModel;

    #endregion Fields

    #region Construction and Destruction

    public DxfFileImportViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, string filePath)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        FilePath = filePath;
        LoadFile();
    }

    #endregion Construction and Destruction

    #region Properties

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    public string WorkingDirectory => PatternProjectDataViewModel is not null
        ? PatternProjectDataViewModel.PatternProjectData.WorkingDirectory
        : string.Empty;
    public string FilePath { get; set; } = string.Empty;

    public string FileExtension => Path.GetExtension(FilePath);

    public string FileName => Path.GetFileName(FilePath);

    public string WorkFileName { get; set; } = string.Empty;
    public DxfImportViewModel? DxfImportViewModel
    {
        get => dxfImportViewModel;
        set
        {
            if (DxfImportViewModel != value)
            {
                dxfImportViewModel = value;
                OnAutoPropertyChanged(nameof(DxfImportViewModel));
            }
        }
    }

    public string InternalDxfFile { get; set; } = string.Empty;

    #endregion Properties


    public override void Cleanup()
    {
        OnPropertyChanged(() => Translation);
        base.Cleanup();
    }

    public override void OnLanguageChanged()
    {
        OnPropertyChanged(() => Translation);
        base.OnLanguageChanged();
    }
    private void LoadFile()
    {
        // No separator is inserted, so WorkingDirectory must already end with one; for example
        // "work\" plus "Temp" plus ".dxf" gives "work\Temp.dxf", and an empty WorkingDirectory
        // leaves a relative "Temp.dxf".
        WorkFileName = WorkingDirectory + "Temp" + FileExtension;
        // Overwrite is on, so an earlier copy with the same extension is replaced; any exception
        // from File.Copy escapes the constructor.
        File.Copy(FilePath, WorkFileName, true);
        InternalDxfFile = WorkFileName;
        DxfImportViewModel = new DxfImportViewModel(PatternProjectDataViewModel, false, WorkFileName);
    }
}
