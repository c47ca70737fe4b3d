using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class ScannerTests
    {
        const string Scanner = "CSharp_ConsoleApplication.exe";

        // Starts the scanner as `<file> "<dir>"<report name>"`, with the report going to the store's root.
        static string Scan(Store store, string file, string report) =>
            store.Run(Scanner, $"\"{file}\" \"{store.Root}\\\"{report}\"");

        [Fact]
        public void Scan_reports_a_matched_signature_and_a_clean_file()
        {
            var store = new Store();
            string planted = "planted signature bytes";
            string hex = string.Concat(Encoding.ASCII.GetBytes(planted).Select(b => b.ToString("x2")));
            File.WriteAllText(Path.Combine(store.Temp, "test.ndb"), "Planted:0:*:" + hex + "\n");
            string infected = Path.Combine(store.Root, "infected.bin");
            File.WriteAllText(infected, "header " + planted + " trailer");
            string clean = Path.Combine(store.Root, "clean.bin");
            File.WriteAllText(clean, "nothing to see");

            Scan(store, infected, "infected.txt");
            Scan(store, clean, "clean.txt");

            Assert.Matches(@"^Planted\S* FOUND\n$", File.ReadAllText(Path.Combine(store.Root, "infected.txt")));
            Assert.Equal("OK\n", File.ReadAllText(Path.Combine(store.Root, "clean.txt")));
        }

        [Fact]
        public void Bad_arguments_and_an_unreadable_file_are_reported()
        {
            var store = new Store();

            Assert.Equal("Error\n", store.Run(Scanner, "only-one"));
            Assert.Equal("Error\n", store.Run(Scanner, "file no-quote"));
            Assert.StartsWith("!Can't parse command line options", store.Run(Scanner, "file \"--bogus\\\"r.txt\""));
            Assert.Equal("", Scan(store, Path.Combine(store.Root, "missing.bin"), "missing.txt"));
            Assert.False(File.Exists(Path.Combine(store.Root, "missing.txt")));
        }
    }
}
