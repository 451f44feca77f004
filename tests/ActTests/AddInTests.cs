using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace ActTests
{
    /// <summary>
    /// The mail-client add-in, run by its host example (examples/OutlookHost) as the client would
    /// run it, on the example mailbox and databases or on a changed copy of them.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// The example files are only read; every run works on copies in its own folder.
        /// </summary>
        private static readonly string Examples = Path.Combine(Repo.Root, "examples", "outlook");
        /// <summary>
        /// Preference keys for the example user are this prefix followed by the setting name.
        /// </summary>
        private const string Me = "U-CHRIS_EMAIL/ACTEMAIL/";

        /// <summary>Copies the example databases, applies the changes, runs the host with the steps and returns its output.</summary>
        private static string Run(Action<XDocument> changeSales, Action<XDocument> changeConfiguration, params string[] steps)
        {
            // A new folder per run keeps tests that run at once from sharing or seeing each
            // other's changed copies.
            string folder = Path.Combine(Path.GetTempPath(), "ActTests-addin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The mailbox is not copied: it is never changed and is read from the examples folder.
            foreach (string file in new[] { "databases.xml", "sales.xml", "support.xml" })
                File.Copy(Path.Combine(Examples, file), Path.Combine(folder, file));
            // Changes are saved before the host starts, so it reads the changed copies.
            Change(Path.Combine(folder, "sales.xml"), changeSales);
            Change(Path.Combine(folder, "databases.xml"), changeConfiguration);

            // Each step is quoted on its own, so a step with spaces such as "Old note" stays one
            // argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Join(" ", Quote(Path.Combine(Repo.Root, "examples", "OutlookHost", "bin", "Debug", "OutlookHost.exe")),
                Quote(Path.Combine(Examples, "mailbox.xml")), Quote(Path.Combine(folder, "databases.xml")), string.Join(" ", Array.ConvertAll(steps, Quote))))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process host = Process.Start(start))
            {
                // Both streams are read in full before waiting, and the output joins them, so
                // assertion failures show the error text too.
                string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                // The host gets 60 seconds; on a timeout or a nonzero exit code the failure
                // message holds everything it printed.
                Assert.True(host.WaitForExit(60000), output);
                Assert.True(host.ExitCode == 0, output);
                return output;
            }
        }

        private static string Quote(string s) => "\"" + s + "\"";

        private static void Change(string file, Action<XDocument> change)
        {
            // A null change leaves the file exactly as copied.
            if (change == null) return;
            XDocument document = XDocument.Load(file);
            change(document);
            document.Save(file);
        }

        /// <summary>
        /// Any preference with the key is taken out first; with a null value none is added back, so
        /// the setting is left unset.
        /// </summary>
        private static Action<XDocument> Preference(string key, string value) => d =>
        {
            foreach (XElement p in d.Root.Elements("Preference"))
                if ((string)p.Attribute("Key") == key) p.Remove();
            if (value != null) d.Root.Add(new XElement("Preference", new XAttribute("Key", key), new XAttribute("Value", value)));
        };

        [Fact]
        public void StartConnectsThePrimaryDatabaseAndLoadsTheRibbon()
        {
            string output = Run(null, null);
            Assert.Contains("start: active database Sales, connected True; ribbon Create Contact, Attach to Contacts, Quick Attach,", output);
            Assert.Contains("start: databases Sales, Support", output);
            Assert.DoesNotContain("message box", output);
        }

        [Fact]
        public void StartWithWrongCredentialsDisablesTheRibbonAndFirstStartPromptsOnce()
        {
            // Only the first database in the configuration gets the wrong password.
            string output = Run(null, d => d.Root.Element("Database").SetAttributeValue("Password", "wrong"));
            Assert.Contains("connected False", output);
            Assert.Contains("Create Contact (disabled)", output);

            // Without the setup date the start counts as the first one: the prompt must show
            // exactly once and the date must be written back.
            output = Run(Preference(Me + "INITIALOUTLOOKSETUPDATE", null), null, "database", "Sales");
            Assert.Equal(1, CountOf(output, "message box: E-mail History"));
            Assert.Contains("preference " + Me + "INITIALOUTLOOKSETUPDATE = ", output);
        }

        [Fact]
        public void SentMailBecomesOneHistoryOnTheMatchedContacts()
        {
            string output = Run(null, null, "send", "Quote");
            // Dropping "\r" lets "\n" mark the end of the contact list on either line ending, so
            // Ann Lee has to be the only contact.
            Assert.Contains("sent on Ann Lee\n", output.Replace("\r", ""));
            Assert.Equal(1, CountOf(output, "history \"Quote\""));

            output = Run(Preference(Me + "HISTORYOPTION", "None"), null, "send", "Quote");
            Assert.DoesNotContain("history \"Quote\"", output);
        }

        [Fact]
        public void ReceivedMailBecomesOneHistoryOnTheSenderUnlessOlderThanTheSetup()
        {
            string output = Run(null, null, "receive", "Order", "receive", "Old note");
            Assert.Equal(1, CountOf(output, "history \"Order\" 2026-12-10 08:01 received on Bob Stone"));
            Assert.DoesNotContain("Old note\"", output);

            output = Run(Preference(Me + "HISTORYINCOMINGOPTION", "None"), null, "receive", "Order");
            Assert.DoesNotContain("history \"Order\"", output);
        }

        [Fact]
        public void AnAcceptedInvitationFromSomeoneElseBecomesAnActivityUntilDeleted()
        {
            string output = Run(null, null, "accept", "Product demo", "accept", "Team meeting");
            Assert.Contains("activity Meeting \"Product demo\" 2026-12-15 14:00 with Chris Cole, Ann Lee", output);
            // Only the text after the Sales database listing is searched, so the step's own echo
            // of the subject does not count.
            Assert.DoesNotContain("Team meeting", output.Substring(output.IndexOf("database Sales (primary)")));

            output = Run(null, null, "accept", "Product demo", "delete", "Product demo", "quit");
            Assert.DoesNotContain("activity Meeting", output);
            Assert.Contains("windows after quit: explorers 0, inspectors 0", output);
        }

        [Fact]
        public void QuickAttachFollowsThePreferencesAndSummarises()
        {
            string output = Run(null, null, "select", "Price list", "press", "QuickAttachToContacts");
            Assert.Contains("history \"Price list\" 2026-12-01 09:00 sent on Bob Stone, Ann Lee", output);
            Assert.Contains("message box: Attach to Contacts: History created for: |  | \tAnn Lee (Price list)", output);

            output = Run(Preference(Me + "HISTORYATTACHCREATECONTACTS", "TRUE"), null, "select", "Hello", "press", "QuickAttachToContacts");
            Assert.Contains("contact Nina New <nina@new.example>", output);
            Assert.Contains("history \"Hello\" 2026-12-02 10:00 sent on Nina New", output);

            // A message without contacts is skipped; the next one still gets its history and the summary.
            output = Run(Preference(Me + "HISTORYATTACHCONTACTTYPE", "CC"), null, "select", "Hello,Price list", "press", "QuickAttachToContacts");
            // The line must end after Bob Stone, so no other contact got this history.
            Assert.Contains("history \"Price list\" 2026-12-01 09:00 sent on Bob Stone\n", output.Replace("\r", ""));
            Assert.Contains("message box: Attach to Contacts: History created for:", output);

            output = Run(Preference(Me + "HISTORYATTACHOPTION", "None"), null, "select", "Price list", "press", "QuickAttachToContacts");
            Assert.Contains("message box: Create History: No history is recorded", output);
        }

        [Fact]
        public void ChoosingADatabaseMakesItActiveAndPreferencesFollowThePrimary()
        {
            string output = Run(null, null, "database", "Support", "database", "Sales");
            Assert.Contains("database Support: active Support; Change Preferences disabled", output);
            Assert.Contains("database Sales: active Sales; Change Preferences enabled", output);
        }

        [Fact]
        public void SynchronizeNowWithoutTheSyncUtilityIsLoggedAndComesBack()
        {
            string output = Run(null, null, "press", "SynchronizeNow", "press", "SynchronizeNow");
            Assert.Contains("press SynchronizeNow: active Sales; Change Preferences enabled (SynchronizeNow enabled again)", output);
            // The log is outside the run's folder and is shared by all runs on this machine.
            Assert.Contains("Sync NOT FOUND", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Act", "ActOutlookAddIn.log")));
        }

        private static int CountOf(string text, string part)
        {
            int count = 0;
            // Each search starts one character past the last match, so overlapping matches count:
            // "aa" in "aaa" gives 2.
            for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + 1)) count++;
            return count;
        }
    }
}
