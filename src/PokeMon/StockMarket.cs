/*
 * Holds a market snapshot of sell and buy order lists plus the newest, highest and lowest prices,
 * converted to and from LitJson. FromJsonData empties both lists and rebuilds each Stock from the
 * sell and buy arrays, and ToJsonData writes the same keys back.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class StockMarket : JsonableData
    {
        public List<Stock> listSell = new List<Stock>();
        public List<Stock> listBuy = new List<Stock>();

        public int newPrice;
        public int maxPrice;
        public int minPrice;
        #region JsonableData 接口
        public void FromJsonData(JsonData json)
        {
            // Clearing first keeps a reused market from mixing old orders with the parsed ones.
            listSell.Clear();
            listBuy.Clear();
            JsonData lsJson = json["sell"];
            for (int i = 0; i < lsJson.Count; i++)
            {
                Stock stock = new Stock();
                stock.FromJsonData(lsJson[i]);
                listSell.Add(stock);
            }
            lsJson = json["buy"];
            for (int i = 0; i < lsJson.Count; i++)
            {
                Stock stock = new Stock();
                stock.FromJsonData(lsJson[i]);
                listBuy.Add(stock);
            }
            // The JSON keys new, max and min fill newPrice, maxPrice and minPrice.
            newPrice = (int) json["new"];
            maxPrice = (int) json["max"];
            minPrice = (int) json["min"];
        }
        public JsonData ToJsonData()
        {
            JsonData jStock = new JsonData();
            
            JsonData arrS = new JsonData();
            // Typing each array up front keeps an empty order list an array in the output.
            arrS.SetJsonType(JsonType.Array);
            foreach (var stock in listSell)
            {
                arrS.Add(stock.ToJsonData());
            }
            jStock["sell"] = arrS;
            
            JsonData arrB = new JsonData();
            arrB.SetJsonType(JsonType.Array);
            foreach (var stock in listBuy)
            {
                arrB.Add(stock.ToJsonData());
            }
            jStock["buy"] = arrB;
            jStock["new"] = newPrice;
            jStock["max"] = maxPrice;
            jStock["min"] = minPrice;
            return jStock;
        }
        #endregion
    }
}
