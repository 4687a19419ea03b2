/*
 * Builds the visual effects the client plays for a fight. Each FightVisualEffectNode holds a type,
 * start time, side, duration and an optional JSON parameter object, filled through chained
 * AddParam and AddArray calls. FVENodeMgr collects nodes into groups and shifts each node's start
 * by the running total of earlier durations and delays. It serializes the groups as an array of
 * arrays.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
	[SLua.CustomLuaClass]
	public class FightVisualEffectNode : JsonableData
	{
		public string nodeType;  // 表现类型
		public int ms;  // 表现创建时间
		public int where;  // 显示在哪一侧
		public int duration;  // 播放时间
		public JsonData jsonParam;  // 具体表现参数

		public FightVisualEffectNode(){}
		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["nt"] = nodeType;
			jd["ms"] = ms;
			jd["w"] = where;
			jd["d"] = duration;
			// jsonParam is written only when set, and FromJsonData sets it only when j exists, so
			// a node without parameters round-trips with jsonParam null.
			if(jsonParam != null)
			{
				jd["j"] = jsonParam;
			}
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			nodeType = (string)jsonData["nt"];
			ms = (int)jsonData["ms"];
			where = (int)jsonData["w"];
			duration = (int)jsonData["d"];
			if(jsonData.Keys.Contains("j"))
			{
				jsonParam = jsonData["j"];
			}
		}

		public FightVisualEffectNode AddParam(string pName, string pData)
		{
			// Each AddParam creates jsonParam on first use and returns the node so calls can be
			// chained; an existing key is overwritten.
			if(jsonParam == null) jsonParam = new JsonData();
			jsonParam[pName] = pData;
			return this;
		}

		public FightVisualEffectNode AddParam(string pName, int pData)
		{
			if(jsonParam == null) jsonParam = new JsonData();
			jsonParam[pName] = pData;
			return this;
		}

		public FightVisualEffectNode AddParam(string pName, JsonData json)
		{
			if(jsonParam == null) jsonParam = new JsonData();
			jsonParam[pName] = json;
			return this;
		}

		public string GetStrParam(string pName)
		{
			if(jsonParam.Keys.Contains(pName))
			{
				return (string)jsonParam[pName];
			}
			return string.Empty;
		}

		public int GetIntParam(string pName)
		{
			if(jsonParam.Keys.Contains(pName))
			{
				return (int)jsonParam[pName];
			}
			return 0;
		}

		/// <summary>
		/// Appends to the array under pName, creating it on first use; a null string is not added,
		/// but the empty array is still created.
		/// </summary>
		public FightVisualEffectNode AddArray(string pName, string pData)
		{
			JsonData arr = null;
			if(jsonParam == null)
			{
				jsonParam = new JsonData();
			}
			if(jsonParam.Keys.Contains(pName))
			{
				arr = jsonParam[pName];
			}
			else
			{
				arr = new JsonData();
				arr.SetJsonType(JsonType.Array);
				jsonParam[pName] = arr;
			}
			if(pData != null) arr.Add(pData);
			return this;
		}

		public FightVisualEffectNode AddArray(string pName, int pData)
		{
			JsonData arr = null;
			if(jsonParam == null)
			{
				jsonParam = new JsonData();
			}
			if(jsonParam.Keys.Contains(pName))
			{
				arr = jsonParam[pName];
			}
			else
			{
				arr = new JsonData();
				arr.SetJsonType(JsonType.Array);
				jsonParam[pName] = arr;
			}
			arr.Add(pData);
			return this;
		}

		public int GetArraySize(string pName)
		{
			// Returns 0 when there are no parameters, the key is missing or its value is not an
			// array.
			if(jsonParam == null) return 0;
			if(jsonParam.Keys.Contains(pName) && jsonParam[pName].IsArray)
			{
				return jsonParam[pName].Count;
			}
			return 0;
		}
	}

	// 客户端需要播放的战斗表现
	public class FVENodeMgr : JsonableData
	{
		/// <summary>
		/// A null lastNode means the next AddNode opens a new group; nextNodeDelay is the offset
		/// added to the next node's ms.
		/// </summary>
		private FightVisualEffectNode lastNode;
		public List<List<FightVisualEffectNode>> nodes = new List<List<FightVisualEffectNode>>();
		private int nextNodeDelay = 0;	// 本次战斗累积的时间补正

		public FVENodeMgr()
		{}

		public JsonData ToJsonData()
		{
			JsonData arrJd = new JsonData();
			arrJd.SetJsonType(JsonType.Array);
			for(int i = 0; i < nodes.Count; ++i)
			{
				JsonData jd_tmp = new JsonData();
				jd_tmp.SetJsonType(JsonType.Array);
				foreach(FightVisualEffectNode node in nodes[i])
				{
					jd_tmp.Add(node.ToJsonData());
				}
				arrJd.Add(jd_tmp);
			}
			return arrJd;
		}

		/// <summary>
		/// Loaded groups are appended, and lastNode stays null, so the next AddNode starts a new
		/// group after them.
		/// </summary>
		public void FromJsonData(JsonData json)
		{
			for(int i = 0, icnt = json.Count; i < icnt; ++i)
			{
				List<FightVisualEffectNode> lstFven = new List<FightVisualEffectNode>();
				JsonData arrJd = json[i];
				for(int j = 0, jcnt = arrJd.Count; j < jcnt; ++j)
				{
					FightVisualEffectNode node = new FightVisualEffectNode();
					node.FromJsonData(arrJd[j]);
					lstFven.Add(node);
				}
				nodes.Add(lstFven);
			}
		}

		public FightVisualEffectNode AddNode(FightVisualEffectNode node)
		{
			if(lastNode == null)
			{
				nodes.Add(new List<FightVisualEffectNode>());
			}
			// Shifts the node by the pending offset: a first node with ms 0 and duration 500 stays
			// at 0 and leaves 500 pending. A next node with ms 100 and duration 300 becomes 600
			// and leaves 800.
			node.ms = nextNodeDelay + node.ms;
			nodes[nodes.Count - 1].Add(node);

			// A duration above 99000 closes the group after this node and drops the offset.
			if(node.duration > 99000)
			{
				// 下一个effect必须开始新的一组
				lastNode = null;
				nextNodeDelay = 0;
			}
			else
			{
				lastNode = node;
				nextNodeDelay += node.duration;
			}
			return node;
		}

		public void AddDelay(int ms)
		{
			nextNodeDelay += ms;
		}

		public void Clear()
		{
			nextNodeDelay = 0;
			nodes.Clear();
			lastNode = null;
		}

		public int Count { get { return nodes.Count; } }

		public FightVisualEffectNode FirstNode
		{
			// Assumes at least one group holding at least one node.
			get { return nodes[0][0]; }
		}

		public FightVisualEffectNode LastNode
		{
			get 
			{ 
				if(nodes.Count > 0 
					&& nodes[nodes.Count-1].Count > 0)
				{
					return nodes[nodes.Count-1][nodes[nodes.Count-1].Count-1];
				}
				return null;
			}
		}

		public string LastNodeType
		{
			get 
			{ 
				FightVisualEffectNode node = LastNode;
				if(node != null)
				{
					return node.nodeType;
				}
				return string.Empty;
			}
		}
	}
}
