/*
 * Builds plain-text and HTML reports of the operating system, runtime and hardware by combining
 * OSVersionExtension values, System.Environment values and WMI queries. Each property recomputes
 * its value on every access, so each report repeats its OS and WMI queries. The WMI-based getters
 * catch all exceptions and return 0 or an empty string, so a report is still produced when a query
 * fails. Only the text report adds the settable graphic card text and the processor and video
 * property listings.
 */
namespace Phx.Components.Infrastructure;

using System.Linq;
using System.Management;
using System.Text;

/// <summary>
/// This class gets OS version information for Windows 8, 8.1, 10 and 11, using its own
/// imported version extension.
///
/// https://docs.microsoft.com/en-us/dotnet/api/system.environment.operatingsystem
/// </summary>
public static class SysInfo
{
    /// <summary>
    /// Displays OS version information in a text format
    /// </summary>
    public static string SysInfoText
    {
        // Each line is a label, a colon and a value; the labels are padded so the colons line up
        // in a fixed-width font.
        get
        {
            var sb = new StringBuilder();
            sb.AppendLine("OS            : " + OSVersionExtension.OSVersion.GetOperatingSystem());
            sb.AppendLine("Version       : " + OSVersionExtension.OSVersion.GetOSVersion().Version);
            // MajorVersion10Properties is called again for each line and not cached, so these
            // three lines come from three separate calls.
            sb.AppendLine("Release Id    : " + OSVersionExtension.OSVersion.MajorVersion10Properties().ReleaseId);
            sb.AppendLine("DisplayVersion: " + OSVersionExtension.OSVersion.MajorVersion10Properties().DisplayVersion);
            sb.AppendLine("Update Rev    : " + OSVersionExtension.OSVersion.MajorVersion10Properties().UBR);
            sb.AppendLine("IsWorkStation : " + OSVersionExtension.OSVersion.IsWorkstation);
            sb.AppendLine("IsServer      : " + OSVersionExtension.OSVersion.IsServer);
            sb.AppendLine();
            sb.AppendLine("CLR Version   : " + System.Environment.Version);
            sb.AppendLine();
            sb.AppendLine("Maschine      : " + System.Environment.MachineName);
            sb.AppendLine("Processors    : " + System.Environment.ProcessorCount);
            // N0 prints the byte count with the current culture's group separators and no
            // decimals; 0 means the WMI query failed or found no modules.
            sb.AppendLine($"RAM installed : {CountPhysicalMemory:N0}");
            sb.AppendLine("64-bit system : " + System.Environment.Is64BitOperatingSystem);
            sb.AppendLine("64-bit process: " + System.Environment.Is64BitProcess);
            sb.AppendLine("Little-endian : " + System.BitConverter.IsLittleEndian);

            // GraphicCardInfo is filled only when a caller assigns it; while it is null or empty,
            // its block and the blank line before it are left out.
            if (!string.IsNullOrEmpty(GraphicCardInfo))
            {
                sb.AppendLine();
                sb.AppendLine(GraphicCardInfo);
            }

            // ProcessorDetails and VideoDetails return empty strings after a failed query, which
            // leaves only blank lines here.
            sb.AppendLine();
            sb.AppendLine(ProcessorDetails);
            sb.AppendLine();
            sb.AppendLine(VideoDetails);

            return sb.ToString();
        }
    }

