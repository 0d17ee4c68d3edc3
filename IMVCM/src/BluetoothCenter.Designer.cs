namespace IMVCM
{
    using System.Windows.Forms;

    public partial class BluetoothCenter
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                alririoBTDevice.StopBTDeviceInquire();
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
