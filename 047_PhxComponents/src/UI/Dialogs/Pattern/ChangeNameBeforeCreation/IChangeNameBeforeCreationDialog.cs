/*
 * Declares a naming dialog: callers set the proposed name, header text, names already taken, and
 * an optional numeric range check, then read the name back.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation
{
    [Guid("4CF65B8B-A8DE-496F-B423-4CFAD192DF2A")]
    public interface IChangeNameBeforeCreationDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        string NameForCreation { get; set; }

        string DialogHeader { get; set; }

        IEnumerable<string> AlreadyUsedNames { get; set; }

        bool UseNumberValidation { get; set; }

        /// <summary>
        /// RangeMin and RangeMax are plain ints that go with UseNumberValidation, and the interface
        /// does not require RangeMin to be at most RangeMax.
        /// </summary>
        int RangeMin { get; set; }

        int RangeMax { get; set; }
    }
}
