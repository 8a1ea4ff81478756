/*
 * Holds the application's preset tables: 48 DSP, 104 effect, 48 GEQ and 24 scene slots, each 16
 * bytes. It also keeps an update flag, a status-note object and the path of the memory file.
 */
using CommLibrary;
namespace digiMIX18
{
   public class Data
    {
        public bool isCanUpdate;
        /// <summary>
        /// Only the outer arrays are created here; the constructor fills every slot, so no entry is
        /// null afterwards.
        /// </summary>
        public byte[][] m_DSPPreset = new byte[FinalConst.MAX_DSPPRESET_NUM][];
        public byte[][] m_FXPPreset = new byte[FinalConst.MAX_DFXPRESET_NUM][];
        public byte[][] m_GEQPreset = new byte[FinalConst.MAX_GEQPRESET_NUM][];
        public byte[][] m_scenPreset = new byte[FinalConst.MAX_SENEPRESET_NUM][];

        public Status_Note mStatusNote;
        #region memory
        public string mmemoryFilePath;
        #endregion

        public Data()
        {
            for (int i = 0; i < FinalConst.MAX_DSPPRESET_NUM; i++)
            {
                m_DSPPreset[i] = new byte[16];
            }
            for (int i = 0; i < FinalConst.MAX_DFXPRESET_NUM; i++)
            {
                m_FXPPreset[i] = new byte[16];
            }
            for (int i = 0; i < FinalConst.MAX_GEQPRESET_NUM; i++)
            {
                m_GEQPreset[i] = new byte[16];
            }
            for (int i = 0; i < FinalConst.MAX_SENEPRESET_NUM; i++)
            {
                m_scenPreset[i] = new byte[16];
            }
        }
    }
}
