using LitJson;

namespace PokeMon
{
    /// <summary>
    /// A record that travels as JSON: to and from the server, into the save tables and through the
    /// JSON round trips used to copy records (Clone, ReplaceData, previews).
    /// </summary>
    public interface JsonableData
    {
        JsonData ToJsonData();
        void FromJsonData(JsonData jsonData);
    }

    /// <summary>
    /// A record that is kept in a database table; its owner saves it with these statements.
    /// </summary>
    public interface ISqlData
    {
        string GetSqlInsert();
        string GetSqlUpdate();
        string GetSqlDelete();
    }

    /// <summary>
    /// Owner of the record managers (RoleObjDataMgr, GuidObjDataMgr, PetMgr, ...). GetUID stamps
    /// new records; each change in a manager is reported so the owner can save or forward it.
    /// </summary>
    public interface ISqlDataOwner
    {
        int GetUID();
        void OnDataNew(ISqlData data);
        void OnDataUpdate(ISqlData data);
        void OnDataRemove(ISqlData data);
    }

    /// <summary>
    /// What the role buffs read from their role to time themselves: the step count, the map the
    /// role is on and the play time.
    /// </summary>
    public interface IRole
    {
        int GetCurStep();
        int GetMapId();
        int GetPlayTime();
    }
}
