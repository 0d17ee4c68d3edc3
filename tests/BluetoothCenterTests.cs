using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace IMVCM.Tests
{
    public class BluetoothCenterTests
    {
        const string Devices = "1:1:1:1:1:1,Default Set,1,3\n2:2:2:2:2:2,Paired Set,1,4\n3:3:3:3:3:3,New Set,0,5\n4:4:4:4:4:4,Refusing Set,no,6\n";

        /// <summary>The dialog as Program.Main makes it, shown, with its list's rows as "text status".</summary>
        class Dialog
        {
            readonly ImvcmSession imvcm;
            public BluetoothCenterUI Window;

            public Dialog(ImvcmSession imvcm)
            {
                this.imvcm = imvcm;
                Window = imvcm.OnWindowThread(() => { BluetoothCenterUI d = new BluetoothCenterUI(imvcm.Link, imvcm.UI); d.Show(); return d; });
            }

            public string[] Rows
            {
                get
                {
                    return imvcm.OnWindowThread(() => ((ListView)Window.Controls["BluetoothDeviceList"]).Items.Cast<ListViewItem>()
                        .Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.ImageIndex).ToArray());
                }
            }

            /// <summary>
            /// With row -1 the selection is left as it is; otherwise exactly that row is selected,
            /// so the button acts on it alone.
            /// </summary>
            public void Click(string button, int row = -1)
            {
                imvcm.OnWindowThread(() =>
                {
                    ListView list = (ListView)Window.Controls["BluetoothDeviceList"];
                    if (row >= 0)
                    {
                        list.SelectedItems.Clear();
                        list.Items[row].Selected = true;
                    }
                    ((Button)Window.Controls[button]).PerformClick();
                    return 0;
                });
            }

            /// <summary>Rescan, then wait for the inquiry's end to turn the button back on.</summary>
            public void Rescan()
            {
                Click("RescanButton");
                Assert.True(SkypeSession.Until(() => imvcm.OnWindowThread(() => Window.Controls["RescanButton"].Enabled)));
            }
        }

        [Fact]
        public void RescanAddsEachFoundDeviceOnceAsNewAndDropsOnesTheStackNoLongerLists()
        {
            using (ImvcmSession imvcm = new ImvcmSession(Devices, "Paired Set", "2:2:2:2:2:2"))
            {
                Dialog dialog = new Dialog(imvcm);
                // Before any rescan only paired devices are listed: the session's device as
                // Default with image 0, the other as Ready with image 1.
                Assert.Equal(new[] { "Paired Set(02:02:02:02:02:02) Default 0", "Default Set(01:01:01:01:01:01) Ready 1" }, dialog.Rows);
                // Inquiry reports every line of the file, paired or not, so the two unpaired
                // devices come in as New with image 2; the second rescan must not add them again.
                dialog.Rescan();
                dialog.Rescan();
                Assert.Equal(new[] { "Paired Set(02:02:02:02:02:02) Default 0", "Default Set(01:01:01:01:01:01) Ready 1",
                    "New Set(03:03:03:03:03:03) New 2", "Refusing Set(04:04:04:04:04:04) New 2" }, dialog.Rows);

                // With only Paired Set left in the file, the next rescan drops every other row,
                // the paired Default Set included.
                File.WriteAllText(imvcm.Devices, "2:2:2:2:2:2,Paired Set,1,4\n");
                dialog.Rescan();
                Assert.Equal(new[] { "Paired Set(02:02:02:02:02:02) Default 0" }, dialog.Rows);
            }
        }

        [Fact]
        public void ConnectMakesADeviceTheDefaultPairingANewOneFirstAndLeavesTheListWhenPairingFails()
        {
            using (ImvcmSession imvcm = new ImvcmSession(Devices, "Default Set", "1:1:1:1:1:1"))
            {
                Dialog dialog = new Dialog(imvcm);
                // Row 1 is Paired Set; connecting it makes it the Default row at the top and
                // stores its address as written in the file.
                dialog.Click("ConnectButton", 1);
                Assert.Equal(new[] { "Paired Set(02:02:02:02:02:02) Default 0", "Default Set(01:01:01:01:01:01) Ready 1" }, dialog.Rows);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ImvcmSession.Key))
                    Assert.Equal("2:2:2:2:2:2", key.GetValue("DefaultBTDeviceAddr"));

                dialog.Rescan();
                string[] found = dialog.Rows;
                // Row 3 is Refusing Set, whose pairing fails, so the list must stay as the rescan
                // left it.
                dialog.Click("ConnectButton", 3);
                Assert.Equal(found, dialog.Rows);

                // Row 2 is New Set: Devices.Pair rewrites its paired field to 1, and it becomes
                // the Default row and the link's default address.
                dialog.Click("ConnectButton", 2);
                Assert.Equal("New Set(03:03:03:03:03:03) Default 0", dialog.Rows[0]);
                Assert.Contains("3:3:3:3:3:3,New Set,1,5", File.ReadAllText(imvcm.Devices));
                Assert.Equal("3:3:3:3:3:3", imvcm.Link.DefaultDeviceAddr);
                imvcm.OnWindowThread(() => { dialog.Window.Dispose(); return 0; });
            }
        }
    }
}
