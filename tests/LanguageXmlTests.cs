/*
 * Checks LanguageXml, the loader of the window's texts. The first test checks that the English
 * file has at least as many entries per tab as the window reads. The second checks that LoadXml
 * takes Language/<culture>.xml for the current UI culture and falls back to English when that file
 * is absent. The test calls LoadXml again after each culture change before reading anything.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SelsaTia.ReadXml;
using Xunit;

namespace SelsaTia.Tests
{
    public class LanguageXmlTests
    {
        /// <summary>
        /// As /t:hide and MainWindow load it: every list as long as LanguageInit and the dialogs index.
        /// </summary>
        [Fact]
        public void EnglishFileHoldsEveryTextTheWindowReads()
        {
            LanguageXml.LoadXml();
            // The two button lists differ in length: 6 entries for true and 5 for false.
            Assert.Equal(6, LanguageXml.GetButtonContents(true).Count);
            Assert.Equal(5, LanguageXml.GetButtonContents(false).Count);
            var headers = LanguageXml.GetItemHeaders();
            // Eleven tab headers, one for each row of the needed table below.
            Assert.Equal(11, headers.Count);

            // texts and tooltips LanguageInit reads, by tab; CPU and LED only their headers
            int[,] needed = { { 4, 0 }, { 5, 3 }, { 4, 2 }, { 0, 0 }, { 11, 5 }, { 7, 4 }, { 5, 4 }, { 8, 6 }, { 0, 0 }, { 5, 4 }, { 7, 4 } };
            for (int tab = 0; tab < headers.Count; tab++)
            {
                // Column 0 is the minimum count for true and column 1 for false; >= allows extra
                // entries, and the header text names the failing tab.
                Assert.True(LanguageXml.GetTextContents(headers[tab], true).Count >= needed[tab, 0], headers[tab]);
                Assert.True(LanguageXml.GetTextContents(headers[tab], false).Count >= needed[tab, 1], headers[tab]);
            }
            // Entry 10 of the single strings must exist and not be empty.
            Assert.NotEmpty(LanguageXml.GetSingleString(10));
        }

        [Fact]
        public void CultureFileIsTakenAndEnglishWhenThereIsNone()
        {
            // Saved so the finally block can put the culture back for tests that run later.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            string german = Path.Combine(folder, "de-DE.xml");
            try
            {
                // A minimal German file with one header, written into the Language folder beside
                // the test binaries.
                File.WriteAllText(german, "<Language><Tab Header=\"Allgemein\" /></Language>");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                LanguageXml.LoadXml();
                // The list is exactly this one header, so nothing from the English file is mixed
                // in.
                Assert.Equal(new[] { "Allgemein" }, LanguageXml.GetItemHeaders());

                // No fr-FR.xml exists, so the load falls back to English, whose first header is
                // General.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                LanguageXml.LoadXml();
                Assert.Equal("General", LanguageXml.GetItemHeaders().First());
            }
            finally
            {
                // Removed so a later load under de-DE does not pick up this one-tab file.
                File.Delete(german);
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
