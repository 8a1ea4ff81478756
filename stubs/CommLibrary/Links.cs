// Replacement for the mixer maker's communication library, written from the program's calls:
// the network (TCP) and serial (USB) links to the mixer.
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    public class IoSocketProces
    {
        public const int LinkPort = 50019;
        public static IoSocketProces ioProc;
        public event Action<byte[], int, EventArgs> ReceiveByteEvent;
        public event Action<string, EventArgs> SockConnectEvent;
        public bool showSockLog;

        private TcpClient client;

        public static IoSocketProces shareIoSocket()
        {
            if (ioProc == null)
            {
                ioProc = new IoSocketProces();
            }
            return ioProc;
        }

        /// <summary>
        /// Connects on a background thread, then raises ReceiveByteEvent for each read until the link closes.
        /// </summary>
        public void connectWithIP(string ip)
        {
            new Thread(() =>
            {
                try
                {
                    TcpClient link = new TcpClient();
                    link.Connect(ip, LinkPort);
                    client = link;
                    log("connected to " + ip);
                    SockConnectEvent?.Invoke(ip, EventArgs.Empty);
                    NetworkStream stream = link.GetStream();
                    byte[] buffer = new byte[8192];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ReceiveByteEvent?.Invoke(buffer, count, EventArgs.Empty);
                    }
                    log("link closed");
                }
                catch (Exception e)
                {
                    log(e.Message);
                }
            }) { IsBackground = true }.Start();
        }

        public void sendByte(byte[] data)
        {
            client.GetStream().Write(data, 0, data.Length);
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void clearSocket()
        {
            Disconnect();
        }

        private void log(string message)
        {
            if (showSockLog)
            {
                Debug.WriteLine("socket: " + message);
            }
        }
    }

    public class ComCilent
    {
        public static ComCilent comCilent;
        public event Action<int, byte[], int, EventArgs> ReceiveByteEvent;
        public event Action<int, string, EventArgs> onConnectedEvent;
        public event Action<int, EventArgs> onDisconnectEvent;

        private SerialPort port;

        public static ComCilent shareCilent()
        {
            if (comCilent == null)
            {
                comCilent = new ComCilent();
            }
            return comCilent;
        }

        /// <summary>
        /// Opens the port at 115200 8N1 and reads it on a background thread, as Mono never raises DataReceived.
        /// </summary>
        public void connect(string portName)
        {
            SerialPort opened = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
            opened.Open();
            port = opened;
            onConnectedEvent?.Invoke(0, portName, EventArgs.Empty);
            new Thread(() =>
            {
                byte[] buffer = new byte[8192];
                try
                {
                    int count;
                    while ((count = opened.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ReceiveByteEvent?.Invoke(0, buffer, count, EventArgs.Empty);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("serial: " + e.Message);
                }
            }) { IsBackground = true }.Start();
        }

        public void sendByte(byte[] data)
        {
            port.Write(data, 0, data.Length);
        }

        public void disConnect()
        {
            if (port != null && port.IsOpen)
            {
                port.Close();
                onDisconnectEvent?.Invoke(0, EventArgs.Empty);
            }
        }
    }
}
