/*
 * Gathers three facts about the running machine when it is constructed: the MAC of the first
 * active non-loopback adapter, the first processor's WMI ProcessorId, and the logged-in user name.
 * Each hardware value falls back to an empty string when it cannot be read.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

/// <summary>
/// 本机信息，组成配置文件的密钥
/// </summary>
public class Computer
{
    public string MacAddress;
    public string CpuID;
    public string LoginUserName;

    public Computer()
    {
        MacAddress = GetMacAddress();
        CpuID = GetCpuID();
        LoginUserName = Environment.UserName;
    }

    /// <summary>
    /// 第一块已连接且不是回环的网卡的MAC地址
    /// </summary>
    private static string GetMacAddress()
    {
        NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
            .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        // PhysicalAddress.ToString gives the hex digits with no separators.
        return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
    }

    /// <summary>
    /// WMI 中 Win32_Processor 的 ProcessorId；WMI 不可用（如 Mono）时为空
    /// </summary>
    private static string GetCpuID()
    {
        try
        {
            using (ManagementClass mc = new ManagementClass("Win32_Processor"))
            {
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Returns inside the loop, so only the first processor's id is used. A null
                    // ProcessorId throws here, is swallowed below, and gives the empty string.
                    return mo.Properties["ProcessorId"].Value.ToString();
                }
            }
        }
        catch (Exception)
        {
        }
        return string.Empty;
    }
}
