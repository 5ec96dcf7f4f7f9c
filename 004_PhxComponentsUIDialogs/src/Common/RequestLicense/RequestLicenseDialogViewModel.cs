using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Translation;
using System;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.RequestLicense;

[HelpTopic(HelpTopicId.RequestLicenseDialog)]
public class RequestLicenseDialogViewModel : DialogViewModelBase
{
    #region Fields

    /// <summary>
    /// Eight display parts of the request code, filled only by the LicenseRequestCode setter when
    /// the code has the expected shape.
    /// </summary>
    private string sourceCodeBlock1;
    private string sourceCodeBlock2;
    private string sourceCodeBlock3;
    private string sourceCodeBlock4;
    private string sourceCodeBlock5;
    private string sourceCodeBlock6;
    private string sourceCodeBlock7;
    private string sourceCodeBlock8;

    /// <summary>
    /// Seven parts of the response code, filled by typing or by a validated paste and joined in
    /// OnOk.
    /// </summary>
    private string codeBlock1;
    private string codeBlock2;
    private string codeBlock3;
    private string codeBlock4;
    private string codeBlock5;
    private string codeBlock6;
    private string codeBlock7;

    /// <summary>
    /// These start as empty strings rather than null. The LicenseRequestCode setter also turns null
    /// into an empty string, so the Contains call in OnOk always has a string to search.
    /// </summary>
    private string licenseReason = string.Empty;
    private string licenseCode = string.Empty;
    private string licenseRequestCode = string.Empty;
    #endregion

