/*
 * Shows a wild pet over a ground background. SetWildPet picks the background by area type and
 * loads the pet's atlas from Resources, then uses its first sprite. When the atlas is missing, it
 * falls back to the first background and clears the pet sprite.
 */
using UnityEngine;
using PokeMon;

public class WildPetInMap : MonoBehaviour {

    public UISprite spBg;
    public UISprite spPet;

    private static string[] bgType = new string[] { "ui_unknow", "ui_grassground", "ui_waterground", "ui_caveground", "ui_roomground"};

    void Start() {

    }

    void Update() {

    }

    public void SetWildPet(WildPetInfo petInfo) {
        // area_type_i indexes bgType directly, so it must be 0 to 4.
        spBg.spriteName = bgType[petInfo.area_type_i];
        // The atlas name is the pet ID padded to three digits, the form index when above 0, then
        // Z, e.g. pet 25 form 2 gives 025_2_Z and pet 7 form 0 gives 007_Z.
        string atlasName = petInfo.pet_id.ToString("D3") + "_";
        if (petInfo.pet_idex > 0) {
            atlasName += petInfo.pet_idex.ToString() + "_";
        }
        atlasName += "Z";
        UIAtlas atlas = Resources.Load("pokemon_atlas/" + atlasName, typeof(UIAtlas)) as UIAtlas;
        Debug.Log(atlasName + "=" + atlas);
        spPet.atlas = atlas;
        if (atlas != null) {
            UISpriteData spData = spPet.atlas.spriteList[0];
            spPet.spriteName = spData.name;
            spPet.MakePixelPerfect();
        } else {
            spBg.spriteName = bgType[0];
            spPet.spriteName = null;
        }
    }
}
