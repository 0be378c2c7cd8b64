/*
 * Tests the update flows against the shared stub server: the self-update check, retried
 * update-info download, per-app check buttons, update-all, the remote-desktop installer button,
 * and download progress. Installed versions are faked with Uninstall registry keys under the
 * current user. xunit builds a new instance per test, so the constructor resets the served info,
 * deletes the installer log and clears the cached Form1._updateInfo before each test, and Dispose
 * removes the keys after it. A started installer is recognised by its file name appearing in
 * StubServer.InstallerLog.
 */
using System.Diagnostics;
using System.Net;
using Microsoft.Win32;
using TorreNo;

[Collection("stub server")]
public class UpdateServerTests : IDisposable
{
    private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
    private static readonly string[] Apps = { "Akis", "ArkSigner", "Java", "SafeNet" };
    private readonly StubServer _server;

    public UpdateServerTests(StubServer server)
    {
        _server = server;
        server.WriteUpdateInfo("1.0.0.0");
        File.Delete(StubServer.InstallerLog);
        // Clears the static cache so each test reads the info just written instead of info from an
        // earlier test.
        Form1._updateInfo = null;
    }

    public void Dispose()
    {
        // Passing false makes the delete a no-op for apps that were never installed.
        foreach (string app in Apps) Registry.CurrentUser.DeleteSubKeyTree($@"{Uninstall}\TorreNoTests.{app}", false);
    }

    private static void Install(string app, string version)
    {
        using (var key = Registry.CurrentUser.CreateSubKey($@"{Uninstall}\TorreNoTests.{app}"))
        {
            key.SetValue("DisplayName", app + " (TorreNo tests)");
            key.SetValue("DisplayVersion", version);
        }
    }

    /// <summary>
    /// Returns "" when the log file is absent, so an empty result means no installer was started.
    /// </summary>
    private static string InstallerLog() => File.Exists(StubServer.InstallerLog) ? File.ReadAllText(StubServer.InstallerLog) : "";

    private static void WaitForInstaller(string file) => Ui.PumpUntil(() => InstallerLog().Contains(file));

    /// <summary>Clicks a Form1 button as the designer wires it and waits until its handler is done.</summary>
    private static void Click(Form1 form, string button, string handler)
    {
        var btn = Ui.Field<Button>(form, button);
        string text = btn.Text;
        // Calls the private handler by reflection with the button as sender, then waits until the
        // button has its original text back and is enabled again.
        Ui.Call(form, handler, btn, EventArgs.Empty);
        Ui.PumpUntil(() => btn.Text == text && btn.Enabled);
    }

    [Fact]
    public async Task SelfUpdate_StartsAVerifiedNewerInstallerAndSkipsAnEqualVersion()
    {
        _server.WriteUpdateInfo("9.0.0.0");
        Assert.True(await UpdateChecker.CheckForUpdatesAsync());
        WaitForInstaller(Path.Combine(Path.GetTempPath(), "TorreNoSetup.exe"));

        // Serving the assembly's own version must make the check return false.
        _server.WriteUpdateInfo(typeof(UpdateChecker).Assembly.GetName().Version.ToString());
        Assert.False(await UpdateChecker.CheckForUpdatesAsync());
    }

