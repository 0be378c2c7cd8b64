/*
 * Runs the stub server as a child dotnet process on a given port, serving update info from a
 * per-port temp JSON file. Every stdout line of the process goes into a locked list that tests
 * query by prefix. The constructor returns only after a TCP connect succeeds, and Dispose kills
 * the process. The default-port instance is shared through the xunit collection fixture, while
 * tests create other instances on other ports.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The stub server of stubs/UpdateServer, started for the tests on 127.0.0.1.</summary>
public sealed class StubServer : IDisposable
{
    public const int DefaultPort = 5181;
    public static readonly string InstallerLog = Path.Combine(Path.GetTempPath(), "torreno-installer.log");
    private readonly Process _process;
    private readonly List<string> _log = new List<string>();

    public StubServer() : this(DefaultPort)
    {
    }

    internal StubServer(int port)
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'))!;
        // The file name includes the port, so servers on different ports never share a file.
        UpdateJson = Path.Combine(Path.GetTempPath(), $"torreno-tests-update-{port}.json");
        WriteUpdateInfo("1.0.0.0");
        _process = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet",
                $"\"{root}/stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll\" --urls http://127.0.0.1:{port} --UpdateJson \"{UpdateJson}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }
        };
        // Output arrives on another thread, so the list is locked here and in Count; a null Data
        // marks the end of the stream and is skipped.
        _process.OutputDataReceived += (s, e) => { lock (_log) if (e.Data != null) _log.Add(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        var watch = Stopwatch.StartNew();
        // Retries the connect every 200 ms; once 30 s have passed the exception filter fails, and
        // the SocketException escapes the constructor.
        while (true)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) break;
            }
            catch (SocketException) when (watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(200);
            }
        }
    }

    public string UpdateJson { get; }

    /// <summary>
    /// Writes the version plus four fixed dependency versions, adding sha256 only when it is given;
    /// tests call this again to change what the server advertises.
    /// </summary>
    public void WriteUpdateInfo(string version, string sha256 = null)
    {
        var info = new Dictionary<string, object>
        {
            ["version"] = version,
            ["dependencies"] = new Dictionary<string, string> { ["Akis"] = "2.5.0", ["ArkSigner"] = "3.1.0", ["Java"] = "8.0.451", ["SafeNet"] = "10.8.0" }
        };
        if (sha256 != null) info["sha256"] = sha256;
        File.WriteAllText(UpdateJson, JsonSerializer.Serialize(info));
    }

    public bool Logged(string text) => Count(text) > 0;

    /// <summary>How many log lines start with the text.</summary>
    public int Count(string text)
    {
        // Matches prefixes, so "connected hwid=" does not count "disconnected hwid=" lines.
        lock (_log) return _log.Count(line => line.StartsWith(text));
    }

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
    }
}

/// <summary>
/// Classes marked with this collection name share one StubServer, disposed after they finish.
/// </summary>
[CollectionDefinition("stub server")]
public class StubServerCollection : ICollectionFixture<StubServer>
{
}
