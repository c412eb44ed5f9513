/*
 * Prints a small grouped report through the report engine and checks the texts it writes, page by
 * page, to the printer output file. PrintedPages writes a design to a temporary file, binds the
 * DataSet's "Righe" table as storage, prints, and parses the output into one list of texts per
 * page. The first test checks page headers and numbers, group headers, running totals, a formula
 * field and a conditional omit, then prints again with the detail section cut out. The second test
 * checks the error raised for a template file that does not exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LorleTec.Reports;
using LorleTec.Reports.Engine;
using Xunit;

namespace BusinessMobile.Tests
{
    public class ReportTests
    {
        // Printer type "0;9;0": port 9 is COM9, which the printer stand-in writes to COM9.prn in
        // the current directory. A page holds 7 sections of 5 mm below the page header.
        const string Template = @"<report>
  <setting>
    <printer><type value=""0;9;0""/></printer>
    <paper><size value=""custom"" width=""100"" height=""60""/><margin top=""5"" bottom=""5"" left=""5"" right=""5""/></paper>
  </setting>
  <design>
    <section name=""ph"" type=""page_header"" height=""5"">
      <field name=""t"" type=""text""><text value=""HEADER""/><font name=""Arial"" size=""8""/><location x=""0"" y=""0""/></field>
    </section>
    <group group-key=""field(Cat)"">
      <running-total name=""TotCat"" operation=""sum"" data=""field(Qta)""/>
      <running-total name=""MinCat"" operation=""min"" data=""field(Qta)""/>
      <section name=""gh"" type=""group_header"" height=""5"">
        <field name=""Cat"" type=""data""><format value=""Cat {0}""/><font name=""Arial"" size=""8""/><location x=""0"" y=""0""/></field>
      </section>
      <section name=""det"" type=""detail"" height=""5"">
        <field name=""Art"" type=""data""><font name=""Arial"" size=""8""/><location x=""0"" y=""0""/></field>
        <field name=""imp"" type=""formula""><formula value=""field(Qta) * field(Prz)""/><format value=""Imp {0}""/><font name=""Arial"" size=""8""/><location x=""30"" y=""0""/></field>
        <field name=""uno"" type=""text"" omit=""field(Qta) != 1""><text value=""UNO""/><font name=""Arial"" size=""8""/><location x=""60"" y=""0""/></field>
      </section>
      <section name=""gf"" type=""group_footer"" height=""5"">
        <field name=""TotCat"" type=""total""><format value=""Tot {0}""/><font name=""Arial"" size=""8""/><location x=""30"" y=""0""/></field>
        <field name=""MinCat"" type=""total""><format value=""Min {0}""/><font name=""Arial"" size=""8""/><location x=""60"" y=""0""/></field>
      </section>
    </group>
    <section name=""pf"" type=""page_footer"" height=""5"">
      <field name=""pn"" type=""pagenumber""><text value=""Pag. ""/><font name=""Arial"" size=""8""/><location x=""0"" y=""0""/></field>
    </section>
  </design>
</report>";

        static List<List<string>> PrintedPages(DataSet ds, string design = Template)
        {
            string template = Path.GetTempFileName();
            string output = Path.Combine(Environment.CurrentDirectory, "COM9.prn");
            File.WriteAllText(template, design);
            // Any earlier output is deleted first, so a print that writes nothing makes
            // File.ReadAllLines below fail instead of reading another print's pages.
            File.Delete(output);
            try
            {
                PrintEngineCEWindowsForms engine = new PrintEngineCEWindowsForms("YOUR_LICENSE_KEY");
                engine.Storage = new DataSetStorage(ds, "Righe");
                engine.Report = new Report(template);
                engine.Print(new PrintOptions());
            }
            finally
            {
                File.Delete(template);
            }
            // The printed texts, page by page.
            List<List<string>> pages = new List<List<string>>();
            foreach (string line in File.ReadAllLines(output))
            {
                // A "page " line opens a new page list, and each "text " line adds whatever
                // follows its first ": " to the latest page. A text line before any page line
                // would make Last() throw, and other lines are ignored.
                if (line.StartsWith("page "))
                    pages.Add(new List<string>());
                else if (line.StartsWith("text "))
                    pages.Last().Add(line.Substring(line.IndexOf(": ") + 2));
            }
            return pages;
        }

        [Fact]
        public void PagesGroupTotalsFormulaAndOmit()
        {
            DataSet ds = new DataSet();
            DataTable rows = ds.Tables.Add("Righe");
            rows.Columns.Add("Cat", typeof(string));
            rows.Columns.Add("Art", typeof(string));
            rows.Columns.Add("Qta", typeof(decimal));
            rows.Columns.Add("Prz", typeof(decimal));
            // The rows are listed by Cat: A has 4 rows, B has 5 and C has 3. With a group header
            // and footer each, that is 6, 7 and 5 sections, 18 in all. At 7 per page they fill
            // pages of 7, 7 and 4.
            foreach (object[] row in new[] {
                new object[] { "A", "a1", 1m, 10m }, new object[] { "A", "a2", 2m, 10m }, new object[] { "A", "a3", 3m, 10m }, new object[] { "A", "a4", 4m, 10m },
                new object[] { "B", "b1", 5m, 2m }, new object[] { "B", "b2", 5m, 2m }, new object[] { "B", "b3", 5m, 2m }, new object[] { "B", "b4", 5m, 2m }, new object[] { "B", "b5", 1m, 2m },
                new object[] { "C", "c1", 7m, 3m }, new object[] { "C", "c2", 8m, 3m }, new object[] { "C", "c3", 1m, 3m } })
                rows.Rows.Add(row);

            List<List<string>> pages = PrintedPages(ds);

            Assert.Equal(3, pages.Count);
            for (int i = 0; i < pages.Count; i++)
            {
                Assert.Equal("HEADER", pages[i][0]);
                Assert.Equal("Pag. " + (i + 1), pages[i].Last());
            }
            // All pages are flattened in print order, so the checks below see order across page
            // breaks.
            List<string> texts = pages.SelectMany(page => page).ToList();
            Assert.Equal(new[] { "Cat A", "Cat B", "Cat C" }, texts.Where(t => t.StartsWith("Cat ")));
            // TotCat sums Qta per group: A is 1+2+3+4 = 10, B is 5+5+5+5+1 = 21 and C is 7+8+1 =
            // 16. MinCat is 1 in every group because each group has a row with Qta 1.
            Assert.Equal(new[] { "Tot 10", "Tot 21", "Tot 16" }, texts.Where(t => t.StartsWith("Tot ")));
            Assert.Equal(new[] { "Min 1", "Min 1", "Min 1" }, texts.Where(t => t.StartsWith("Min ")));
            // Each detail's formula is Qta * Prz: a3 gives 3 * 10 = 30, b5 gives 1 * 2 = 2 and c2
            // gives 8 * 3 = 24.
            Assert.Equal(new[] { "Imp 10", "Imp 20", "Imp 30", "Imp 40", "Imp 10", "Imp 10", "Imp 10", "Imp 10", "Imp 2", "Imp 21", "Imp 24", "Imp 3" },
                texts.Where(t => t.StartsWith("Imp ")));
            // UNO is omitted where Qta is not 1: it follows a1, b5 and c3 only.
            Assert.Equal(new[] { "a1", "b5", "c3" }, texts.Where((t, i) => i + 2 < texts.Count && texts[i + 2] == "UNO"));

            // without a detail section the records are not printed, and one page ends the report
            List<List<string>> summary = PrintedPages(ds, Regex.Replace(Template, "<section name=\"det\".*?</section>", "", RegexOptions.Singleline));
            // The lazy .*? with Singleline matches across line breaks and stops at the first
            // closing section tag, so only the det section is removed. The whole print is then one
            // page with just the page header and the page number; the group header and footer
            // texts do not appear either.
            Assert.Equal(new[] { "HEADER", "Pag. 1" }, summary.Single());
        }

        [Fact]
        public void MissingTemplateGivesItsError()
        {
            PrintEngineCEWindowsForms engine = new PrintEngineCEWindowsForms("YOUR_LICENSE_KEY");
            // Assert.Throws<Exception> requires exactly Exception, not a subclass. The Report
            // constructor must therefore raise a plain Exception that carries the
            // FileNotFoundException as its InnerException.
            Exception ex = Assert.Throws<Exception>(() => engine.Report = new Report(Path.Combine(Path.GetTempPath(), "missing_template.xml")));
            Assert.StartsWith("Non è stato possibile leggere il file specificato", ex.Message);
            Assert.IsType<FileNotFoundException>(ex.InnerException);
        }
    }
}
