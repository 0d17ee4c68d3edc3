// Part of the ObviLin stand-in: the remote devices, read from a settings file each time they are
// asked for, one device a line: "address,name,paired,channel", the address as decimal bytes with
// colons, paired 1 (paired), 0 (can be paired) or anything else (refuses pairing). The file is
// named by the environment variable OBVILIN_DEVICES, else it is devices.txt in the working folder.
// Pairing writes the file back.
namespace ObviLin
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal static class Devices
    {
        private static string File
        {
            get { return Environment.GetEnvironmentVariable("OBVILIN_DEVICES") ?? "devices.txt"; }
        }

        /// <summary>Each device as {address, name, paired, channel}.</summary>
        public static List<string[]> Read()
        {
            List<string[]> devices = new List<string[]>();
            lock (typeof(Devices))
            {
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        string[] fields = line.Split(',');
                        if (fields.Length == 4)
                            devices.Add(fields);
                    }
            }
            return devices;
        }

        public static string[] Find(string address)
        {
            return Read().Find(device => device[0] == address);
        }

        public static bool Pair(string address)
        {
            lock (typeof(Devices))
            {
                List<string[]> devices = Read();
                string[] device = devices.Find(d => d[0] == address);
                if (device == null || (device[2] != "0" && device[2] != "1"))
                    return false;
                device[2] = "1";
                System.IO.File.WriteAllLines(File, devices.ConvertAll(d => string.Join(",", d)));
                return true;
            }
        }
    }
}
