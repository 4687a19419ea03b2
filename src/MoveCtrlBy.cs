using PokeMon;

namespace GameLogic
{
    /// <summary>
    /// Names for RoleProxy.moveCtrlBy as the map controls read it: MainRole is the player steering
    /// the main role from this client.
    /// </summary>
    public static class MoveCtrlBy
    {
        public const EMoveCtrlBy MainRole = EMoveCtrlBy.Client;
    }
}
