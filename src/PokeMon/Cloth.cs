/*
 * Static-table rows for colors, outfit parts and portrait ("lihui") parts, each fetched by id
 * through InfoMgr; RoleCloth and RoleLihui are empty role-data subclasses.
 */
using UnityEngine;
using LitJson;

namespace PokeMon
{
// 颜色静态表
public partial class ColorInfo : StaticInfo
{
    public int r;
    public int g;
    public int b;
    public int hair_init;
    public int price;

    public ColorInfo()
    {
    }

    public static ColorInfo GetInfo(int id)
    {
        return InfoMgr<ColorInfo>.GetInfo(id);
    }
}


// 换装静态表
public partial class ClothInfo : StaticInfo
{
    public string sex;
    public int part;
    public string res;
    public string showName;
    public string color;
    public int price;
    public string icon;
    public int init;
    public int open;

    /// <summary>
    /// Indexed by part number; entry 0 is empty, so part numbers start at 1.
    /// </summary>
    public static string[] PartNames = new string[] {"", "肤色", "衣服", "面部", "发型", "发色", "帽子", "名牌", "气泡框", "特效", "面部特征"};

    public ClothInfo()
    {
    }

    public static ClothInfo GetInfo(int id)
    {
        return InfoMgr<ClothInfo>.GetInfo(id);
    }
}

// 立绘换装静态表
public class LihuiInfo : StaticInfo
{
    /// <summary>
    /// Uses its own numbering, separate from ClothInfo.PartNames, so the same part number names a
    /// different part in the two tables.
    /// </summary>
    public static string[] PartNames = new string[] {"", "肤色", "服装", "面部表情", "眼镜口罩", "耳麦", "发型", "围脖", "背景", "背景装饰", "面部特征"};

    public string sex;
    public int part;
    public string color;
    public int price;
    public int init;
    public int open;
    public int x;
    public int y;
    public int x2;
    public int y2;
    public string[] res = new string[2];// [0] 胸 [1] 头

    public LihuiInfo()
    {
    }

    public static LihuiInfo GetInfo(int id)
    {
        return InfoMgr<LihuiInfo>.GetInfo(id);
    }

    /// <summary>
    /// Maps a part name back to its part number by linear search from index 1, so the empty entry 0
    /// never matches. The name held at PartNames[6] gives 6, and an unknown name gives -1.
    /// </summary>
    public static int part2Idx(string part)
    {
        for (int i = 1; i < PartNames.Length; i++)
        {
            if (PartNames[i] == part)
                return i;
        }
        return -1;
    }
}

// 换装信息存储
public class RoleCloth : RoleObjData
{
    public RoleCloth()
    {
    }
}

// 立绘部件
public class RoleLihui : RoleObjData
{
    public RoleLihui()
    {
    }
}
}
