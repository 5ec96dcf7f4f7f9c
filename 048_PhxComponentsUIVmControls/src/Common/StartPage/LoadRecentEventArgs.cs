/*
 * Carries a file name as event data; the name is set once in the constructor and cannot be changed
 * from outside.
 */
using System;

namespace Phx.Components.UI.VmControls.Common.StartPage;

public class LoadRecentEventArgs : EventArgs
{
    #region Constructors

    public LoadRecentEventArgs(string fileName)
    {
        this.FileName = fileName;

    }

    #endregion

    #region Properties

    #region FileName

    public string FileName { get; private set; }

    #endregion FileName
    #endregion
}
