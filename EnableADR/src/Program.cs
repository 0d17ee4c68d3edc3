/*
 * Command-line tool that, given on or off, sends a WM_COPYDATA message with function code 3 or 4
 * to every window whose title is stored as a value under a fixed HKEY_LOCAL_MACHINE key. Main maps
 * the argument to the code, and AudioSwitch reads the key's values, finds each window by title and
 * sends the message to it. If the key is missing, nothing is sent.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace EnableADR
{
    public class Program
    {
        public const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;         //Specifies data to be passed
            public int cbData;            //The size, in bytes, of the data pointed to by the lpData member
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;       //Pointer to data to be passed
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern int SendMessage(IntPtr hwnd, [In]int wMsg, [In] IntPtr wParam, [In] ref CopyDataStruct lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        static extern IntPtr FindWindow(IntPtr sClassName, string sWindowTitle);


        static void Main(string[] args)
        {
            // Any other argument count, or a word other than on or off in any letter case, exits
            // silently with no output.
            if (args.Length == 1)
            {
                if (args[0].ToLower() == "on")
                {
                    AudioSwitch(3, "", "");
                    Console.WriteLine("On");
                    return;
                }
                else if (args[0].ToLower() == "off")
                {
                    AudioSwitch(4, "", "");
                    Console.WriteLine("Off");
                    return;
                }
            }
        }

        public static void AudioSwitch(int functionIdentifier, string DeviceID, string DeviceName)
        {
            RegistryKey rootRegion = Registry.LocalMachine;
            RegistryKey subRoot;
            string[] valueNames;
            subRoot = rootRegion.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\AgentList");
            if (subRoot != null)
            {
                valueNames = subRoot.GetValueNames();
                if (valueNames != null)
                {
                    for (int i = 0; i < valueNames.Length; i++)
                    {
                        CopyDataStruct data = new CopyDataStruct();
                        data.dwData = (IntPtr)functionIdentifier;
                        data.lpData = DeviceID;
                        // This is the byte length of the ANSI string plus one for its null
                        // terminator, so the empty ID gives 0 + 1 = 1.
                        data.cbData = System.Text.Encoding.Default.GetBytes(DeviceID).Length + 1;
                        // Each value's data is used as a window title, and any window class may
                        // match.
                        IntPtr hWnd = FindWindow(IntPtr.Zero, subRoot.GetValue(valueNames[i]).ToString());
                        // The current process handle is passed in wParam.
                        SendMessage(hWnd, Program.WM_COPYDATA, Process.GetCurrentProcess().Handle, ref data);
                    }
                }
                subRoot.Close();
            }
        }
    }
}
