/*
 * Gets the processor's physical core count and writes one code to result.txt in the working
 * directory: "0" for one core, "1" for more than one, "-1" for anything else. The process exits
 * with 0 once the file is written. It exits with 1 if the directory or file step throws.
 */
using System;
using CPUInformation;

namespace CPUInfo
{
    class rtnCPUCore
    {

        static int Main(string[] args)
        {   
            // 物理コア数取得
            CPUInformation.CPUInfomation info = new CPUInformation.CPUInfomation();
            // The core query runs before the try block, so the catch below covers only the
            // directory and file steps.
            int proc = info.GetCPUPhysicalCore();
            
            string str = ".\\";
            try
            {
                if (!System.IO.Directory.Exists(str))
                {
                    System.IO.Directory.CreateDirectory(str);
                }

                str += "\\result.txt";
                System.IO.StreamWriter file = new System.IO.StreamWriter(str,false);
                // A count of zero or below falls through to the last branch and writes "-1".
                if (proc == 1) file.WriteLine("0");
                else if (proc > 1) file.WriteLine("1");
                else file.WriteLine("-1");
                
                file.Close();
            }
            catch (Exception)
            {
                return (1);
            }

            // Exit code is 0 once the result is written; a failed write returns 1 above.
            return (0);
        }
    }
}
