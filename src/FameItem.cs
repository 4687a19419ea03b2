/*
 * Fills one fame row from a FameInfo and the main role's matching Fame, using a default Fame when
 * none is found.
 */
using UnityEngine;
using PokeMon;

public class FameItem : MonoBehaviour {

    public UILabel labName;
    public UILabel labProp;
    public UIProgressBar bar;
    public UISprite sprBg;
    public UISprite sprBar;
	// Use this for initialization
	void Start () {
	
	}

    public void SetFame(FameInfo fInfo)
    {
        // Indexed by fame state: states 0 to 2 use the r sprites, 3 and 4 the y ones and 5 to 7
        // the g ones, so a state must stay within 0 to 7.
        string[] color = { "r", "r", "r", "y", "y", "g", "g", "g" };
        labName.text = fInfo.GetName();
        if (fInfo.id == 21) {
            labName.text = WorldProxy.instance.mainRole.propMgr.GetProp("gname");
        }
        Fame fame = WorldProxy.instance.mainRole.fameMgr.FindById(fInfo.id);
        if (fame == null) {
            fame=new Fame();
        }
        labProp.text = StrInfo.GetVal(FameInfo.fameStateName[fame.GetState()]);
        bar.value = fame.GetCurProg();

        sprBg.spriteName = "trainer_base_" + color[fame.GetState()];
        sprBar.spriteName = "trainer_bar_" + color[fame.GetState()];
    }
}
