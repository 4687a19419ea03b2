/// <summary>
/// RoleProxy.stateInMap values as the overhead status icon reads them (RoleMonitor compares the
/// int directly): Freedom is the idle, free-to-walk state 0; FindBattle shows the "vs" animation,
/// Interactive the npc_interactive icon.
/// </summary>
public static class EnumEntityMapState
{
	public const int Freedom = (int)EnRoleStateInMap.Idle;
	public const int FindBattle = 1;
	public const int Interactive = 2;
}
