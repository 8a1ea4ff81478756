// Stands in for the mixer, a device that isn't here: it answers discovery, serves the link protocol
// over TCP (and on a serial port when one is named as the argument) and keeps the mixer's 30 memory
// blocks in this process, so what a restore sends is what the next backup returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommLibrary;

namespace MixerStandIn
{
    class Program
    {
        const byte CmdExport = 0x2f, CmdImportReturn = 0x30, CmdImport = 0x31, End = 0x40;
        static readonly byte[] Header = { 1, 0x20, 3 };
        /// <summary>
        /// Whole frames, indexed by packet number 1 to 30.
        /// </summary>
        static readonly byte[][] memory = new byte[31][];

        static void Main(string[] args)
        {
            for (int packet = 1; packet <= 30; packet++)
            {
                byte type = typeOf(packet);
                byte[] block = new byte[lengthOf(type)];
                Array.Copy(Header, block, Header.Length);
                block[9] = type;
                block[10] = (byte)packet;
                for (int i = 11; i < block.Length - 1; i++)
                {
                    block[i] = (byte)(packet * 31 + i);
                }
                block[block.Length - 1] = End;
                memory[packet] = block;
            }
            new Thread(answerDiscovery) { IsBackground = true }.Start();
            if (args.Length > 0)
            {
                SerialPort port = new SerialPort(args[0], 115200, Parity.None, 8, StopBits.One);
                port.Open();
                new Thread(() => serve(port.BaseStream, args[0])) { IsBackground = true }.Start();
            }
            TcpListener listener = new TcpListener(IPAddress.Any, IoSocketProces.LinkPort);
            listener.Start();
            Console.WriteLine("mixer stand-in: discovery on UDP {0}, link on TCP {1}", DeviceScaner.DiscoveryPort, IoSocketProces.LinkPort);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                string who = client.Client.RemoteEndPoint.ToString();
                new Thread(() => serve(client.GetStream(), who)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Packets 1-24 are scenes, 25-26 DSP, 27-28 DFX, 29 GEQ and 30 the current scene.
        /// </summary>
        static byte typeOf(int packet)
        {
            return (byte)(packet <= 24 ? 0x04 : packet <= 26 ? 0x01 : packet <= 28 ? 0x03 : packet == 29 ? 0x02 : 0x05);
        }

        static int lengthOf(byte type)
        {
            switch (type)
            {
                case 0x04:
                case 0x05:
                    return 4612;
                case 0x01:
                    return 2892;
                case 0x03:
                    return 2300;
                case 0x02:
                    return 3276;
            }
            return 0;
        }

        static void answerDiscovery()
        {
            UdpClient udp = new UdpClient(DeviceScaner.DiscoveryPort);
            while (true)
            {
                IPEndPoint from = null;
                udp.Receive(ref from);
                udp.Send(Header, Header.Length, from);
                Console.WriteLine("{0}: discovery answered", from);
            }
        }

        /// <summary>
        /// Frames start with the header; an import frame is as long as its type says, any other
        /// frame as its byte 3 says.
        /// </summary>
        static void serve(Stream stream, string who)
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[8192];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        frame.Add(buffer[i]);
                        if (frame.Count <= Header.Length && buffer[i] != Header[frame.Count - 1])
                        {
                            frame.Clear();
                        }
                        else if (frame.Count >= 11 && frame.Count >= (frame[8] == CmdImport ? lengthOf(frame[9]) : frame[3]))
                        {
                            handle(stream, frame.ToArray(), who);
                            frame.Clear();
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            Console.WriteLine("{0}: link closed", who);
        }

        static void handle(Stream stream, byte[] frame, string who)
        {
            lock (memory)
            {
                byte packet = frame[10];
                if (frame[8] == CmdExport)
                {
                    Console.WriteLine("{0}: export request, sending 30 blocks", who);
                    for (int p = 1; p <= 30; p++)
                    {
                        Array.Copy(frame, 4, memory[p], 4, 4);
                        memory[p][8] = CmdExport;
                        stream.Write(memory[p], 0, memory[p].Length);
                    }
                }
                else if (frame[8] == CmdImport && packet >= 1 && packet <= 30 && frame[9] == typeOf(packet))
                {
                    memory[packet] = frame;
                    Console.WriteLine("{0}: import of block {1} stored", who, packet);
                    byte[] ack = { Header[0], Header[1], Header[2], 12, frame[4], frame[5], frame[6], frame[7], CmdImportReturn, frame[9], packet, End };
                    stream.Write(ack, 0, ack.Length);
                }
                else
                {
                    Console.WriteLine("{0}: command 0x{1:x2} ignored", who, frame[8]);
                }
            }
        }
    }
}
