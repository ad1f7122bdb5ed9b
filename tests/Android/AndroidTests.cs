using System;
using System.IO;
using System.IO.Compression;
using Android.Content;
using Android.Net.Wifi;
using Android.Text;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app's helpers, filters and FileManager on the Android stand-in.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class AndroidTests
    {
        private readonly Context _context = TestApp.Context;

        [Fact]
        public void BACnet_gets_the_WiFi_address_and_mask_in_Androids_byte_order_and_the_stored_port_or_0xBAC0()
        {
            var wifi = (WifiManager)_context.GetSystemService(Context.WifiService);
            var preferences = _context.GetSharedPreferences("bacnet_port_test", FileCreationMode.Private);

            // 127.0.0.1 on the loopback network, /8: the first byte lies in the lowest bits.
            Assert.Equal(0x0100007Fu, NetworkDetailsHelper.GetIpAddress(wifi));
            Assert.Equal(0x000000FFu, NetworkDetailsHelper.GetSubnetMask(wifi));
            Assert.Equal(0xBAC0, NetworkDetailsHelper.GetBacnetPortNumber(preferences));
            preferences.Edit().PutInt("BACNET_PORT", 47809).Commit();
            Assert.Equal(47809, NetworkDetailsHelper.GetBacnetPortNumber(preferences));
            preferences.Edit().PutInt("BACNET_PORT", 70000).Commit();
            Assert.Equal(0xBAC0, NetworkDetailsHelper.GetBacnetPortNumber(preferences));
        }

        [Fact]
        public void A_value_field_keeps_only_keystrokes_and_pastes_that_leave_a_number_with_at_most_six_decimals()
        {
            var field = new EditText(_context);
            field.SetFilters(new IInputFilter[] { new DecimalDigitInputFilter(6) });

            foreach (var key in "012.34567890e-5x")
            {
                field.Append(key.ToString());
            }
            Assert.Equal("0.345678e-5", field.Text);

            field.Text = "1.5.";
            Assert.Equal(string.Empty, field.Text);
            field.Text = "-21.5";
            Assert.Equal("-21.5", field.Text);
        }

        [Fact]
        public void The_record_test_shows_the_offset_difference_with_two_decimals_and_splits_a_value_at_its_point()
        {
            Assert.Equal("0.50", Formatter.OffsetDifferenceValue("20", "20.25", 0.25f));
            Assert.Equal(string.Empty, Formatter.OffsetDifferenceValue("20", "n/a", 0f));
            Assert.Equal(string.Empty, Formatter.OffsetDifferenceValue(null, "1", 0f));

            Assert.Equal(Tuple.Create("12", "34"), Formatter.SplitFloatValue("12.34"));
            Assert.Equal(Tuple.Create("12", string.Empty), Formatter.SplitFloatValue("12"));
            Assert.Equal(Tuple.Create("1", string.Empty), Formatter.SplitFloatValue("1.2.3"));
            Assert.Equal(Tuple.Create(string.Empty, string.Empty), Formatter.SplitFloatValue(null));
        }

        [Fact]
        public void FileManager_unpacks_an_archive_with_entries_longer_than_one_read_and_a_file_it_compresses_reads_back()
        {
            var files = TestApp.Create<IFileManager>();
            var binary = new StoredBinary { BinaryDate = "2021-03-05" };
            binary.Files["AHU-1.mod"] = new byte[300000];
            new Random(1).NextBytes(binary.Files["AHU-1.mod"]);
            var details = new BinaryDetails { ControllerGuid = Guid.NewGuid(), BinaryDate = binary.BinaryDate, BinaryFileSize = "300000" };
            var directory = Path.Combine(TestApp.NewTempDirectory(), "Sample Building");

            var unpacked = files.DecompressGZipToDirectory(new MemoryStream(Archive.WriteBinaries(new[] { (details, "AHU-1", binary) })), directory);

            Assert.Equal(details.ControllerGuid, Assert.Single(unpacked).ControllerGuid);
            Assert.Equal(binary.Files["AHU-1.mod"], File.ReadAllBytes(Path.Combine(directory, "AHU-1", "AHU-1.mod")));

            files.WriteLines("logs/today.log", "first", "second");
            using (var zip = ZipFile.OpenRead(files.CompressFile("logs/today.log", "export/logs.zip")))
            using (var reader = new StreamReader(Assert.Single(zip.Entries, e => e.Name == "today.log").Open()))
            {
                Assert.Equal("first\nsecond\n", reader.ReadToEnd());
            }
        }
    }
}
