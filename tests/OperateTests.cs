/*
 * Runs Operate's settings, boot order, owner text, passwords, version reads, and apply and
 * restart, mostly as a write followed by a read-back. xUnit builds a new instance for every test,
 * so the constructor reopens the device each time. The tests share the device's stored values and
 * the environment variables LPCFILTER_USERABLE, SMBIOS_TABLE and LPCFILTER_EC_VERSION, which steer
 * Operate's results; parallel runs are therefore turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using log4net.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelsaTia.Tests
{
    /// <summary>
    /// The jobs below the window, through Operate as MainWindow and Startup call it, against the
    /// driver stand-in in stubs/.
    /// </summary>
    public class OperateTests
    {
        /// <summary>
        /// Func cannot have ref parameters, so these delegates match the Get methods that fill a
        /// ref int.
        /// </summary>
        delegate bool Getter(ref int value);
        delegate bool BitsGetter(ref int high, ref int low);

        public OperateTests()
        {
            // Opens the handle that every Operate call in the test then uses.
            Operate.CreateFileR();
        }

        /// <summary>
        /// Sets 0 and 1 in turn, so a setting that is not stored can't pass on its factory value.
        /// </summary>
        static void SetThenGet(Func<int, bool> set, Getter get)
        {
            // Ending 0, 1, 0 shows the value is stored and can also be turned back.
            foreach (int value in new[] { 0, 1, 0 })
            {
                // -1 is neither valid value, so a getter that returns true without writing still
                // fails the Equal.
                int read = -1;
                Assert.True(set(value));
                Assert.True(get(ref read));
                Assert.Equal(value, read);
            }
        }

        [Fact]
        public void DisplayAtPowerOn() { SetThenGet(Operate.SetDisplay, Operate.GetDisplay); }

        [Fact]
        public void BootSpeed() { SetThenGet(Operate.SetFastBoot, Operate.GetFastBoot); }

        [Fact]
        public void PanelPowerOn() { SetThenGet(Operate.SetPanelPowerOn, Operate.GetPanelPowerOn); }

        [Fact]
        public void FunctionKeyMode() { SetThenGet(Operate.SetFnKeyMode, Operate.GetFnKeyMode); }

        [Fact]
        public void KeyboardWakeUp() { SetThenGet(Operate.SetKeyboard, Operate.GetKeyboard); }

        [Fact]
        public void Usb()
        {
            SetThenGet(Operate.SetUsb, Operate.GetUsb);
            SetThenGet(Operate.SetUsb30, Operate.GetUsb30);
        }

        [Fact]
        public void Sata() { SetThenGet(Operate.SetSata, Operate.GetSata); }

        /// <summary>
        /// Sets (1, 0) then (0, 1), so two bits that trade places can't pass.
        /// </summary>
        static void SetThenGetBits(Func<int, int, bool> set, BitsGetter get)
        {
            // Each pair is (high, low); the second pair swaps them, so a mix-up of the bits shows.
            foreach (int[] bits in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
            {
                int high = -1, low = -1;
                Assert.True(set(bits[0], bits[1]));
                Assert.True(get(ref high, ref low));
                // Compares element by element: for example, {1, 0} must come back as high 1 and
                // low 0.
                Assert.Equal(bits, new[] { high, low });
            }
        }

        [Fact]
        public void LanKeepsLanInBitOneAndWakeInBitZero() { SetThenGetBits(Operate.SetLan, Operate.GetLan); }

        [Fact]
        public void ButtonKeepsBeepInBitOneAndButtonsInBitZero() { SetThenGetBits(Operate.SetButton, Operate.GetButton); }

        [Fact]
        public void SettersRefuseValuesOtherThanZeroAndOne()
        {
            // Stores 0 first so the read below shows that the refused 2 and -1 left it unchanged.
            Assert.True(Operate.SetSata(0));
            Assert.False(Operate.SetSata(2));
            Assert.False(Operate.SetSata(-1));
            int sata = -1;
            Assert.True(Operate.GetSata(ref sata));
            Assert.Equal(0, sata);

            Assert.False(Operate.SetDisplay(2));
            Assert.False(Operate.SetFastBoot(2));
            Assert.False(Operate.SetPanelPowerOn(2));
            Assert.False(Operate.SetFnKeyMode(2));
            Assert.False(Operate.SetKeyboard(2));
            Assert.False(Operate.SetUsb(2));
            Assert.False(Operate.SetUsb30(-1));
            Assert.False(Operate.SetLan(2, 0));
            Assert.False(Operate.SetLan(0, 2));
            Assert.False(Operate.SetButton(2, 0));
            Assert.False(Operate.SetButton(0, -1));
            // SetToVarible also accepts only 0 and 1.
            Assert.False(Operate.SetToVarible(2));
        }

        [Fact]
        public void BootOrderKeepsNamesAndNullDeviceSlots()
        {
            // Eight slots, with unused ones named NULLdevice.
            var order = new List<string> { "USB", "LAN", "HDD0", "ODD", "USBFloppy", "NULLdevice", "NULLdevice", "NULLdevice" };
            // Starts with a stale entry; the Equal below passes only if GetBootSequence clears the
            // list before filling it.
            var read = new List<string> { "stale" };
            Assert.True(Operate.SetBootSequence(order));
            Assert.True(Operate.GetBootSequence(read));
            Assert.Equal(order, read);
        }

        [Fact]
        public void BootOrderRefusesMoreThanEightOrAnUnknownName()
        {
            var order = new List<string> { "HDD0", "ODD", "USB", "LAN" };
            Assert.True(Operate.SetBootSequence(order));
            // Nine entries are one more than the eight slots.
            Assert.False(Operate.SetBootSequence(Enumerable.Repeat("NULLdevice", 9).ToList()));
            // Floppy is not a known name; only USBFloppy appears among the accepted ones.
            Assert.False(Operate.SetBootSequence(new List<string> { "LAN", "Floppy" }));
            var read = new List<string>();
            Assert.True(Operate.GetBootSequence(read));
            // The refused calls kept the four-name order, and four names read back as four, with
            // no padding added.
            Assert.Equal(order, read);
        }

        [Fact]
        public void OwnerTextComesBackWhole()
        {
            // 18 repeats of 17 characters give 306, cut to 300.
            string text = string.Concat(Enumerable.Repeat("Owner 0123456789 ", 18)).Substring(0, 300);
            string read = null;
            Assert.True(Operate.SetOwnerString(text));
            Assert.True(Operate.GetOwnerString(ref read));
            Assert.Equal(text, read);
        }

        [Fact]
        public void OwnerTextIsLimitedTo509Characters()
        {
            string read = null;
            Assert.True(Operate.SetOwnerString(new string('a', 509)));
            // 510 characters are refused, and the read shows the 509-character text stayed.
            Assert.False(Operate.SetOwnerString(new string('b', 510)));
            Assert.True(Operate.GetOwnerString(ref read));
            Assert.Equal(new string('a', 509), read);
        }

        [Fact]
        public void StartUpPasswordTellsSupervisorFromUser()
        {
            Assert.True(Operate.WriteAdminPwd("Admin1"));
            Assert.True(Operate.WriteUserPwd("user2"));
            Assert.True(Operate.VerifyAdminPwd("Admin1"));
            // Admin and user passwords are kept apart: the user's password fails as admin.
            Assert.False(Operate.VerifyAdminPwd("user2"));
            Assert.True(Operate.VerifyUserPwd("user2"));
            Assert.False(Operate.VerifyUserPwd("user3"));
        }

        [Fact]
        public void PasswordIsCaseBlindAndAtMostTenCharacters()
        {
            Assert.True(Operate.WriteUserPwd("AbCdE12345"));
            Assert.True(Operate.VerifyUserPwd("abcde12345"));
            Assert.True(Operate.VerifyUserPwd("ABCDE12345"));
            // Nine of the ten characters do not match.
            Assert.False(Operate.VerifyUserPwd("abcde1234"));
            Assert.False(Operate.WriteUserPwd("abcde123456"));
            // An 11-character write is refused, so the ten-character password still verifies
            // below.
            Assert.False(Operate.VerifyUserPwd("abcde123456"));
            Assert.True(Operate.VerifyUserPwd("abcde12345"));
        }

        [Fact]
        public void RegisterThenRemoveThePassword()
        {
            // -1 in each output makes a flag that is not written fail its check.
            int user = -1, admin = -1, failures = -1;
            Assert.True(Operate.ClearAdminPwd());
            Assert.True(Operate.WriteUserPwd("pass"));
            Assert.True(Operate.GetPwdFlag(ref user, ref admin));
            // GetPwdFlag fills the user flag first, then the admin flag.
            Assert.Equal(new[] { 1, 0 }, new[] { user, admin });

            Assert.False(Operate.VerifyUserPwd("pas"));
            // 0x15 (21) goes in and comes back unchanged.
            Assert.True(Operate.setSVPWErrorTimes(0x15));
            Assert.True(Operate.getSVPWErrorTimes(ref failures));
            Assert.Equal(0x15, failures);

            // After the failed attempt, the right password in another case still verifies.
            Assert.True(Operate.VerifyUserPwd("PASS"));
            Assert.True(Operate.ClearUserPwd());
            Assert.True(Operate.GetPwdFlag(ref user, ref admin));
            Assert.Equal(0, user);
            Assert.False(Operate.VerifyUserPwd("pass"));
        }

        [Fact]
        public void IsNeedPasswordPromptsForSupervisorOrBothWhenUserMayNotChange()
        {
            try
            {
                Assert.True(Operate.ClearUserPwd());
                Assert.True(Operate.ClearAdminPwd());
                // With neither password set, no prompt is needed (0).
                Assert.Equal(0, Operate.IsNeedPassword());
                Assert.True(Operate.WriteUserPwd("user"));
                Assert.Equal(0, Operate.IsNeedPassword());
                Assert.True(Operate.ClearUserPwd());
                Assert.True(Operate.WriteAdminPwd("admin"));
                // An admin password alone gives 1.
                Assert.Equal(1, Operate.IsNeedPassword());
                Assert.True(Operate.WriteUserPwd("user"));
                Environment.SetEnvironmentVariable("LPCFILTER_USERABLE", "0");
                // With both passwords set, LPCFILTER_USERABLE "0" gives 0 and "1" gives 1.
                Assert.Equal(0, Operate.IsNeedPassword());
                Environment.SetEnvironmentVariable("LPCFILTER_USERABLE", "1");
                Assert.Equal(1, Operate.IsNeedPassword());
            }
            finally
            {
                // Setting null removes the variable so later tests see it unset.
                Environment.SetEnvironmentVariable("LPCFILTER_USERABLE", null);
            }
        }

        [Fact]
        public void GeneralTabReadsBiosFromSmbiosAndBothEcVersionForms()
        {
            string table = Path.GetTempFileName();
            try
            {
                // a type 0 (BIOS) structure of 0x18 bytes, its three strings, then the end-of-table
                var bytes = new List<byte> { 0, 0x18, 0, 0 };
                // Pads the structure to its declared length of 0x18: the 4-byte header plus 20
                // zero bytes.
                bytes.AddRange(new byte[0x18 - 4]);
                // Three NUL-terminated strings, with an extra NUL to end the set; they come back
                // in order as vendor, version and date.
                bytes.AddRange(Encoding.ASCII.GetBytes("Vendor Inc\0V1.05\003/15/2026\0\0"));
                bytes.AddRange(new byte[] { 127, 4, 1, 0, 0, 0 });
                bytes.AddRange(new byte[200]);
                File.WriteAllBytes(table, bytes.ToArray());
                // Points Operate at this file as its SMBIOS table.
                Environment.SetEnvironmentVariable("SMBIOS_TABLE", table);
                Assert.Equal(new[] { "Vendor Inc", "V1.05", "03/15/2026" }, Operate.GetBiosVersion());

                Environment.SetEnvironmentVariable("SMBIOS_TABLE", table + ".missing");
                // A missing table file gives null, not an exception.
                Assert.Null(Operate.GetBiosVersion());

                string ec = null;
                Environment.SetEnvironmentVariable("LPCFILTER_EC_VERSION", "123");
                Assert.True(Operate.GetEcVersion(ref ec));
                // "123" becomes "1.23" and "1234" becomes "1.234": the first digit, a dot, then
                // the rest.
                Assert.Equal("1.23", ec);
                Environment.SetEnvironmentVariable("LPCFILTER_EC_VERSION", "1234");
                Assert.True(Operate.GetEcVersion(ref ec));
                Assert.Equal("1.234", ec);
            }
            finally
            {
                File.Delete(table);
                Environment.SetEnvironmentVariable("SMBIOS_TABLE", null);
                Environment.SetEnvironmentVariable("LPCFILTER_EC_VERSION", null);
            }
        }

        /// <summary>
        /// With SelsaTia.exe's own configuration in force, a refused request is logged to its file,
        /// and Apply's commit and restart go through without a logged error.
        /// </summary>
        [Fact]
        public void ApplyCommitsAndRestartsAndErrorsAreLogged()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Deleted first so lines from an earlier run can't satisfy the asserts.
            File.Delete(Path.Combine(folder, "SelsaTia.log"));
            // Loads log4net from the program's own config so lines go to SelsaTia.log, as they
            // would in the running program.
            XmlConfigurator.Configure(LogManager.GetRepository(typeof(Operate).Assembly),
                                      new FileInfo(Path.Combine(folder, "SelsaTia.exe.config")));

            Assert.True(Operate.SetToVarible(0));
            Operate.Reboot();
            // The refused value 2 is meant to write the sata error line checked below.
            Assert.False(Operate.SetSata(2));

            string log;
            // FileShare.ReadWrite allows reading while the log appender may still hold the file
            // open.
            using (var reader = new StreamReader(new FileStream(Path.Combine(folder, "SelsaTia.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                log = reader.ReadToEnd();
            }
            Assert.Contains("lmn:set sata para error!", log);
            Assert.DoesNotContain("lmn:reboot error", log);
        }
    }
}
