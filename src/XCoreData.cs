/*
 * Holds the device's EEPROM images in one lazily created shared instance reached through
 * shareData. The images are 24 scene images, two DSP segments, two effect segments, one GEQ image
 * and the current scene. Every buffer is allocated at its FinalConst length when the instance is
 * created, so the import senders can copy them whole. The send methods only forward to CMDSender.
 */
using System;

namespace digiMIX18
{
    class XCoreData
    {
        public string[] m_fileWareVer;
        public const UInt16 F16Header = 0xff00;
        public UInt16 APP_ID { get; set; }
        public UInt16 Device_ID { get; set; }
        public UInt16 backDevice_ID { get; set; }
        public UInt16 devid1763;
        public static Boolean isConnected = false;
        /// <summary>
        /// CMDSender reads this field directly, so it stays null until shareData is first called.
        /// </summary>
        public static XCoreData coreData = null;
 
        public byte[][] m_sceneMemory = new byte[FinalConst.MAX_SENEPRESET_NUM][];
        public byte[][] m_dspMemory = new byte[2][];
        public byte[][] m_dfxMemory = new byte[2][];
        public byte[] m_geqMemory = new byte[FinalConst.EpromGEQLength];
        public byte[] m_currentSceneMemory = new byte[FinalConst.EpromSeneLength];
        public byte[] m_updateFlag;

        /// <summary>
        /// Jagged slots are filled here so each image has its full EEPROM length from the start.
        /// </summary>
        public XCoreData()
        {
            for (int i = 0; i < FinalConst.MAX_SENEPRESET_NUM; i++)
            {
                m_sceneMemory[i] = new byte[FinalConst.EpromSeneLength];
            }
            for (int i = 0; i < 2; i++)
            {
                m_dspMemory[i] = new byte[FinalConst.EpromFatDSPLength];
            }
            for (int i = 0; i < 2; i++)
            {
                m_dfxMemory[i] = new byte[FinalConst.EpromDfxLength];
            }
        }

        /// <summary>
        /// The first call creates the instance, and later calls return that same object.
        /// </summary>
        public static XCoreData shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
            return coreData;
        }
        public void send_StorePresets()
        {
            CMDSender.sendCMD_StorePresets();
        }
        public void send_BackupPresets()
        {
            CMDSender.sendCMD_BackupPresets();
        }

    }
}
