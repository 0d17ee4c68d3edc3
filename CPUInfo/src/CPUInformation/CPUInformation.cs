/*
 * Runs CPUID through a native entry point and turns its register results into a core count. The
 * native library is chosen by the process's pointer size. GetCPUPhysicalCore reads the highest
 * extended leaf, then uses leaf 0 for the highest standard leaf and the vendor string, which
 * GetVendor maps to CPUVendor. Extended leaf 0x80000008 supplies a count when it is available. On
 * Intel with leaf 4 present, leaf 4 supplies the count instead. Every query goes through the one
 * cpuidArgs field, so each result is read before the next call overwrites it.
 */
using System;
using System.Runtime.InteropServices;

namespace CPUInformation
{
    public enum CPUVendor
    {
        AMD = 0,
        CYRIX,
        INTEL,
        NEXGEN,
        NSC,
        RISE,
        SIS,
        TRANSMETA,
        UMC,
        VIA,
        UNKNOWN
    }

    public class CPUID
    {
        /// <summary>
        /// eax is set as the input before each call, and the four fields are read back as outputs
        /// afterwards.
        /// </summary>
        public struct CPUIDARGS
        {
            public UInt32 eax;
            public UInt32 ebx;
            public UInt32 ecx;
            public UInt32 edx;
        };

        public class CPUID_32
        {
            [DllImport("CPUID.dll")]
            public static extern void cpuid(ref CPUIDARGS cpuidArgs);
            [DllImport("CPUID.dll")]
            public static extern float ProcSpeedCalc();
        }

        public class CPUID_64
        {
            [DllImport("CPUID_64.dll")]
            public static extern void cpuid(ref CPUIDARGS cpuidArgs);
            [DllImport("CPUID_64.dll")]
            public static extern float ProcSpeedCalc();
        }

        static private bool is32Bit = true;

        static CPUID()
        {
            // A 4-byte IntPtr means a 32-bit process, which selects CPUID.dll; any other size
            // selects CPUID_64.dll.
            is32Bit = (IntPtr.Size == 4);
        }

        static public void cpuid(ref CPUIDARGS cpuidArgs)
        {

            if (is32Bit)
            {
                CPUID_32.cpuid(ref cpuidArgs);
            }
            else
            {
                CPUID_64.cpuid(ref cpuidArgs);
            }

        }

        static public float ProcSpeedCalc()
        {
            
            if (is32Bit)
            {
                return CPUID_32.ProcSpeedCalc();
            }
            return CPUID_64.ProcSpeedCalc();
        }
    }

    public class CPUInfomation
    {
        private CPUID.CPUIDARGS cpuidArgs;

        public CPUInfomation()
        {
            cpuidArgs = new CPUID.CPUIDARGS();
        }

        public int GetCPUPhysicalCore()
        {
            UInt32 ExtCPUID = 0x80000000;
            UInt32 StdCPUID = 0x00000000;
            // Stays 1 when neither the extended leaf nor the Intel leaf is available.
            int maxphysicalcore = 1;
            string vendorstr = "";
            CPUVendor cpuvendor = CPUVendor.UNKNOWN;

            cpuidArgs.eax = ExtCPUID;   // CPUID
            CPUID.cpuid(ref cpuidArgs);
            // ExtCPUID now holds the highest extended leaf number rather than the query value.
            ExtCPUID = cpuidArgs.eax;

            cpuidArgs.eax = StdCPUID;   //CPUID
            CPUID.cpuid(ref cpuidArgs);
            StdCPUID = cpuidArgs.eax;
            // The vendor string is built in ebx, edx, ecx order, so "Genu", "ineI" and "ntel" join
            // as "GenuineIntel".
            vendorstr = AssembleVendorString(cpuidArgs.ebx, cpuidArgs.ecx, cpuidArgs.edx);
            cpuvendor = GetVendor(vendorstr);

            cpuidArgs.eax = 0x80000000;
            CPUID.cpuid(ref cpuidArgs);
            if (ExtCPUID >= 0x80000008)
            {
                cpuidArgs.eax = 0x80000008;
                CPUID.cpuid(ref cpuidArgs);
                // The low eight bits of ecx hold the count minus one, so a value of 3 gives 4.
                maxphysicalcore = (int)(cpuidArgs.ecx & 0xff) + 1;
            }

            if (cpuvendor == CPUVendor.INTEL)
            {
                if (StdCPUID >= 4)
                {
                    cpuidArgs.eax = 0x04;
                    CPUID.cpuid(ref cpuidArgs);
                    // Bits 26 to 31 of eax hold the count minus one, so a field value of 7 gives 8
                    // and overrides the extended-leaf result.
                    maxphysicalcore = (int)(((cpuidArgs.eax >> 26) & 0x3F) + 1);
                }
            }

            return maxphysicalcore;
        }
        
        /// <summary>
        /// Turns each byte into a character in BitConverter order and skips zero bytes, so a
        /// register padded with zeros yields fewer than four characters.
        /// </summary>
        private string ConvertToString(UInt32 val)
        {
            string str = "";
            System.Byte[] array;

            array = System.BitConverter.GetBytes(val);
            foreach(System.Byte data in array)
            {
                if(data > 0) str += System.Convert.ToChar(data);
            }

            return str;
        }

        private string AssembleVendorString(UInt32 ebx,UInt32 ecx, UInt32 edx)
        {
            string vendstr = "";

            vendstr += ConvertToString(ebx);
            vendstr += ConvertToString(edx);
            vendstr += ConvertToString(ecx);
            return vendstr;
        }

        private CPUVendor GetVendor(string s)
        {
            // The match is exact and case-sensitive, and any other string gives UNKNOWN; only
            // INTEL changes the count path.
            switch (s)
            {
                case "AuthenticAMD":
                    return CPUVendor.AMD;
                case "CyrixInstead":
                    return CPUVendor.CYRIX;
                case "GenuineIntel":
                    return CPUVendor.INTEL;
                case "NexGenDriven":
                    return CPUVendor.NEXGEN;
                case "Geode By NSC":
                    return CPUVendor.NSC;
                case "RiseRiseRise":
                    return CPUVendor.RISE;
                case "SiS SiS SiS":
                    return CPUVendor.SIS;
                case "GenuineTMx86":
                    return CPUVendor.TRANSMETA;
                case "UMC UMC UMC":
                    return CPUVendor.UMC;
                case "CentauHauls":
                    return CPUVendor.VIA;
                default:
                    return CPUVendor.UNKNOWN;
            }
        }
    }
}
