/*
 * Reads the computer manufacturer from WMI and stores under HKLM whether any Win32_ComputerSystem
 * entry matches "alririo".
 */
using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace WMIAlririoCheck
{
    class WMIAlririoCheck
    {
        [STAThread]
        static void Main(string[] args)
        {
            CheckAlririoMachine();
        }
        private static void CheckAlririoMachine()
        {
            RegistryKey currentMachine = Registry.LocalMachine;
            // Stays false when no entry matches or WMI returns nothing, so a False value is still
            // written.
            bool itisAlririoMachine = false;
            WqlObjectQuery wmiq = new WqlObjectQuery("select * from Win32_ComputerSystem");
            ManagementObjectSearcher mosMgr = new ManagementObjectSearcher(wmiq);
            foreach (ManagementObject mo in mosMgr.Get())
            {
                // This is a case-insensitive substring match, so any manufacturer name containing
                // "alririo" counts.
                if (mo["Manufacturer"].ToString().ToLower().IndexOf("alririo") != -1)
                {
                    itisAlririoMachine = true;
                    break;
                }
            }
            // CreateSubKey opens the key if it exists or creates it; writing under LocalMachine
            // needs administrator rights, otherwise it throws.
            RegistryKey alririoVoIP = currentMachine.CreateSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM");
            
            // A bool is stored as the string "True" or "False", not as a DWORD.
            alririoVoIP.SetValue("IsAlririoMachine", itisAlririoMachine);
            alririoVoIP.Close();
            
        }
    }
}
