/*
 * Shows XML files as HTML in a WebView2 control and saves the shown page as PDF. On load it starts
 * WebView2 with a per-user data folder, then opens a remote home page only if the site answers,
 * falling back to a built-in welcome page. Choosing a file reads it, picks a stylesheet name from
 * its xml-stylesheet instruction or from keywords, finds that file beside the executable,
 * transforms the XML, adds a light-colour style block and navigates to the result.
 * _selectedXmlPath is set only after a file is shown, and both the PDF export and the
 * navigation-failure handler depend on it.
 */
namespace TorreNo
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Xsl;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Microsoft.Web.WebView2.WinForms;
    using Microsoft.Web.WebView2.Core;
    using System.Drawing;

    public partial class Form2 : Form
    {
        /// <summary>
        /// Null until a file has been transformed and shown. Once set, failed navigations no longer
        /// fall back to the welcome page. The PDF button requires it, and it supplies the default
        /// folder and name for the save dialog.
        /// </summary>
        private string? _selectedXmlPath;

        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The home page is loaded only when initialization reports success. If WebView2 cannot
        /// start, the error is only logged and the control stays empty until a file is chosen.
        /// </summary>
        private async void Form2_Load(object? sender, EventArgs e)
        {
            if (await InitializeWebView2Async())
            {
                await LoadDefaultHomePageAsync();
            }
        }

        /// <summary>
        /// Returns true at once when the core already exists, so later calls from the file button
        /// neither recreate the environment nor attach a second NavigationCompleted handler. Any
        /// failure is logged and turned into false instead of being thrown.
        /// </summary>
        private async Task<bool> InitializeWebView2Async()
        {
            if (webView21.CoreWebView2 != null) return true;

            try
            {
                // Keeps the browser profile under the user's local application data, in a fixed
                // folder that does not depend on where the executable lives.
                string userDataDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "TorreNo",
                    "WebView2_UserData"
                );

                if (!Directory.Exists(userDataDir))
                {
                    Directory.CreateDirectory(userDataDir);
                }

                // A null browser folder makes WebView2 use the installed Runtime. When no Runtime
                // is found, the exception lands in the catch below.
                CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, userDataDir);
                await webView21.EnsureCoreWebView2Async(env);

                webView21.DefaultBackgroundColor = Color.White;
                // Forcing the light scheme on the profile makes pages that follow
                // prefers-color-scheme render light even when the system uses dark mode.
                webView21.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;

                // Attached only once, because of the early return above. Before any file is shown,
                // a failed navigation such as an unreachable home page is replaced by the welcome
                // page. After a file is shown, failures leave the view untouched.
                webView21.NavigationCompleted += (s, e) =>
                {
                    if (!e.IsSuccess && string.IsNullOrEmpty(_selectedXmlPath))
                    {
                        ShowOfflineWelcomePage();
                    }
                };

                return true;
            }
            catch (Exception ex)
            {
                UpdateLogger.LogError("WebView2 başlatılırken hata oluştu", ex);
                return false;
            }
        }

        private async Task LoadDefaultHomePageAsync()
        {
            try
            {
                // GetIsNetworkAvailable only says that some interface is up, so a real request
                // with a three-second timeout checks that the site answers. ResponseHeadersRead
                // lets the call finish once headers arrive, without downloading the body.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    using (var client = new System.Net.Http.HttpClient())
                    {
                        client.Timeout = TimeSpan.FromSeconds(3);
                        var response = await client.GetAsync("https://www.vendor-site.example", System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                        if (response.IsSuccessStatusCode)
                        {
                            // The core is normally present, because Load calls this only after
                            // initialization succeeded. Setting Source is the route that still
                            // works through the control otherwise.
                            if (webView21.CoreWebView2 != null)
                            {
                                webView21.CoreWebView2.Navigate("https://www.vendor-site.example");
                            }
                            else
                            {
                                webView21.Source = new Uri("https://www.vendor-site.example");
                            }
                            // Returns only on a success status. A non-success status, no network,
                            // a timeout or any other exception all fall through to the welcome
                            // page.
                            return;
                        }
                    }
                }
            }
            catch
            {
                // İnternet bağlantısı yoksa veya timeout olursa offline sayfayı aç
            }

            ShowOfflineWelcomePage();
        }

        private void ShowOfflineWelcomePage()
        {
            try
            {
                // NavigateToString needs an initialized core. This method is reached from Load and
                // from the NavigationCompleted handler, so it does nothing before then.
                if (webView21.CoreWebView2 == null) return;

                // The page is self-contained, with inline CSS and no external resources, so it
                // renders without a connection. It centres a single card on a white background.
                string html = @"
                <!DOCTYPE html>
                <html>
                <head>
                    <meta charset='utf-8'>
                    <style>
                        html, body {
                            height: 100%;
                            margin: 0;
                            display: flex;
                            flex-direction: column;
                            justify-content: center;
                            align-items: center;
                            font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;
                            background-color: #ffffff;
                            color: #333333;
                            text-align: center;
                        }
                        .box {
                            padding: 35px;
                            background: #ffffff;
                            border: 1px solid #e0e0e0;
                            border-radius: 12px;
                            box-shadow: 0 4px 16px rgba(0,0,0,0.06);
                            max-width: 520px;
                        }
                        .title { color: #0d6efd; font-size: 20px; font-weight: bold; margin-bottom: 10px; }
                        .desc { font-size: 14px; color: #555555; line-height: 1.6; }
                        .badge {
                            display: inline-block;
                            padding: 4px 12px;
                            background: #e7f1ff;
                            color: #0d6efd;
                            border-radius: 16px;
                            font-size: 12px;
                            font-weight: 600;
                            margin-bottom: 15px;
                        }
                    </style>
                </head>
                <body>
                    <div class='box'>
                        <div class='badge'>LORVITOR YAZILIM ASİSTAN</div>
                        <div class='title'>Defter & Berat Görüntüleyici</div>
                        <div class='desc'>Görüntülemek istediğiniz <b>.XML</b> uzantılı defter veya berat dosyasını seçmek için yukarıdaki <b>'Dosya Seç (XML)'</b> butonuna tıklayınız.</div>
                    </div>
                </body>
                </html>";

                webView21.NavigateToString(html);
            }
            catch (Exception ex)
            {
                UpdateLogger.LogError("Offline sayfa yüklenirken hata oluştu", ex);
            }
        }

        /// <summary>
        /// Every early return shows a message and leaves both the current page and _selectedXmlPath
        /// as they were. The dialog is disposed in the outer finally on every path.
        /// </summary>
        private async void btnFile_Click(object? sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "XML Dosyaları (*.xml)|*.xml",
                Title = "XML Defter veya Berat Dosyası Seçiniz"
            };

            try
            {
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;

                // The path is stored only once the file is shown, so a failed read or transform
                // leaves the PDF button and the navigation handler with the last file shown.
                string xmlPath = ofd.FileName;

                try
                {
                    // The wait cursor and the disabled button stop a second load from starting
                    // while the awaits run. The inner finally restores both after success, early
                    // returns and exceptions alike.
                    this.Cursor = Cursors.WaitCursor;
                    btnFile.Enabled = false;

                    // The text is read only to detect the stylesheet. The transform below opens
                    // the file again by path.
                    string xmlContent = await File.ReadAllTextAsync(xmlPath);
                    string? xsltFileName = ExtractXsltFileName(xmlContent);

                    if (string.IsNullOrWhiteSpace(xsltFileName))
                    {
                        MessageBox.Show(
                            "Seçilen XML dosyasında geçerli bir XSLT şablonu (berat.xslt, defterraporu.xslt, kebir.xslt, yevmiye.xslt) tespit edilemedi.",
                            "Şablon Bulunamadı",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }

                    // FindXsltFilePath returns null when none of its candidate paths exists, which
                    // leads to the error message below.
                    string? xsltFilePath = FindXsltFilePath(xsltFileName);

                    if (xsltFilePath == null || !File.Exists(xsltFilePath))
                    {
                        MessageBox.Show(
                            $"'{xsltFileName}' isimli XSLT şablon dosyası 'assets' klasöründe bulunamadı!",
                            "Dosya Bulunamadı",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    // The transform runs synchronously on the UI thread. Malformed XML or a
                    // stylesheet that fails to compile throws into the catch below, which shows
                    // the exception message.
                    string htmlResult = TransformXmlToHtml(xmlPath, xsltFilePath);

                    // Initialization is tried again here in case it failed at load. It returns at
                    // once when the core already exists.
                    if (!await InitializeWebView2Async())
                    {
                        MessageBox.Show(
                            "WebView2 tarayıcı motoru başlatılamadı.\nLütfen Microsoft Edge WebView2 Runtime bileşeninin yüklü olduğunu kontrol ediniz.",
                            "WebView2 Başlatılamadı",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    // The !important rules override the stylesheet's own page colours and any dark
                    // preference, in the view and in the PDF. Replace inserts after every literal
                    // head tag, case-insensitively. For example, "<html><HEAD>" becomes
                    // "<html><head><style>…". A tag with attributes, such as "<head lang='tr'>",
                    // does not match, so the block is prepended to the whole output, ahead of any
                    // doctype.
                    string injectStyles = "<style>html, body { background-color: #ffffff !important; color: #000000 !important; } * { color-scheme: light !important; }</style>";
                    if (htmlResult.Contains("<head>", StringComparison.OrdinalIgnoreCase))
                    {
                        htmlResult = htmlResult.Replace("<head>", "<head>" + injectStyles, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        htmlResult = injectStyles + htmlResult;
                    }

                    // Set only after every check and the transform have succeeded, just before the
                    // view changes.
                    _selectedXmlPath = xmlPath;
                    webView21.NavigateToString(htmlResult);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Dönüştürme işlemi sırasında hata oluştu:\n{ex.Message}",
                        "Hata",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                finally
                {
                    btnFile.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
            finally
            {
                ofd?.Dispose();
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit wins. An xml-stylesheet href comes first,
        /// and only its file name is kept, so "../xslt/Yevmiye.xslt" gives "Yevmiye.xslt". After
        /// that, plain substring checks over the whole text are used. A file containing both
        /// "defterRaporu" and "kebir" therefore gets defterraporu.xslt, and any text containing
        /// "kebir" or "yevmiye" selects those stylesheets.
        /// </summary>
        private string? ExtractXsltFileName(string xmlContent)
        {
            // Matches the processing instruction with either single or double quotes around href
            // and captures the value without its quotes. Only the first match is used.
            var match = Regex.Match(xmlContent, @"<\?xml-stylesheet\s+[^>]*href=[""']([^""']+)[""'][^>]*\?>", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return Path.GetFileName(match.Groups[1].Value.Trim());
            }

            if (xmlContent.Contains("defterraporu.xslt", StringComparison.OrdinalIgnoreCase) ||
                xmlContent.Contains("defterRaporu", StringComparison.OrdinalIgnoreCase))
                return "defterraporu.xslt";

            if (xmlContent.Contains("berat.xslt", StringComparison.OrdinalIgnoreCase) ||
                xmlContent.Contains("edefter:berat", StringComparison.OrdinalIgnoreCase))
                return "berat.xslt";

            if (xmlContent.Contains("kebir.xslt", StringComparison.OrdinalIgnoreCase) ||
                xmlContent.Contains("kebir", StringComparison.OrdinalIgnoreCase))
                return "kebir.xslt";

            if (xmlContent.Contains("yevmiye.xslt", StringComparison.OrdinalIgnoreCase) ||
                xmlContent.Contains("yevmiye", StringComparison.OrdinalIgnoreCase))
                return "yevmiye.xslt";

            return null;
        }

        /// <summary>
        /// Candidates are tried in priority order: an assets folder under the base directory, then
        /// under the startup path, then each of those folders directly. The first existing file
        /// wins, and null means none exists.
        /// </summary>
        private string? FindXsltFilePath(string xsltFileName)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string startupDir = Application.StartupPath;

            string[] possibilities = new[]
            {
                Path.Combine(baseDir, "assets", xsltFileName),
                Path.Combine(startupDir, "assets", xsltFileName),
                Path.Combine(baseDir, xsltFileName),
                Path.Combine(startupDir, xsltFileName)
            };

            return possibilities.FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// The stylesheet is compiled anew on every call, with the document() function and embedded
        /// script enabled. The XmlUrlResolver passed to Load resolves imports and includes relative
        /// to the stylesheet. Both readers parse DTDs, and their resolver is null, so the readers
        /// themselves fetch no external resources.
        /// </summary>
        private string TransformXmlToHtml(string xmlFilePath, string xsltFilePath)
        {
            var settings = new XsltSettings(enableDocumentFunction: true, enableScript: true);
            var transform = new XslCompiledTransform();
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };

            using (var xsltReader = XmlReader.Create(xsltFilePath, readerSettings))
            {
                transform.Load(xsltReader, settings, new XmlUrlResolver());
            }

            using (var xmlReader = XmlReader.Create(xmlFilePath, readerSettings))
            {
                using (var stringWriter = new StringWriter())
                {
                    // A null argument list means no XSLT parameters are passed. The whole output
                    // is buffered in memory and returned as one string.
                    transform.Transform(xmlReader, null, stringWriter);
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Exports whatever page the view currently shows, which after a file choice is the
        /// transformed XML with the injected styles.
        /// </summary>
        private async void btnPDF_Click(object? sender, EventArgs e)
        {
            try
            {
                // Both a started core and a file that was shown are required.
                if (webView21.CoreWebView2 == null || string.IsNullOrWhiteSpace(_selectedXmlPath))
                {
                    MessageBox.Show(
                        "Lütfen önce görüntülenecek bir XML dosyası seçiniz.",
                        "Uyarı",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // The PDF is proposed next to the XML with the extension swapped. For example,
                // "C:\data\report.xml" gives the folder "C:\data" and the name "report.pdf". The
                // desktop is used only when no directory can be taken from the path.
                string directory = Path.GetDirectoryName(_selectedXmlPath) ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string fileName = Path.ChangeExtension(Path.GetFileName(_selectedXmlPath), ".pdf");

                using (var sfd = new SaveFileDialog
                {
                    Filter = "PDF Dosyası (*.pdf)|*.pdf",
                    InitialDirectory = directory,
                    FileName = fileName,
                    Title = "PDF Olarak Kaydet",
                    RestoreDirectory = true
                })
                {
                    // Cancelling does nothing more. The finally below still resets the button and
                    // the cursor.
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        btnPDF.Enabled = false;

                        // Null settings means the browser's default print settings are used for
                        // the current page. A false result means no PDF was written.
                        if (!await webView21.CoreWebView2.PrintToPdfAsync(sfd.FileName, null))
                        {
                            MessageBox.Show(
                                "PDF oluşturulamadı, dosya kaydedilmedi.",
                                "Hata",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            return;
                        }

                        if (File.Exists(sfd.FileName))
                        {
                            // The /select switch opens the folder with the saved file highlighted.
                            // The quotes keep a path that contains spaces together as one
                            // argument.
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = "explorer.exe",
                                Arguments = $"/select,\"{sfd.FileName}\"",
                                UseShellExecute = true
                            });
                        }

                        MessageBox.Show(
                            "PDF başarıyla kaydedildi ve klasör açıldı.",
                            "Başarılı",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"PDF oluşturulurken hata oluştu:\n{ex.Message}",
                    "Hata",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every exit, including the initial warning and a cancelled dialog, so the
                // button is never left disabled.
                btnPDF.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }
    }
}
