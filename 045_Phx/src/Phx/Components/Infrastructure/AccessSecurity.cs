/*
 * Keeps the set of granted SecurityRights values, starting with TeamSystem alone, and extends it
 * once from an encrypted, comma-separated file in the user's roaming application-data folder.
 * IsRightGranted triggers ReadConfiguration on first use under a lock on the shared list, then
 * answers by list membership. Entries starting with MAC or ID tie the file to one computer: the
 * first active network adapter's physical address, or the ProductId value under Windows NT
 * CurrentVersion, must match the rest of the entry, else the file is deleted and reading stops.
 * Other entries that exactly name an enum member are granted.
 */
#region Using Directives

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

#endregion



namespace Phx.Components.Infrastructure;

#region Static Class

[System.Diagnostics.DebuggerDisplay("Code Access Security System")]
public static class AccessSecurity
{
  #region Public Methods

  [System.Diagnostics.DebuggerHidden()]
  public static bool IsRightGranted(SecurityRights right)
  {
    // The lock makes concurrent first calls read the file only once; if the folder or file is
    // missing, isConfigRead stays false and every later call looks again.
    lock (accessRights)
    {
      // if we haven't read our securityrights from config file yet
      if (isConfigRead == false)

        ReadConfiguration();
    }


    // check the granted rights list if given right is there
    return accessRights.Contains(right);
  }

  #endregion

  #region Private Methods

  [System.Diagnostics.DebuggerHidden()]
  private static void ReadConfiguration()
  {
    string configFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\NORDALIN R&D GmbH\";

    // read current config from local folder
    if (System.IO.Directory.Exists(configFilePath))
    {
      string configFileName = configFilePath + @"config10.dat";
      if (System.IO.File.Exists(configFileName))
      {
        string[] readRights = TextCryptLow.Decrypt(System.IO.File.ReadAllText(configFileName)).Split(",".ToCharArray());

        // Names are checked first so unknown or differently cased tokens are skipped instead of
        // making Enum.Parse throw.
        var namesInList = new List<string>(Enum.GetNames(typeof(SecurityRights)));

        foreach (string rightToCheck in readRights)
        {
          if (rightToCheck.StartsWith(@"MAC"))
          {
            string foundMac = string.Empty;

            // find mac address
            foundMac = NetworkInterface.GetAllNetworkInterfaces()
                                       .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                                       .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
            // Substring(3) drops the MAC prefix; PhysicalAddress.ToString gives hex digits without
            // separators, and with no adapter up foundMac is null and never matches.
            if (foundMac != rightToCheck.Substring(3))
            {
              isConfigRead = false;
              // remove invalid config file
              MessageBox.Show("Ignoring invalid security config. File removed.");
              System.IO.File.Delete(configFileName);
              break;
            }
          }

          if (rightToCheck.StartsWith("ID"))
          {
            RegistryKey currentVersion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", RegistryKeyPermissionCheck.ReadSubTree);
            // Substring(2) drops the ID prefix; a missing key or value fails the match.
            if (currentVersion == null || currentVersion.GetValue("ProductId", string.Empty).ToString() != rightToCheck.Substring(2))
            {
              isConfigRead = false;
              // remove invalid config file
              MessageBox.Show("Ignoring invalid security config. File removed.");
              System.IO.File.Delete(configFileName);
              if (currentVersion == null)
              {
                break;
              }

              currentVersion.Close();
              break;
            }

            currentVersion.Close();
          }

          // add if its a data right
          if (namesInList.Contains(rightToCheck))
          {
            SecurityRights right = (SecurityRights)Enum.Parse(typeof(SecurityRights), rightToCheck);
            // A right listed twice is added twice, which Contains does not mind.
            accessRights.Add(right);
          }
        }

        isConfigRead = true;
      }
    }
  }

  #endregion

  #region Private Static Fields

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static bool isConfigRead;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static readonly List<SecurityRights> accessRights = new List<SecurityRights>() { SecurityRights.TeamSystem };

  #endregion
}

#endregion