    [Fact]
    public async Task SelfUpdate_HashMismatchDeletesTheDownloadAndStartsNothing()
    {
        _server.WriteUpdateInfo("9.0.0.0", sha256: new string('0', 64));
        Assert.False(await UpdateChecker.CheckForUpdatesAsync());
        Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "TorreNoSetup.exe")));
        // The pause gives any wrongly started installer time to write the log before the empty
        // check.
        await Task.Delay(1000);
        Assert.Equal("", InstallerLog());
        Assert.Contains("doğrulanamadı", File.ReadAllText(UpdateLogger.LogFilePath));
    }

    [Fact]
    public async Task UpdateInfo_IsRetriedThenNullWhenTheServerIsDown()
    {
        string url = UpdateChecker.UpdateServerUrl;
        // Nothing listens on 5189; with N attempts there are N − 1 waits, so the elapsed time must
        // be at least RetryDelay × (RetryCount − 1).
        UpdateChecker.UpdateServerUrl = "http://127.0.0.1:5189/";
        try
        {
            var watch = Stopwatch.StartNew();
            Assert.Null(await UpdateChecker.DownloadUpdateInfoWithRetryAsync());
            Assert.True(watch.Elapsed >= TimeSpan.FromTicks(UpdateChecker.RetryDelay.Ticks * (UpdateChecker.RetryCount - 1)));
        }
        finally
        {
            UpdateChecker.UpdateServerUrl = url;
        }

        // With the URL restored, the same call returns the served dependency versions.
        UpdateInfo info = await UpdateChecker.DownloadUpdateInfoWithRetryAsync();
        Assert.Equal("10.8.0", info.dependencies["SafeNet"]);
    }

    [Theory]
    [InlineData("btnAkis", "btnAkis_Click", "Akis")]
    [InlineData("btnArksigner", "btnArksigner_Click", "ArkSigner")]
    [InlineData("btnJava", "btnJava_Click", "Java")]
    [InlineData("btnSafeNet", "btnSafeNet_Click", "SafeNet")]
    public void CheckButton_UpdatesAnOlderInstallWithTheProgressBar(string button, string handler, string app)
    {
        // The faked 1.0 is older than the served version, so the single answered message must name
        // both versions, and the progress bar must reach 100 with the label showing this app.
        Install(app, "1.0");
        Ui.Run(ui =>
        {
            using var form = new Form1();
            var btn = Ui.Field<Button>(form, button);
            string text = btn.Text;
            Ui.Call(form, handler, btn, EventArgs.Empty);
            Ui.PumpUntil(() => Ui.Field<ProgressBar>(form, "pbDownloadBar").Value == 100 && Ui.Field<Label>(form, "lblDownloadBar").Text.Contains($"({app}) : %100"));
            WaitForInstaller(app + "Setup.exe");
            Ui.PumpUntil(() => btn.Text == text);
            Assert.Contains($"{app} güncel değil!\nKurulu: 1.0\nSunucu: {Form1._updateInfo.dependencies[app]}", Assert.Single(ui.Messages));
        });
    }

    [Fact]
    public void CheckButton_VersionRules()
    {
        Ui.Run(ui =>
        {
            using var form = new Form1();
            Click(form, "btnAkis", "btnAkis_Click");
            // An app that is not installed prompts a download; the default Yes answer starts its
            // installer.
            Assert.Equal("Akis Kurulu Değil \nİndirmek İstiyor musunuz?", ui.Messages.Last());
            WaitForInstaller("AkisSetup.exe");

            // The log is deleted here, so the final empty check covers only the equal (2.5.0) and
            // newer (3.0) installs, neither of which may start an installer.
            File.Delete(StubServer.InstallerLog);
            Install("Akis", "2.5.0");
            Click(form, "btnAkis", "btnAkis_Click");
            Assert.Equal("Akis güncel.\nVersiyon: 2.5.0", ui.Messages.Last());

            Install("Akis", "3.0");
            Click(form, "btnAkis", "btnAkis_Click");
            Assert.Equal("Akis güncel.\nVersiyon: 3.0", ui.Messages.Last());
            Assert.Equal("", InstallerLog());
        });
    }

    [Fact]
    public void UpdateAll_UpdatesOnlyInstalledAppsThatAreBehind()
    {
        // Two installed apps are behind (1.0 vs 2.5.0, 9.0 vs 10.8.0), one matches exactly and one
        // is not installed, so exactly two updates must start.
        Install("Akis", "1.0");
        Install("Java", "8.0.451");
        Install("SafeNet", "9.0");
        Ui.Run(ui =>
        {
            using var form = new Form1();
            Click(form, "allAppsUpdate", "allAppsUpdate_Click");
            Assert.Equal("2 adet uygulama güncellemesi başlatıldı.", Assert.Single(ui.Messages));
            WaitForInstaller("AkisSetup.exe");
            WaitForInstaller("SafeNetSetup.exe");
            Assert.DoesNotContain("JavaSetup.exe", InstallerLog());
            Assert.DoesNotContain("ArkSignerSetup.exe", InstallerLog());
        });
    }

    [Fact]
    public void AnyDesk_IsDownloadedFromItsSettingAndStarted()
    {
        Ui.Run(ui =>
        {
            using var form = new Form1();
            // The file must be downloaded to the temp folder and started without showing any
            // message box.
            Click(form, "btnAnydesk", "btnAnydesk_Click");
            WaitForInstaller(Path.Combine(Path.GetTempPath(), "AnyDesk.exe"));
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public async Task Download_IsSlowOnlyWhileTheSpeedStaysLow()
    {
        // A local listener sends 32 × 1 KiB with 100 ms pauses (about 10 KB/s over 3.2 s), slow
        // enough that the last report is expected to be marked slow.
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:5182/");
        listener.Start();
        var serve = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.ContentLength64 = 32 * 1024;
            for (int i = 0; i < 32; i++)
            {
                await context.Response.OutputStream.WriteAsync(new byte[1024], 0, 1024);
                await context.Response.OutputStream.FlushAsync();
                await Task.Delay(100);
            }
            context.Response.Close();
        });
        var reports = new Reports();
        try
        {
            await UpdateChecker.DownloadFileAsync("http://127.0.0.1:5182/slow.exe", Path.GetTempFileName(), reports);
        }
        finally
        {
            // Awaiting serve before Stop lets the response finish and surfaces any error from the
            // serving task.
            await serve;
            listener.Stop();
        }

        // The first report must not be slow, the last must be slow at 100 % of 32768 bytes, and no
        // report at or above SlowSpeedKBps may be marked slow.
        Assert.False(reports.First().IsSlow);
        Assert.True(reports.Last().IsSlow);
        Assert.Equal(100, reports.Last().Percent);
        Assert.Equal(32 * 1024, reports.Last().TotalBytes);
        Assert.All(reports.Where(r => r.SpeedKBps >= UpdateChecker.SlowSpeedKBps), r => Assert.False(r.IsSlow));

        var fast = new Reports();
        await UpdateChecker.DownloadFileAsync(UpdateChecker.UpdateServerUrl + "downloads/fast.exe", Path.GetTempFileName(), fast);
        Assert.All(fast, r => Assert.False(r.IsSlow));
    }

    /// <summary>
    /// Report adds each value synchronously, unlike Progress&lt;T&gt;, which posts to the captured
    /// context, so every report is present and in order when the download returns.
    /// </summary>
    private class Reports : List<DownloadProgressData>, IProgress<DownloadProgressData>
    {
        public void Report(DownloadProgressData value) => Add(value);
    }
}
