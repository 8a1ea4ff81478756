/*
 * Finds a mixer over a serial port or the LAN, connects to it, and backs up or restores its whole
 * preset memory. Scanner events keep the first serial and first LAN device seen in each scan, and
 * the scan-stop handler fills in the address and enables the connect button. Both transports push
 * received bytes one at a time into recByte, which assembles frames in m_recCmd and hands complete
 * ones to converToData. On backup, the handler stores each returned block in XCoreData.coreData
 * and writes the file when the current-scene block arrives. On restore, it loads a file into the
 * same arrays, and each import acknowledgement sends the next block. Button locking and progress
 * updates all go through OnTransComplete, which queues them on the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using CommLibrary;

using digiMIX18.Properties;


namespace digiMIX18
{
    /// <summary>
    /// interact window commuate logic
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Dialog used to pick the backup file; ExportMemoryToFile sets its folder, filter and
        /// overwrite prompt on every use.
        /// </summary>
        static SaveFileDialog saveDlg = new SaveFileDialog();

        DeviceScaner deviceScaner;
        /// <summary>
        /// First serial device accepted in the current scan; reset to null when the scan stops,
        /// after its address has been copied to connevtCom.
        /// </summary>
        RouterInfo COMrouterInfo;
        RouterInfo IProuterInfo;
        /// <summary>
        /// Serial port address from the last scan that found one; it survives the reset in
        /// onScanStop and is what the serial branch of conectBtn_Click connects to.
        /// </summary>
        string connevtCom;
        string connevtIp;
        /// <summary>
        /// Frame assembly buffer shared by both receive paths; it is cleared before connecting,
        /// backing up and restoring so a partial frame from earlier cannot misalign the next one.
        /// </summary>
        public List<byte> m_recCmd = new List<byte>();

        #region private variable 
        private const int DSP_LEN = 269;
        private const int MAXGUI_NUM = 21;
        private OpenFileDialog openDlg = new OpenFileDialog();
        private int max = 0;
        /// <summary>
        /// Device list that clearDevicGrid empties before each connection attempt.
        /// </summary>
        private ObservableCollection<CDeviceInfo> devInfoList = new ObservableCollection<CDeviceInfo>();
        /// <summary>
        /// Holds the chosen backup file path and the status note for the current transfer.
        /// </summary>
        private Data data = new Data();
        private AboutWindow aboutWindow = new AboutWindow();
        #endregion

        #region public variable        
        /// <summary>
        /// Set by onScanChanged to the kind of the most recently accepted device and decides which
        /// transport conectBtn_Click uses, so a LAN device found after a serial one makes the
        /// button act on the socket.
        /// </summary>
        public Device_AccesType connectionType = Device_AccesType.Device_Com;
        /// <summary>
        /// Reset to 0 before each connect, backup and restore.
        /// </summary>
        public int generateType = 0;
        public const string DefaultVer = "1.0.1";
        #endregion


        #region extend variable
        /// <summary>
        /// Offset of the command byte in a received frame; byte 9 holds the memory type and byte 10
        /// the packet number.
        /// </summary>
        private int CMD_index = 8;
        #endregion

        #region  init mainwindow
        public MainWindow()
        {
            // Any failure in the framework check or in InitializeComponent shows the same message
            // and ends the process, so no handler below is wired up in that case.
            try
            {
                if (!UtilCover.Get45or451FromRegistry())
                {
                    MessageBox.Show("Please install .Net Framework4.5 or above first.");
                    Environment.Exit(0);
                }
                InitializeComponent();
            }
            catch (System.TypeInitializationException e)
            {
                MessageBox.Show("Please install .Net Framework4.5 or above first.\t" + e.ToString());
                Environment.Exit(0);
            }
            catch (Exception e)
            {
                MessageBox.Show("Please install .Net Framework4.5 or above first.\t" + e.ToString());
                Environment.Exit(0);
            }
            if (m_recCmd == null)
                m_recCmd = new List<byte>();
            // Scanner events are subscribed here, before MainWindow_Loaded starts the first scan,
            // so no result is missed.
            deviceScaner = new DeviceScaner();
			deviceScaner.isSupportUSB = true;
            deviceScaner.onUDPBeinScanEvent += onScanBegin;
            deviceScaner.onUDPStopScanEvent += onScanStop;
            deviceScaner.onScanChangedEvent += onScanChanged;

            // The shared core data and the socket and serial singletons are set up in the
            // constructor, before the Loaded handler starts scanning, so no device can connect
            // before these handlers are attached.
            XCoreData.shareData();

            IoSocketProces.shareIoSocket();
            IoSocketProces.ioProc.ReceiveByteEvent += OnReceiveByte;
            IoSocketProces.ioProc.SockConnectEvent += socketConnected;
            IoSocketProces.ioProc.showSockLog = true;
            ComCilent.shareCilent();
            ComCilent.comCilent.ReceiveByteEvent += onCommuteReceiveByte;
            ComCilent.comCilent.onConnectedEvent += onCommuteConnected;
            ComCilent.comCilent.onDisconnectEvent += onCommuteDisconnected;

            // Ver.ini lives in the lib folder beside the executable.
            String filePath = AppDomain.CurrentDomain.BaseDirectory + @"\lib\Ver.ini";
            IOOperationINI ioini = new IOOperationINI(filePath);
            // When the file exists, the window title and the about box come from its App-config
            // section. Otherwise default values are written for the next start, and the title
            // keeps its XAML value for this run.
            if (ioini.ExistINIFile())
            {
                this.Title = ioini.IniReadValue("App-config", "Name");
                aboutWindow.softname.Content = Title.ToString();
                aboutWindow.version.Content = "Version " + ioini.IniReadValue("App-config", "Ver");
                aboutWindow.copyright.Content = "Copyright © 2017 " + ioini.IniReadValue("App-config", "CompName") + " All rights reserved";
            }
            else {
                ioini.IniWriteValue("App-config", "Name", "digiMix 18 Preset Utility");
                ioini.IniWriteValue("App-config", "Ver", "1.5");
                ioini.IniWriteValue("App-config", "CompName", "Dalvitra");
            }
            // Scanning starts only once the window is loaded, so the scan-stop handler can update
            // controls that already exist.
            this.Loaded += MainWindow_Loaded;

        }
        #endregion

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the scanner could not open its socket, the app shows a message and exits instead
            // of running without discovery.
            if (!deviceScaner.isLoadedFailure)
            {
                deviceScaner.startScan();
            }
            else
            {
                MessageBox.Show("Socket loaded failure!");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Keeps only the first device of each kind reported during a scan; later reports are
        /// ignored until onScanStop clears the slots. LAN entries whose address equals this
        /// computer's own address are skipped.
        /// </summary>
        private void onScanChanged(object sender, RouterInfo rpinfo, EventArgs e)
        {
            if (rpinfo.RouterStyle == Device_AccesType.Device_Com)
            {
                if (COMrouterInfo == null)
                {
                    COMrouterInfo = rpinfo;
                    connevtCom = COMrouterInfo.RouterAddr;
                    connectionType = Device_AccesType.Device_Com;
                }
            }
            else
            {
                if (IProuterInfo == null && rpinfo.RouterAddr != IPProces.getIPAddress())
                {
                    IProuterInfo = rpinfo;
                    connevtIp = IProuterInfo.RouterAddr;
                    connectionType = Device_AccesType.Device_Lan;
                }
            }
        }

        /// <summary>
        /// Marshalled to the dispatcher because the scanner raises it off the UI thread. If both
        /// kinds were found, the LAN address is assigned second and so is the one left in the text
        /// box; the slots are then cleared for the next scan.
        /// </summary>
        private void onScanStop(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                conectBtn.IsEnabled = false;
                if (COMrouterInfo != null)
                {
                    connectionInfo.Text = connevtCom;
                    conectBtn.IsEnabled = true;
                }
                if (IProuterInfo != null)
                {
                    connectionInfo.Text = connevtIp;
                    conectBtn.IsEnabled = true;
                }
                COMrouterInfo = null;
                IProuterInfo = null;
            });
        }

        private void onScanBegin(object sender, EventArgs e)
        {

        }

        private void onCommuteDisconnected(int cilentindex, EventArgs e)
        {
        }

        /// <summary>
        /// Records serial as the active access type; socketConnected sets 0 for the socket. The UI
        /// work is queued to the dispatcher. sendMSG_NoteToRollBack(1) enables backup and restore
        /// and hides the progress grid.
        /// </summary>
        private void onCommuteConnected(int cilentindex, string conIP, EventArgs e)
        {
            Debug.WriteLine("has connected to the ip " + conIP);
            CMDSender.accestype = 1;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
             new ThreadStart(() =>
             {
                 this.sendMSG_NoteToRollBack(1);
                 refresh.IsEnabled = false;
                 XCover.setLedStatus(XCover.LED_Status.led_green, conLed);
                 conectBtn.Content = "Disconnect";
                 XCoreData.isConnected = true;
             }));
        }

        /// <summary>
        /// Only the first dlen bytes of the buffer are valid, and each one is fed to the frame
        /// parser in arrival order.
        /// </summary>
        private void onCommuteReceiveByte(int cilentindex, byte[] m_rData, int dlen, EventArgs e)
        {
            for (int i = 0; i < dlen; i++)
            {
                recByte(m_rData[i]);
            }
        }

        /// <summary>
        /// device view reflsh
        /// </summary>
        public void clearDevicGrid()
        {
            devInfoList.Clear();
        }

        /// <summary>
        /// Same sequence as onCommuteConnected, except that it marks the socket as the active
        /// access type.
        /// </summary>
        public void socketConnected(string conIP, EventArgs e)
        {
            Debug.WriteLine("has connected to the ip " + conIP);
            CMDSender.accestype = 0;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new ThreadStart(() =>
                {
                    this.sendMSG_NoteToRollBack(1);
                    refresh.IsEnabled = false;
                    XCover.setLedStatus(XCover.LED_Status.led_green, conLed);
                    conectBtn.Content = "Disconnect";
                    XCoreData.isConnected = true;
                }));
        }

        /// <summary>
        /// received cmd  to collect the data track
        /// </summary>
        /// <param name="rdata"></param>
        /// <param name="rlen"></param>
        /// <param name="e"></param>
        public void OnReceiveByte(byte[] rdata, int rlen, EventArgs e)
        {
            // Feeds the first rlen bytes of the socket buffer to the frame parser one at a time.
            for (int i = 0; i < rlen; i++)
            {
                recByte(rdata[i]);
            }
        }

        /// <summary>
        /// record the byte packet which received
        /// </summary>
        /// <param name="ch"></param>
        private void recByte(byte ch)
        {
            // Frames start with three fixed header bytes; byte 3 is the total length, byte 8 the
            // command, and the last byte the end marker. A byte that does not match the expected
            // header byte empties the buffer and is itself dropped, not tried as the start of a
            // new frame.
            if ((m_recCmd.Count() == 0) && (ch != FinalConst.UTRAL_H0)) //check the head 1
            {
                m_recCmd.Clear();
            }
            else if ((m_recCmd.Count() == 1) && (ch != FinalConst.UTRAL_H1))// check the head 2
            {
                m_recCmd.Clear();
            }
            else if ((m_recCmd.Count() == 2) && (ch != FinalConst.UTRAL_H2))
            {
                m_recCmd.Clear();
            }
            else
            {
                m_recCmd.Add(ch);
                // Nothing is checked until bytes 0 to 10 are present, that is, the header, the
                // command, the memory type and the packet number.
                if (m_recCmd.Count < 11)
                {
                    return;
                }
                else if (m_recCmd.Count == m_recCmd[3] && (m_recCmd[m_recCmd.Count - 1] == FinalConst.UTRAL_End))
                {
                    converToData(m_recCmd);
                    m_recCmd.Clear();
                }
                else
                {
                    // Memory export frames are accepted once their count equals the fixed block
                    // length for the memory type in byte 9. Byte 3 and the end marker are not
                    // checked for them; current scene uses the same length as a scene.
                    byte memoryCmd = m_recCmd[CMD_index];
                    switch (memoryCmd)
                    {
                        case FinalConst.CMD_MEMORY_EXPORT:
                            if ((m_recCmd.Count == FinalConst.EpromSeneLength && m_recCmd[9] == (byte)MODE_EXPORT_TYPE.MODE_SCENE) || (m_recCmd.Count == FinalConst.EpromSeneLength && m_recCmd[9] == (byte)MODE_EXPORT_TYPE.MODE_CURRENT_SCENE) || (m_recCmd.Count == FinalConst.EpromFatDSPLength && m_recCmd[9] == (byte)MODE_EXPORT_TYPE.MODE_FATDSP) || (m_recCmd.Count == FinalConst.EpromDfxLength && m_recCmd[9] == (byte)MODE_EXPORT_TYPE.MODE_DFX) || (m_recCmd.Count == FinalConst.EpromGEQLength && m_recCmd[9] == (byte)MODE_EXPORT_TYPE.MODE_GEQ))
                            {
                                converToData(m_recCmd);
                                m_recCmd.Clear();
                            }
                            break;
                        default:
                            // Any other frame that has reached its length byte without the
                            // trailer, or whose length byte is below eleven, can never complete.
                            if (m_recCmd.Count >= m_recCmd[3])
                            {
                                m_recCmd.Clear();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// deal with the presets backup update proses
        /// </summary>
        /// <param name="mpos"></param>
        public void sendMSG_NoteToProgresUpdate(int mpos)
        {
            // Progress position for a backup is the packet number of the block just received.
            OnTransComplete(mpos, FinalConst.MSG_BAR_UPDATE);
        }

        /// <summary>
        /// converte  the data of received to the mixer's memory data
        /// </summary>
        /// <param name="data"></param>
        public void converToData(List<byte> data)
        {
            // Dumps the whole frame to debug output before dispatching on its command byte; frames
            // with other commands do nothing.
            foreach (byte item in data) Debug.Write(item + "-");
            Debug.WriteLine("byte.count:" + data.Count());
            int memoryCmd = data[CMD_index];
            switch (memoryCmd)
            {
                #region backup modle packet
                case FinalConst.CMD_MEMORY_EXPORT:
                    ///MODE_UPDATE
                    byte memoryType = data[9];
                    byte memoryPacket = data[10];
                    int memorynum = 0;
                    // The packet number moves the progress bar before the block is validated. The
                    // bar maximum is MAX_MEMORY_PACKAGE, so the final packet shows 100%.
                    sendMSG_NoteToProgresUpdate(memoryPacket);
                    switch ((MODE_EXPORT_TYPE)memoryType)
                    {
                        case MODE_EXPORT_TYPE.MODE_SCENE:
                            #region Scene Memory
                            // Scene packets 1 to MAX_SENEPRESET_NUM go to slot packet minus one,
                            // so packet 1 fills slot 0. The whole frame, header included, is
                            // stored.
                            if ((memoryPacket >= 1) && (memoryPacket <= FinalConst.MAX_SENEPRESET_NUM) && (data.Count() == FinalConst.EpromSeneLength))
                            {
                                for (int i = 0; i < FinalConst.EpromSeneLength; i++)
                                {
                                    XCoreData.coreData.m_sceneMemory[memoryPacket - 1][i] = data[i];
                                }
                            }
                            break;
                        #endregion
                        case MODE_EXPORT_TYPE.MODE_FATDSP:
                            #region DSP
                            // Packets 25 and 26 go to DSP slots 0 and 1; any other packet number
                            // or frame length leaves the slots untouched.
                            if ((memoryPacket >= 25) && (memoryPacket <= 26) && (data.Count() == FinalConst.EpromFatDSPLength))
                            {
                                memorynum = memoryPacket - 25;
                                for (int i = 0; i < data.Count(); i++)
                                    XCoreData.coreData.m_dspMemory[memorynum][i] = data[i];
                            }
                            break;
                        #endregion
                        case MODE_EXPORT_TYPE.MODE_DFX:
                            #region DFX
                            // Packets 27 and 28 go to DFX slots 0 and 1.
                            if ((memoryPacket >= 27) && (memoryPacket <= 28) && data.Count() == FinalConst.EpromDfxLength)
                            {
                                memorynum = memoryPacket - 27;
                                for (int i = 0; i < data.Count(); i++)
                                    XCoreData.coreData.m_dfxMemory[memorynum][i] = data[i];
                            }
                            break;
                        #endregion
                        case MODE_EXPORT_TYPE.MODE_GEQ:
                            #region GEQ
                            // Only packet 29 with the exact GEQ length fills the GEQ buffer.
                            if (memoryPacket == 29 && data.Count() == FinalConst.EpromGEQLength)
                            {
                                for (int i = 0; i < data.Count(); i++) XCoreData.coreData.m_geqMemory[i] = data[i];
                                Debug.WriteLine("receive geq packnum 29 over........");
                            }
                            break;
                        #endregion
                        case MODE_EXPORT_TYPE.MODE_CURRENT_SCENE:
                            #region CurrentScene
                            Debug.WriteLine("MODE_CURRENT_SCENE");
                            // The current scene is the last block of a backup. fExportMemoryToFile
                            // writes whatever the arrays hold at that moment, so a block that was
                            // rejected keeps its earlier contents in the file. The buttons are
                            // then unlocked.
                            if (memoryPacket == FinalConst.MAX_MEMORY_PACKAGE && data.Count() == FinalConst.EpromSeneLength)
                            {
                                for (int i = 0; i < data.Count(); i++) XCoreData.coreData.m_currentSceneMemory[i] = data[i];
                                fExportMemoryToFile();
                                this.sendMSG_NoteToRollBack(1);
                                this.Dispatcher.InvokeAsync(() =>
                                {
                                    label.Content = "Backup All Presets Complete";
                                });
                                Debug.WriteLine("receive currentscene packnum 30 over........");
                            }
                            break;
                        #endregion
                        default:
                            break;

                    }
                    break;
                #endregion

                #region update modle packet
                // Each import acknowledgement names the block the mixer just accepted, and the
                // handler sends the next one. A restore therefore steps through scenes, two DSP
                // blocks, two DFX blocks, GEQ and then the current scene, one acknowledgement at a
                // time.
                case FinalConst.CMD_MEMORY_ImportReturn:
                    byte memoryTypeU = data[9];
                    byte memoryPacketU = data[10];
                    sendMSG_NoteToProgresMemimport(memoryPacketU);
                    ///MODE_MEMORY_IMPORT_PROCEED
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        // The restore indicator shown by restorePresets is hidden as soon as the
                        // first acknowledgement arrives.
                        syncrestore.Visibility = Visibility.Hidden;
                    });
                    switch ((MODE_EXPORT_TYPE)memoryTypeU)
                    {
                        case MODE_EXPORT_TYPE.MODE_SCENE: //scence
                            // An acknowledgement for scene n sends sendCMD_MemoryImport_Scence(n);
                            // restorePresets starts the chain with argument 0. After the last
                            // scene, the first DSP block follows.
                            if (memoryPacketU >= 1 && memoryPacketU < FinalConst.MAX_SENEPRESET_NUM)
                            {
                                CMDSender.sendCMD_MemoryImport_Scence(memoryPacketU);
                            }
                            else if (memoryPacketU == FinalConst.MAX_SENEPRESET_NUM)
                            {
                                CMDSender.sendCMD_MemoryImport_FatChanel(0);
                            }
                            else if (memoryPacketU == FinalConst.MAX_MEMORY_PACKAGE)
                            {
                                System.Diagnostics.Debug.WriteLine("memory import over.............................");
                            }
                            break;
                        case MODE_EXPORT_TYPE.MODE_FATDSP: //DSP
                            // Acknowledgement 25 sends the second DSP block, and 26 moves on to
                            // the first DFX block.
                            if (memoryPacketU == 25)
                            {
                                CMDSender.sendCMD_MemoryImport_FatChanel(1);
                            }
                            else if (memoryPacketU == 26)
                            {
                                CMDSender.sendCMD_MemoryImport_DFX(0);
                            }
                            break;
                        case MODE_EXPORT_TYPE.MODE_DFX: //DFX
                            // Acknowledgement 27 sends the second DFX block, and 28 moves on to
                            // GEQ.
                            if (memoryPacketU == 27)
                            {
                                CMDSender.sendCMD_MemoryImport_DFX(1);
                            }
                            else if (memoryPacketU == 28)
                            {
                                CMDSender.sendCMD_MemoryImport_GEQ();
                            }
                            break;
                        case MODE_EXPORT_TYPE.MODE_GEQ: //GEQ
                            // After GEQ, the current scene is the last block sent.
                            if (memoryPacketU == 29)
                            {
                                CMDSender.sendCMD_MemoryImport_CurrentScence();
                            }
                            break;
                        case MODE_EXPORT_TYPE.MODE_CURRENT_SCENE: //current scence
                            if (memoryPacketU == FinalConst.MAX_MEMORY_PACKAGE)
                            {
                                this.sendMSG_NoteToRollBack(1);
                            }
                            break;
                    }
                    // The final packet number unlocks the buttons and reports completion, whatever
                    // memory type the acknowledgement carries.
                    if (memoryPacketU == FinalConst.MAX_MEMORY_PACKAGE)
                    {
                        this.sendMSG_NoteToRollBack(1);
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            label.Content = "Restore All Presets Complete";
                        });
                    }
                    break;
                    #endregion

            }
        }

        #region memory import update
        private void sendMSG_NoteToProgresMemimport(int mpos)
        {
            // Restore progress uses the acknowledged packet number as the bar position.
            OnTransComplete(mpos, FinalConst.MSG_BAR_MemImport);
        }
        #endregion

        /// <summary>
        /// cover all 24 scenes + 2 DSP + 2 DFX + 1 GEQ + 1 currentscene data to the swap_u8memory[] data
        /// </summary>

        private void fExportMemoryToFile()
        {
            // Nothing is written when no backup path has been chosen.
            if (data.mmemoryFilePath.Trim().Length < 1)
            {
                return;
            }
            // FileMode.Create replaces an existing file. Layout: header text, MAX_SENEPRESET_NUM
            // scenes, two DSP blocks, two DFX blocks, GEQ, then the current scene. LoadMemoryFile
            // reads this back in the same order, skipping a 16-byte header.
            FileStream stream = new FileStream(data.mmemoryFilePath, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.Default.GetBytes(FinalConst.MEMORY_FILE_HEADER));
            for (int scenenum = 0; scenenum < FinalConst.MAX_SENEPRESET_NUM; scenenum++)
            {
                writer.Write(XCoreData.coreData.m_sceneMemory[scenenum]);
            }
            for (int i = 0; i < 2; i++)
            {
                writer.Write(XCoreData.coreData.m_dspMemory[i]);
            }
            for (int i = 0; i < 2; i++)
            {
                writer.Write(XCoreData.coreData.m_dfxMemory[i]);
            }
            writer.Write(XCoreData.coreData.m_geqMemory);
            writer.Write(XCoreData.coreData.m_currentSceneMemory);
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Fucntion Bt Logic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void conectBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles. For LAN the socket is always disconnected first, and
            // XCoreData.isConnected decides whether this click only disconnects or goes on to
            // connect.
            generateType = 0;
            m_recCmd.Clear();
            Button conBtn = (Button)sender;
            try
            {
                if (connectionType == Device_AccesType.Device_Lan)
                {
                    IoSocketProces.ioProc.Disconnect();
                    if (XCoreData.isConnected)
                    {

                        progrid.Visibility = Visibility.Hidden;
                        syncrestore.Visibility = Visibility.Hidden;
                        conBtn.Content = "Connect";
                        label.Content = "";
                        IoSocketProces.ioProc.Disconnect();
                        refresh.IsEnabled = true;
                        XCover.setLedStatus(XCover.LED_Status.led_default, conLed);
                        Debug.WriteLine("socket disconnnect now");
                        XCoreData.isConnected = false;

                    }
                    else
                    {
                        // For LAN the address comes from the text box, so a typed address works as
                        // well as a scanned one.
                        string ip = connectionInfo.Text.Trim();
                        //判断是否为空
                        if (string.IsNullOrEmpty(ip))
                        {
                            MessageBox.Show("Ip cannot be empty");
                            connectionInfo.Focus();
                            return;
                        }
                        //判断是否符合规范
                        if (!UtilCover.IPCheck(ip))
                        {
                            MessageBox.Show("Ip inputed is invalided");
                            connectionInfo.Clear();
                            connectionInfo.Focus();
                            return;
                        }
                        if (IoSocketProces.ioProc != null)
                        {
                            clearDevicGrid();
                            // A connection is attempted only when the target is in the same subnet
                            // as this computer's address; otherwise the socket is closed and a
                            // warning is shown.
                            if (IPProces.isInSameSubnet(IPProces.getIPAddress(), ip))
                                IoSocketProces.ioProc.connectWithIP(ip);
                            else
                            {
                                IoSocketProces.ioProc.Disconnect();
                                MessageBox.Show("Detected multiple network cards !");
                                return;
                            }
                        }

                    }
                }
                else
                {
                    try
                    {
                        // Closes any open serial link first; errors are ignored so that a port
                        // that is already closed does not stop the toggle.
                        ComCilent.comCilent.disConnect();
                    }
                    catch { }
                    // For serial, the button caption, not the connected flag, decides whether this
                    // click disconnects.
                    if (conBtn.Content.ToString() != "Connect")
                    {
                        progrid.Visibility = Visibility.Hidden;
                        syncrestore.Visibility = Visibility.Hidden;
                        XCoreData.isConnected = false;
                        refresh.IsEnabled = true;
                        label.Content = "";
                        conBtn.Content = "Connect";
                        XCover.setLedStatus(XCover.LED_Status.led_default, conLed);
                        try
                        {
                            ComCilent.comCilent.disConnect();
                        }
                        catch { }
                    }
                    else
                    {
                        //判断是否为空
                        if (string.IsNullOrEmpty(connevtCom))
                        {
                            MessageBox.Show("Com cannot be empty");
                            connectionInfo.Focus();
                            return;
                        }

                        if (ComCilent.comCilent != null)
                        {
                            clearDevicGrid();
                            try
                            {
                                // Connect failures are reported to the user. Success is signalled
                                // later through onCommuteConnected, which updates the button and
                                // LED.
                                ComCilent.comCilent.connect(connevtCom);
                            }
                            catch (Exception cept)
                            {
                                MessageBox.Show("Com connect failed.\t" + cept.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ept)
            {
                // Other errors in either branch are only written to debug output.
                Debug.WriteLine(" proces error  {0}", ept.ToString());
            }
        }


        /// <summary>
        /// Function Update Logic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void restorePresets(object sender, RoutedEventArgs e)
        {
            // Does nothing when not connected; backupPresets shows a message in that case instead.
            if (XCoreData.isConnected)
            {
                setActiveBtn();
                setBarMaxPos(FinalConst.MAX_MEMORY_PACKAGE);
                // The file is confirmed, picked and loaded into the memory arrays before anything
                // is sent. Only then are the buttons locked (rollback 0) and the first scene
                // import sent; converToData chains the remaining blocks.
                if (LoadMemoryFile())
                {
                    generateType = 0;
                    this.m_recCmd.Clear();
                    setBarPos(0);
                    this.sendMSG_NoteToRollBack(0);
                    data.mStatusNote = Status_Note.Status_memoryExportFinish;
                    progrid.Visibility = this.Visibility;
                    l1.Content = "Computer";
                    l2.Content = "Mixer";
                    CMDSender.sendCMD_MemoryImport_Scence(0);
                    label.Content = "";
                    syncrestore.Visibility = Visibility.Visible;
                }
                else
                {
                    // A cancelled dialog or a file of the wrong size unlocks the buttons again.
                    syncrestore.Visibility = Visibility.Hidden;
                    this.sendMSG_NoteToRollBack(1);
                }
            }

        }

        /// <summary>
        /// restore presets
        /// </summary>
        /// <returns></returns>
        private bool LoadMemoryFile()
        {
            openDlg.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            openDlg.CheckFileExists = true;
            bool flags = false;
            // Declining the overwrite prompt returns false before any file dialog opens.
            MessageBoxResult result = MessageBox.Show("Are you sure you want to overwrite all presets in your mixer?", "Restore all presets to mixer", System.Windows.MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                if (openDlg.ShowDialog() == true)
                {
                    string filepath = openDlg.FileName;
                    int fileInt = (int)(IOBinaryOperation.fileLength(filepath));
                    int byteLen = 128976; //16+(4612*24)+(2892*2)+(2300*2)+3276+4612 = 16+110688+5784+4600+3276+4612= 128976
                    // Only a file of exactly the expected size is parsed; any other size returns
                    // false without a message.
                    if (fileInt == byteLen)
                    {
                        byte[] filebytes = IOBinaryOperation.readBinaryFile(filepath, fileInt);
                        data.mStatusNote = Status_Note.Status_memoryImportFinish;
                        // Reading starts after the 16-byte header, which is not compared with
                        // MEMORY_FILE_HEADER, and memorySpots advances through the blocks in the
                        // order fExportMemoryToFile wrote them.
                        int memorySpots = 16;
                        //scence
                        for (int i = 0; i < FinalConst.MAX_SENEPRESET_NUM; i++)
                        {
                            for (int j = 0; j < FinalConst.EpromSeneLength; j++)
                            {
                                XCoreData.coreData.m_sceneMemory[i][j] = filebytes[memorySpots++];
                            }
                            Debug.WriteLine("m_sceneMemory:" + BitConverter.ToString(XCoreData.coreData.m_sceneMemory[i]));
                        }
                        //dsp
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < FinalConst.EpromFatDSPLength; j++)
                            {
                                XCoreData.coreData.m_dspMemory[i][j] = filebytes[memorySpots++];
                            }
                            Debug.WriteLine("m_dspMemory:" + BitConverter.ToString(XCoreData.coreData.m_dspMemory[i]));
                        }
                        //fx
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < FinalConst.EpromDfxLength; j++)
                            {
                                XCoreData.coreData.m_dfxMemory[i][j] = filebytes[memorySpots++];
                            }
                            Debug.WriteLine("m_dfxMemory:" + BitConverter.ToString(XCoreData.coreData.m_dfxMemory[i]));
                        }
                        //geq
                        for (int j = 0; j < FinalConst.EpromGEQLength; j++)
                        {
                            XCoreData.coreData.m_geqMemory[j] = filebytes[memorySpots++];
                        }
                        Debug.WriteLine("m_geqMemory:" + BitConverter.ToString(XCoreData.coreData.m_geqMemory));
                        //currentscene
                        for (int i = 0; i < FinalConst.EpromSeneLength; i++)
                        {
                            XCoreData.coreData.m_currentSceneMemory[i] = filebytes[memorySpots++];
                        }
                        Debug.WriteLine("m_currentSceneMemory:" + BitConverter.ToString(XCoreData.coreData.m_currentSceneMemory));
                        flags = true;
                    }

                }
            }

            return flags;
        }

        private void setBarMaxPos(int mpc)
        {
            // Resets the bar to zero along with the new maximum.
            pbar.Maximum = mpc;
            pbar.Value = 0;
        }

        /// <summary>
        /// Function Export Logic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backupPresets(object sender, RoutedEventArgs e)
        {
            if (!XCoreData.isConnected)
            {
                MessageBox.Show("Not connected to device.");
            }
            else
            {
                setBarMaxPos(FinalConst.MAX_MEMORY_PACKAGE);
                // The save path is chosen before the export command is sent, so cancelling the
                // dialog sends nothing.
                if (ExportMemoryToFile())
                {
                    generateType = 0;
                    this.m_recCmd.Clear();
                    this.syncrestore.Visibility = Visibility.Hidden;
                    setActiveBtn();
                    setBarPos(0);
                    progrid.Visibility = Visibility.Visible;
                    l1.Content = "Mixer";
                    l2.Content = "Computer";
                    // Locks the buttons and shows the progress grid. A single export command then
                    // makes the mixer stream every block, and recByte and converToData store them.
                    sendMSG_NoteToRollBack(0);
                    data.mStatusNote = Status_Note.Status_memoryImportFinish;
                    CMDSender.sendCMD_MemoryExport();
                    label.Content = "";
                }


            }
        }

        /// <summary>
        /// deal with the backup request
        /// </summary>
        /// <param name="flag"></param>
        public void sendMSG_NoteToRollBack(int flag)
        {
            // A flag of 1 unlocks backup and restore and hides the progress grid; 0 locks them and
            // shows it.
            OnTransComplete(flag, FinalConst.MSG_MEMRP_CANCEL);
        }

        public void setMemoryLock(bool sts)
        {
            // Queued to the dispatcher so it can be called from the transport receive handlers.
            this.Dispatcher.InvokeAsync(() =>
            {
                update.IsEnabled = sts;
                backup.IsEnabled = sts;
                progrid.Visibility = (sts == true ? Visibility.Hidden : Visibility.Visible);
            });
        }

        public void setActiveBtn()
        {
            // Enables or disables both memory buttons to match the connected flag.
            if (!XCoreData.isConnected)
            {
                update.IsEnabled = false;
                backup.IsEnabled = false;
            }
            else
            {
                update.IsEnabled = true;
                backup.IsEnabled = true;
            }
        }
        /// <summary>
        /// while the operations is complete
        /// </summary>
        /// <param name="WParam"></param>
        /// <param name="LParam"></param>
        public void OnTransComplete(int WParam, int LParam)
        {
            // LParam picks the action and WParam carries its value. Every branch is queued to the
            // dispatcher because callers include the receive handlers.
            switch (LParam)
            {
                case FinalConst.MSG_MEMRP_CANCEL:
                    this.Dispatcher.InvokeAsync(() =>
                   {
                       this.setMemoryLock(WParam == 1);
                   });
                    break;
                case FinalConst.MSG_BAR_UPDATE:
                    this.Dispatcher.InvokeAsync(() =>
                  {
                      this.setBarPos(WParam);
                      // The backup progress grid is hidden when the position reaches max.
                      if (WParam == max)
                      {
                          progrid.Visibility = Visibility.Hidden;
                      }

                  });
                    break;
                case FinalConst.MSG_BAR_MemImport:
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        this.setBarPos(WParam);
                        // A restore hides the progress grid when the final packet is acknowledged.
                        if (WParam == FinalConst.MAX_MEMORY_PACKAGE)
                        {
                            progrid.Visibility = Visibility.Hidden;
                        }
                    });
                    break;
            }
        }
        private void setBarPos(int mpc)
        {
            pbar.Value = mpc;
            // The percentage is truncated, not rounded. With a maximum of 30, position 15 shows
            // 50% and position 7 shows 23%.
            pbartext.Content = (int)((pbar.Value / pbar.Maximum) * 100) + "%";
        }

        /// <summary>
        /// save file dialog
        /// </summary>
        /// <returns></returns>
        private bool ExportMemoryToFile()
        {
            saveDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            saveDlg.Filter = "MemoryExportFile|*.ept";
            saveDlg.OverwritePrompt = true;
            if (saveDlg.ShowDialog() == true)
            {
                // The path is kept in data until the current-scene block arrives and
                // fExportMemoryToFile writes the file.
                data.mmemoryFilePath = saveDlg.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// about menuItem listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The same about window instance is shown each time, owned by this window.
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The socket is cleared first; Environment.Exit then ends the whole process, including
            // scanner and transport threads.
            IoSocketProces.ioProc.clearSocket();
            Environment.Exit(0);
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // The connect button stays disabled and the address is blank until onScanStop reports
            // the new scan's result.
            conectBtn.IsEnabled = false;
            connectionInfo.Text = "";
            deviceScaner.startScan();
        }
    }

}
