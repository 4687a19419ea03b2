namespace PokeMon
{
    /// <summary>
    /// FightProxy.fightType values: a wild pet (0), an NPC trainer (1) or another player (2).
    /// </summary>
    public static class EFightType
    {
        public const int Normal = 0;
        public const int PVE = 1;
        public const int PVP = 2;
    }

    /// <summary>
    /// FightAction.action values: 2 uses an item.
    /// </summary>
    public enum EFightAction
    {
        useItem = 2,
    }

    /// <summary>
    /// The fight action a player sends to give up the fight; it follows the EFightAction values.
    /// </summary>
    public enum FightActionType
    {
        FA_SURRENDER = 4,
    }

    /// <summary>
    /// EvolutionInfo.evo_type values the client acts on: a mega evolution, triggered by the held
    /// item named in param[0].
    /// </summary>
    public static class EvolutionType
    {
        public const int mega_evo = 8;
    }
}
