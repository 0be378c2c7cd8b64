/*
 * Tests the ledger viewer Form2 with the WebView2 classes under stubs, which render through
 * headless chromium. Each test either opens the form and reads back the rendered page.html, or
 * calls the form's lookup and transform steps directly. Ledger and Line build a small e-Defter
 * document. Entry 1 debits 500.00 to 100 KASA and credits 500.00 to 500 SERMAYE; entry 2 debits
 * 120.50 to KASA.
 */
using TorreNo;

public class LedgerViewerTests
{
    /// <summary>A small e-Defter file: two entries, three lines, two accounts.</summary>
    private static string Ledger(string root, string stylesheet, string entriesType = "journal") =>
        (stylesheet == null ? "" : $"<?xml-stylesheet type=\"text/xsl\" href=\"./xslt/{stylesheet}\"?>") +
        $@"<edefter:{root} xmlns:edefter=""http://www.edefter.gov.tr"" xmlns:xbrli=""http://www.xbrl.org/2003/instance"" xmlns:gl-cor=""http://www.xbrl.org/int/gl/cor/2006-10-25"" xmlns:gl-bus=""http://www.xbrl.org/int/gl/bus/2006-10-25"">
<xbrli:xbrl><gl-cor:accountingEntries>
<gl-cor:documentInfo><gl-cor:entriesType>{entriesType}</gl-cor:entriesType><gl-cor:periodCoveredStart>2026-01-01</gl-cor:periodCoveredStart><gl-cor:periodCoveredEnd>2026-01-31</gl-cor:periodCoveredEnd></gl-cor:documentInfo>
<gl-cor:entityInformation><gl-bus:organizationIdentifiers><gl-bus:organizationIdentifier>1234567890</gl-bus:organizationIdentifier><gl-bus:organizationDescription>Örnek Ticaret A.Ş.</gl-bus:organizationDescription></gl-bus:organizationIdentifiers></gl-cor:entityInformation>
<gl-cor:entryHeader><gl-cor:entryNumberCounter>1</gl-cor:entryNumberCounter><gl-cor:enteredDate>2026-01-02</gl-cor:enteredDate>
{Line("100", "KASA", "500.00", "D", "Sermaye")}{Line("500", "SERMAYE", "500.00", "C", "Sermaye")}</gl-cor:entryHeader>
<gl-cor:entryHeader><gl-cor:entryNumberCounter>2</gl-cor:entryNumberCounter><gl-cor:enteredDate>2026-01-05</gl-cor:enteredDate>
{Line("100", "KASA", "120.50", "D", "Satış")}</gl-cor:entryHeader>
</gl-cor:accountingEntries></xbrli:xbrl></edefter:{root}>";

    /// <summary>
    /// dc is the debitCreditCode, "D" or "C"; the assertions expect D amounts in the debit column
    /// and C amounts in the credit column.
    /// </summary>
    private static string Line(string id, string name, string amount, string dc, string comment) =>
        $"<gl-cor:entryDetail><gl-cor:account><gl-cor:accountMainID>{id}</gl-cor:accountMainID><gl-cor:accountMainDescription>{name}</gl-cor:accountMainDescription></gl-cor:account>" +
        $"<gl-cor:amount>{amount}</gl-cor:amount><gl-cor:debitCreditCode>{dc}</gl-cor:debitCreditCode><gl-cor:detailComment>{comment}</gl-cor:detailComment></gl-cor:entryDetail>";

    /// <summary>Does what "Dosya Seç (XML)" does with a chosen file: name, lookup, transform.</summary>
    private static string View(Form2 form, string xml)
    {
        // The steps run in the form's order: the stylesheet name is read from the XML text, its
        // path is looked up, and the transform reads the XML from the written file.
        string path = Write(xml);
        string name = (string)Ui.Call(form, "ExtractXsltFileName", xml);
        return (string)Ui.Call(form, "TransformXmlToHtml", path, (string)Ui.Call(form, "FindXsltFilePath", name));
    }

