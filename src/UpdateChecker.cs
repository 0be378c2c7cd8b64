/*
 * Fetches update.json with retries. When its version is newer than this assembly's, it downloads
 * the installer named there into the temp folder, checks its SHA-256 and starts it. The four app
 * updaters skip the version and hash checks: they download a fixed downloads/<name>Setup.exe,
 * report progress, and start it. Both paths share one HttpClient and DownloadFileAsync, which
 * streams the response to disk and works out percent, speed and slowness after every chunk.
 */
namespace TorreNo
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Http;
    using System.Text.Json;
    using System.Threading.Tasks;

    /// <summary>
    /// Talks to the update server: its update info at "update.json" and the apps' installers under
    /// "downloads/", both relative to the UpdateServerUrl setting.
    /// </summary>
    public static class UpdateChecker
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Read once, when the class is first used. A missing setting leaves null; new Uri(null)
        /// then throws, and DownloadUpdateInfoWithRetryAsync counts that as a failed attempt.
        /// </summary>
        internal static string UpdateServerUrl = ConfigurationManager.AppSettings["UpdateServerUrl"];
        internal static int RetryCount = 3;
        internal static TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        // A download counts as slow while its average speed stays under SlowSpeedKBps once it has
        // run for SlowCheckAfterSeconds.
        internal const double SlowSpeedKBps = 100;
        internal const double SlowCheckAfterSeconds = 2;

        public static async Task<UpdateInfo> DownloadUpdateInfoWithRetryAsync()
        {
            // Attempts are numbered from 1 to RetryCount. With the defaults that means 3 tries
            // with two 1-second waits, then null. Any exception counts as a failed attempt,
            // including malformed JSON.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    string json = await Http.GetStringAsync(new Uri(new Uri(UpdateServerUrl), "update.json"));
                    return JsonSerializer.Deserialize<UpdateInfo>(json);
                }
                catch (Exception ex)
                {
                    if (attempt >= RetryCount)
                    {
                        UpdateLogger.LogError("Güncelleme bilgisi alınamadı", ex);
                        return null;
                    }
                }
                await Task.Delay(RetryDelay);
            }
        }

        /// <summary>
        /// Downloads, verifies and starts the program's own installer when the server has a newer
        /// version. True means the installer was started.
        /// </summary>
        public static async Task<bool> CheckForUpdatesAsync()
        {
            UpdateInfo info = await DownloadUpdateInfoWithRetryAsync();
            if (info == null || !Version.TryParse(info.version, out Version serverVersion))
                return false;

            // Versions compare component by component, so 1.2.10 is newer than 1.2.9; an equal or
            // older server version does nothing.
            if (serverVersion <= typeof(UpdateChecker).Assembly.GetName().Version)
                return false;

            // The file is named after the URL's last path segment, so
            // .../downloads/TorreNoSetup.exe becomes TorreNoSetup.exe in temp. An existing file of
            // that name is overwritten by File.Create.
            string filePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(info.downloadUrl).LocalPath));
            await DownloadFileAsync(info.downloadUrl, filePath, null);

            if (!HashHelper.VerifySha256(filePath, info.sha256))
            {
                File.Delete(filePath);
                UpdateLogger.LogError("Güncelleme dosyası doğrulanamadı", new InvalidDataException("SHA-256 uyuşmuyor: " + info.downloadUrl));
                return false;
            }

            ProcessStart(filePath);
            return true;
        }

        public static Task AkisUpdater(IProgress<DownloadProgressData> progress) => DownloadAndStartAsync("Akis", progress);

        public static Task ArkSignerUpdater(IProgress<DownloadProgressData> progress) => DownloadAndStartAsync("ArkSigner", progress);

        public static Task JavaUpdater(IProgress<DownloadProgressData> progress) => DownloadAndStartAsync("Java", progress);

        public static Task SafeNetUpdater(IProgress<DownloadProgressData> progress) => DownloadAndStartAsync("SafeNet", progress);

        private static async Task DownloadAndStartAsync(string appName, IProgress<DownloadProgressData> progress)
        {
            string filePath = Path.Combine(Path.GetTempPath(), appName + "Setup.exe");
            await DownloadFileAsync(new Uri(new Uri(UpdateServerUrl), "downloads/" + appName + "Setup.exe").ToString(), filePath, progress);
            ProcessStart(filePath);
        }

        /// <summary>Starts a file as the shell would.</summary>
        public static void ProcessStart(string filePath)
        {
            Process.Start(new ProcessStartInfo { FileName = filePath, UseShellExecute = true });
        }

        internal static async Task DownloadFileAsync(string url, string filePath, IProgress<DownloadProgressData> progress)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed to disk
            // rather than buffered in memory.
            using (var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                // An HTTP error status throws here, before any file is created. Neither
                // DownloadFileAsync nor its callers in this class catch it.
                response.EnsureSuccessStatusCode();
                long? totalBytes = response.Content.Headers.ContentLength;
                var watch = Stopwatch.StartNew();
                using (var input = await response.Content.ReadAsStreamAsync())
                using (var output = File.Create(filePath))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read);
                        received += read;
                        double seconds = watch.Elapsed.TotalSeconds;
                        double speedKBps = seconds > 0 ? received / 1024.0 / seconds : 0;
                        // Multiplying before dividing keeps whole-percent precision: 40,960 of
                        // 81,920 bytes gives 50. An unknown or zero length reports 0 throughout.
                        int percent = totalBytes > 0 ? (int)(received * 100 / totalBytes.Value) : 0;
                        // Slowness is judged only from SlowCheckAfterSeconds on. At 3 s with
                        // 153,600 bytes received, the average is 50 KB/s, so IsSlow is true.
                        bool isSlow = seconds >= SlowCheckAfterSeconds && speedKBps < SlowSpeedKBps;
                        progress?.Report(new DownloadProgressData(percent, received, totalBytes, speedKBps, isSlow));
                    }
                }
            }
        }
    }
}
