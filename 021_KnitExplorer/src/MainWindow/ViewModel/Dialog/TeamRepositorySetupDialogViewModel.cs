/*
 * View model for editing the team repository server, port and write-access key. It loads the three
 * values from InterProcessData when constructed and writes them back on OK. A server and a
 * positive port are saved only after INetRepository.CheckConnection succeeds. An empty server or a
 * non-positive port instead clears the stored server and key. A separate test command checks the
 * current entries and reports the result in a message box without saving anything.
 */
using System;
using Phx;
using Phx.Components.Data.Repository;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using System.Windows;

namespace KnitExplorer.MainWindow.ViewModel.Dialog;

public class TeamRepositorySetupDialogViewModel : DialogViewModelBase
{
    private string teamRepositoryServer;
    private int teamRepositoryServerPort;
    private string? teamRepositoryServerPassword;

    public TeamRepositorySetupDialogViewModel()
    {
        // Pre-fills the fields with the stored settings, so reopening the dialog shows the current
        // configuration.
        this.TeamRepositoryServer = this.InterProcessData.GetKnittingExplorerTeamRepositoryServer();
        this.TeamRepositoryServerPort = this.InterProcessData.GetKnittingExplorerTeamRepositoryServerPort();
        this.TeamRepositoryServerPassword = this.InterProcessData.GetKnittingExplorerTeamRepositoryWriteAccessKey();

        this.TestServerCommand = new ActionCommand(this.OnTestServerCommandExecute);
    }

    public string? TeamRepositoryServerPassword
    {
        get { return this.teamRepositoryServerPassword; }
        set
        {
            if (this.TeamRepositoryServerPassword != value)
            {
                this.teamRepositoryServerPassword = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public ActionCommand TestServerCommand { get; }

    public int TeamRepositoryServerPort
    {
        get { return this.teamRepositoryServerPort; }
        set
        {
            if (this.TeamRepositoryServerPort != value)
            {
                this.teamRepositoryServerPort = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public string? TeamRepositoryServer
    {
        get { return this.teamRepositoryServer; }
        set
        {
            if (this.TeamRepositoryServer != value)
            {
                this.teamRepositoryServer = value!;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Returns true to accept and false when the connection check fails; nothing is stored in the
    /// false case. For example, server "" with port 0 skips the check, clears the stored server and
    /// key, and returns true. The stored port is left as it was.
    /// </summary>
    protected override bool OnOk()
    {
        if (!string.IsNullOrEmpty(this.TeamRepositoryServer) && this.TeamRepositoryServerPort > 0)
        {
            var netRepository = DependencyInjectionFactory.GetInstance<INetRepository>();
            // The key may be null here. It is passed through as entered.
            if (netRepository.CheckConnection(this.TeamRepositoryServer, this.TeamRepositoryServerPort, this.TeamRepositoryServerPassword))
            {
                this.InterProcessData.SetKnittingExplorerTeamRepositoryServer(this.TeamRepositoryServer);
                this.InterProcessData.SetKnittingExplorerTeamRepositoryServerPort(this.TeamRepositoryServerPort);
                this.InterProcessData.SetKnittingExplorerTeamRepositoryWriteAccessKey(this.TeamRepositoryServerPassword);
                return true;
            }
            return false;
        }

        this.InterProcessData.SetKnittingExplorerTeamRepositoryServer(string.Empty);
        this.InterProcessData.SetKnittingExplorerTeamRepositoryWriteAccessKey(string.Empty);
        return true;
    }

    /// <summary>
    /// Tests the entered values without persisting them. A success or failure message box is shown
    /// under the same header.
    /// </summary>
    private void OnTestServerCommandExecute()
    {
        var netRepository = DependencyInjectionFactory.GetInstance<INetRepository>();
        if (netRepository.CheckConnection(this.TeamRepositoryServer!, this.TeamRepositoryServerPort, this.TeamRepositoryServerPassword!))
        {
            PhxMessageBox.Show(this.Translation["TeamRepositorySetupDialog_MsgBox_TestConnectionSuccess"].ToString(), 
                this.Translation["TeamRepositorySetupDialog_MsgBox_TestConnectionHeader"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            ((IDisposable)netRepository).Dispose();
        }
        else
        {
            PhxMessageBox.Show(this.Translation["TeamRepositorySetupDialog_MsgBox_TestConnectionFailed"].ToString(), 
                this.Translation["TeamRepositorySetupDialog_MsgBox_TestConnectionHeader"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
