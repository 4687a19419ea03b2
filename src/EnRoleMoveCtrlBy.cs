/// <summary>
/// Who moves the main role, numbered as PokeMon.EMoveCtrlBy: Normal (0) is the player's own
/// control, the only state in which the map's interaction buttons are offered.
/// </summary>
public enum EnRoleMoveCtrlBy
{
    Normal = 0,
}