    /// <summary>
    /// OS version information in a html table format
    /// </summary>
    public static string SysInfoHtml
    {
        // Holds the same OS and runtime values as the text report in a three-column table, but
        // leaves out the graphic card text and the processor and video listings.
        get
        {
            var sb = new StringBuilder();
            sb.Append("<table cellpadding=\"3\">");
            sb.Append("<tr><td>OS</td><td> : </td><td>" + OSVersionExtension.OSVersion.GetOperatingSystem() + "</td></tr>");
            sb.Append("<tr><td>Version</td><td> : </td><td>" + OSVersionExtension.OSVersion.GetOSVersion().Version + "</td></tr>");
            sb.Append("<tr><td>Release Id</td><td> : </td><td>" + OSVersionExtension.OSVersion.MajorVersion10Properties().ReleaseId + "</td></tr>");
            sb.Append("<tr><td>DisplayVersion</td><td> : </td><td>" + OSVersionExtension.OSVersion.MajorVersion10Properties().DisplayVersion + "</td></tr>");
            sb.Append("<tr><td>Update Rev</td><td> : </td><td>" + OSVersionExtension.OSVersion.MajorVersion10Properties().UBR + "</td></tr>");
            sb.Append("<tr><td>IsWorkstation</td><td> : </td><td>" + OSVersionExtension.OSVersion.IsWorkstation + "</td></tr>");
            sb.Append("<tr><td>IsServer</td><td> : </td><td>" + OSVersionExtension.OSVersion.IsServer + "</td></tr>");

            sb.Append("<tr><td>CLR Version</td><td> : </td><td>" + System.Environment.Version + "</td></tr>");
            sb.Append("<tr><td>Maschine</td><td> : </td><td>" + System.Environment.MachineName + "</td></tr>");
            sb.Append("<tr><td>Processors</td><td> : </td><td>" + System.Environment.ProcessorCount + "</td></tr>");
            sb.Append($"<tr><td>RAM installed</td><td> : </td><td>{CountPhysicalMemory:N0}</td></tr>");
            sb.Append("<tr><td>64-bit system</td><td> : </td><td>" + System.Environment.Is64BitOperatingSystem + "</td></tr>");
            sb.Append("<tr><td>64-bit process</td><td> : </td><td>" + System.Environment.Is64BitProcess + "</td></tr>");
            sb.Append("<tr><td>Little-endian</td><td> : </td><td>" + System.BitConverter.IsLittleEndian + "</td></tr>");
            sb.Append("</table>");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Gets 64-bit number of physical memory
    /// </summary>
    public static ulong CountPhysicalMemory
    {
        // Sums the Capacity of each Win32_PhysicalMemory module, given in bytes; two 8 GiB modules
        // give 8589934592 + 8589934592 = 17179869184.
        get
        {
            try
            {
                var searchManager = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                // The cast unboxes Capacity as a ulong; if it fails for any module, or the query
                // itself fails, the whole total becomes 0 instead of a partial sum.
                return searchManager.Get().Cast<ManagementObject>().Aggregate(0ul, (current, memoryModule) => current + (ulong)memoryModule["Capacity"]);
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Gets a value for the key Name of the processor 
    /// </summary>
    public static string ProcessorDetails
    {
        // The text starts with the header ProcessorDetails and adds one block per processor: its
        // Name, then one line per property with a non-empty value, with the property name padded
        // to 35 characters and followed by ': '.
        get
        {
            try
            {
                var processorDetails = "ProcessorDetails";
                var myProcessorSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (var processor in myProcessorSearcher.Get())
                {
                    string processorBlock;
                    // If reading Name throws, the block starts with the WMI object's own ToString
                    // text instead.
                    try
                    {
                        processorBlock = processor["Name"].ToString();
                    }
                    catch
                    {
                        processorBlock = processor.ToString();
                    }

                    var processorProperties = processor.Properties;
                    foreach (var wmiProperty in processorProperties)
                    {
                        var value = wmiProperty.Name.PadRight(35) + ": ";

                        // Properties whose value is null or prints as an empty string are left
                        // out.
                        if (wmiProperty.Value != null && wmiProperty.Value.ToString() != "")
                        {
                            var typeName = wmiProperty.Value.GetType().ToString();
                            // The switch compares full runtime type names. String and ushort
                            // arrays print each element followed by a space and then a comma, so
                            // ushort[] {1, 2} becomes '1 2 ,'; any other value uses its ToString.
                            switch (typeName)
                            {
                                case "System.String[]":
                                    var properties = (string[])wmiProperty.Value;
                                    var sb = string.Empty;
                                    foreach (var s in properties)
                                    {
                                        sb += s + " ";
                                    }

                                    value += sb + ",";
                                    break;
                                case "System.UInt16[]":
                                    var ui16Properties = (ushort[])wmiProperty.Value;
                                    var ui16Sb = string.Empty;
                                    foreach (var s in ui16Properties)
                                    {
                                        ui16Sb += s + " ";
                                    }

                                    value += ui16Sb + ",";
                                    break;
                                default:
                                    value += wmiProperty.Value;
                                    break;
                            }

                            processorBlock += System.Environment.NewLine + value;
                        }
                    }

                    // Blocks are joined by newlines; any exception, even after several processors
                    // were read, discards the collected text and returns an empty string, header
                    // included.
                    processorDetails += System.Environment.NewLine + processorBlock;
                }

                return processorDetails;
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets the details of the video controllers
    /// </summary>
    public static string VideoDetails
    {
        // Lists each Win32_VideoController under the header VideoDetails, using the same block
        // format, fallbacks and array handling as ProcessorDetails.
        get
        {
            try
            {
                var vidDetails = "VideoDetails";
                var myVideoSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                foreach (var videoController in myVideoSearcher.Get())
                {
                    string vidDetail;
                    try
                    {
                        vidDetail = videoController["Name"].ToString();
                    }
                    catch
                    {
                        vidDetail = videoController.ToString();
                    }

                    var controllerProperties = videoController.Properties;
                    foreach (var wmiProperty in controllerProperties)
                    {
                        var value = wmiProperty.Name.PadRight(35) + ": ";

                        if (wmiProperty.Value != null && wmiProperty.Value.ToString() != "")
                        {
                            var typeName = wmiProperty.Value.GetType().ToString();
                            switch (typeName)
                            {
                                case "System.String[]":
                                    var properties = (string[])wmiProperty.Value;
                                    var sb = string.Empty;
                                    foreach (var s in properties)
                                    {
                                        sb += s + " ";
                                    }

                                    value += sb + ",";
                                    break;
                                case "System.UInt16[]":
                                    var ui16Properties = (ushort[])wmiProperty.Value;
                                    var ui16Sb = string.Empty;
                                    foreach (var s in ui16Properties)
                                    {
                                        ui16Sb += s + " ";
                                    }

                                    value += ui16Sb + ",";
                                    break;
                                default:
                                    value += wmiProperty.Value;
                                    break;
                            }

                            vidDetail += System.Environment.NewLine + value;
                        }
                    }

                    vidDetails += System.Environment.NewLine + vidDetail;
                }

                return vidDetails;
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets or sets the product name of the graphic card
    /// </summary>
    public static string GraphicCardInfo { get; set; }
}
