/*
 * Runs the main window of a desktop assistant that compares the installed versions of four named
 * applications with versions published by a server, and offers to install or update them. Each
 * check button fills the shared static _updateInfo on demand, reads the installed version from the
 * Windows uninstall registry keys, and passes any install or update to RunUpdaterByAppNameAsync,
 * which shows its progress in the bar and labels. On load the form also starts a cancellable
 * background loop and a notification client, and shows that client's messages as toasts on the UI
 * thread. A close by the user hides the window to the tray; any other close cancels the shared
 * token and disposes the notification client.
 */
using HtmlAgilityPack;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreNo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every check button and by the bulk update. It is filled at load, and a handler
        /// fetches it again only while it is still null, so once set it is never refreshed for the
        /// life of the process.
        /// </summary>
        public static UpdateInfo _updateInfo;

        private NotifyIcon trayIcon;
        private ContextMenuStrip trayMenu;
        /// <summary>
        /// Created in Form1_Load and cancelled by Form1_FormClosing on any close that is not a user
        /// close.
        /// </summary>
        private System.Threading.CancellationTokenSource cts;
        /// <summary>
        /// Built during field initialization, before the constructor body runs, from the
        /// NotificationHubUrl app setting; Form1_Load passes the same instance to ToastHelper.
        /// </summary>
        private SignalRClientService _signalRService = new SignalRClientService(System.Configuration.ConfigurationManager.AppSettings["NotificationHubUrl"]);

        public Form1()
        {
            // InitializeTray falls back to this.Icon, so the designer controls and the form icon
            // must be set up before it is called.
            InitializeComponent();
            InitializeTray();
        }

        /// <summary>
        /// Toggles the six action buttons together, so no second operation can start while one is
        /// awaited; the notebook button is not included and stays clickable.
        /// </summary>
        private void SetButtonsEnabled(bool enabled)
        {
            btnAkis.Enabled = enabled;
            btnArksigner.Enabled = enabled;
            btnJava.Enabled = enabled;
            btnSafeNet.Enabled = enabled;
            btnAnydesk.Enabled = enabled;
            allAppsUpdate.Enabled = enabled;
        }

        // btnAkis_Click
        private async void btnAkis_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // The text is captured before it changes so the finally block can restore it; the
            // literal is used only when the sender is not a Button.
            string originalText = btn?.Text ?? "Akis Kontrol Et";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;
                if (btn != null) btn.Text = "Akis kontrol ediliyor...";

                // Fetches again here because the request made at load may have returned null.
                if (_updateInfo == null)
                    _updateInfo = await GetUpdateInfoAsync();

                // A null info and a missing key both end here with the same message; returning
                // inside the try still runs the finally block, which re-enables the buttons.
                if (_updateInfo == null || !_updateInfo.dependencies.TryGetValue("Akis", out string serverVersionString))
                {
                    MessageBox.Show("Güncelleme bilgisi sunucudan alınamadı.");
                    return;
                }

                await CheckApplicationAsync("Akis", serverVersionString, btn);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Akis kontrolü sırasında hata oluştu: " + ex.Message);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        // btnArksigner_Click
        private async void btnArksigner_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            string originalText = btn?.Text ?? "Arksigner Kontrol Et";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;
                // Same flow as the Akis handler, but with the key "ArkSigner". The string is also
                // passed to CheckApplicationAsync and must match the updater case in
                // RunUpdaterByAppNameAsync exactly.
                if (btn != null) btn.Text = "ArkSigner kontrol ediliyor...";

                if (_updateInfo == null)
                    _updateInfo = await GetUpdateInfoAsync();

                if (_updateInfo == null || !_updateInfo.dependencies.TryGetValue("ArkSigner", out string serverVersionString))
                {
                    MessageBox.Show("Güncelleme bilgisi sunucudan alınamadı.");
                    return;
                }

                await CheckApplicationAsync("ArkSigner", serverVersionString, btn);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ArkSigner kontrolü sırasında hata oluştu: " + ex.Message);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        //GetInstalledVersion
        public static Version GetInstalledVersion(string appName)
        {
            // Searches the machine-wide uninstall key, its 32-bit view, then the per-user key. It
            // takes entries whose DisplayName contains appName (case-insensitive) and whose
            // DisplayVersion parses as a Version. For example, "Java" matches a DisplayName of
            // "Java 8 Update 401" with DisplayVersion "8.0.4010.7" and gives 8.0.4010.7. An entry
            // with an unparsable version is skipped, and the search goes on to the next entry.
            var subKeys = new[]
            {
                (Registry.LocalMachine,  @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"),
                (Registry.LocalMachine,  @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"),
                (Registry.CurrentUser,   @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall")
            }
            .Select(loc => loc.Item1.OpenSubKey(loc.Item2))
            .Where(key => key != null)
            .SelectMany(key => key!.GetSubKeyNames().Select(name => key.OpenSubKey(name)))
            .Where(subKey => subKey != null)
            .Select(subKey =>
            {
                // Each subkey is disposed as soon as its two values are read; only the strings are
                // kept.
                using (subKey)
                    return new
                    {
                        Name = subKey!.GetValue("DisplayName") as string,
                        VersionString = subKey.GetValue("DisplayVersion") as string
                    };
            })
            .Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.Contains(appName, StringComparison.OrdinalIgnoreCase))
            .Select(x => Version.TryParse(x.VersionString, out Version v) ? v : null)
            .Where(v => v != null);

            // The query is lazy, so FirstOrDefault stops at the first match and later keys are
            // never opened; it returns null when no entry matches.
            return subKeys.FirstOrDefault();
        }

        public async Task<UpdateInfo> GetUpdateInfoAsync()
        {
            // Does no caching itself; the callers store the result in _updateInfo.
            return await UpdateChecker.DownloadUpdateInfoWithRetryAsync();
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // Hides the progress bar and both labels at startup and sets the bar to zero.
            ResetDownloadProgress();

            // Assigned before the notification client starts, so any toast shown for an incoming
            // message can use this same service instance.
            ToastHelper.SignalRService = _signalRService;

            // Sunucudan güncel versiyon bilgilerini al
            _updateInfo = await GetUpdateInfoAsync();

            // The form is already on screen while the info above is awaited. A button clicked in
            // that gap sees _updateInfo still null and starts its own fetch.
            cts = new System.Threading.CancellationTokenSource();

            // Program açılır açılmaz arka plan servisleri başlatılır, burada UI işlemi yok
            _ = Task.Run(() => BackgroundLoop(cts.Token));

            // The check on InvokeRequired allows this event to be raised off the UI thread;
            // BeginInvoke then posts the toast to the UI thread. Both branches replace null image,
            // URL and button strings with empty strings.
            _signalRService.OnNotificationReceived += (notificationId, title, message, topImg, midImg, botImg, actionUrl, buttonTitle) =>
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() =>
                    {
                        ToastHelper.ShowToast(
                            notificationId,
                            title,
                            message,
                            topImg ?? "",
                            midImg ?? "",
                            botImg ?? "",
                            actionUrl ?? "",
                            buttonTitle ?? "",
                            _signalRService
                        );
                    }));
                }
                else
                {
                    ToastHelper.ShowToast(
                        notificationId,
                        title,
                        message,
                        topImg ?? "",
                        midImg ?? "",
                        botImg ?? "",
                        actionUrl ?? "",
                        buttonTitle ?? "",
                        _signalRService
                    );
                }
            };
            _signalRService.OnConnectionStateChanged += (isConnected, statusMessage) =>
            {
            };
            // Runs on the thread pool and receives the same token that Form1_FormClosing cancels.
            _ = Task.Run(() => _signalRService.StartAsync(cts.Token));
        }

        // Form kapandığında arkaplanda devam et
        private async void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close, such as the title-bar X or Alt+F4, becomes hide-to-tray.
            // Application.Exit from the tray menu, system shutdown and other reasons go to the
            // cleanup branch.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                trayIcon.ShowBalloonTip(1000, "TorreNo", "Uygulama arkaplanda çalışıyor.", ToolTipIcon.Info);
            }
            else
            {
                // The handler is async void, so the close continues without waiting for
                // DisposeAsync to finish.
                cts.Cancel(); // Arkaplan görevlerini iptal et

                if (_signalRService != null)
                {
                    await _signalRService.DisposeAsync();
                }
            }
        }


        /// <summary>
        /// Waits in one-minute steps until the token is cancelled; a cancel during a delay raises
        /// TaskCanceledException, which ends the loop.
        /// </summary>
        private async Task BackgroundLoop(System.Threading.CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromMinutes(1), token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Chooses between offering an install, offering an update and reporting that the app is
        /// current. The Versions compare component by component: installed 1.2.3 against server
        /// "1.2.10" offers an update because 10 &gt; 3. Server "1.2.0" against installed 1.2 also
        /// counts as newer, because a missing build number is -1.
        /// </summary>
        private async Task CheckApplicationAsync(
            string appDisplayName,
            string serverVersionString,
            Button actionBtn = null
        )
        {
            Version currentVersion = GetInstalledVersion(appDisplayName);
            if (currentVersion == null)
            {
                DialogResult confirm = MessageBox.Show(
                    $"{appDisplayName} Kurulu Değil \nİndirmek İstiyor musunuz?",
                    "Uygulama İndirme",
                    MessageBoxButtons.YesNo
                );
                if (confirm == DialogResult.Yes)
                {
                    if (actionBtn != null)
                        actionBtn.Text = $"{appDisplayName} indiriliyor...";

                    // The calling handler has already disabled the buttons; this pair re-enables
                    // them when the download ends, before the caller's own finally block runs.
                    SetButtonsEnabled(false);
                    try
                    {
                        await RunUpdaterByAppNameAsync(appDisplayName);
                    }
                    finally
                    {
                        SetButtonsEnabled(true);
                    }
                }
                return;
            }

            // The server string is parsed only after the installed check, so a missing app with an
            // unreadable server version still gets the install prompt.
            if (!Version.TryParse(serverVersionString, out Version serverVersion))
            {
                MessageBox.Show($"Sunucu versiyonu okunamadı.");
                return;
            }

            if (serverVersion > currentVersion)
            {
                DialogResult confirm = MessageBox.Show(
                    $"{appDisplayName} güncel değil!\n" +
                    $"Kurulu: {currentVersion}\n" +
                    $"Sunucu: {serverVersion}\n\n" +
                    $"Güncellemek istiyor musunuz?",
                    "Uygulama Güncelleme",
                    MessageBoxButtons.YesNo
                );
                if (confirm == DialogResult.Yes)
                {
                    if (actionBtn != null)
                        actionBtn.Text = $"{appDisplayName} güncelleniyor...";

                    SetButtonsEnabled(false);
                    try
                    {
                        await RunUpdaterByAppNameAsync(appDisplayName);
                    }
                    finally
                    {
                        SetButtonsEnabled(true);
                    }
                }
            }
            else
            {
                MessageBox.Show($"{appDisplayName} güncel.\nVersiyon: {currentVersion}");
            }
        }

        //download bar update:
        private void SetDownloadProgress(string appDisplayName, DownloadProgressData data)
        {
            // A call from a worker thread posts itself to the UI thread with the same arguments
            // and returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetDownloadProgress(appDisplayName, data)));
                return;
            }

            lblDownloadBar.Visible = true;
            pbDownloadBar.Visible = true;

            // Clamped because ProgressBar.Value throws outside Minimum..Maximum, which the
            // designer leaves at 0..100.
            pbDownloadBar.Value = Math.Clamp(data.Percent, 0, 100);

            // 1048576 is the number of bytes in a MiB, so 5,767,168 bytes shows as 5.5 MB. A
            // TotalBytes of null or 0 shows the unknown text instead of a size.
            double downloadedMB = Math.Round(data.BytesReceived / 1048576.0, 1);
            string totalText = data.TotalBytes > 0
                ? $"{Math.Round(data.TotalBytes!.Value / 1048576.0, 1)} MB"
                : "Bilinmiyor";

            lblDownloadBar.Text =
                $"İndirilen Uygulama ({appDisplayName}) : %{data.Percent}  -  {downloadedMB} MB / {totalText}";

            // The slow warning shows only while IsSlow is true and is hidden by the next report
            // that is not slow; a speed of 0 or less leaves out the KB/s figure.
            if (data.IsSlow)
            {
                lblDownloadBarInfo.Visible = true;
                lblDownloadBarInfo.ForeColor = Color.Red;

                string speedText = data.SpeedKBps > 0
                    ? $" ({Math.Round(data.SpeedKBps, 0)} KB/s)"
                    : "";

                lblDownloadBarInfo.Text =
                    $"⚠ İnternet bağlantınız yavaş{speedText}. İndirme biraz zaman alabilir.";
            }
            else
            {
                lblDownloadBarInfo.Visible = false;
            }
        }

        /// <summary>
        /// Marshals to the UI thread in the same way as SetDownloadProgress, then sets the bar to
        /// zero and hides all three progress controls.
        /// </summary>
        private void ResetDownloadProgress()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ResetDownloadProgress));
                return;
            }

            pbDownloadBar.Value = 0;
            lblDownloadBar.Visible = false;
            pbDownloadBar.Visible = false;
            lblDownloadBarInfo.Visible = false;
        }

        // updater
        private async Task RunUpdaterByAppNameAsync(string appDisplayName)
        {
            // Progress<T> captures the synchronization context it is created on. Here that is the
            // UI thread, so its reports are posted back to the UI thread.
            var progress = new Progress<DownloadProgressData>(data =>
            {
                SetDownloadProgress(appDisplayName, data);
            });

            // A zeroed report with no total makes the bar visible at once, before the updater
            // sends its first report.
            SetDownloadProgress(appDisplayName, new DownloadProgressData(0, 0, null, 0, false));

            try
            {
                // Matching on a string is ordinal and case-sensitive; any name outside these four
                // cases downloads nothing, but the finally block below still runs.
                switch (appDisplayName)
                {
                    case "Akis":
                        await UpdateChecker.AkisUpdater(progress);
                        break;
                    case "ArkSigner":
                        await UpdateChecker.ArkSignerUpdater(progress);
                        break;
                    case "Java":
                        await UpdateChecker.JavaUpdater(progress);
                        break;
                    case "SafeNet":
                        await UpdateChecker.SafeNetUpdater(progress);
                        break;
                }
            }
            finally
            {
                // The final bar state stays visible for 1.5 seconds and is then hidden, whether
                // the updater completed or threw; an exception still reaches the caller after the
                // reset.
                await Task.Delay(1500);
                ResetDownloadProgress();
            }
        }


        // btnJava_Click
        private async void btnJava_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            string originalText = btn?.Text ?? "Java Kontrol Et";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;
                if (btn != null) btn.Text = "Java kontrol ediliyor...";

                if (_updateInfo == null)
                    _updateInfo = await GetUpdateInfoAsync();

                // _updateInfo.dependencies dictionary'sında "Java" anahtarını arıyoruz
                if (_updateInfo == null || !_updateInfo.dependencies.TryGetValue("Java", out string serverVersionString))
                {
                    MessageBox.Show("Güncelleme bilgisi sunucudan alınamadı.");
                    return;
                }

                await CheckApplicationAsync("Java", serverVersionString, btn);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Java kontrolü sırasında hata oluştu: " + ex.Message);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        // btnAnydesk_Click
        private async void btnAnydesk_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            string originalText = btn?.Text ?? "AnyDesk İndir";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;
                if (btn != null) btn.Text = "AnyDesk indiriliyor...";

                // Does no version check. It downloads the file at the AnyDeskDownloadUrl setting
                // into the temp folder and passes that file to UpdateChecker.ProcessStart. The
                // whole file is held in memory, and nothing is reported to the download bar.
                using (HttpClient client = new HttpClient())
                {
                    string downloadUrl = System.Configuration.ConfigurationManager.AppSettings["AnyDeskDownloadUrl"];
                    string fileName = Path.GetFileName(downloadUrl);
                    // The file is named after the last URL segment, and a temp file with the same
                    // name is overwritten.
                    string filePath = Path.Combine(Path.GetTempPath(), fileName);

                    var data = await client.GetByteArrayAsync(downloadUrl);
                    await File.WriteAllBytesAsync(filePath, data);

                    UpdateChecker.ProcessStart(filePath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("AnyDesk indirilirken hata oluştu: " + ex.Message);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        // btnSafeNet_Click
        private async void btnSafeNet_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            string originalText = btn?.Text ?? "EGüven - SafeNet";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;
                // Only the key "SafeNet" drives the dictionary lookup, the registry search and the
                // updater case; the button's own text plays no part.
                if (btn != null) btn.Text = "SafeNet kontrol ediliyor...";

                if (_updateInfo == null)
                    _updateInfo = await GetUpdateInfoAsync();

                if (_updateInfo == null || !_updateInfo.dependencies.TryGetValue("SafeNet", out string serverVersionString))
                {
                    MessageBox.Show("Güncelleme bilgisi sunucudan alınamadı.");
                    return;
                }

                await CheckApplicationAsync("SafeNet", serverVersionString, btn);
            }
            catch (Exception ex)
            {
                MessageBox.Show("SafeNet kontrolü sırasında hata oluştu: " + ex.Message);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds the tray menu and icon. The three icon paths next to the executable are tried in
        /// order, and the first file that exists wins; any error while loading is swallowed and
        /// leads to the fallback below.
        /// </summary>
        private void InitializeTray()
        {
            // Context menu
            trayMenu = new ContextMenuStrip();
            trayMenu.Items.Add("Aç", null, OnOpen);
            trayMenu.Items.Add("Çıkış", null, OnExit);

            // Try to load an icon from assets folder, fallback to embedded icon, then to SystemIcons.Application
            System.Drawing.Icon iconToUse = null;
            try
            {
                var baseDir = System.Windows.Forms.Application.StartupPath;
                var candidatePaths = new[]
                {
                    System.IO.Path.Combine(baseDir, "assets", "lorvitor.ico"),
                    System.IO.Path.Combine(baseDir, "Assets", "lorvitor.ico"),
                    System.IO.Path.Combine(baseDir, "lorvitor.ico")
                };

                foreach (var p in candidatePaths)
                {
                    if (System.IO.File.Exists(p))
                    {
                        iconToUse = new System.Drawing.Icon(p);
                        break;
                    }
                }
            }
            catch (Exception) { /* Ignore and fallback */ }

            // ExtractAssociatedIcon and SystemIcons.Application are reached only when this.Icon is
            // null.
            if (iconToUse == null)
            {
                // Try form's icon then executable icon then system application icon
                iconToUse = this.Icon ?? System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath) ?? System.Drawing.SystemIcons.Application;
            }

            // Visible is set here, so the tray icon appears as soon as the form is constructed,
            // even before the window is shown.
            trayIcon = new NotifyIcon
            {
                Text = "TorreNo",
                Icon = iconToUse,
                ContextMenuStrip = trayMenu,
                Visible = true
            };
            trayIcon.DoubleClick += OnOpen;
        }

        /// <summary>
        /// Shared by the first menu item and by a double-click on the tray icon; setting Normal
        /// undoes the minimized state in which OnResize hid the window.
        /// </summary>
        private void OnOpen(object sender, EventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void OnExit(object sender, EventArgs e)
        {
            // Hidden first so the icon does not linger in the tray. Application.Exit then closes
            // the form with a reason other than UserClosing, so Form1_FormClosing runs its cleanup
            // instead of hiding.
            trayIcon.Visible = false;
            System.Windows.Forms.Application.Exit();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Minimizing hides the window from the taskbar; only the tray icon or its menu brings
            // it back.
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Hide();
            }
        }
        // linkLabel1_LinkClicked
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var url = "https://www.vendor.example";
            try
            {
                // UseShellExecute lets the shell open the URL in the default browser; without it,
                // .NET tries to start the URL as an executable and fails.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Link açılamadı: " + ex.Message);
            }
        }
        // allAppsUpdate_Click
        private async void allAppsUpdate_Click(object sender, EventArgs e)
        {
            // Checks the four known names in order and updates only the apps that are installed,
            // have a server entry and have an older local version. Missing apps are not offered
            // for install, and no confirmation is asked.
            var btn = sender as Button;
            string originalText = btn?.Text ?? "Yüklü Uygulamaları Güncelle";
            try
            {
                SetButtonsEnabled(false);
                this.Cursor = Cursors.WaitCursor;

                if (_updateInfo == null)
                    _updateInfo = await GetUpdateInfoAsync();

                if (_updateInfo == null || _updateInfo.dependencies == null)
                {
                    MessageBox.Show("Güncelleme bilgisi sunucudan alınamadı.", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string[] appNames = new[] { "Akis", "ArkSigner", "Java", "SafeNet" };
                int updatedCount = 0;

                foreach (string appName in appNames)
                {
                    if (_updateInfo.dependencies.TryGetValue(appName, out string serverVersionString))
                    {
                        if (btn != null)
                        {
                            btn.Text = $"{appName} kontrol ediliyor...";
                            // DoEvents pumps messages so the new text paints before the
                            // synchronous registry scan blocks the UI thread.
                            Application.DoEvents();
                        }

                        Version currentVersion = GetInstalledVersion(appName);
                        if (currentVersion != null && Version.TryParse(serverVersionString, out Version serverVersion))
                        {
                            if (serverVersion > currentVersion)
                            {
                                if (btn != null)
                                {
                                    btn.Text = $"{appName} güncelleniyor...";
                                    Application.DoEvents();
                                }
                                // Updates run one after another. An exception from any updater
                                // jumps to the catch, so the remaining apps are skipped and no
                                // count is shown.
                                await RunUpdaterByAppNameAsync(appName);
                                updatedCount++;
                            }
                        }
                    }
                }

                // updatedCount counts the updaters that returned without throwing.
                if (updatedCount == 0)
                {
                    MessageBox.Show("Yüklü uygulamalarınız zaten güncel.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show($"{updatedCount} adet uygulama güncellemesi başlatıldı.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Toplu güncelleme sırasında hata oluştu: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (btn != null) btn.Text = originalText;
                SetButtonsEnabled(true);
                this.Cursor = Cursors.Default;
            }
        }

        // Defter Görüntüleyici
        private void btnNotebook_Click(object sender, EventArgs e)
        {
            // Yeni Form2'yi aç (form1'i kapatmaz)
            Form2 form2 = new Form2();
            // Each click opens a separate, non-modal window, and this form stays open.
            form2.Show();
        }

    }
}
