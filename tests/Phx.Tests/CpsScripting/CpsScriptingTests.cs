/*
 * Starts the scripting client as a separate dotnet process and checks that, when no valid
 * smartcard is found, it prints its version banner first, ends with the smartcard message, exits
 * with code 0 and never shows the script prompt.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Phx.Tests.CpsScripting
{
  public class CpsScriptingTests
  {
    [Fact]
    public void Program_PrintsItsBannerAndStopsWhenTheRuntimeFindsNoValidCard()
    {
      // The directory of the client build comes from an assembly metadata entry keyed
      // CpsScriptingDir. Single throws if that entry is missing or appears twice.
      string dir = typeof(CpsScriptingTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .Single(a => a.Key == "CpsScriptingDir").Value;
      ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(dir, "CpsScripting.dll") })
      {
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
        WorkingDirectory = Path.GetTempPath(),
      };

      using Process process = Process.Start(start);
      // Were the licence accepted, the prompt would wait for this line.
      process.StandardInput.WriteLine("!exit");
      // All output is read to its end before the wait, so the child cannot block on a full output
      // pipe. The 60 second wait limits how long a hung process can stall the test.
      string output = process.StandardOutput.ReadToEnd();
      Assert.True(process.WaitForExit(60000));

      Assert.Equal(0, process.ExitCode);
      Assert.StartsWith("CPS Scripting Client v" + global::Phx.Version.VERSION, output);
      Assert.EndsWith("No valid smartcard found." + System.Environment.NewLine, output);
      Assert.DoesNotContain("Script>", output);
    }
  }
}
