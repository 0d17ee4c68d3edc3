/*
 * Runs rtnCPUCore and WMIAlririoCheck and checks what each leaves behind: a file in the working
 * folder for the first, a registry value for the second.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace IMVCM.Tests
{
    public class MachineTests
    {
        [Fact]
        public void RtnCPUCoreWritesWhetherTheProcessorHasSeveralCores()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The new folder is the working directory, where result.txt is expected to appear.
            using (Program run = Processes.Start("CPUInfo", "rtnCPUCore.exe", "", folder))
                Assert.True(run.Exit());
            Assert.Equal(Environment.ProcessorCount > 1 ? "1" : "0", File.ReadAllText(Path.Combine(folder, "result.txt")).Trim());
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData("ALRIRIO Computer Inc.", "True")]
        [InlineData("Other Corp", "False")]
        public void WMIAlririoCheckRecordsAManufacturerContainingAlririoInAnyCase(string manufacturer, string expected)
        {
            string vendor = Path.GetTempFileName();
            File.WriteAllText(vendor, manufacturer + "\n");
            // DMI_SYS_VENDOR names a file holding the manufacturer, so each case supplies its own.
            using (Program run = Processes.Start("WMIAlririoCheck", "WMIAlririoCheck.exe", "", null, "DMI_SYS_VENDOR", vendor))
                Assert.True(run.Exit());
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM"))
                Assert.Equal(expected, key.GetValue("IsAlririoMachine"));
            File.Delete(vendor);
        }
    }
}
