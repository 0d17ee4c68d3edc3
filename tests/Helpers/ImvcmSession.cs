using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace IMVCM.Tests
{
    /// <summary>
    /// IMVCM's main window as Program.Main makes it, on a thread that pumps messages, with the
    /// IM API proxy's stand-in as Skype and the ObviLin stand-in's devices from a settings file
    /// (one line a device: address,name,paired,channel).
    /// </summary>
    class ImvcmSession : IDisposable
    {
        public const string Key = @"SOFTWARE\alririo\AlririoVoIP\IMVCM";
        public readonly SkypeSession Session = new SkypeSession();
        public readonly string Devices = Path.GetTempFileName();
        public IMVCMUI UI;

        public ImvcmSession(string devices, string defaultName = null, string defaultAddr = null)
        {
            File.WriteAllText(Devices, devices);
            Environment.SetEnvironmentVariable("OBVILIN_DEVICES", Devices);
            if (defaultAddr != null)
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(Key);
                key.SetValue("DefaultBTDeviceName", defaultName);
                key.SetValue("DefaultBTDeviceAddr", defaultAddr);
                key.Close();
            }
            UI = Session.OnWindowThread(() => new IMVCMUI());
        }

        public Bluetooth Link
        {
            get { return UI.alririoBluetooth; }
        }

        /// <summary>The info bar's audio device area: 0 built-in, 1 Bluetooth.</summary>
        public int AudioDevice
        {
            get { return Session.OnWindowThread(() => UI.alririoInfoBar.InfoWindows[0].Index); }
        }

        public bool WaitForIMStatus(int index)
        {
            return SkypeSession.Until(() => Session.OnWindowThread(() => UI.alririoInfoBar.InfoWindows[1].Index) == index);
        }

        public T OnWindowThread<T>(Func<T> code)
        {
            return Session.OnWindowThread(code);
        }

        public void Dispose()
        {
            Session.OnWindowThread(() => { UI.Dispose(); UI.alririoInfoBar.Dispose(); return 0; });
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            Session.Dispose();
            File.Delete(Devices);
        }
    }
}
