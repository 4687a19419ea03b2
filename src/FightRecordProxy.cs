/*
 * Replays a recorded fight one node at a time. Parse loads the record, builds the fight and its
 * adapter from node 0, and places the monitor view for the main role. Each OnAllNodesPlayed call
 * moves to the next node, passes it to the adapter and sends "On"+proto to the given object.
 * Update must be called every frame with that same object so that non-FightNodes nodes keep
 * advancing.
 */
using System;
using UnityEngine;
using LitJson;
using SimpleJSON;
using ICSharpCode.SharpZipLib.Zip;
using PokeMon;

public class FightRecordProxy : FightRecord
{
	public FightProxy fight;
	FightAdapter adapter;
	/// <summary>
	/// Index of the node now being played; it starts at 0 because Parse consumes node 0.
	/// </summary>
	int curNodesIdx;
	/// <summary>
	/// When set, the next Update calls OnAllNodesPlayed once and then clears the flag.
	/// </summary>
	bool callAllNodesPlayedOnUpdate;

	public FightRecordProxy()
	{

	}

	public void Parse(JsonData json)
	{
		this.FromJsonData(json);
		this.fight = new FightProxy ();
		this.adapter = new FightAdapter (fight);
		// recordNodes must hold at least one node, because node 0 is the initial fight state.
		this.fight.FromJsonData (this.recordNodes [0]);
		fight.CalcMonitorFightPos (WorldProxy.instance.mainRole.id.serial);
	}
		
	public void OnAllNodesPlayed(GameObject go)
	{
		Debug.Log ("FightRecordProxy OnAllNodesPlayed " + curNodesIdx);
		// The index is advanced before it is read, so the first call plays node 1; once it passes
		// the last node the call does nothing.
		curNodesIdx++;
		if (curNodesIdx < this.recordNodes.Count) {
			var node = this.recordNodes [curNodesIdx];
			var evt = new WorldEvent ();
			evt.eventName = (string)node ["proto"];
			evt.json = node;
			adapter.OnFightProtocol (node);
			go.SendMessage ("On" + evt.eventName, evt, SendMessageOptions.DontRequireReceiver);
			if (evt.eventName != "FightNodes") {
				// 没服务器配合，无法监听下个node是否为FightNodes，直接放在update里监听
				this.callAllNodesPlayedOnUpdate = true;
			}
		}
	}

	public void Update(GameObject go)
	{
		if (this.callAllNodesPlayedOnUpdate) {
			this.callAllNodesPlayedOnUpdate = false;
			OnAllNodesPlayed (go);
		}
	}
}
