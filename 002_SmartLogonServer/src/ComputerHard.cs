/*
 * Reads identifying facts about the machine running the code: network addresses, host and user
 * names, disk model, CPU id, system type and memory. Several readers query WMI classes and fall
 * back to the text "unknow" when anything throws, while others let exceptions propagate to the
 * caller. GetCpuID joins the processor id with GetDiskID's result to form a single key.
 */
namespace SmartLogonServer
{
    using System;
    using System.Net;
    using System.Security.Principal;
    using System.Management;
    using System.Net.NetworkInformation;

    public class ComputerHard
    {
        /// <summary>
        /// 得到所有的网卡信息
        /// </summary>
        /// <returns></returns>
        public static NetworkInterface[] NetCardInfo()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        /// <summary>
        /// 根据网卡取IP和Mac
        /// </summary>
        /// <returns></returns>
        public static Tuple<string,string> GetMacByNetworkInterface()
        {
            string Ip = "";
            string Mac = "";
            // Returns at the first interface whose type name is Ethernet and that has at least one
            // unicast address; that address may be IPv4 or IPv6. With no such interface, both
            // strings stay empty.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType.ToString().Equals("Ethernet", StringComparison.OrdinalIgnoreCase))
                {
                    var ip = ni.GetIPProperties();
                    if (ip.UnicastAddresses.Count > 0)
                    {
                        Ip = ip.UnicastAddresses[0].Address.ToString();
                        // PhysicalAddress.ToString gives the hex digits with no separators.
                        Mac = ni.GetPhysicalAddress().ToString();
                        return new Tuple<string, string>(Ip, Mac);
                    }
                }
            }//foreach
            return new Tuple<string, string>(Ip, Mac);
        }

        public static string GetComputerName()
        {
            return Dns.GetHostName();
        }

        public static string GetMacAddress()
        {
            try
            {
                string mac = "";
                ManagementClass mc;
                mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc2 = mc.GetInstances();
                // Takes the MAC of the first adapter with IP enabled; if none is enabled, the
                // result is an empty string rather than "unknow".
                foreach (ManagementObject mo in moc2)
                {
                    if ((bool)mo["IPEnabled"] == true)
                        {
                            mac = mo["MacAddress"].ToString();
                            break;
                        }
                }

                moc2 = null;
                mc = null;
                return mac;
            }
            catch
            {
                return "unknow";
            }

        }

        public static string GetDiskID()
        {
            try
            {
                string mac = "";
                ManagementClass mc;
                mc = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc2 = mc.GetInstances();
                // Each disk overwrites the previous value, so the model of the last disk listed is
                // returned; no disks gives an empty string.
                foreach (ManagementObject mo in moc2)
                {
                    mac = (string)mo.Properties["Model"].Value;
                }

                moc2 = null;
                mc = null;
                return mac;
            }
            catch
            {
                return "unknow";
            }

        }

        public static string GetIPAddress()
        {
            try
            {

                string st = "";
                ManagementClass mc;
                mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {

                    if ((bool)mo["IPEnabled"] == true)
                    {
                        System.Array ar;
                        ar = (System.Array)(mo.Properties["IpAddress"].Value);
                        // Only the first entry of the address array is used, taken from the first
                        // adapter with IP enabled.
                        st = ar.GetValue(0).ToString();
                        break;
                    }
                }

                moc = null;
                mc = null;
                return st;
            }
            catch
            {
                return "unknow";
            }

        }

        public static string GetUserName()
        {
            try
            {
                string st = "";
                st = System.Environment.UserName;
                return st;
            }
            catch
            {
                return "unknow";
            }
        }


        public static string GetSystemType()
        {
            try
            {
                string st = "";
                ManagementClass mc;
                mc = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                // With several instances, the last one wins.
                foreach (ManagementObject mo in moc)
                {
                    st = mo["SystemType"].ToString();
                }

                moc = null;
                mc = null;
                return st;
            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// There is no try block here, so a WMI failure propagates to the caller. The value is the
        /// memory size as text, in the bytes WMI reports.
        /// </summary>
        public static string GetTotalPhysicalMemory()
        {
            string st = "";
            ManagementClass mc;
            mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                st = mo["TotalPhysicalMemory"].ToString();
            }

            moc = null;
            mc = null;
            return st;
        }

        public static string GetDomain()
        {
            // The returned name comes from Environment.UserDomainName, not from this identity
            // object.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            identity.Dispose();
            return Environment.UserDomainName;

        }

        public static string GetCpuID()
        {
            string id = "";
            try
            {
                string cpuInfo = "";

                ManagementClass mc = new ManagementClass("Win32_Processor");

                ManagementObjectCollection moc = mc.GetInstances();

                // Every processor overwrites cpuInfo, so only the last one's id is kept.
                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();

                }
                moc = null;
                mc = null;
                // Processor id and disk model are joined, e.g. 'AB-1' and 'Disk 9' give 'AB-1Disk
                // 9' before the cleanup below.
                id = cpuInfo + GetDiskID();
            }
            catch
            {
                // If the processor query throws, the key falls back to the disk model alone, which
                // may itself be "unknow".
                id = GetDiskID();
            }

            // Spaces and hyphens are stripped, so the example above ends as 'AB1Disk9'.
            return id.Replace(" ", "").Replace("-", "");
        }
    }

}
