// Replacement for the mixer maker's communication library, written from the program's calls:
// the command frame, address and file helpers, and the window message calls.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;

namespace CommLibrary
{
    /// <summary>
    /// A frame without data: header 1, 0x20, 3, the length, the two ids split by 100, the type,
    /// zeros, and the end marker 0x40 last.
    /// </summary>
    public class LCommand
    {
        public int ID_Machine;
        public int Device_ID;
        private readonly int length;
        private readonly int type;

        public LCommand(int length, int type)
        {
            this.length = length;
            this.type = type;
        }

        public byte[] getPackage_withoutDataArray()
        {
            byte[] data = new byte[length];
            data[0] = 1;
            data[1] = 0x20;
            data[2] = 3;
            data[3] = (byte)length;
            data[4] = (byte)(ID_Machine / 100);
            data[5] = (byte)(ID_Machine % 100);
            data[6] = (byte)(Device_ID / 100);
            data[7] = (byte)(Device_ID % 100);
            data[8] = (byte)type;
            data[length - 1] = 0x40;
            return data;
        }
    }

    public class IPProces
    {
        public static void printAryByte(string title, byte[] data)
        {
            Debug.WriteLine(title + BitConverter.ToString(data));
        }

        /// <summary>
        /// This machine's IPv4 address on its first up, non-loopback interface, or "" when there is none.
        /// </summary>
        public static string getIPAddress()
        {
            foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (card.OperationalStatus != OperationalStatus.Up || card.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation info in card.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return info.Address.ToString();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Compares both addresses under the mask of the local interface that holds localIp.
        /// </summary>
        public static bool isInSameSubnet(string localIp, string ip)
        {
            foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation info in card.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.ToString() != localIp)
                    {
                        continue;
                    }
                    byte[] mask = info.IPv4Mask.GetAddressBytes();
                    byte[] local = info.Address.GetAddressBytes();
                    byte[] other = IPAddress.Parse(ip).GetAddressBytes();
                    for (int i = 0; i < mask.Length; i++)
                    {
                        if ((local[i] & mask[i]) != (other[i] & mask[i]))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public class UtilCover
    {
        /// <summary>
        /// True when .NET Framework 4.5 or later is installed (Release 378389 or more).
        /// </summary>
        public static bool Get45or451FromRegistry()
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                return key != null && key.GetValue("Release") is int release && release >= 378389;
            }
        }

        public static bool IPCheck(string ip)
        {
            return Regex.IsMatch(ip, @"^((25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])$");
        }
    }

    public class IOOperationINI
    {
        private readonly string path;
        private readonly FileIniDataParser parser = new FileIniDataParser();

        public IOOperationINI(string path)
        {
            this.path = path;
        }

        public bool ExistINIFile()
        {
            return File.Exists(path);
        }

        public string IniReadValue(string section, string key)
        {
            return (ExistINIFile() ? parser.ReadFile(path)[section]?[key] : null) ?? "";
        }

        /// <summary>
        /// Creates the file and its folder when missing, and adds or replaces the key in its section.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            IniData data = ExistINIFile() ? parser.ReadFile(path) : new IniData();
            data.Sections.AddSection(section);
            data[section][key] = value;
            parser.WriteFile(path, data);
        }
    }

    public class IOBinaryOperation
    {
        public static long fileLength(string path)
        {
            return new FileInfo(path).Length;
        }

        public static byte[] readBinaryFile(string path, int length)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                return reader.ReadBytes(length);
            }
        }
    }

    public struct COPYDATASTRUCT
    {
        public int preWph;
        public int preWpl;
        public IntPtr hData;
    }

    public class MessageHelper
    {
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
