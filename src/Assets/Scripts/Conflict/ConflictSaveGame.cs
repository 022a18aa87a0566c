using NowhereProphet.Save;

namespace NowhereProphet.Conflict
{
    // Save game of a running conflict. The conflict's state lives in ConflictData's raw data and is written as its serialized state.
    public class ConflictSaveGame : SaveGame<ConflictData>
    {
        public ConflictSaveGame()
        {
            name = Config.conflictDataSaveName;
        }

        protected override void Serialize()
        {
            ConflictData data = saveObject as ConflictData;
            if (data != null) decrypted = data.GetSerializedState();
        }

        protected override void Deserialize()
        {
            ConflictData data = saveObject as ConflictData;
            if (data != null) data.DeserializeState(decrypted);
        }
    }
}
