/*
 * Collects a five-part feature code, either typed into CodeBlock1 to CodeBlock5 or pasted from the
 * clipboard by PasteCommand. On OK, the parts are joined with hyphens and passed to
 * Framework.Features.EnableFeature. Only the paste path checks the block count and lengths; values
 * typed through the properties reach OnOk unchanged.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Translation;
using System;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.RequestFeature;

[HelpTopic(HelpTopicId.RequestFeatureDialog)]
public class RequestFeatureDialogViewModel : DialogViewModelBase
{
    #region fields

    /// <summary>
    /// Backing fields for the five code parts; OnOk reads these fields directly rather than the
    /// properties.
    /// </summary>
    private string codeBlock1;
    private string codeBlock2;
    private string codeBlock3;
    private string codeBlock4;
    private string codeBlock5;

    #endregion
    public RequestFeatureDialogViewModel()
    {
        PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute);
    }

    #region Properties
    /// <summary>
    /// Gets the title of the view.
    /// </summary>
    /// <value>The title of the view.</value>
    public string Title => TranslationManager.Translation["LicenseFeatureDialog_Title"].ToString();

    public ActionRibbonCommand PasteCommand { get; set; }

    /// <summary>
    /// Each CodeBlock setter raises a change notification only when the value differs, so assigning
    /// the same text again raises nothing.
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

    #endregion

    protected override bool OnOk()
    {
        // Unset blocks are null and interpolate as empty text, so with nothing entered the string
        // is just four hyphens, "----".
        Framework.Features.EnableFeature($"{codeBlock1}-{codeBlock2}-{codeBlock3}-{codeBlock4}-{codeBlock5}");
        // Returns true whatever happens inside the EnableFeature call.
        return true;
    }

    private void OnPasteCommandExecute()
    {
        // Check data format
        if (Clipboard.ContainsData(DataFormats.Text))
        {
            // The text is not trimmed, so a trailing space or line break lengthens the last block
            // and the paste is rejected.
            var matchString = Clipboard.GetText();
            // Splitting on each hyphen keeps empty parts, so a doubled hyphen yields an extra
            // empty block, which fails the count or length check.
            var splittedMatchString = matchString.Split("-".ToCharArray());

            // A valid code has block lengths 8, 4, 4, 4 and 12, for example
            // "AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE", which is 36 characters including the
            // hyphens.
            if (splittedMatchString.Length == 5)
            {
                // Check lenght of all blocks must be correct
                for (var i = 0; i < 5; i++)
                {
                    switch (i)
                    {
                        case 0:
                            if (splittedMatchString[i].Length != 8)
                            {
                                // Any wrong length leaves the method before assignment, so a
                                // rejected paste keeps all five current blocks unchanged.
                                return;
                            }
                            break;
                        case 1:
                        case 2:
                        case 3:
                            if (splittedMatchString[i].Length != 4)
                            {
                                return;
                            }
                            break;
                        case 4:
                            if (splittedMatchString[i].Length != 12)
                            {
                                return;
                            }
                            break;
                    }
                }

                // Assigned only after every block has passed, each through its setter so bound
                // fields update.
                CodeBlock1 = splittedMatchString[0];
                CodeBlock2 = splittedMatchString[1];
                CodeBlock3 = splittedMatchString[2];
                CodeBlock4 = splittedMatchString[3];
                CodeBlock5 = splittedMatchString[4];
            }
        }
    }
}
