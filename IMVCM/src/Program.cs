namespace IMVCM
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Creates the hidden main window, which starts the Bluetooth link, and runs the Bluetooth
        /// Center dialog as the visible window; closing it ends the program.
        /// </summary>
        [STAThread]
        static void Main()
        {
            IMVCMUI alririoIMVCMUI = new IMVCMUI();
            Application.Run(new BluetoothCenterUI(alririoIMVCMUI.alririoBluetooth, alririoIMVCMUI));
            alririoIMVCMUI.Dispose();
        }
    }
}
