/*
 * Declares enumerations for mixer parameter export sources, preset and memory status notices, and
 * update results.
 */
namespace digiMIX18
{
    /// <summary>
    /// Stored as a byte. Values 1 to 5 are consecutive codes written in binary, not combinable
    /// flags. No member has value 0, so a default instance matches no name.
    /// </summary>
    public enum MODE_EXPORT_TYPE : byte
    {
        MODE_FATDSP = 0b0001,    //!< パラメーターは現在のミキサー(FATDSP CH)
        MODE_GEQ = 0b0010,    //!< パラメーターは現在のミキサー(GEQ CH)
        MODE_DFX = 0b0011,    //!< パラメーターは現在のミキサー(DFX CH)
        MODE_SCENE = 0b0100,    //!< パラメーターはデータベースのSCENE
        MODE_CURRENT_SCENE = 0b0101,    //!< パラメーターはデータベースのSCENE
    }

    public enum Status_Note
    {
        Status_loadList = 0,            //!< プリセットリストを取得
        Status_nameSaved,               //!< プリセットの名前が保存されました
        Status_presetSaveToPC,          //!< プリセットがパソコン内に保存されました
        Status_presetDelateFinish,      //!< プリセットが削除されました
        Status_presetLoadedFinish,      //!< プリセットが読み込まれました
        Status_memoryImportFinish,      //!< メモリがデータベースにインポートされました
        Status_memoryExportFinish,      //!< メモリがデータベースにエキスポートされました
    };

    /// <summary>
    /// Zero means the state has not been checked, so an unset field reads as UPDATE_NO_BEGIN.
    /// </summary>
    public enum UPDATE_STATUS
    {
        UPDATE_NO_BEGIN = 0,            //!< アップデート状態を確認していない
        UPDATE_SUCESS,                  //!< 更新に成功
        UPDATE_FAILER,                  //!< 更新に失敗

    }
}
