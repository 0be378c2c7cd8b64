// Stand-in for Microsoft.Web.WebView2.Core off Windows (see WebView2.cs beside it): only the members
// that Form2 uses. Pages are rendered and printed by Debian's chromium, run headless.
namespace Microsoft.Web.WebView2.Core
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public enum CoreWebView2PreferredColorScheme
    {
        Auto,
        Light,
        Dark
    }

    public class CoreWebView2PrintSettings
    {
    }

    public class CoreWebView2Profile
    {
        /// <summary>
        /// Only stored: chromium is never given the scheme, whereas WebView2 applies it to
        /// prefers-color-scheme in pages.
        /// </summary>
        public CoreWebView2PreferredColorScheme PreferredColorScheme { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }

    /// <summary>What WebView2 throws when its runtime (here: chromium) is not installed.</summary>
    public class WebView2RuntimeNotFoundException : Exception
    {
        public WebView2RuntimeNotFoundException(string message) : base(message)
        {
        }
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment(string browserPath, string userDataFolder)
        {
            BrowserPath = browserPath;
            UserDataFolder = userDataFolder;
        }

        internal string BrowserPath { get; }
        internal string UserDataFolder { get; }

        /// <summary>
        /// Looks for chromium on PATH or in the given folder instead of the Edge WebView2 Runtime.
        /// The default profile folder is in temp; WebView2's default is beside the executable.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            var folders = browserExecutableFolder != null
                ? new[] { browserExecutableFolder }
                : (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator);
            string browser = folders
                .SelectMany(folder => new[] { "chromium", "chromium-browser" }.Select(name => Path.Combine(folder, name)))
                .FirstOrDefault(File.Exists);
            if (browser == null)
                throw new WebView2RuntimeNotFoundException("Couldn't find a compatible Webview2 Runtime installation to host WebViews (chromium is not installed).");

            userDataFolder ??= Path.Combine(Path.GetTempPath(), "TorreNo-WebView2");
            Directory.CreateDirectory(userDataFolder);
            return Task.FromResult(new CoreWebView2Environment(browser, userDataFolder));
        }
    }

    public class CoreWebView2
    {
        // One chromium at a time: they share the profile folder.
        private static readonly SemaphoreSlim Browser = new SemaphoreSlim(1, 1);
        private readonly CoreWebView2Environment _environment;
        private readonly Func<Size> _viewSize;

        internal CoreWebView2(CoreWebView2Environment environment, Func<Size> viewSize)
        {
            _environment = environment;
            _viewSize = viewSize;
        }

        public CoreWebView2Profile Profile { get; } = new CoreWebView2Profile();
        internal Uri CurrentUri { get; private set; }
        internal Image Screenshot { get; private set; }
        internal event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public void Navigate(string uri)
        {
            CurrentUri = new Uri(uri);
            _ = RenderAsync(SynchronizationContext.Current);
        }

        public void NavigateToString(string htmlContent)
        {
            // Writes the HTML to page.html and navigates to that file; WebView2 loads the string
            // without writing a file.
            string page = Path.Combine(_environment.UserDataFolder, "page.html");
            File.WriteAllText(page, htmlContent);
            Navigate(new Uri(page).AbsoluteUri);
        }

        public async Task<bool> PrintToPdfAsync(string resultFilePath, CoreWebView2PrintSettings printSettings)
        {
            // printSettings is ignored and chromium's defaults apply; WebView2 uses the given
            // settings.
            return await RunBrowserAsync($"--no-pdf-header-footer --print-to-pdf=\"{resultFilePath}\"", resultFilePath);
        }

        private async Task RenderAsync(SynchronizationContext context)
        {
            Size size = _viewSize();
            string shot = Path.Combine(_environment.UserDataFolder, "page.png");
            bool ok = await RunBrowserAsync($"--hide-scrollbars --window-size={size.Width},{size.Height} --screenshot=\"{shot}\"", shot);
            if (ok)
            {
                using (var file = Image.FromFile(shot)) Screenshot = new Bitmap(file);
            }
            var args = new CoreWebView2NavigationCompletedEventArgs(ok);
            if (context != null) context.Post(_ => NavigationCompleted?.Invoke(this, args), null);
            else NavigationCompleted?.Invoke(this, args);
        }

        private async Task<bool> RunBrowserAsync(string action, string resultFile)
        {
            await Browser.WaitAsync();
            try
            {
                File.Delete(resultFile);
                var start = new ProcessStartInfo(_environment.BrowserPath,
                    "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                    $"--disable-component-update --disable-sync --user-data-dir=\"{Path.Combine(_environment.UserDataFolder, "chromium")}\" {action} \"{CurrentUri.AbsoluteUri}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                using (var process = Process.Start(start))
                {
                    var drain = Task.WhenAll(process.StandardOutput.ReadToEndAsync(), process.StandardError.ReadToEndAsync());
                    await Task.Run(() => process.WaitForExit());
                    await drain;
                    return process.ExitCode == 0 && File.Exists(resultFile);
                }
            }
            finally
            {
                Browser.Release();
            }
        }
    }
}
