using System.Reflection;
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

    private static string Line(string id, string name, string amount, string dc, string comment) =>
        $"<gl-cor:entryDetail><gl-cor:account><gl-cor:accountMainID>{id}</gl-cor:accountMainID><gl-cor:accountMainDescription>{name}</gl-cor:accountMainDescription></gl-cor:account>" +
        $"<gl-cor:amount>{amount}</gl-cor:amount><gl-cor:debitCreditCode>{dc}</gl-cor:debitCreditCode><gl-cor:detailComment>{comment}</gl-cor:detailComment></gl-cor:entryDetail>";

    /// <summary>Does what "Dosya Seç (XML)" does with a chosen file: name, lookup, transform.</summary>
    private static string View(Form2 form, string xml)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(path, xml);
        string name = (string)Ui.Call(form, "ExtractXsltFileName", xml);
        return (string)Ui.Call(form, "TransformXmlToHtml", path, (string)Ui.Call(form, "FindXsltFilePath", name));
    }

    /// <summary>The page's text with each tag as "|": cells are split by "||", an empty cell gives "||||".</summary>
    private static string Text(string html) =>
        System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(html, ">\\s+<", "><"), "<[^>]+>", "|");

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
            Assert.Equal("yevmiye.xslt", Name("<?xml-stylesheet type='text/xsl' href='C:\\x\\..\\xslt/yevmiye.xslt'?><edefter:berat/>"));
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
