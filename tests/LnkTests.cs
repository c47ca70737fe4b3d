using System.IO;
using Xunit;

namespace Tests
{
    public class LnkTests
    {
        const string Policy = @"SOFTWARE\Microsoft\Windows\CurrentVersion\policies\system";

        [Fact]
        public void Lnk_association_is_imported_once_the_policy_is_lifted()
        {
            var store = new Store();
            store.Seed(@"HKCR\lnkfile");
            store.Seed(@"HKCU\" + Policy, "DisableRegistryTools", "1", "int");
            store.Seed(@"HKLM\" + Policy, "DisableRegistryTools", "1", "int");

            store.Run("ASP_Troubleshooter.exe");

            Assert.Equal("0", store.Read(@"HKCU\" + Policy, "DisableRegistryTools"));
            Assert.Equal("0", store.Read(@"HKLM\" + Policy, "DisableRegistryTools"));
            Assert.Equal("lnkfile", store.Read(@"HKCR\.lnk"));
            Assert.Equal("1", store.Read(@"HKCR\lnkfile", "EditFlags"));
            Assert.True(store.Exists(@"HKCR\lnkfile\CLSID"));
            Assert.NotNull(store.Value(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.lnk\OpenWithProgids", "lnkfile"));
        }

        [Fact]
        public void A_policy_that_is_not_set_is_left_as_it_was()
        {
            var store = new Store();
            store.Seed(@"HKLM\" + Policy, "DisableRegistryTools", "0", "int");

            store.Run("ASP_Troubleshooter.exe");

            Assert.Equal("lnkfile", store.Read(@"HKCR\.lnk"));
            Assert.False(store.Exists(@"HKCU\" + Policy));
            Assert.Equal("int", (string)store.Value(@"HKLM\" + Policy, "DisableRegistryTools").Attribute("type"));
        }

        [Fact]
        public void A_failed_write_of_the_reg_file_tells_why()
        {
            var store = new Store();
            string notAFolder = Path.Combine(store.Root, "file");
            File.WriteAllText(notAFolder, "");

            string output = store.Run("ASP_Troubleshooter.exe", tmp: notAFolder);

            Assert.Matches(@"WriteByteDataIntoFile\(\): \S", output);
        }
    }
}
