namespace PokeMon
{
    /// <summary>
    /// The container an item of a SaveableDataMgr sits in; the value indexes its four container
    /// lists, so it stays within 0..3.
    /// </summary>
    public enum EContainerType
    {
        Bag = 0,
    }

    /// <summary>
    /// Kind of entity, sent as "t" in an entity id. 0 is left for the system id
    /// (EntityIdData.sys).
    /// </summary>
    public enum EntityType
    {
        Role = 1,
        Npc = 2,
        MapArea = 3,
        MapObj = 4,
        FollowPet = 5,
    }

    /// <summary>
    /// Chat channel, sent as "ch". Local chat is the default channel, so both names share one
    /// value: a local message comes back on the default channel and is shown with the public chat.
    /// </summary>
    public enum EChannel
    {
        Default = 0,
        Local = 0,
        World = 1,
        Whisper = 2,
    }

    /// <summary>
    /// Who moves the main role: the player (the default), the server (while a script locks the
    /// role, or when the server says so with "num"), or a client-side script path, which hands
    /// control back to the player when it ends.
    /// </summary>
    public enum EMoveCtrlBy
    {
        Client = 0,
        Server = 1,
        ClientScript = 2,
    }

    /// <summary>
    /// Kind of step; RoleClothPreview keeps the last one.
    /// </summary>
    public enum EMoveAct
    {
    }

    /// <summary>
    /// Kind of a fight participant's owner, sent as "tp" and "owner_type"; owners are matched by
    /// kind and serial together, so a role and an NPC with the same serial stay apart.
    /// </summary>
    public enum FighterType
    {
        Role = 0,
        Npc = 1,
    }
}