    /// <summary>The page's text with each tag as "|": cells are split by "||", an empty cell gives "||||".</summary>
    private static string Text(string html) =>
        System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(html, ">\\s+<", "><"), "<[^>]+>", "|");

    /// <summary>
    /// The page file the form's view renders. Tests delete it and then wait for it to reappear,
    /// which tells them that a new page was written.
    /// </summary>
    private static readonly string Page = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorreNo", "WebView2_UserData", "page.html");

    private static string Write(string xml)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(path, xml);
        return path;
    }

    /// <summary>Shows Form2 and waits until the browser stand-in has drawn its first page.</summary>
    private static Form2 Open()
    {
        // Deleting the old page makes sure that the page read after Open is the one this form
        // wrote.
        File.Delete(Page);
        var form = new Form2();
        form.Show();
        var view = Ui.Field<Microsoft.Web.WebView2.WinForms.WebView2>(form, "webView21");
        // The WebView2 class sets _page only in its NavigationCompleted handler, after chromium's
        // screenshot has loaded.
        Ui.PumpUntil(() => Ui.Field<System.Drawing.Image>(view, "_page") != null, 60);
        return form;
    }

    private static void Choose(Ui ui, Form2 form, string xmlPath)
    {
        File.Delete(Page);
        ui.FileToChoose = xmlPath;
        Ui.Call(form, "btnFile_Click", null, EventArgs.Empty);
        Ui.PumpUntil(() => ui.FileToChoose == null && Ui.Field<Button>(form, "btnFile").Enabled);
    }

    [Fact]
    public void Viewer_OpensWithTheOfflineWelcomePage()
    {
        Ui.Run(ui =>
        {
            using var form = Open();
            Assert.Contains("Defter & Berat Görüntüleyici", File.ReadAllText(Page));
        });
    }

    [Fact]
    public void ChooseFile_ShowsTheTransformedLedgerWithTheLightStyle()
    {
        // This stylesheet has no head or style of its own, so the second check can see what the
        // form puts in front of a transform's output.
        string bare = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bare-test.xslt");
        File.WriteAllText(bare, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><p>bare</p></xsl:template></xsl:stylesheet>");
        Ui.Run(ui =>
        {
            using var form = Open();
            Choose(ui, form, Write(Ledger("defter", "yevmiye.xslt")));
            Ui.PumpUntil(() => File.Exists(Page));
            // For a full yevmiye page, the light style is expected first inside <head>. Newlines
            // are removed so that .* can span the whole page.
            Assert.Matches("<head><style>html, body \\{ background-color: #ffffff !important;.*Yevmiye Defteri.*120.50", File.ReadAllText(Page).Replace("\n", ""));

            Choose(ui, form, Write("<?xml-stylesheet type='text/xsl' href='bare-test.xslt'?><defter/>"));
            Ui.PumpUntil(() => File.Exists(Page));
            // The bare stylesheet's output has no <head>, so the page must start with the style
            // block itself.
            Assert.StartsWith("<style>", File.ReadAllText(Page));

            Choose(ui, form, Write("<defter/>"));
            // An XML with no processing instruction and no keyword yields no stylesheet, and a
            // message containing "tespit edilemedi" is expected.
            Assert.Contains("tespit edilemedi", ui.Messages.Last());
        });
        File.Delete(bare);
    }

    [Fact]
    public void SavePdf_WarnsBeforeAFileThenSavesBesideTheXml()
    {
        string explorer = Path.Combine(Path.GetTempPath(), "torreno-explorer.log");
        File.Delete(explorer);
        string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "explorer"));
        // Puts stubs/explorer first on PATH for the rest of the process. The test expects the
        // explorer found there to write the saved PDF's path to torreno-explorer.log.
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Ui.Run(ui =>
        {
            using var form = Open();
            Ui.Call(form, "btnPDF_Click", null, EventArgs.Empty);
            Assert.Equal("Lütfen önce görüntülenecek bir XML dosyası seçiniz.", ui.Messages.Last());

            string xml = Write(Ledger("defter", "kebir.xslt", "ledger"));
            Choose(ui, form, xml);
            // Nothing can be written under /proc, not even by root: printing returns false.
            ui.FileToChoose = "/proc/torreno-test.pdf";
            Ui.Call(form, "btnPDF_Click", null, EventArgs.Empty);
            ui.WaitForMessage("PDF oluşturulamadı", 60);
            // A failed print must not open the folder, so no explorer log may exist yet.
            Assert.False(File.Exists(explorer));

            string pdf = Path.ChangeExtension(xml, ".pdf");
            ui.FileToChoose = pdf;
            Ui.Call(form, "btnPDF_Click", null, EventArgs.Empty);
            ui.WaitForMessage("PDF başarıyla kaydedildi", 60);
            Assert.Equal(Path.GetFileName(pdf), ui.OfferedFile);
            Assert.Contains(pdf, File.ReadAllText(explorer));
            // With "-", pdftotext writes the text to standard output. Finding SERMAYE shows that
            // the ledger itself was printed, not an empty page.
            var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Contains("SERMAYE", text.StandardOutput.ReadToEnd());
        });
    }

    [Fact]
    public void Journal_ShowsEveryLineInOrder()
    {
        Ui.Run(ui =>
        {
            using var form = new Form2();
            string html = Text(View(form, Ledger("defter", "yevmiye.xslt")));
            Assert.Contains("Örnek Ticaret A.Ş.", html);
            Assert.Contains("1234567890", html);
            Assert.Contains("2026-01-01 – 2026-01-31", html);
            // Each cell ends with "||". KASA's line in entry 1 reads 1, 2026-01-02, 100, KASA,
            // 500.00, an empty credit cell ("|{4}"), Sermaye. SERMAYE's line has its empty cell
            // before 500.00 instead.
            Assert.Matches("1\\|\\|2026-01-02\\|\\|100\\|\\|KASA\\|\\|500.00\\|{4}Sermaye.*1\\|\\|2026-01-02\\|\\|500\\|\\|SERMAYE\\|{4}500.00\\|\\|Sermaye.*2\\|\\|2026-01-05\\|\\|100\\|\\|KASA\\|\\|120.50", html);
        });
    }

    [Fact]
    public void Ledger_GroupsLinesByAccountWithTotals()
    {
        Ui.Run(ui =>
        {
            using var form = new Form2();
            string html = Text(View(form, Ledger("defter", "kebir.xslt", "ledger")));
            // KASA totals 500.00 + 120.50 = 620.50 debit and 0.00 credit; SERMAYE totals 0.00
            // debit and 500.00 credit.
            Assert.Matches("100 - KASA.*Toplam\\|\\|620.50\\|\\|0.00.*500 - SERMAYE.*Toplam\\|\\|0.00\\|\\|500.00", html);
        });
    }

    [Theory]
    [InlineData("berat")]
    [InlineData("defterRaporu")]
    public void BeratAndReport_ShowTheirFields(string root)
    {
        Ui.Run(ui =>
        {
            using var form = new Form2();
            // With no stylesheet instruction, the root element picks the view; these views show
            // each field as a name cell followed by a value cell.
            string html = Text(View(form, Ledger(root, null)));
            Assert.Contains("periodCoveredEnd||2026-01-31", html);
            Assert.Contains("organizationDescription", html);
        });
    }

    [Fact]
    public void StylesheetName_PrefersTheProcessingInstructionThenKeywordsInOrder()
    {
        Ui.Run(ui =>
        {
            using var form = new Form2();
            string Name(string xml) => (string)Ui.Call(form, "ExtractXsltFileName", xml);
            // The href wins over the root, and only its last segment is kept, after either '\' or
            // '/'.
            Assert.Equal("yevmiye.xslt", Name("<?xml-stylesheet type='text/xsl' href='C:\\x\\..\\xslt/yevmiye.xslt'?><edefter:berat/>"));
            // Without an href, a defterRaporu or berat root comes before the words kebir and
            // yevmiye, and kebir before yevmiye. The name is lower-cased.
            Assert.Equal("defterraporu.xslt", Name("<edefter:defterRaporu>kebir yevmiye</edefter:defterRaporu>"));
            Assert.Equal("berat.xslt", Name("<edefter:berat>kebir</edefter:berat>"));
            Assert.Equal("kebir.xslt", Name("<defter>kebir yevmiye</defter>"));
            Assert.Equal("yevmiye.xslt", Name("<defter>yevmiye</defter>"));
            Assert.Null(Name("<defter/>"));
        });
    }

    [Fact]
    public void StylesheetLookup_TriesAssetsBeforeTheFolderItself()
    {
        Ui.Run(ui =>
        {
            using var form = new Form2();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string own = Path.Combine(baseDir, "lookup-test.xslt");
            string inAssets = Path.Combine(baseDir, "assets", "lookup-test.xslt");
            try
            {
                // Not found anywhere gives null. A file in the base folder is found, and once
                // assets holds a file of the same name, the assets copy wins.
                Assert.Null(Ui.Call(form, "FindXsltFilePath", "lookup-test.xslt"));
                File.WriteAllText(own, "");
                Assert.Equal(own, Ui.Call(form, "FindXsltFilePath", "lookup-test.xslt"));
                File.WriteAllText(inAssets, "");
                Assert.Equal(inAssets, Ui.Call(form, "FindXsltFilePath", "lookup-test.xslt"));
            }
            finally
            {
                File.Delete(own);
                File.Delete(inAssets);
            }
        });
    }
}
