/*
 * A shop's currency and its list of items, built from shop table rows or direct values and
 * converted to and from JSON. Items keep insertion order, and a repeated item id is allowed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
// 数据类
public class ShopData: JsonableData
{
    /// <summary>
    /// Currency code for the whole shop: 1 is 奥利弗 and 2 is JPC.
    /// </summary>
    public int currency;    // 商店使用的货币种类, 1 奥利弗， 2 JPC
    public List<ShopItemData> shopItems = new List<ShopItemData>();

    public ShopData()
    {
    }

    /// <summary>
    /// Returns the first item with that id, or null.
    /// </summary>
    public ShopItemData FindShopItem(int item_id)
    {
        foreach (ShopItemData itemData in shopItems)
        {
            if (itemData.item_id == item_id)
                return itemData;
        }
        return null;
    }

    public void RemoveShopItem(int item_id)
    {
        // Walks backwards so RemoveAt doesn't shift entries not yet visited; every item with the
        // id is removed.
        for (int i = shopItems.Count - 1; i >= 0; i-- )
        {
            if (shopItems[i].item_id == item_id)
                shopItems.RemoveAt(i);
        }
    }

    // 根据sp_shop_info创建ShopData.ShopItem
    public ShopItemData AddShopItem(ShopItemInfo shopItem)
    {
        ShopItemData item = null;

        // 换装币新规则
        if (shopItem.cond_type > 10000)
        {
            // Rows with cond_type above 10000 carry cond_type and cond_param into fame_id and
            // fame_need; other rows leave both at 0. In both branches the item count starts at 0.
            item = MakeShopItem(shopItem.item_id, 0, shopItem.price_id, shopItem.price_cnt,
                shopItem.cond_type, shopItem.cond_param);
            shopItems.Add(item);
        }
        else
        {
            item = AddShopItem(shopItem.item_id, 0, shopItem.price_id, shopItem.price_cnt);
        }

        // 如果是冷却的宝石, 那么创建商店时要冷却起来
        if (shopItem.cd > 0)
        {
            // A cooldown row forces the count to 1 and copies the cooldown value.
            item.item_cnt = 1;
            item.cd = shopItem.cd;
        }

        return item;
    }
    
    // 创建ShopData.ShopItem对象
    public ShopItemData AddShopItem(int item_id, int item_cnt, int price_id, int price_cnt)
    {
        ShopItemData item = MakeShopItem(item_id, item_cnt, price_id, price_cnt);
        shopItems.Add(item);
        return item;
    }

    /// <summary>
    /// Builds an item without adding it to the shop, with the fame fields set to 0.
    /// </summary>
    public ShopItemData MakeShopItem(int item_id, int item_cnt, int price_id, int price_cnt)
    {
        return MakeShopItem(item_id, item_cnt, price_id, price_cnt, 0, 0);
    }

    public ShopItemData MakeShopItem(int item_id, int item_cnt, int price_id, int price_cnt, int fame_id, int fame_need)
    {
        return new ShopItemData {
            item_id = item_id,
            item_cnt = item_cnt,
            price_id = price_id,
            price_cnt = price_cnt,
            fame_id = fame_id,
            fame_need = fame_need,
        };
    }

    public void FromJsonData(JsonData json)
    {
        currency = (int)json["currency"];

        // Appends to the current list without clearing it, so loading into a non-empty shop keeps
        // the old items.
        for (int i = 0; i < json["items"].Count; i++)
        {
            ShopItemData itemData = new ShopItemData();
            itemData.FromJsonData(json["items"][i]);
            shopItems.Add(itemData);
        }
    }

    public JsonData ToJsonData()
    {
        JsonData json = new JsonData();

        json["currency"] = currency;

        JsonData item_json = new JsonData();
        item_json.SetJsonType(JsonType.Array);

        foreach (ShopItemData itemData in shopItems)
        {
            item_json.Add(itemData.ToJsonData());
        }

        json["items"] = item_json;

        return json;
    }
}
}
