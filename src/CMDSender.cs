/*
 * Routes raw frames to either the serial client or the network client, and builds the device
 * commands sent through them. Store and backup frames are built with LCommand. Memory-import
 * frames are copies of images held in the XCoreData singleton with the command byte swapped in.
 * The export frame is assembled by hand. Import methods read XCoreData.coreData directly, so
 * XCoreData.shareData must have run first or they throw on a null reference.
 */
using System;
using System.Diagnostics;

using CommLibrary;

namespace digiMIX18
{
    class CMDSender
    {
        /// <summary>
        /// A value of 1 selects ComCilent; any other value sends through IoSocketProces.
        /// </summary>
        public static int accestype = 0;
        public static int appID = 1;
        public static int deviceID = 1;
        public static void Sendbyte(byte[] data)
        {
            if (accestype == 1)
            {
                System.Diagnostics.Debug.WriteLine("ComCilent");
                ComCilent.comCilent.sendByte(data);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("NetCilent");
                IoSocketProces.ioProc.sendByte(data);
            }
        }

        public static void sendCMD_StorePresets()
        {
            int len = FinalConst.LEN_STORE_PRESETS;
            LCommand lCmd = new LCommand(len, FinalConst.TYPE_STORE_PRESETS);
            lCmd.ID_Machine = appID;
            lCmd.Device_ID = deviceID;
            byte[] data = lCmd.getPackage_withoutDataArray();
            IPProces.printAryByte("send store presets:-- ", data);
            CMDSender.Sendbyte(data);
        }

        public static void sendCMD_BackupPresets()
        {
            // Backup uses the same type code as store; only the frame length, two bytes longer,
            // tells them apart.
            int len = FinalConst.LEN_STORE_PRESETS+2;
            LCommand lCmd = new LCommand(len, FinalConst.TYPE_STORE_PRESETS);
            lCmd.ID_Machine = appID;
            lCmd.Device_ID = deviceID;
            byte[] data = lCmd.getPackage_withoutDataArray();
            IPProces.printAryByte("send backup presets:-- ", data);
            CMDSender.Sendbyte(data);
        }
        public static void sendCMD_MemoryImport_Scence(int sindex)
        {
            // Out-of-range indices are ignored silently; valid scene slots are 0 to 23.
            if (sindex<0 || sindex>=FinalConst.MAX_SENEPRESET_NUM)
            {
                return;
            }
            int len = FinalConst.EpromSeneLength;
            byte[] data = new byte[len];
            // The image is copied first, so writing the command byte below leaves the stored scene
            // unchanged.
            Array.Copy(XCoreData.coreData.m_sceneMemory[sindex], data, len);
            // Offset 8 holds the command in these frames, matching the hand-built export frame.
            data[8] = FinalConst.CMD_MEMORY_IMPORT;
            IPProces.printAryByte("sendCMD_MemoryImport_Scence:-- ", data);
            Sendbyte(data);
        }
        public static void sendCMD_MemoryImport_FatChanel(int segindex)
        {
            // Only two segments, 0 and 1, are allocated in XCoreData.
            if (segindex < 0 ||segindex>1)
            {
                return;
            }
            int len = FinalConst.EpromFatDSPLength;
            byte[] data = new byte[len];
            Array.Copy(XCoreData.coreData.m_dspMemory[segindex], data, len);
            data[8] = FinalConst.CMD_MEMORY_IMPORT;
            IPProces.printAryByte("sendCMD_MemoryImport_FatChanel:-- ", data);
            Sendbyte(data);
        }
        public static void sendCMD_MemoryImport_DFX(int segindex)
        {
            if (segindex < 0 || segindex > 1)
            {
                return;
            }
            int len = FinalConst.EpromDfxLength;
            byte[] data = new byte[len];
            Array.Copy(XCoreData.coreData.m_dfxMemory[segindex], data, len);
            data[8] = FinalConst.CMD_MEMORY_IMPORT;
            IPProces.printAryByte("sendCMD_MemoryImport_DFX:-- ", data);
            Sendbyte(data);
        }
        public static void sendCMD_MemoryImport_GEQ()
        {
            int len = FinalConst.EpromGEQLength;
            byte[] data = new byte[len];
            Array.Copy(XCoreData.coreData.m_geqMemory, data, len);
            data[8] = FinalConst.CMD_MEMORY_IMPORT;
            IPProces.printAryByte("sendCMD_MemoryImport_GEQ:-- ", data);
            Sendbyte(data);
        }
        public static void sendCMD_MemoryImport_CurrentScence()
        {
            int len = FinalConst.EpromSeneLength;
            byte[] data = new byte[len];
            Array.Copy(XCoreData.coreData.m_currentSceneMemory, data, len);
            data[8] = FinalConst.CMD_MEMORY_IMPORT;
            IPProces.printAryByte("sendCMD_MemoryImport_CurrentScence:-- ", data);
            Sendbyte(data);
        }
        public static void sendCMD_MemoryExport()
        {
            // Unlike ByteX, this frame has a single length byte. IDs are split in decimal, so
            // appID 205 becomes bytes 2 and 5, and byte 9 stays 0.
            int len = 11;
            byte[] data = new byte[len];
            data[0] = FinalConst.UTRAL_H0;
            data[1] = FinalConst.UTRAL_H1;
            data[2] = FinalConst.UTRAL_H2;
            data[3] = (byte)len;

            data[4] = (byte)(appID / 100);
            data[5] = (byte)(appID % 100);

            data[6] = (byte)(deviceID / 100);
            data[7] = (byte)(deviceID % 100);

            data[8] = FinalConst.CMD_MEMORY_EXPORT;

            data[9] = 0;

            data[10] = FinalConst.UTRAL_End;

            IPProces.printAryByte("sendCMD_MemoryExport:-- ", data);
            Sendbyte(data);
        }

        public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD)
        {
            // The target is found by window class name; if no window matches, nothing is sent.
            IntPtr phd = MessageHelper.FindWindow(strClass, null);
            if (phd == IntPtr.Zero)
            {
                System.Diagnostics.Debug.WriteLine("No find the window,or the handle is null");
                return;
            }
            // Only the two command values travel in the structure; hData is zero because this
            // message carries no payload.
            COPYDATASTRUCT recCopy ;
            recCopy = new COPYDATASTRUCT();
            recCopy.preWph = hCMD;
            recCopy.preWpl = lCMD;
            recCopy.hData =  IntPtr.Zero;
            MessageHelper.SendMessage(phd, MSG, IntPtr.Zero, ref recCopy);
        }

    }
}
