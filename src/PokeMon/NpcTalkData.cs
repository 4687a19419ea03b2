/*
 * Defines the JSON payloads for NPC dialogue and shop goods, each converting to and from LitJson
 * objects under short keys. An NpcTalkData holds ordered TalkSection lines and TalkOption choices,
 * is built up with chained AddSection/AddOption calls, and is then serialized by ToJsonData.
 * FromJsonData rebuilds the nested lists by calling each element's own FromJsonData. TalkResponse
 * carries the chosen option back, and ShopItemData describes one shop entry, substituting fixed
 * values for missing prices.
 */
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class TalkSection:JsonableData
    {
        //在这个片段中,由哪个角色 说话
        public int speaker;

        //对话的目标角色
        public int target;
        //说的内容
        public string content;

        /// <summary>
        /// Unlike the optional keys guarded with Keys.Contains elsewhere in this file, all three
        /// keys here are read unconditionally.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            speaker = (int)json["s"];
            target = (int)json["t"];
            content = (string)json["c"];
        }

        /// <summary>
        /// The keys mirror FromJsonData exactly, so a section survives a round trip unchanged.
        /// </summary>
        public LitJson.JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["s"] = speaker;
            json["t"] = target;
            json["c"] = content;
            return json;
        }
    }

    //客户端的的 选项对话
    public class TalkOption : JsonableData
    {
        //选项ID
        public int opt_id;
        //选项提示名称
        public string label = string.Empty;
        public string icon = string.Empty;
        //扩展字段
        public string ex = string.Empty;

        /// <summary>
        /// Reads all four keys unconditionally; the id is cast to int and the other three to
        /// string.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            opt_id = (int)jsonData["id"];
            label = (string)jsonData["lab"];
            icon = (string)jsonData["icon"];
            ex = (string)jsonData["ex"];
        }
        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["id"] = opt_id;
            jsonData["lab"] = label;
            jsonData["icon"] = icon;
            jsonData["ex"] = ex;

            return jsonData;
        }
        /// <summary>
        /// Factory used by NpcTalkData.AddOption; each field is assigned straight from the matching
        /// argument.
        /// </summary>
        public static TalkOption MakeOption(int id, string label, string icon, string ex)
        {
            return new TalkOption() { label = label,icon = icon, opt_id = id, ex = ex };
        }
    }

    //NPC对话数据
    public class NpcTalkData : JsonableData
    {
        //Talk的ID
        public int talk_id;
        //与之对话的obj_id
        public int npcSerial;
        public int auto_seconds;
        //附属的特殊代码， 用于额外的处理， 如 兑换标志显示
        public string attach = string.Empty;
        //对话选项
        public List<TalkOption> options = new List<TalkOption>();
        //对话片段
        public List<TalkSection> sections = new List<TalkSection>();
        //服务端复杂应答响应需要的 额外参数
        public string callbackParam = string.Empty;

        public NpcTalkData()
        {
        }

        /// <summary>
        /// Only "npc" is optional, and npcSerial keeps its previous value when that key is absent;
        /// every other key is required. Parsed options and sections are appended to whatever the
        /// lists already hold, and on a new instance both lists start empty.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            talk_id = (int)json["t"];
            if(json.Keys.Contains("npc"))
            {
                npcSerial = (int)json["npc"];
            }
            attach = (string)json["a"];
            auto_seconds = (int)json["as"];
            // Each array element is parsed into a fresh TalkOption, so options keep the array's
            // order.
            int cnt = json["o"].Count;
            for (int i = 0; i < cnt; i++)
            {
                TalkOption option = new TalkOption();
                option.FromJsonData(json["o"][i]);
                options.Add(option);
            }

            for (int i = 0; i < json["s"].Count; i++)
            {
                TalkSection section = new TalkSection();
                section.FromJsonData(json["s"][i]);
                sections.Add(section);
            }
            callbackParam = (string)json["cb"];
        }

        /// <summary>
        /// "npc" is always written, so the output always carries the key that FromJsonData treats
        /// as optional.
        /// </summary>
        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["t"] = talk_id;
            json["npc"] = npcSerial;
            json["a"] = attach;
            json["as"] = auto_seconds;
            json["o"] = new JsonData();
            // The type is set explicitly before any Add, so the node is an array even when there
            // are no options to add.
            json["o"].SetJsonType( JsonType.Array);
            if (options != null)
            {
                foreach (var opt in options)
                {
                    json["o"].Add(opt.ToJsonData());
                }
            }
            //
            json["s"] = new JsonData();
            json["s"].SetJsonType(JsonType.Array);
            foreach (var sec in sections)
            {
                json["s"].Add(sec.ToJsonData());
            }

            json["cb"] = callbackParam;
            return json;
        }
        /// <summary>
        /// Requires at least one section, because with an empty list the index is -1 and the lookup
        /// throws. The new content becomes a section with the same speaker and target as the last
        /// one.
        /// </summary>
        public void Continue(string talkContent)
        {
            TalkSection last = sections[sections.Count - 1];
            AddSection(last.speaker, talkContent, last.target);
        }
        public void AddSection(int speaker, string talkContent)
        {
            // This overload always uses 0 as the target.
            AddSection(speaker, talkContent, 0);
        }
        public void AddSection(int speaker, string talkContent,int target)
        {
            TalkSection section = new TalkSection();
            section.speaker = speaker;
            section.target = target;
            section.content = talkContent;
            sections.Add(section);
        }

        //添加不带名称的普通对话
        public NpcTalkData AddOption(string opt)
        {
            // The current option count becomes the id, so options added only through this overload
            // get ids 0, 1, 2 in order. The text becomes the label, and icon and ex stay empty.
            // Example: AddOptions("Yes", "No") on an empty list gives ids 0 and 1.
            return AddOption(options.Count, opt, string.Empty,string.Empty);
        }
        /// <summary>
        /// Returns this so the calls can be chained.
        /// </summary>
        public NpcTalkData AddOptions(params string[] opts)
        {
            for (int i = 0; i < opts.Length; i++)
            {
                AddOption(opts[i]);
            }
            return this;
        }
        //添加完整对话
        public NpcTalkData AddOption(int id, string label,string icon,string ex)
        {
            options.Add(TalkOption.MakeOption(id, label,icon ,ex));
            return this;
        }
    }

    public class TalkResponse: JsonableData
    {
        public int obj_id;
        public int npc_id;
        public int talk_id;
        public int sel_opt;
        public string talk_param = string.Empty;
        public string opt_param = string.Empty;

        /// <summary>
        /// "oid" is optional, and obj_id keeps its value when that key is absent; the other five
        /// keys are read unconditionally.
        /// </summary>
        public void FromJsonData(JsonData jdata)
        {
            if (jdata.Keys.Contains("oid"))
            {
                this.obj_id = (int)jdata["oid"];
            }
            this.npc_id = (int)jdata["npc"];
            this.talk_id = (int)jdata["t"];
            this.sel_opt = (int)jdata["s"];
            talk_param = (string)jdata["tp"];
            opt_param = (string)jdata["op"];
        }

        public LitJson.JsonData ToJsonData()
        {
            var data = new JsonData();
            data["oid"] = obj_id;
            data["npc"] = npc_id;
            data["t"] = talk_id;
            data["s"] = sel_opt;
            data["tp"] = talk_param;
            data["op"] = opt_param;
            return data;
        }
    }

    //商品 数据
    public class ShopItemData : JsonableData
    {
        public int item_id; //物品id
        public int item_cnt;//物品数量
        public int price_id;//价格类物品
        public int price_cnt;//价格数量
        public int fame_id;//名望值物品 （若存在 使用名望购买）
        public int fame_need;//兑换 需要的 名望值数量 
        public int cd;//提供兑换的cd
        /// <summary>
        /// A non-positive price id or price count read from JSON is replaced by a fixed fallback
        /// value. "fn" is read only when "fi" exists, and "cd" is optional; fields whose optional
        /// keys are absent keep their current values.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            item_id = (int)json["si"];
            item_cnt = (int)json["sc"];
            price_id = (int)json["pi"];
            price_cnt = (int)json["pc"];
            if(price_id <= 0)
            {
                price_id = 990001;
            }
            if(price_cnt <= 0)
            {
                price_cnt = 9999;
            }
            if(json.Keys.Contains("fi"))
            {
                fame_id = (int)json["fi"];
                fame_need = (int)json["fn"];
            }
            if(json.Keys.Contains("cd"))
            {
                cd = (int)json["cd"];
            }
        }

        /// <summary>
        /// Every field is written, including any fallback price values chosen on load and zero fame
        /// and cd values.
        /// </summary>
        public LitJson.JsonData ToJsonData()
        {
            var jsonData = new JsonData();
            jsonData["si"] = item_id;
            jsonData["sc"] = item_cnt;
            jsonData["pi"] = price_id;
            jsonData["pc"] = price_cnt;
            jsonData["fi"] = fame_id;
            jsonData["fn"] = fame_need;
            jsonData["cd"] = cd;
            return jsonData;
        }
    }
}
