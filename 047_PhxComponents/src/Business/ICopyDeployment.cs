/*
 * Drives a deployment as a series of bool-returning steps. Most steps pair with an Is...Required
 * query, but a few have none, such as the file extension, directory, print layout and plug-in
 * steps. Start returns a bool and gives an error message through an out parameter.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    [Guid("F956D7AF-A21E-4664-A672-9816F25DF649")]
    public interface ICopyDeployment
    {
        void Done();

        bool Start(out string errorMessage);

        void ShowLog();
        void UnInstall();

        bool InstallFileExtensions();
        bool InitDirectories();

        /// <summary>
        /// Each Is...Required query sits just above its matching step, so a caller can skip a step
        /// when the query says it is not needed.
        /// </summary>
        bool IsCopyRepositoryRequired();
        bool CopyRepository();
        bool IsCloneToVersionCustomerRepositoryRequired();
        bool CloneToVersionCustomerRepository();
        bool IsCopyReportsRequired();
        bool CopyReports();
        bool CopyPrintLayouts();
        bool IsRegisterWindowsExtensionRequired();
        bool RegisterWindowsExtension();
        bool IsInstallCtRegistryRequired();
        bool InstallCtRegistry();
        bool IsInstallRegistryRequired();
        bool InstallRegistry();
        bool IsInstallSettingsOfPreviousVersionRequired();
        bool InstallSettingsOfPreviousVersion();
        bool IsImportYarnDbRequired();
        bool ImportYarnDb();
        bool CopyBrowzwearPlugIn();
    }
}
