using System.Collections.Generic;

namespace PokeMon
{
    // 静态表的便捷访问：各表的全部行即 InfoMgr<T>.table

    public partial class ClothInfo
    {
        /// <summary>
        /// The parts of a role's look, numbered as ClothInfo.part and PartNames (1 skin ... 8
        /// bubble frame).
        /// </summary>
        public enum Part
        {
            body = 1,
            cloth = 2,
            face = 3,
            hair = 4,
            hair_color = 5,
            hat = 6,
            tag = 7,
            bubble = 8,
        }

        public static Dictionary<int, ClothInfo> table
        {
            get { return InfoMgr<ClothInfo>.table; }
        }
    }

    public partial class ColorInfo
    {
        public static Dictionary<int, ColorInfo> table
        {
            get { return InfoMgr<ColorInfo>.table; }
        }
    }

    public partial class NameTagInfo
    {
        public static Dictionary<int, NameTagInfo> table
        {
            get { return InfoMgr<NameTagInfo>.table; }
        }
    }

    public partial class BubbleInfo
    {
        public static Dictionary<int, BubbleInfo> table
        {
            get { return InfoMgr<BubbleInfo>.table; }
        }
    }

    public partial class ArenaInfo
    {
        public static Dictionary<int, ArenaInfo> table
        {
            get { return InfoMgr<ArenaInfo>.table; }
        }
    }

    public partial class IapInfo
    {
        public static void Traversal(InfoMgr<IapInfo>.TraversalFunc func)
        {
            InfoMgr<IapInfo>.Traversal(func);
        }
    }

    /// <summary>
    /// Fight buff ids the client names. Ids 1 to BUFF_END are the pet states checked together
    /// (HasBuff1_6); the buffs listed on a fighter are those above it. The two "recover" buffs
    /// keep the skill they concern in their "sk" property, and their descriptions name it.
    /// </summary>
    public enum BuffState
    {
        BUFF_END = 6,
        BuffRecoverNewSymptom = 41,
        BuffRecoverCantUse = 42,
    }

    /// <summary>
    /// Quest ids the client checks by name: FIND_HANDBOOK is the quest that gives the handbook
    /// (the main menu opens the handbook from its state 5).
    /// </summary>
    public enum QuestState
    {
        FIND_HANDBOOK = 25,
    }
}
