/*
 * Checks whether the FabricView can run and tells the user why not. VerifyAndFailMessage runs
 * Verify only on its first call, caches the result in a static field and maps it to one message
 * box per failure kind, returning true only for OK. Verify resolves IFabricView2Check through
 * dependency injection and reports Failed, with its own error box, when the lookup returns null.
 */
using System.Windows;
using Phx.Components.Native;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.UI.FabricView.Common
{
    public static class FabricView2Check
    {
        private static FabricViewCheckResult? result;

        public static bool VerifyAndFailMessage()
        {
            // The result is kept for the life of the process, so later calls show the same message
            // without re-running the check.
            if (!result.HasValue)
                result = Verify();
            switch (result)
            {
                case FabricViewCheckResult.Failed:
                    PhxMessageBox.Show(
                        "Something went horrible wrong. Maybe the Windows System is corrupt or a anti virus software damaged the CPS Installation");
                    return false;
                case FabricViewCheckResult.NotSupportedByGraphicBoard:
                    PhxMessageBox.Show(
                        TranslationManager.Translation["FabricViewNotSupportedByGraphicBoardMessage"].ToString());
                    return false;
                case FabricViewCheckResult.CrashOnTextureInit:
                    PhxMessageBox.Show(TranslationManager.Translation["FabricViewCrashOnTestInitMessage"].ToString());
                    return false;
                case FabricViewCheckResult.OK:
                    return true;
            }

            // Reached for any result value without a case above.
            return false;
        }

        public static FabricViewCheckResult Verify()
        {
            var fabricView2Check = DependencyInjectionFactory.GetInstance<IFabricView2Check>();
            if (fabricView2Check == null)
            {
                PhxMessageBox.Show("FabricView2Check could not be created", "Dependency Injection Error",
                    MessageBoxButton.OK);
                return FabricViewCheckResult.Failed;
            }

            return fabricView2Check.Verify2();
        }
    }
}
