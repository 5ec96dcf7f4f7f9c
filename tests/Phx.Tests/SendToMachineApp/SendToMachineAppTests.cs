/*
 * Runs the built SendToMachineApp executable under mono against a Python machine process started
 * per test. Each test checks the program's exit code and what the machine process stored. The
 * constructor copies the build output into a temporary directory and points the copy's
 * KnitLan.ServerPort setting at a free port. Dispose kills the machine process and deletes the
 * directory. Tests that expect a connection must call StartMachine before Run; tests without it
 * find nobody listening.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace Phx.Tests.SendToMachineApp
{
  /// <summary>
  /// Runs the built SendToMachineApp.exe under Mono with -silent against the machine stand-in
  /// (stubs/KnitLanMachine). Each run gets its own loopback address and a free knitLAN port, set in
  /// a copy of the program's configuration file.
  /// </summary>
  public class SendToMachineAppTests : IDisposable
  {
    /// <summary>
    /// One temporary directory per test instance. It holds the copied program, the sent files, and
    /// the machine's ftp root and store.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("sendtomachine").FullName;
    /// <summary>
    /// A random 127.x.y.z loopback address, with the first and last varying bytes between 1 and
    /// 254, so that runs use different addresses.
    /// </summary>
    private readonly string address = $"127.{Random.Shared.Next(1, 255)}.{Random.Shared.Next(0, 256)}.{Random.Shared.Next(1, 255)}";
    private readonly int port;
    private readonly string exe;
    private Process machine;

    public SendToMachineAppTests()
    {
      // The port is found on the chosen address before the config is rewritten with it.
      port = FreePort(address);
      string built = Setting("SendToMachineApp.Exe");
      string bin = Path.Combine(dir, "bin");
      Directory.CreateDirectory(bin);
      // Every file next to the built exe is copied, so the copy runs with its dependencies and a
      // config of its own to edit.
      foreach (string file in Directory.GetFiles(Path.GetDirectoryName(built)))
      {
        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
      }
      exe = Path.Combine(bin, Path.GetFileName(built));
      // Only the exact port 4711 entry is replaced. If the config text differs, the copy keeps its
      // original port.
      string config = File.ReadAllText(exe + ".config")
        .Replace("key=\"KnitLan.ServerPort\" value=\"4711\"", $"key=\"KnitLan.ServerPort\" value=\"{port}\"");
      File.WriteAllText(exe + ".config", config);
    }

    public void Dispose()
    {
      // Machine is null in tests that never start it.
      if (machine != null && !machine.HasExited)
      {
        machine.Kill();
        machine.WaitForExit();
      }
      Directory.Delete(dir, true);
    }

    private string Store => Path.Combine(dir, "store");

    [Fact]
    public void Zip_IsPutOnTheMachineAndLoaded()
    {
      StartMachine(onlineId: 3);
      string zip = MakeZip("pattern.zip");

      Assert.Equal(0, Run(zip, address, "3", "-silent"));
      // The stored zip must match the sent zip byte for byte.
      Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(Store, "pattern.zip")));
    }

    [Fact]
    public void SintralWithDirectCommands_SendsTheCommandsThenTheFile()
    {
      StartMachine(onlineId: 3);
      string sin = Path.Combine(dir, "pattern.sin");
      File.WriteAllText(sin, "START;\nEND;");

      // The -E arguments may appear on either side of -silent. They reach the machine without the
      // dash and in the order given.
      Assert.Equal(0, Run(sin, address, "3", "-EALL", "-silent", "-EAY"));
      Assert.Equal("START;\nEND;", File.ReadAllText(Path.Combine(Store, "pattern.sin")));
      Assert.Equal(new[] { "EALL", "EAY" }, File.ReadAllLines(Path.Combine(Store, "commands.log")));
    }

    [Fact]
    public void MissingFile_ExitsWithFileNotFound()
    {
      // No machine is started here; the missing file ends the run with -7.
      Assert.Equal(-7, Run(Path.Combine(dir, "none.zip"), address, "3", "-silent"));
    }

    [Theory]
    [InlineData("machine.local", "3")]
    [InlineData("127.0.0.1", "70000")]
    public void HostNameOrIdOutOfRange_ExitsWithParameterError(string ip, string id)
    {
      // A host name instead of an address, and an id of 70000, both end with -6 while no machine
      // runs.
      Assert.Equal(-6, Run(MakeZip("pattern.zip"), ip, id, "-silent"));
    }

    [Fact]
    public void UnknownExtension_ExitsWithUnknownFileFormatAfterConnecting()
    {
      StartMachine(onlineId: 3);
      string txt = Path.Combine(dir, "pattern.txt");
      File.WriteAllText(txt, "text");

      // The machine is running, so the .txt file's -5 comes from a working connection.
      Assert.Equal(-5, Run(txt, address, "3", "-silent"));
    }

    [Fact]
    public void NobodyListening_ExitsWithConnectFailed()
    {
      Assert.Equal(-2, Run(MakeZip("pattern.zip"), address, "3", "-silent"));
    }

    [Fact]
    public void MachineWithAnotherOnlineId_ExitsWithConnectFailed()
    {
      StartMachine(onlineId: 5);

      Assert.Equal(-2, Run(MakeZip("pattern.zip"), address, "6", "-silent"));
      // After the id mismatch, the ftp root must hold no knitlan.bin.
      Assert.False(File.Exists(Path.Combine(dir, "ftp", "knitlan.bin")));
    }

    [Fact]
    public void ZipTheMachineCannotOpen_ExitsWithMachineError()
    {
      StartMachine(onlineId: 3);
      string zip = Path.Combine(dir, "broken.zip");
      File.WriteAllText(zip, "no zip");

      // A file named .zip that isn't a zip ends the run with -4, and nothing is stored.
      Assert.Equal(-4, Run(zip, address, "3", "-silent"));
      Assert.False(File.Exists(Path.Combine(Store, "broken.zip")));
    }

    /// <summary>
    /// Writes a zip with a single pattern.xml entry. The using declarations dispose the writer and
    /// then the archive as the method returns, so the file is complete when the caller uses it.
    /// </summary>
    private string MakeZip(string name)
    {
      string zip = Path.Combine(dir, name);
      using ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create);
      using StreamWriter writer = new StreamWriter(archive.CreateEntry("pattern.xml").Open());
      writer.Write("<pattern/>");
      return zip;
    }

    private void StartMachine(int onlineId)
    {
      // The script path comes from assembly metadata. Standard output is redirected so the ready
      // line can be read, and standard error is drained so a full pipe does not stall the machine
      // process.
      var start = new ProcessStartInfo("/usr/bin/python3")
      {
        RedirectStandardOutput = true,
        RedirectStandardError = true,
      };
      foreach (string arg in new[]
      {
        Setting("SendToMachineApp.StandIn"), "--address", address, "--port", port.ToString(),
        "--online-id", onlineId.ToString(), "--ftp-root", Path.Combine(dir, "ftp"), "--store", Store,
      })
      {
        start.ArgumentList.Add(arg);
      }
      machine = Process.Start(start);
      machine.ErrorDataReceived += (_, _) => { };
      machine.BeginErrorReadLine();
      // Blocks until the machine prints ready, so Run starts only after the machine has printed
      // it.
      Assert.Equal("ready", machine.StandardOutput.ReadLine());
    }

    private int Run(params string[] args)
    {
      var start = new ProcessStartInfo("mono") { WorkingDirectory = dir };
      start.ArgumentList.Add(exe);
      foreach (string arg in args)
      {
        start.ArgumentList.Add(arg);
      }
      using Process process = Process.Start(start);
      // Waits at most 60 seconds. If the program is still running, it is killed and the test fails
      // with TimeoutException.
      if (!process.WaitForExit(60000))
      {
        process.Kill();
        throw new TimeoutException("SendToMachineApp did not end within a minute");
      }
      // The exit code comes back as a byte: -2 is 254.
      return (sbyte)process.ExitCode;
    }

    /// <summary>
    /// Binding to port 0 makes the OS pick a free port. The listener is then stopped so the machine
    /// process can bind that port.
    /// </summary>
    private static int FreePort(string address)
    {
      var listener = new TcpListener(IPAddress.Parse(address), 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    /// <summary>
    /// Reads an AssemblyMetadataAttribute of this test assembly by key; First throws if the key is
    /// missing.
    /// </summary>
    private static string Setting(string key)
    {
      return typeof(SendToMachineAppTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
    }
  }
}
