/// <summary>
/// RoleProxy.stateInMap as the map controls read it: Idle (0) is a role free to walk, the only
/// state in which direction keys move it.
/// </summary>
public enum EnRoleStateInMap
{
    Idle = 0,
}
