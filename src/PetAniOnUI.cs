/*
 * Animates a pet on a UISprite by loading the pet's atlas from an asset bundle and cycling through
 * its sprites. SetPet and ShowBack start RefreshPetAni, which waits for PreparePetAtlasAssetBundle
 * to choose and prepare a bundle name in atlasName, then loads the atlas and shows frame 0. Update
 * moves one frame per GameSetting.petAniFrameSecond unless paused, and idles until an atlas is
 * set.
 */
using UnityEngine;
using System.Collections;

public class PetAniOnUI : MonoBehaviour {
	public bool bShowBack = false;
	float frameTime = 0;
	int curFrame = 0;
	UISprite sprPet;
	public bool bPaused = false;
	PokeMon.PetInfo myPet;
	int myShiny;
	int mySex;
	float maxSize = 120;
	string atlasName;
	
	// Use this for initialization
	void Start () {
		// Tap-to-flip is wired only in the editor and the Windows player.
		if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
			UIButton btn = GetComponent<UIButton>();
			if (btn != null) {
				btn.onClick.Add(new EventDelegate(OnTapPet));
			}
		}
	}
	
	void OnTapPet() {
		bShowBack = ! bShowBack;
		StartCoroutine(RefreshPetAni());
	}

	public bool Pause(bool bPause) {
		bPaused = bPause;
		return bPaused;
	}
	
	public bool ShowBack(bool showB) {
		if (bShowBack != showB) {
			bShowBack = showB;
			StartCoroutine(RefreshPetAni());
		}
		
		return bShowBack;
	}
	
	// Update is called once per frame
	void Update () {
		if (sprPet == null || sprPet.atlas == null)
			return;
		// Pausing stops frameTime from growing, which holds the current frame.
		if (bPaused == false)
			frameTime += Time.deltaTime;
		if (frameTime >= GameSetting.petAniFrameSecond) {
			curFrame ++;
			frameTime = 0;
			// Wraps to the first sprite after the last one, so an atlas of 8 sprites loops through
			// frames 0 to 7.
			if (curFrame >= sprPet.atlas.spriteList.Count) {
				curFrame = 0;
			}
			sprPet.spriteName = sprPet.atlas.spriteList[curFrame].name;
		}
	}
	
	public void SetPet(PokeMon.PetData pet, float fMaxSize = 120) {
		SetPet(pet.info, pet.sg, pet.sex, fMaxSize);
	}
	
	public void SetPet(PokeMon.PetInfo pet, int shiny, int sex, float fMaxSize = 120) 
	{
		myPet = pet;
		mySex = sex;
		myShiny = shiny;
		maxSize = fMaxSize;
		StartCoroutine(RefreshPetAni());
	}

	/// <summary>
	/// Builds the name from the id in three digits, an optional form index, S for shiny, Z or B for
	/// the side, and _f when sex is 0 on a species with sexes. For example, id 25, idex 2, shiny,
	/// back and sex 1 gives 025_2_SB.
	/// </summary>
	public static string GetPetAtlasName(PokeMon.PetInfo info, int shiny, int sex, bool faceOrBack, bool ignoreFormIdex, bool ignoreSex) {
		string atlas = info.id.ToString("D3") + "_";
		if (info.idex > 0 && ignoreFormIdex == false)
			atlas += info.idex.ToString() + "_";
		if (shiny > 0)
			atlas += "S";
		if (faceOrBack) 
			atlas += "Z";
		else
			atlas += "B";
		if (sex == 0 && info.non_sex == 0 && ignoreSex == false)
			atlas += "_f";

		return atlas;
	}

	IEnumerator PreparePetAtlasAssetBundle(PokeMon.PetInfo info, int shiny, int sex, bool bShowBack)
	{
		// Names are tried from most to least specific: the full name, then without the sex suffix,
		// then also without the form index, then a fixed default for the side. A found bundle is
		// prepared only if the manager says it needs preparing.
		string atlas = GetPetAtlasName(info, shiny, sex, ! bShowBack, false, false);
		if (ResMgr.cs.AssetBundleExist("pokemon_atlas/" + atlas)) {
			if (ResMgr.cs.AssetBundleNeedPrepare("pokemon_atlas/" + atlas))
				yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("pokemon_atlas/" + atlas));
		}
		else {
			atlas = GetPetAtlasName(info, shiny, sex, ! bShowBack, false, true);
			if (ResMgr.cs.AssetBundleExist("pokemon_atlas/" + atlas)) {
				if (ResMgr.cs.AssetBundleNeedPrepare("pokemon_atlas/" + atlas))
					yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("pokemon_atlas/" + atlas));
			}
			else {
				atlas = GetPetAtlasName(info, shiny, sex, ! bShowBack, true, true);
				if (ResMgr.cs.AssetBundleExist("pokemon_atlas/" + atlas)) {
					if (ResMgr.cs.AssetBundleNeedPrepare("pokemon_atlas/" + atlas))
						yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("pokemon_atlas/" + atlas));
				}
				else {
					// This fallback name is kept in atlasName even when its bundle does not exist.
					atlas = "025_" + (bShowBack ? "B" : "Z");
					if (ResMgr.cs.AssetBundleExist("pokemon_atlas/" + atlas) && ResMgr.cs.AssetBundleNeedPrepare("pokemon_atlas/" + atlas))
						yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("pokemon_atlas/" + atlas));
				}
			}
		}
		atlasName = atlas;
	}

	IEnumerator RefreshPetAni()
	{
		// Resets the frame clock so the new atlas starts from its first sprite.
		curFrame = 0;
		frameTime = 0;
		if (sprPet == null) {
			sprPet = GetComponent<UISprite>();
		}
		yield return StartCoroutine(PreparePetAtlasAssetBundle(myPet, myShiny, mySex, bShowBack));
		UIAtlas atlas = null;
		AssetBundle ab = ResMgr.cs.LoadAssetBundle("pokemon_atlas/" + atlasName, true);
		if (ab != null)
			 atlas = ab.LoadAsset<GameObject>(atlasName).GetComponent<UIAtlas>();
		sprPet.atlas = atlas;
		// A missing or empty atlas is logged with the pet's id and idex, and the refresh ends
		// before any sprite is chosen.
		if (sprPet.atlas == null || sprPet.atlas.spriteList.Count == 0) {
			Debug.LogError("pet atlas is empty id=" + myPet.id + ", idex=" + myPet.idex);
			yield break;
		}
		UISpriteData sd = sprPet.atlas.spriteList[0];
		
		sprPet.spriteName = sd.name;
		// MakePixelPerfect sizes the widget to the first frame's pixels, and the transform scale
		// set below multiplies that size.
		sprPet.MakePixelPerfect();
		float scale = Mathf.Min((maxSize) / sprPet.width, (maxSize) / sprPet.height);
		scale = 2f;
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
