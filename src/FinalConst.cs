/*
 * Shared constants for preset counts, window-message IDs, memory command codes and EEPROM image
 * sizes used across the sender and data classes.
 */
namespace digiMIX18
{
    public class FinalConst
    {
        
        public const int MAX_DSPPRESET_NUM = 48;
        public const int MAX_DFXPRESET_NUM = 104;
        public const int MAX_GEQPRESET_NUM = 48;
        public const int MAX_SENEPRESET_NUM = 24;
        public const int MSG_MEMRP_CANCEL = 407;
        public const int CMD_MEMORY_ImportReturn = 0x30;
        public const int CMD_MEMORY_EXPORT = 0x2f;
        public const int MSG_BAR_MemImport = 411;
        /// <summary>
        /// These lengths size the XCoreData image buffers and the import frames copied from them,
        /// so changing one changes both.
        /// </summary>
        public const int EpromSeneLength = 4612;
        public const int EpromFatDSPLength = 2892;
        public const int EpromDfxLength = 2300;
        public const int MAX_MEMORY_PACKAGE = 30;
        public const int CMD_MEMORY_IMPORT = 0x31;
        public const int EpromGEQLength = 3276;
        public const int MSG_BAR_UPDATE = 406;
        public const string MEMORY_FILE_HEADER = "T20MemoryExport-";

        /// <summary>
        /// These are static fields rather than constants, so they can be reassigned at runtime;
        /// LEN_STORE_PRESETS works out to 11.
        /// </summary>
        public static byte UTRAL_H0 = 1, UTRAL_H1 = 0x20, UTRAL_H2 = 3, UTRAL_End = 0x40;
        public static int LEN_STORE_PRESETS = 7+1+2+1;
        public static int TYPE_STORE_PRESETS = 0x2F;
    }

}
