/*
 * Shows a map plant as a two-frame looping sprite animation taken from one sprite sheet.
 * SetPlantData stores the plant data, loads the sheet into the static array on first use so every
 * instance shares it, and calls RefreshPlant. RefreshPlant turns the plant's id and state into a
 * base frame index. Update alternates between that frame and the next every 0.2 seconds and
 * re-runs RefreshPlant after 10000 loops.
 */
using UnityEngine;

public class BerryInMap : MonoBehaviour
{
    public SpriteRenderer spr;
    public static Sprite[] allBerry = null;
        
    float timePerFrame = 0.2f;
    int myFrameIdx;
    int curFrame;
    float frameTime;
    int playTimes;
    PokeMon.MapPlantData plant;

    void Start()
    {
    }

    void Update()
    {
        if (spr.enabled)
        {
            frameTime += Time.deltaTime;
            if (frameTime > timePerFrame)
            {
                frameTime -= timePerFrame;
                curFrame++;
                // Frames run 0 then 1, so each loop shows allBerry[myFrameIdx] and then
                // allBerry[myFrameIdx + 1].
                if (curFrame > 1)
                {
                    curFrame = 0;
                    playTimes++;
                    if (playTimes >= 10000)
                    {
                        playTimes = 0;
                        RefreshPlant();
                    }
                }

                spr.sprite = allBerry[myFrameIdx + curFrame];
            }
        }
    }

    public void RefreshPlant()
    {
        int st = plant.GetState();
        // A zero id or zero state hides the renderer, and the spr.enabled check in Update then
        // stops the animation.
        if (plant.p == 0 || st == 0)
        {
            spr.sprite = null;
            spr.enabled = false;
        }
        else
        {
            spr.enabled = true;
            if (st == 1)
            {
                myFrameIdx = 386;
            }
            else if (st == 2)
            {
                myFrameIdx = 384;
            }
            else
            {
                int tp = plant.p - 223001;

                if (plant.p >= 224001)
                {
                    tp = plant.p - 224001 + 43;
                }

                // The id offset is split into rows of 16 with three state rows each, two frames
                // per column. Example: p = 223017 and st = 3 gives tp = 16, t1 = 1 and t2 = 0, so
                // the index is (1 * 3 + 3 - 3) * 32 + 0 = 96.
                int t1 = tp / 16;
                int t2 = tp % 16;
                myFrameIdx = (t1 * 3 + st - 3) * 32 + t2 * 2;
            }

            curFrame = 0;
            spr.sprite = allBerry[myFrameIdx];
        }
    }

    public void SetPlantData(PokeMon.MapPlantData pd)
    {
        // Only the first caller loads the sheet; later instances reuse the static array.
        if (allBerry == null)
        {
            allBerry = Resources.LoadAll<Sprite>("999_11_SG(1x1)(32x64)");                
        }

        plant = pd;
        RefreshPlant();
    }
}
