// Stand-in for Microsoft.Web.WebView2.WinForms off Windows: the real control needs Microsoft Edge's
// WebView2 Runtime. Only the members that Form2 and its designer use. The browser's work is handed
// to Debian's chromium, run headless; the control shows chromium's screenshot of the page.
namespace Microsoft.Web.WebView2.WinForms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.Web.WebView2.Core;

    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private Image _page;

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; } = Color.White;
        /// <summary>
        /// ZoomFactor and AllowExternalDrop are only stored: the screenshot is never zoomed and
        /// drops are not handled.
        /// </summary>
        public double ZoomFactor { get; set; } = 1;
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public Uri Source
        {
            get => CoreWebView2?.CurrentUri;
            // Before EnsureCoreWebView2Async this does nothing, whereas setting Source on WebView2
            // starts initialization.
            set => CoreWebView2?.Navigate(value.ToString());
        }

        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 != null) return;
            environment ??= await CoreWebView2Environment.CreateAsync();
            CoreWebView2 = new CoreWebView2(environment, () => ClientSize);
            CoreWebView2.NavigationCompleted += (s, e) =>
            {
                Image old = _page;
                _page = CoreWebView2.Screenshot;
                old?.Dispose();
                Invalidate();
                NavigationCompleted?.Invoke(this, e);
            };
        }

        public void NavigateToString(string htmlContent) => CoreWebView2.NavigateToString(htmlContent);

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(DefaultBackgroundColor);
            if (_page != null) e.Graphics.DrawImage(_page, 0, 0, _page.Width, _page.Height);
            base.OnPaint(e);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
