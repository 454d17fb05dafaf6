/*
 * Checks that printing all settings tabs produces the expected number of PDF sheets. PrintAllPages
 * notes which files already exist in ~/PDF, sets the tabs-per-sheet box, and runs the all-pages
 * print handler, answering its dialog with OK. It then polls for a new PDF and reads that file's
 * page count with pdfinfo. The test prints once at one tab a sheet and once at two, and also
 * checks that the selected tab is unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZALRELIO.Tests
{
    /// <summary>Printing the settings tabs to the PDF printer of CUPS, whose jobs land in ~/PDF.</summary>
    public class PrintTests
    {
        static readonly string Printed = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        /// <summary>Print All Pages at the given tabs a sheet; returns the sheets of the PDF it made.</summary>
        static int PrintAllPages(FormMain main, string tabsPerSheet)
        {
            // Earlier PDFs are recorded so that the poll below never mistakes one of them for this
            // job. If the folder is missing, the list is empty.
            string[] before = Directory.Exists(Printed) ? Directory.GetFiles(Printed) : new string[0];
            Gui.Get<ToolStripComboBox>(main, "PagesToolStripComboBox").Text = tabsPerSheet;
            Gui.Answer(() => Gui.Handle(main, "printToolStripMenuItemAllPages_Click"),
                dialog => dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick());
            for (int i = 0; i < 120; i++)
            {
                // Except(before) keeps only a PDF that was not there before this print.
                string pdf = Directory.Exists(Printed) ? Directory.GetFiles(Printed, "*.pdf").Except(before).FirstOrDefault() : null;
                if (pdf != null)
                {
                    // The pause gives the printer time to finish writing the file before pdfinfo
                    // reads it.
                    Thread.Sleep(1000);
                    Process info = Process.Start(new ProcessStartInfo("pdfinfo", "\"" + pdf + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                    string pages = info.StandardOutput.ReadToEnd().Split('\n').First(line => line.StartsWith("Pages:"));
                    // "Pages:" is six characters long, so a line such as "Pages:   9" yields 9.
                    return int.Parse(pages.Substring(6).Trim());
                }
                Thread.Sleep(500);
            }
            // This is reached after 120 polls spaced 500 ms apart, about a minute.
            throw new TimeoutException("no PDF came from the printer");
        }

        [Fact]
        public void PrintAllPagesPutsTheTabsOnSheets()
        {
            FormMain main = Gui.Start("00020003000");
            try
            {
                TabControl tabs = Gui.Get<TabControl>(main, "tabControlMeterSettings");
                tabs.SelectedIndex = 2;
                Assert.Equal(9, PrintAllPages(main, "1"));
                // Nine tabs at two a sheet make four full sheets plus one, so five sheets.
                Assert.Equal(5, PrintAllPages(main, "2"));
                Assert.Equal(2, tabs.SelectedIndex);
            }
            finally
            {
                Gui.Close(main);
            }
        }
    }
}
