using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace PokeMon
{
	public class ProtocolChat: JsonableData
	{
		public EChannel channel;
		public EntityIdData sender;
		public EntityIdData receiver;      // 仅在密聊使用
		public DateTime dt;
        public int bubble;                 // 仅在本地聊天时使用
		public string content;
        public JsonData attachments;     // 附带物品
		public ProtocolChat()
		{
		}

		public void FromJsonData(JsonData jsonData)
		{
			channel = (EChannel)(int)jsonData["ch"];
			sender = new EntityIdData();
			sender.FromJsonData(jsonData["sender"]);

			if (channel == EChannel.Whisper) {
				receiver = GetReceiver(jsonData);
			}
			content = (string) jsonData["c"];
			dt = new DateTime((long)jsonData["dt"]);

            if (jsonData.Keys.Contains("url"))
            {
                attachments = jsonData["url"];
            }

            if (jsonData.Keys.Contains("qp"))
            {
                bubble = (int)jsonData["qp"];
            }
		}

        public static EntityIdData GetReceiver(JsonData jsonData)
        {
            EntityIdData rcv = new EntityIdData();
            rcv.FromJsonData(jsonData["receiver"]);
            return rcv;
        }

        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["ch"] = (int) channel;
			jsonData ["sender"] = sender.ToJsonData ();
			if (channel == EChannel.Whisper) {
				jsonData ["receiver"] = receiver.ToJsonData ();
            }
			jsonData["dt"] = dt.Ticks;
			jsonData["c"] = content;

            if (attachments != null)
            {
                jsonData["url"] = attachments;
            }

            jsonData["qp"] = bubble;

            return jsonData;
        }

		public bool ChannelIsLocal()
		{
			return channel == EChannel.Local;
		}

		public bool ChannelIsWorld()
		{
			return channel == EChannel.World;
		}

		public bool ChannelIsWhisper()
		{
			return channel == EChannel.Whisper;
		}
	}


	public class WhisperData: RoleObjData
	{
		public int rt;
		private List<ProtocolChat> chatHis = null;

		// 聊天数据存为json对象的数组
		public List<JsonData> whisperHis = new List<JsonData> ();

		public WhisperData()
		{
		}

		public override string GetTableName()
		{
			return "whisper";
		}

		override public void FromJsonData (JsonData jData)
		{
			base.FromJsonData (jData);
			rt = (int)jData ["rt"];
		}

		override public JsonData ToJsonData()
		{
			JsonData json = base.ToJsonData ();
			json ["rt"] = rt;
			return json;
		}

		public override string GetSqlUpdate ()
		{
			return base.GetSqlUpdate () + string.Format(",rt={0}", rt);
		}

		public List<ProtocolChat> GetChatHistory()
		{
			if (chatHis == null) {				
				chatHis = new List<ProtocolChat> ();	
				foreach (JsonData jTemp in whisperHis){
					ProtocolChat chat = new ProtocolChat ();
					chat.FromJsonData(jTemp);
					chatHis.Add (chat);
				}
			}
			return chatHis;
		}

		public JsonData HistoryToJsonData()
		{
			JsonData json = new JsonData ();
			JsonData history = new JsonData ();
			history.SetJsonType (JsonType.Array);
			foreach (JsonData his in this.whisperHis) {
				history.Add (his);
			}
			json ["his"] = history;
			return json;
		}

		public int GetLastChatTime()
		{
			GetChatHistory ();
			if (chatHis.Count > 0) {
				return Timer.ToTimestamp (chatHis [chatHis.Count - 1].dt);
			}
			return 0;
		}

		public string GetLastChatContent()
		{
			GetChatHistory ();
			if (chatHis.Count > 0) {
				return chatHis [chatHis.Count - 1].content;
			}
			return string.Empty;
		}

		// 设置为删除时的time字段
		public int GetDelTime()
		{
			return this.dt;
		}

		public int GetReadTime()
		{
			return this.rt;
		}

		// 是否 排序靠前的条件就是有未读
		public bool HasNewChat()
		{
			return rt < GetLastChatTime ();
		}

		public int Compare(WhisperData right)
		{
			if (this.HasNewChat () && !right.HasNewChat ())
				return -1;
			if (!this.HasNewChat () && right.HasNewChat ())
				return 1;
			return right.GetLastChatTime () - GetLastChatTime ();
		}
	}

	public class WhisperMgr: RoleObjDataMgr<WhisperData>
	{
		public WhisperMgr()
		{
		}

		public WhisperData GetWhisperData(int targetRoleId)
		{
			WhisperData w = FindById (targetRoleId);
			if (w == null) {
				w = new WhisperData ();
				w.uid = GetOwner ().GetUID ();
				w.id = targetRoleId;
				AddData (w);
			}
			return w;
		}

		public WhisperData OnChat(ProtocolChat chat){
			int targetId = chat.receiver.serial;
			if (targetId == GetOwner ().GetUID ()) {
				targetId = chat.sender.serial;
			}
			WhisperData wData = GetWhisperData(targetId);
			wData.GetChatHistory ().Add (chat);
			return wData;
		}

		public List<WhisperData> GetSortedList()
		{
			List<WhisperData> li = new List<WhisperData> (table.Values);
			li.Sort ((WhisperData left, WhisperData right) => {
				return left.Compare(right); });
			return li;
		}

		public void DelWhisper(int roleId)
		{
			WhisperData wData = FindById (roleId);
			if (wData != null) {
				wData.dt = Timer.TimestampNow ();
				UpdateData (wData);
			}
		}

		public void ReadWhisper(int roleId, int ts)
		{
			WhisperData wData = FindById (roleId);
			if (wData != null) {
				wData.rt = ts;
				UpdateData (wData);
			}
		}

		public bool HasNewChat()
		{
			foreach (WhisperData w in table.Values) {
				if (w.HasNewChat())
					return true;
			}
			return false;
		}
	}

}
