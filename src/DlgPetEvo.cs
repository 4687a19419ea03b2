/*
 * Plays a pet's evolution from server JSON. SetEvo reads the pet guid, the evolution type and the
 * new pet id and index. DoEvo then plays music and messages, switches the animation to the new
 * form after about 4.4 s, sends "PetEvoDone" with "res" 1 and closes. When "evo" is 1 a stop
 * button shows until that switch; pressing it sends the same JSON with whatever "res" holds, halts
 * DoEvo and fades out. The static cs points at the live instance.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using PokeMon;

public class DlgPetEvo : MonoBehaviour {
	public static DlgPetEvo cs;
	public UILabel labMsg;
	public PetAniOnUI petAni;
	public UIButton btnBg;
	public GameObject seBg;
	public GameObject seFront;
	public GameObject goPetInfo;
	public UIButton btnStop;
	int step;
	JsonData oriJson;
	PetData pet;	
	int newPetId;
	int newPetIdex;
	PetInfo newPetInfo;
	int evoType = 1; // 0-normal 1-user action
	// Use this for initialization
	void Start () {
		btnBg.onClick.Add (new EventDelegate(OnBtnBg));
		seFront.SetActive (false);
		btnStop.onClick.Add(new EventDelegate(OnBtnStop));
		cs = this;
	}

	void OnBtnBg()
	{
	}

	void OnBtnStop()
	{
		PokeMon.WorldProxy.instance.SendDataToServer ("PetEvoDone", oriJson);
		// Halting DoEvo keeps it from sending a second PetEvoDone or destroying the dialog itself.
		StopAllCoroutines ();
		StartCoroutine (Dark2Map());
	}

	IEnumerator Dark2Map()
	{
		btnStop.gameObject.SetActive (false);
		labMsg.text = string.Format(PokeMon.StrInfo.GetFormatVal ("evolution_stop"), pet.GetName());
		yield return new WaitForSeconds (1.0f);
		DlgDarking.BeginDark (0.5f);
		yield return new WaitForSeconds (0.5f);
		if(cs == this)
			cs = null;
		Destroy (this.gameObject);
		ResMgr.cs.PlayMusicLoop ();
	}

	void OnDestroy()
	{
		if(cs == this)
			cs = null;
	}
	// Update is called once per frame
	void Update () {
		
	}

	void SetEvo(JsonData json)
	{
		oriJson = json;
		string guid = (string)json ["guid"];
		evoType = (int)json ["evo"];
		newPetId = (int)json ["petId"];
		newPetIdex = ( int)json ["petIdex"];
		pet = WorldProxy.instance.mainRole.petMgr.Find(guid);
		newPetInfo = PetInfo.GetInfo (newPetId, newPetIdex);
		petAni.SetPet (pet, 240);
		btnStop.gameObject.SetActive (evoType == 1);
		PetDetail.PetCry (pet);
		StartCoroutine (DoEvo ());
	}

	IEnumerator DoEvo()
	{
		yield return null;
		yield return null;
		ResMgr.cs.PlayMusic ("bgm701");

		//start to evo
		oriJson ["res"] = 0;
		yield return null;
		labMsg.text = string.Format (PokeMon.StrInfo.GetFormatVal ("evolution_begin"), pet.GetName());
		step = 1;
		ResMgr.PlaySndForCond("战斗进化报警");
		yield return new WaitForSeconds (3.2f);
		seFront.SetActive (true);
		yield return new WaitForSeconds (1.2f);

		// Stopping is no longer offered once the new form is shown.
		btnStop.gameObject.SetActive (false);
		step = 10;
		petAni.SetPet (newPetInfo, pet.sg, pet.sex, 240);
		ResMgr.PlaySndForCond("战斗祝贺进化");
		labMsg.text = string.Format(PokeMon.StrInfo.GetFormatVal ("evolution_complete"), pet.GetName(), newPetInfo.GetName());
		// Marks success in the JSON that is sent back after the fade.
		oriJson ["res"] = 1;

		yield return new WaitForSeconds (2.0f);
		DlgDarking.BeginDark (0.5f);
		yield return new WaitForSeconds (0.5f);
		WorldProxy.instance.SendDataToServer ("PetEvoDone", oriJson);
		// Cleared here and again in OnDestroy; the check leaves a newer instance's reference
		// alone.
		if(cs == this)
			cs = null;
		Destroy (this.gameObject);
		ResMgr.cs.PlayMusicLoop ();
	}

	public static void Show(JsonData json)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/DlgPetEvo", true);
		DlgPetEvo dlg = go.GetComponent<DlgPetEvo> ();
		dlg.SetEvo (json);
	}
}
