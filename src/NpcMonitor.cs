/*
 * Sets up an NPC's tappable name tag. Start forwards taps to MainRoleCtrl.cs. For a nonzero color
 * index it prefixes the name with that entry's NGUI color tag and sizes the frame to the label;
 * otherwise it hides both.
 */
using System;
using UnityEngine;
using PokeMon;

public class NpcMonitor : MonoBehaviour {

	public UISprite sprNameTag;
	public UILabel labName;
	public UIButton btnBox;

	#region mono

	private PokeMon.NpcProxy owner;

	// Use this for initialization
	void Start () {
		btnBox.onClick.Add(new EventDelegate(OnTapNpc));
		sprNameTag.atlas = ResMgr.atlasNameTag;
		if(owner.color > 0)
		{
			labName.text = NpcNameColor[owner.color] + owner.id.name;
			labName.AssumeNaturalSize();
			// A label 100 wide gives a frame 66 wide.
			sprNameTag.width = labName.width/2+16;//筐子比名字大。
		}
		else
		{
			sprNameTag.gameObject.SetActive(false);
			labName.gameObject.SetActive(false);
		}
	}

	private void OnTapNpc()
	{
		if(MainRoleCtrl.cs != null)
		{
			MainRoleCtrl.cs.OnTapNpc(owner);
		}
	}

	// Update is called once per frame
	void Update () {
	}
	#endregion

	public void SetEntity(EntityProxy ent, bool noAnimator = false)
	{
		owner = ent as NpcProxy;
		if(noAnimator)
		{
			btnBox.transform.parent.localPosition = new Vector3(0, -48);
		}
	}


	/// <summary>
	/// Index 0 is the no-color case; indices 1 to 3 hold color markup prefixes.
	/// </summary>
	private static string[] NpcNameColor = new string[] { "", "[00ff00]", "[ffff00]", "[ff0000]" };
}
