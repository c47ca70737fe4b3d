using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class TroubleshooterTests
    {
        const string Open = "\"%1\" %*";

        /// <summary>
        /// Returns the text the program printed, which the launch tests search.
        /// </summary>
        static string Repair(Store store) => store.Run("ASP_Troubleshooter.exe");

        [Fact]
        public void Exe_association_is_repaired_and_a_right_value_stays()
        {
            var store = new Store();
            store.Seed(@"HKCR\exefile\shell\open\command", "", "notepad.exe %1");
            store.Seed(@"HKLM\SOFTWARE\Classes\.exe", "", "ExeFile");

            Repair(store);

            Assert.Equal(Open, store.Read(@"HKCR\exefile\shell\open\command"));
            Assert.Equal(Open, store.Read(@"HKCR\exefile\shell\runas\command"));
            Assert.Equal("exefile", store.Read(@"HKCR\.exe"));
            // A value that differs only in letter case counts as right, so the HKLM value stays
            // "ExeFile" and is not lowered.
            Assert.Equal("ExeFile", store.Read(@"HKLM\SOFTWARE\Classes\.exe"));
        }

        [Fact]
        public void Exe_runas_command_is_repaired_when_open_is_right()
        {
            var store = new Store();
            store.Seed(@"HKCR\exefile\shell\open\command", "", Open);
            store.Seed(@"HKCR\exefile\shell\runas\command", "", "wrong");

            Repair(store);

            Assert.Equal(Open, store.Read(@"HKCR\exefile\shell\runas\command"));
        }

        [Theory]
        [InlineData("pif", "piffile", Open)]
        [InlineData("com", "comfile", Open)]
        [InlineData("scr", "scrfile", "\"%1\" /S")]
        public void Other_associations_are_repaired(string ext, string type, string command)
        {
            var store = new Store();
            store.Seed($@"HKCR\{type}\shell\open\command", "", "wrong");
            // "txtfile" is a wrong type name, so the HKLM value must be rewritten too.
            store.Seed($@"HKLM\SOFTWARE\Classes\.{ext}", "", "txtfile");

            Repair(store);

            Assert.Equal(command, store.Read($@"HKCR\{type}\shell\open\command"));
            Assert.Equal(type, store.Read($@"HKCR\.{ext}"));
            Assert.Equal(type, store.Read($@"HKLM\SOFTWARE\Classes\.{ext}"));
        }

        [Fact]
        public void Keys_with_no_default_value_are_repaired()
        {
            var store = new Store();
            var types = new[] { ("exe", "exefile", Open), ("pif", "piffile", Open), ("com", "comfile", Open), ("scr", "scrfile", "\"%1\" /S") };
            // Seeding a path with no name or value gives a key with no default value, which must
            // be treated like a wrong value.
            store.Seed(@"HKCR\exefile\shell\runas\command");
            foreach (var (ext, type, _) in types)
            {
                store.Seed($@"HKCR\{type}\shell\open\command");
                store.Seed($@"HKCR\.{ext}");
                store.Seed($@"HKLM\SOFTWARE\Classes\.{ext}");
            }

            Repair(store);

            Assert.Equal(Open, store.Read(@"HKCR\exefile\shell\runas\command"));
            foreach (var (ext, type, command) in types)
            {
                Assert.Equal(command, store.Read($@"HKCR\{type}\shell\open\command"));
                Assert.Equal(type, store.Read($@"HKCR\.{ext}"));
                Assert.Equal(type, store.Read($@"HKLM\SOFTWARE\Classes\.{ext}"));
            }
        }

        [Fact]
        public void Installed_product_is_started_once_with_sco_and_the_repairs_go_on()
        {
            var store = new Store();
            store.Seed(@"HKCU\Software\Drarotec\Advanced System Protector", "InstalledPath", Store.Bin);

            string output = Repair(store);

            // Exactly one match: the product must be started once, with the sco argument.
            Assert.Single(Regex.Matches(output, "started with: sco\n"));
            // The .pif association still being repaired shows that launching the product does not
            // end the run.
            Assert.Equal("piffile", store.Read(@"HKCR\.pif"));
        }

        [Fact]
        public void Missing_product_is_reported_and_the_repairs_go_on()
        {
            var store = new Store();

            string output = Repair(store);

            Assert.Contains("not installed on your system.", output);
            Assert.Equal("piffile", store.Read(@"HKCR\.pif"));
        }

        [Fact]
        public void WriteToFile_replaces_Stat_txt_even_when_read_only()
        {
            string stat = Path.Combine(Path.GetTempPath(), "Stat.txt");
            // The earlier content is longer than the new one, so any leftover tail from an
            // in-place overwrite would fail the equality check.
            File.WriteAllText(stat, "a much longer earlier content");
            // Read-only makes a plain overwrite fail; WriteToFile still has to replace the file.
            File.SetAttributes(stat, FileAttributes.ReadOnly);

            ASP_Troubleshooter.Program.WriteToFile("scan done");

            Assert.Equal("scan done", File.ReadAllText(stat));
            File.Delete(stat);
        }
    }
}
