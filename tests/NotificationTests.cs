/*
 * Tests drive the notification client end to end against the shared stub server process. They push
 * notifications over HTTP, find the resulting toast windows among the open forms, click them, and
 * check the server's log for connect, open and disconnect lines tagged with the device id. Push,
 * Toast and Parts reduce responses and toast controls to plain strings that the assertions
 * compare. UI steps run through Ui.Run, so every form lives on the one UI thread and any message
 * box is answered. Log checks compare counts taken before and after an action, because the log is
 * shared by every test in the collection.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using TorreNo;

/// <summary>
/// Sharing the collection gives this class the same StubServer instance as the other classes marked
/// with it.
/// </summary>
[Collection("stub server")]
public class NotificationTests
{
    private readonly StubServer _server;

    public NotificationTests(StubServer server)
    {
        _server = server;
    }

    /// <summary>
    /// Posts the JSON to /notify and returns the digits of the "id" field in the response body, or
    /// an empty string if the body has none; it blocks on .Result, so it never yields to the UI
    /// thread.
    /// </summary>
    private string Push(string json)
    {
        using (var client = new HttpClient())
        {
            var response = client.PostAsync($"http://127.0.0.1:{StubServer.DefaultPort}/notify", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            return Regex.Match(response.Content.ReadAsStringAsync().Result, "\"id\":\"(\\d+)\"").Groups[1].Value;
        }
    }

    /// <summary>
    /// Returns null until a form appears whose first control holds a child with exactly this text,
    /// so callers poll it with Ui.PumpUntil.
    /// </summary>
    private static Form Toast(string title) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.Count > 0 && f.Controls[0].Controls.Cast<Control>().Any(c => c.Text == title));

    /// <summary>
    /// Keeps the children of the toast's first control in order, so assertions can check what sits
    /// at each position; pictures show up as empty texts.
    /// </summary>
    private static List<Control> Parts(Form toast) => toast.Controls[0].Controls.Cast<Control>().ToList();

    [Fact]
    public void MainWindow_ConnectsShowsToastsAndKeepsRunningInTheTray()
    {
        Ui.Run(ui =>
        {
            string hwid = DeviceIdentifier.GetHwid();
            // Baselines are counted before the form is shown, because earlier tests may already
            // have logged lines for the same hwid.
            int connected = _server.Count("connected hwid=" + hwid), disconnected = _server.Count("disconnected hwid=" + hwid);
            var form = new Form1();
            form.Show();
            Ui.PumpUntil(() => _server.Count("connected hwid=" + hwid) > connected);

            string id = Push("{\"title\":\"Duyuru\",\"message\":\"Yeni sürüm\",\"topImg\":\"http://127.0.0.1:5181/a.png\",\"midImg\":\"http://127.0.0.1:5181/b.png\",\"botImg\":\"http://127.0.0.1:5181/c.png\",\"actionUrl\":\"http://127.0.0.1:5181/haber\",\"buttonTitle\":\"Aç\"}");
            Ui.PumpUntil(() => Toast("Duyuru") != null);
            var parts = Parts(Toast("Duyuru"));
            // Six parts are expected: the title, the message and the button text, with the three
            // empty slots being the three PictureBoxes for the three image URLs.
            Assert.Equal(new[] { "Duyuru", "", "Yeni sürüm", "", "", "Aç" }, parts.Select(c => c.Text));
            Assert.Equal(3, parts.OfType<PictureBox>().Count());
            ((Button)parts.Last()).PerformClick();
            Ui.PumpUntil(() => _server.Logged($"opened notification {id} hwid={hwid}"));
            ui.WaitForMessage("Link açılamadı");

            Push("{\"title\":\"Sade\",\"message\":\"Yalnız metin\"}");
            Ui.PumpUntil(() => Toast("Sade") != null);
            // A notification with only a title and a message gets exactly two parts: no pictures
            // and no button.
            Assert.Equal(new[] { "Sade", "Yalnız metin" }, Parts(Toast("Sade")).Select(c => c.Text));
            Toast("Sade").Close();

            // Closing only hides the form and leaves the connection up, so the disconnect count
            // stays the same; tray item 0 shows the form again and item 1 ends the connection,
            // which logs a new disconnect line.
            form.Close();
            Assert.False(form.Visible);
            Assert.Equal(disconnected, _server.Count("disconnected hwid=" + hwid));
            var menu = Ui.Field<ContextMenuStrip>(form, "trayMenu");
            menu.Items[0].PerformClick();
            Assert.True(form.Visible);
            menu.Items[1].PerformClick();
            Ui.PumpUntil(() => _server.Count("disconnected hwid=" + hwid) > disconnected);
        });
    }

#pragma warning disable CS0618 // NotificationListener is kept for older callers.
    [Fact]
    public async Task NotificationListener_StartsTheSameService()
    {
        // Counts every connected line whatever the hwid; the loop waits at most 50 × 100 ms = 5 s
        // for exactly one new one.
        int Connections() => _server.Count("connected hwid");
        int before = Connections();
        await new NotificationListener().StartListening();
        for (int i = 0; i < 50 && Connections() == before; i++) await Task.Delay(100);
        Assert.Equal(before + 1, Connections());
    }
#pragma warning restore CS0618

    [Fact]
    public async Task StartAsync_RetriesUntilTheHubIsUpAndStopsOnCancel()
    {
        // RetryDelay is static, so it is saved and restored in finally; at 200 ms several failed
        // attempts fit inside the 1 s wait.
        var delay = SignalRClientService.RetryDelay;
        SignalRClientService.RetryDelay = TimeSpan.FromMilliseconds(200);
        try
        {
            var states = new List<string>();
            var service = new SignalRClientService("http://127.0.0.1:5183/notificationHub");
            service.OnConnectionStateChanged += (connected, message) => { lock (states) states.Add(connected + " " + message); };
            // Nothing listens on 5183 yet, so StartAsync must still be retrying after a second;
            // the server started next lets it finish, with a failure state seen first and success
            // last.
            var start = service.StartAsync(CancellationToken.None);
            await Task.Delay(1000);
            Assert.False(start.IsCompleted);
            using (var server = new StubServer(5183))
            {
                await start;
                Assert.Contains(states, s => s.StartsWith("False Bağlantı kurulamadı"));
                Assert.Equal("True Bağlandı.", states.Last());
                await service.DisposeAsync();
            }

            // No server ever runs on 5184; the token cancels after 1 s, and awaiting must then
            // complete without throwing.
            var cancelled = new SignalRClientService("http://127.0.0.1:5184/notificationHub");
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1)))
            {
                await cancelled.StartAsync(cts.Token);
            }
        }
        finally
        {
            SignalRClientService.RetryDelay = delay;
        }
    }

    [Fact]
    public void Toast_ShowsAButtonOnlyWithBothItsTitleAndAddress()
    {
        Ui.Run(ui =>
        {
            // Given a button title with no address, or an address with no title, the toast must
            // show only the title and the message.
            using (var toast = ToastHelper.ShowToast("1", "T", "M", "", " ", "", "", "Git", null))
                Assert.Equal(new[] { "T", "M" }, Parts(toast).Select(c => c.Text));
            using (var toast = ToastHelper.ShowToast("2", "T", "M", "", "", "", "http://127.0.0.1/", "", null))
                Assert.Equal(new[] { "T", "M" }, Parts(toast).Select(c => c.Text));
        });
    }

    [Fact]
    public void Hwid_FallsBackToTheMachineNameAndKeepsSixteenHexCharacters()
    {
        // This machine has no WMI, so neither the disk nor the board serial is found.
        string raw = $"{Environment.MachineName}-{Environment.ProcessorCount}";
        byte[] hash;
        using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
        // The expected id is the SHA-256 of "name-processorcount" as uppercase hex with the dashes
        // removed, cut to 16 characters, i.e. the first 8 bytes; "AB-CD-…" becomes "ABCD…".
        string expected = BitConverter.ToString(hash).Replace("-", "").Substring(0, 16);
        Assert.Equal(expected, DeviceIdentifier.GetHwid());
        Assert.Matches("^[0-9A-F]{16}$", DeviceIdentifier.GetHwid());
    }
}
