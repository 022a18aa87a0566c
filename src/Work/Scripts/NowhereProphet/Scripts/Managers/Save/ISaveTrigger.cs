/*
 * Save-system hooks to load (optionally from a backup), save or delete, each returning a bool.
 */
namespace NowhereProphet.Save
{
    public interface ISaveTrigger
    {
        bool TriggerLoad(bool loadBackup);

        bool TriggerSave();

        bool TriggerDeleteSave();
    }
}
