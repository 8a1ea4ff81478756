// Replacement for the mixer maker's communication library, written from the program's calls:
// finding a mixer on the serial ports and, by a UDP discovery datagram, on the LAN.
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    public enum Device_AccesType
    {
        Device_Com,
        Device_Lan
    }

    public class RouterInfo
    {
        public Device_AccesType RouterStyle { get; set; }
        /// <summary>
        /// An IPv4 address for a LAN device, a port name for a serial one.
        /// </summary>
        public string RouterAddr { get; set; }
    }

    public class CDeviceInfo
    {
    }

    public class DeviceScaner
    {
        public const int DiscoveryPort = 50018;
        /// <summary>
        /// Seconds a scan waits for discovery replies.
        /// </summary>
        private const int ReplyWait = 1;

        public bool isLoadedFailure;
        public bool isSupportUSB;
        public event EventHandler onUDPBeinScanEvent;
        public event EventHandler onUDPStopScanEvent;
        public event Action<object, RouterInfo, EventArgs> onScanChangedEvent;

        private UdpClient udp;

        public DeviceScaner()
        {
            try
            {
                udp = new UdpClient(0) { EnableBroadcast = true };
            }
            catch (SocketException)
            {
                isLoadedFailure = true;
            }
        }

        /// <summary>
        /// Returns at once; the scan runs on a background thread between the begin and stop events.
        /// The discovery datagram goes to the broadcast address unless MIXER_SCAN_ADDRESS names another.
        /// </summary>
        public void startScan()
        {
            new Thread(scan) { IsBackground = true }.Start();
        }

        private void scan()
        {
            onUDPBeinScanEvent?.Invoke(this, EventArgs.Empty);
            if (isSupportUSB)
            {
                foreach (string port in SerialPort.GetPortNames())
                {
                    report(Device_AccesType.Device_Com, port);
                }
            }
            string address = Environment.GetEnvironmentVariable("MIXER_SCAN_ADDRESS");
            IPEndPoint target = new IPEndPoint(string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address), DiscoveryPort);
            byte[] probe = { 1, 0x20, 3 };
            DateTime end = DateTime.Now.AddSeconds(ReplyWait);
            try
            {
                udp.Send(probe, probe.Length, target);
                while (DateTime.Now < end)
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                    IPEndPoint from = null;
                    udp.Receive(ref from);
                    report(Device_AccesType.Device_Lan, from.Address.ToString());
                }
            }
            catch (SocketException)
            {
            }
            onUDPStopScanEvent?.Invoke(this, EventArgs.Empty);
        }

        private void report(Device_AccesType style, string addr)
        {
            onScanChangedEvent?.Invoke(this, new RouterInfo { RouterStyle = style, RouterAddr = addr }, EventArgs.Empty);
        }
    }
}
