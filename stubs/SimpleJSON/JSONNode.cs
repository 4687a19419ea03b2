// Stand-in for SimpleJSON: the game's files import the namespace (FightRecordProxy.cs, MainRoleCtrl.cs) and call
// none of its members, so it holds only the node type that makes the namespace exist.
namespace SimpleJSON
{
    public class JSONNode
    {
    }
}
