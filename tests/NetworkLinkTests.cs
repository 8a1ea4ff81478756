/*
 * Drives the program's sending code over a real TCP link: the fixture listens on loopback at the
 * link port, connects the shared IoSocketProces singleton to it and sets fixed ids, and each test
 * reads back what a command wrote. xUnit builds one fixture for the whole class, so all tests
 * share one stream and each must read exactly the bytes it causes, or the next test starts on
 * leftovers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommLibrary;
using digiMIX18;
using Xunit;

namespace PresetUtility.Tests
{
    /// <summary>
    /// The program's network link, connected as MainWindow connects it, to a listener on 127.0.0.1 at the link port.
    /// </summary>
    public class LinkFixture : IDisposable
    {
        public readonly NetworkStream Mixer;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, IoSocketProces.LinkPort);

        public LinkFixture()
        {
            // The listener must be up before connectWithIP, whose thread only logs a refused
            // connection and never raises SockConnectEvent.
            listener.Start();
            XCoreData.shareData();
            IoSocketProces.shareIoSocket();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            IoSocketProces.ioProc.SockConnectEvent += (ip, e) => connected.Set();
            IoSocketProces.ioProc.connectWithIP("127.0.0.1");
            Mixer = listener.AcceptTcpClient().GetStream();
            // A frame that never arrives fails the read after five seconds instead of hanging the
            // run.
            Mixer.ReadTimeout = 5000;
            // The shown IoSocketProces sets its client before raising SockConnectEvent, so after
            // this wait sends have a socket to write to.
            Assert.True(connected.Wait(5000));
            CMDSender.accestype = 0;
            // Ids above 99 show that they are split by 100.
            CMDSender.appID = 123;
            CMDSender.deviceID = 205;
        }

        public byte[] Read(int length)
        {
            byte[] data = new byte[length];
            // NetworkStream.Read may return fewer bytes than asked, so this loops until length
            // bytes are in, and a 0 means the program closed its side.
            for (int read = 0; read < length;)
            {
                int count = Mixer.Read(data, read, length - read);
                Assert.True(count > 0, "the link closed");
                read += count;
            }
            return data;
        }

        public void Dispose()
        {
            IoSocketProces.ioProc.Disconnect();
            listener.Stop();
        }
    }

    public class NetworkLinkTests : IClassFixture<LinkFixture>
    {
        /// <summary>
        /// Ids 123 and 205 appear split by 100 as 1, 23 and 2, 5, with the length 11 in byte 3 and
        /// the type 0x2f in byte 8.
        /// </summary>
        private static readonly byte[] ExportRequest = { 1, 0x20, 3, 11, 1, 23, 2, 5, 0x2f, 0, 0x40 };
        private readonly LinkFixture link;

        public NetworkLinkTests(LinkFixture link)
        {
            this.link = link;
        }

        [Fact]
        public void BackupStartsWithTheExportRequest()
        {
            CMDSender.sendCMD_MemoryExport();
            Assert.Equal(ExportRequest, link.Read(11));
        }

        [Fact]
        public void RestoreSendsTheStoredSceneWholeAsAnImportFrame()
        {
            byte[] stored = XCoreData.coreData.m_sceneMemory[3];
            for (int i = 0; i < stored.Length; i++)
            {
                // The cast wraps i * 7 modulo 256, so neighbouring bytes always differ and a
                // shifted or cut send cannot match.
                stored[i] = (byte)(i * 7);
            }
            stored[8] = FinalConst.CMD_MEMORY_EXPORT;

            CMDSender.sendCMD_MemoryImport_Scence(3);

            byte[] sent = link.Read(FinalConst.EpromSeneLength);
            Assert.Equal(FinalConst.CMD_MEMORY_IMPORT, sent[8]);
            // Only byte 8 may differ, so putting the export type back lets the rest compare whole,
            // and the last assert shows the stored block kept its type.
            sent[8] = FinalConst.CMD_MEMORY_EXPORT;
            Assert.Equal(stored, sent);
            Assert.Equal(FinalConst.CMD_MEMORY_EXPORT, stored[8]);
        }

        [Fact]
        public void RestoreSendsNothingForAnIndexOutOfRange()
        {
            // None of these calls may write, and the export request is the marker, since any stray
            // bytes would come ahead of it in the 11 read.
            CMDSender.sendCMD_MemoryImport_Scence(-1);
            CMDSender.sendCMD_MemoryImport_Scence(FinalConst.MAX_SENEPRESET_NUM);
            CMDSender.sendCMD_MemoryImport_FatChanel(2);
            CMDSender.sendCMD_MemoryImport_DFX(-1);
            CMDSender.sendCMD_MemoryExport();
            Assert.Equal(ExportRequest, link.Read(11));
        }

        [Fact]
        public void StoreAndBackupPresetCommandsGoOutAsShortFrames()
        {
            XCoreData.shareData().send_StorePresets();
            Assert.Equal(new byte[] { 1, 0x20, 3, 11, 1, 23, 2, 5, 0x2f, 0, 0x40 }, link.Read(11));
            XCoreData.shareData().send_BackupPresets();
            // The backup frame is two bytes longer than the store frame, with 13 in byte 3 and two
            // more zeros before the end marker.
            Assert.Equal(new byte[] { 1, 0x20, 3, 13, 1, 23, 2, 5, 0x2f, 0, 0, 0, 0x40 }, link.Read(13));
        }

        [Fact]
        public void ByteXFrameGoesOutWholeWithItsChecksum()
        {
            ByteX frame = new ByteX(16, 0x0102, 3, 4);
            frame.GetDataWithSourceAndCheckData(new byte[] { 9, 8, 7 });

            frame.sendData();

            byte[] sent = link.Read(16);
            // Byte 14 holds the checksum, so it is zeroed for this comparison and checked by the
            // XOR below.
            Assert.Equal(new byte[] { 1, 0x20, 3, 0, 16, 0, 2, 3, 4, 1, 2, 9, 8, 7, 0, 0x40 }, sent.Select((b, i) => i == 14 ? (byte)0 : b));
            // The checksum is the XOR of all the other bytes, so the whole frame XORs to zero.
            Assert.Equal(0, sent.Aggregate(0, (sum, b) => sum ^ b));
        }
    }
}
