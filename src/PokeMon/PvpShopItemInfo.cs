/*
 * Arena shop rows are grouped by column as the table loads. GetLvShop then makes one weighted pick
 * per column to build the shop for a given level.
 */
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
// 竞技场商店静态表
public class PvpShopItemInfo : StaticInfo
{
    public int col;
    public int item;
    public int cnt;
    public int t;
    public int price;
    public int lv;
    public int rate;

    static public Dictionary<int, List<PvpShopItemInfo>> col2items = new Dictionary<int, List<PvpShopItemInfo>>();
    static public Dictionary<int, int> colTotalRate = new Dictionary<int, int>();
    static public int col_max = 0;
    
    public PvpShopItemInfo()
    {
    }

    // 计算每列的总rate, 并记录最大列号
    public override void Init()
    {
        // Runs once per loaded row, adding this row's rate to its column's total and the row to
        // its column's list.
        base.Init();

        if (!colTotalRate.ContainsKey(col))
        {
            col2items.Add(col, new List<PvpShopItemInfo>());
            colTotalRate.Add(col, 0);
        }
        colTotalRate[col] += rate;
        col2items[col].Add(this);

        if (col > col_max)
            col_max = col;
    }

    // 获取某一等级的商店列表, 为保证每次进入商店货品相同, 使用BattleInfo给出的随机种子
    public static PvpShop GetLvShop(int lv, int randomSeed)
    {
        PvpShop shop = new PvpShop();

        // dice: [0, colTotalRate]
        MyRandom rand = new MyRandom(randomSeed);

        // Columns are visited from 1 through col_max. Each column in that range needs at least one
        // row, because colTotalRate[i] is read without a check.
        for (int i = 1; i <= col_max; i++)
        {
            PvpShopItemInfo picked = null;
            int roll = rand.Next(colTotalRate[i]);
            foreach(PvpShopItemInfo row in col2items[i])
            {
                // 等级满足且骰子落在本项rate内则选中, 否则扣除本项rate继续
                if (row.lv <= lv 
                    && roll < row.rate)
                {
                    picked = row;
                    break;
                }
                else
                    roll -= row.rate;
            }

            if (picked != null)
            {
                PvpShopItem pvpItem = new PvpShopItem();
                pvpItem.item_id = picked.item;
                pvpItem.item_cnt = picked.cnt;
                pvpItem.price = picked.price;
                pvpItem.t = picked.t;
                shop.items.Add(pvpItem);
            }
        }

        return shop;
    }
}
}