    public RequestLicenseDialogViewModel()
    {
        CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute);
        PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute);
    }

    #region Properties
    /// <summary>
    /// Gets the title of the view.
    /// </summary>
    /// <value>The title of the view.</value>
    public string Title => TranslationManager.Translation["Smartcard_LicenseRequestDialog_Title"].ToString();

    public ActionRibbonCommand CopyCommand { get; set; }

    public ActionRibbonCommand PasteCommand { get; set; }

    public string LicenseReason
    {
        get => licenseReason;
        set
        {
            if (licenseReason != value)
            {
                licenseReason = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string LicenseCode
    {
        get => licenseCode;
        set
        {
            // The stored value is decorated, so the comparison is against the wrapped text.
            // Setting "X1" stores " (X1)"; setting "X1" again still differs from " (X1)", so it is
            // rewrapped and the notification is raised again. Null or empty input stores an empty
            // string.
            if (licenseCode != value)
            {
                licenseCode = !string.IsNullOrEmpty(value) ? " (" + value + ")" : string.Empty;
                OnAutoPropertyChanged();
            }
        }
    }

    public string LicenseRequestCode
    {
        get => licenseRequestCode;
        set
        {
            if (licenseRequestCode != value)
            {
                // The raw text is stored before validation. An invalid code is therefore kept here
                // and used by the copy command, but no change notification is raised and the
                // source blocks keep their earlier values.
                licenseRequestCode = !string.IsNullOrEmpty(value) ? value : string.Empty;
                var array = licenseRequestCode.Split("-".ToCharArray());
                // A valid request code has eight blocks of exactly five characters, 47 characters
                // in all with the seven hyphens.
                if (array.Length == 8)
                {
                    // Check lenght of all blocks must be 5
                    for (var i = 0; i < 8; i++)
                    {
                        if (array[i].Length != 5)
                        {
                            // Not a valid request code
                            return;
                        }
                    }

                    SourceCodeBlock1 = array[0];
                    SourceCodeBlock2 = array[1];
                    SourceCodeBlock3 = array[2];
                    SourceCodeBlock4 = array[3];
                    SourceCodeBlock5 = array[4];
                    SourceCodeBlock6 = array[5];
                    SourceCodeBlock7 = array[6];
                    SourceCodeBlock8 = array[7];
                    // Raised only on the valid path, after all eight source blocks have been
                    // updated.
                    OnAutoPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// Computed on each read from the stored request code, so any non-empty text, valid or not,
    /// returns Visible.
    /// </summary>
    public Visibility RequestCodeVisibility => !string.IsNullOrEmpty(licenseRequestCode) 
        ? Visibility.Visible 
        : Visibility.Collapsed;

    /// <summary>
    /// Each CodeBlock and SourceCodeBlock setter raises a change notification only when the new
    /// value differs from the stored one.
    /// </summary>
    public string CodeBlock1
    {
        get => codeBlock1;
        set
        {
            if (codeBlock1 != value)
            {
                codeBlock1 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock2
    {
        get => codeBlock2;
        set
        {
            if (codeBlock2 != value)
            {
                codeBlock2 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock3
    {
        get => codeBlock3;
        set
        {
            if (codeBlock3 != value)
            {
                codeBlock3 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock4
    {
        get => codeBlock4;
        set
        {
            if (codeBlock4 != value)
            {
                codeBlock4 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock5
    {
        get => codeBlock5;
        set
        {
            if (codeBlock5 != value)
            {
                codeBlock5 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock6
    {
        get => codeBlock6;
        set
        {
            if (codeBlock6 != value)
            {
                codeBlock6 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string CodeBlock7
    {
        get => codeBlock7;
        set
        {
            if (codeBlock7 != value)
            {
                codeBlock7 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock1
    {
        get => sourceCodeBlock1;
        set
        {
            if (sourceCodeBlock1 != value)
            {
                sourceCodeBlock1 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock2
    {
        get => sourceCodeBlock2;
        set
        {
            if (sourceCodeBlock2 != value)
            {
                sourceCodeBlock2 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock3
    {
        get => sourceCodeBlock3;
        set
        {
            if (sourceCodeBlock3 != value)
            {
                sourceCodeBlock3 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock4
    {
        get => sourceCodeBlock4;
        set
        {
            if (sourceCodeBlock4 != value)
            {
                sourceCodeBlock4 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock5
    {
        get => sourceCodeBlock5;
        set
        {
            if (sourceCodeBlock5 != value)
            {
                sourceCodeBlock5 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock6
    {
        get => sourceCodeBlock6;
        set
        {
            if (sourceCodeBlock6 != value)
            {
                sourceCodeBlock6 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock7
    {
        get => sourceCodeBlock7;
        set
        {
            if (sourceCodeBlock7 != value)
            {
                sourceCodeBlock7 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SourceCodeBlock8
    {
        get => sourceCodeBlock8;
        set
        {
            if (sourceCodeBlock8 != value)
            {
                sourceCodeBlock8 = value;
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion

    protected override bool OnOk()
    {
        if (LicenseRequestCode.Contains("http://"))
        {
            return true;
        }

        // Insert the code and write it to the smartcard
        if (!ScFramework.InsertEvp($"{codeBlock1}-{codeBlock2}-{codeBlock3}-{codeBlock4}-{codeBlock5}-{codeBlock6}-{codeBlock7}", out var evp))
        {
            // The out value is formatted in upper-case hex, so a returned 255 appears as "(0xFF)"
            // after the translated message.
            PhxMessageBox.Show($"{TranslationManager.Translation["Smartcard_LicenseRequestDialog_LoadError"].ToString()} (0x{evp:X}).",
                TranslationManager.Translation["Smartcard_LicenseRequestDialog_LoadErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            // Returning false reports the OK as failed.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Called when [copy command execute].
    /// </summary>
    private void OnCopyCommandExecute()
    {
        // Copies the whole stored request code including hyphens, not the split display blocks.
        Clipboard.SetText(licenseRequestCode);
    }

    /// <summary>
    /// Called when [paste command execute].
    /// </summary>
    private void OnPasteCommandExecute()
    {
        // Check data format
        if (Clipboard.ContainsData(DataFormats.Text))
        {
            // Trimmed first, so surrounding spaces or a trailing line break in the copied text do
            // not break the last block's length check.
            var matchString = Clipboard.GetText().Trim();
            var splittedMatchString = matchString.Split("-".ToCharArray());
            // A valid response has seven blocks of five characters, for example
            // "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF-GGGGG", which is 41 characters with the
            // hyphens.
            if (splittedMatchString.Length == 7)
            {
                // Check lenght of all blocks must be correct
                for (var i = 0; i < 7; i++)
                {
                    if (splittedMatchString[i].Length != 5) // Lenght is equal for all blocks
                    {
                        // A wrong length leaves the method before any assignment, so the current
                        // response blocks stay as they were.
                        return;
                    }
                }

                CodeBlock1 = splittedMatchString[0];
                CodeBlock2 = splittedMatchString[1];
                CodeBlock3 = splittedMatchString[2];
                CodeBlock4 = splittedMatchString[3];
                CodeBlock5 = splittedMatchString[4];
                CodeBlock6 = splittedMatchString[5];
                CodeBlock7 = splittedMatchString[6];
            }
        }
    }
}
