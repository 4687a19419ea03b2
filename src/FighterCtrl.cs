/*
 * Runs one fighter's pet display in battle: its animated sprite, small icon, shake, flash, lunge
 * and enter and leave tweens. SetFighter binds the fighter. RefreshLook starts a coroutine that
 * loads the pet's atlas from an asset bundle, scales and places the sprite by side, and sets the
 * icon. Update steps through every sprite in the atlas at GameSetting.petAniFrameSecond, refreshes
 * the new-buff button and runs the timed shake, flash and move effects. PetLeave and PetChanged
 * chain tweens, ball effects and delayed ShowBallOut or ShowCurPetIn calls through Invoke.
 */
using UnityEngine;
using System.Collections.Generic;
using UniGif;
using System.Collections;

public class FighterCtrl : MonoBehaviour
{
    public UITexture texPet;
    public UISprite sprPet;
    public string face;

    public UITexture texPt;

    public UISprite sprPetUnder;
    public UIButton btnPetUnder;
    public UIButton btnPetUnderNewBuff;

    public UITexture texSubstitute;
    /// <summary>
    /// Captured in Start; it is the rest point for shaking and the origin for computing the lunge
    /// target.
    /// </summary>
    Vector3 initPos;

    PokeMon.FighterProxy fighter;

    string atlas;
    GameObject goScale;

    List<GifTexture> petTextures = null;
    float shakeTime = 0f;
    float shakeRange = 10f;
    float frameTime = 0f;
    int curFrame = 0;
    int texFrame = 0;

    float flashDuration = 0f;
    float flashTime = 0f;
    float flashFps = 20f;

    bool bMovingToTarget = false;
    Vector3 targetPos;
    bool bBacking;

    float startTime = 0;

    void Start()
    {
        initPos = transform.localPosition;
        sprPetUnder.spriteName = string.Empty;
        // The parent of texPt; ShowCurPetIn and PetLeave scale it to grow the pet in or shrink it
        // out.
        goScale = texPt.transform.parent.gameObject;

        btnPetUnder.onClick.Add(new EventDelegate(OnTapFighter));
        btnPetUnderNewBuff.onClick.Add(new EventDelegate(OnTapNewBuff));

        btnPetUnderNewBuff.gameObject.SetActive(false);
        texSubstitute.enabled = false;
    }

    void OnTapFighter()
    {
        DlgFighterState.Show(fighter);
    }

    void OnTapNewBuff()
    {
        DlgFighterState.Show(fighter);
    }

    public void RefreshPetUnder()
    {
        btnPetUnderNewBuff.gameObject.SetActive(fighter.StatChanged());
    }

    public void SetFighter(PokeMon.FighterProxy fighterIn)
    {
        fighter = fighterIn;
    }

    Vector3 GetPetSprPos()
    {
        // The monitored side's pet uses info x and y, and the other side's pet uses x1 and y1, so
        // each pet has separate offsets for the two sides.
        if (fighter.mySide == fighter.myFight.monitorFightSide)
        {
            return new Vector3(fighter.curPet.info.x, fighter.curPet.info.y);
        }
        else
        {
            return new Vector3(fighter.curPet.info.x1, fighter.curPet.info.y1);
        }
    }

    IEnumerator RefreshPetLook()
    {
        // Ends at once with no fighter or pet, leaving the previous look in place.
        if (fighter == null || fighter.curPet == null)
        {
            yield break;
        }

        fighter.curPet.ResetInfo();

        // info.scale works as a percent: 100 gives 2.5 for the monitored side and 2 for the other,
        // and 80 gives 2.0 and 1.6.
        float scale = 2f;
        if (fighter.mySide == fighter.myFight.monitorFightSide)
        {
            scale = 2.5f * fighter.curPet.info.scale / 100;
        }
        else
        {
            scale = 2f * fighter.curPet.info.scale / 100;
        }

        sprPet.transform.parent.localScale = new Vector3(scale, scale, scale);
        // This name is both the bundle suffix under "pokemon_atlas/" and the asset name inside it.
        atlas = fighter.curPet.GetAtlasPrefix() + face;
        if (fighter.curPet.sex == 0 && fighter.curPet.info.sex_diff > 0)
        {
            atlas += "_f";
        }

        Debug.Log("atlas=" + atlas);
        
        // Preparation is awaited before loading. If the load returns null, the sprite keeps its
        // previous atlas.
        if(ResMgr.cs.AssetBundleNeedPrepare("pokemon_atlas/" + atlas))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("pokemon_atlas/" + atlas));
        }        

        AssetBundle ab = ResMgr.cs.LoadAssetBundle("pokemon_atlas/" + atlas, true);
        if (ab != null)
        {
            sprPet.atlas = ab.LoadAsset<GameObject>(atlas).GetComponent<UIAtlas>();
        }

        // The animation restarts from the first sprite of the new atlas.
        curFrame = 0;
        frameTime = 0f;
        if (sprPet.atlas != null)
        {
            UISpriteData usd = sprPet.atlas.spriteList[curFrame];
            sprPet.enabled = true;
            sprPet.spriteName = usd.name;
            sprPet.MakePixelPerfect();
        }

        sprPet.transform.localPosition = GetPetSprPos();

        PetDetail.SetPetIcon(fighter.curPet, sprPetUnder, 80f);

        if (fighter.mySide == fighter.myFight.monitorFightSide)
        {
            // Negating the current x mirrors the icon horizontally for the monitored side.
            sprPetUnder.transform.localScale = new Vector3(-1 * sprPetUnder.transform.localScale.x, sprPetUnder.transform.localScale.y ,1);
        }
    }

    public void RefreshLook()
    {
        StartCoroutine(RefreshPetLook());
    }

    public void ShowCurPetIn()
    {
        if (fighter == null || fighter.curPet == null)
        {
            return;
        }

        RefreshLook();

        // Binds the state panel at the same position to this fighter so it shows the incoming pet.
        FightMonitor.cs.GetFighterStateAt(fighter.myPos).SetFighter(fighter);

        if (fighter.curPet.Alive())
        {
            // A live pet grows from 0.1 to full size over 0.6 seconds; a pet that is not alive
            // stays at zero scale and is not seen.
            goScale.transform.localScale = new Vector3(0.1f, 0.1f, 1);
            texPt.enabled = true;
            TweenScale.Begin(goScale, 0.6f, Vector3.one);
        }
        else
        {
            goScale.transform.localScale = Vector3.zero;
        }

        // Buff 34 swaps the pet sprite for the substitute texture, as in OnBuffAdd.
        ShowSubstitute(fighter.HasBuff(34));

        if (fighter.mySide == 1 && fighter.myFight != null && fighter.myFight.fightType == PokeMon.EFightType.PVE)
        {
            //npc战斗不播放该音效
        }
        else
        {
            ResMgr.PlaySndForCond("战斗精灵跑出球");
        }
    }

    void Update()
    {
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            if (shakeTime <= 0)
            {
                transform.localPosition = initPos;
            }
            else
            {
                // Each frame jitters up to shakeRange in x and y around initPos, and the position
                // snaps back once shakeTime runs out.
                transform.localPosition = new Vector3(initPos.x + Random.Range(-shakeRange, shakeRange), initPos.y + Random.Range(-shakeRange, shakeRange), initPos.z);
            }
        }

        if (fighter == null || fighter.curPet == null || sprPet.atlas == null)
        {
            return;
        }

        // Animation pauses while the sprite's own scale is below 1, for example during
        // ScaleToBall.
        if (sprPet.transform.localScale.x < 1f)
        {
            return;
        }

        frameTime += Time.deltaTime;
        if (frameTime >= GameSetting.petAniFrameSecond)
        {
            // Resetting to zero rather than subtracting drops the time left over beyond the
            // interval.
            frameTime = 0;
            curFrame++;
            if (curFrame >= sprPet.atlas.spriteList.Count)
            {
                curFrame = 0;
            }

            UISpriteData usd = sprPet.atlas.spriteList[curFrame];
            sprPet.spriteName = usd.name;
            sprPet.MakePixelPerfect();

            // texFrame advances with the sprite frame but wraps on the texture count, so the two
            // sequences may differ in length.
            texFrame++;
            if (petTextures != null && petTextures.Count > 0)
            {
                if (texFrame >= petTextures.Count)
                {
                    texFrame = 0;
                }

                texPet.mainTexture = petTextures[texFrame].texture2d;
            }

            // The new-buff button is re-checked once per animation step, not every frame.
            RefreshPetUnder();
        }

        if (flashDuration > 0)
        {
            flashDuration -= Time.deltaTime;
            if (flashDuration <= 0)
            {
                sprPet.alpha = 1;
            }
            else
            {
                flashTime += Time.deltaTime;
                // At 20 per second the alpha toggles between 0 and 1 every 0.05 seconds, about ten
                // toggles over the 0.5-second flash, and ends at 1.
                if (flashTime >= 1f / flashFps)
                {
                    flashTime = 0;
                    if (sprPet.alpha < 0.5f)
                    {
                        sprPet.alpha = 1;
                    }
                    else
                    {
                        sprPet.alpha = 0;
                    }
                }

            }
        }

        if (bMovingToTarget)
        {
            // The sprite's parent moves at 1000 units per second and turns back within 40 units of
            // the target, so it stops short of the other fighter.
            sprPet.transform.parent.localPosition = Vector3.MoveTowards(sprPet.transform.parent.localPosition, targetPos, 1000 * Time.deltaTime);
            if (Vector3.Distance(sprPet.transform.parent.localPosition, targetPos) < 40)
            {
                bMovingToTarget = false;
                MoveBack();
            }
        }
        else if (bBacking)
        {
            // Returns toward the parent's origin at the same speed.
            sprPet.transform.parent.localPosition = Vector3.MoveTowards(sprPet.transform.parent.localPosition, Vector3.zero, 1000 * Time.deltaTime);
            if (Vector3.Distance(sprPet.transform.parent.localPosition, Vector3.zero) < 10)
            {
                return;
            }
        }
    }

    public void Shake()
    {
        shakeTime = 0.5f;
        shakeRange = 10f;
    }

    public void Flash()
    {
        flashDuration = 0.5f;
        flashTime = 0;
    }

    public void PetLeave()
    {
        TweenScale.Begin(goScale, 0.6f, Vector3.zero);
        // ShowBallOut runs after the 0.6-second shrink. It hides the sprite and, except for the
        // PVE side 1 case, flies a ball out.
        Invoke("ShowBallOut", 0.6f);

        if (fighter.myFight.fightType == PokeMon.EFightType.PVE && fighter.mySide == 1)
        {
            // In PVE, the side 1 pet also slides 30 units down while it shrinks, and no ball is
            // shown for it.
            TweenPosition.Begin(sprPet.gameObject, 0.6f, sprPet.transform.localPosition + new Vector3(0, -30, 0));
        }
    }

    void ShowBallOut()
    {
        sprPet.spriteName = string.Empty;
        sprPet.enabled = false;
        texPt.enabled = false;

        if (fighter.myFight.fightType == PokeMon.EFightType.PVE && fighter.mySide == 1)
        {
        }
        else
        {
            BallEffect.FlyOut(fighter.mySide);
        }        
    }

    public void PetChanged()
    {
        // A PVE side 1 pet is shown almost at once; others wait one second after the ball flies
        // in.
        if (fighter.myFight.fightType == PokeMon.EFightType.PVE && fighter.mySide == 1)
        {
            Invoke("ShowCurPetIn", 0.01f);
        }
        else
        {
            BallEffect.FlyIn(fighter.mySide);
            Invoke("ShowCurPetIn", 1f);
        }
    }

    public void MoveToTarget()
    {
        startTime = Time.realtimeSinceStartup;
        bMovingToTarget = true;
        // The target is the opposing slot (1 - myPos, so slots are 0 and 1), expressed as an
        // offset from this fighter's initPos.
        targetPos = FightMonitor.cs.GetFighterGo(1 - fighter.myPos).transform.localPosition - initPos;
    }

    public void MoveBack()
    {
        Debug.Log("MoveToTargetTime=" + (Time.realtimeSinceStartup - startTime));
        bBacking = true;
    }

    public void ScaleToBall()
    {
        TweenScale.Begin(sprPet.gameObject, 0.2f, Vector3.zero);
    }

    public void ScaleToPos()
    {
        TweenScale.Begin(sprPet.gameObject, 0.2f, Vector3.one);
    }

    public void ShowSubstitute(bool showSub)
    {
        // The two never show together: showing the substitute hides the pet sprite.
        texSubstitute.enabled = showSub;
        sprPet.enabled = !showSub;
    }

    public void OnBuffAdd(PokeMon.BuffData bf)
    {
        if (fighter == null)
        {
            return;
        }

        if (bf.buffId == 34)
        {
            ShowSubstitute(true);
        }
        else if (bf.buffId == 54)
        {
            // Adding buff 54 reloads the look. Removing 54 or 94 also reloads it, but adding 94
            // does not.
            RefreshLook();
        }
    }

    public void OnBuffDel(PokeMon.BuffData bf)
    {
        if (fighter == null)
        {
            return;
        }

        if (bf.buffId == 34)
        {
            ShowSubstitute(false);
        }
        else if (bf.buffId == 54 || bf.buffId == 94)
        {
            RefreshLook();
        }
    }

    //0下上，1左右，2上下
    public void PetIn(int dir)
    {
        // dir 0 enters from 400 units below and dir 2 from 400 above, each over 0.2 seconds; any
        // other value places the sprite directly.
        if (dir == 0)
        {
            sprPet.gameObject.transform.localPosition = GetPetSprPos() + new Vector3(0, -400, 0);
            TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos());
        }
        else if (dir == 2)
        {
            sprPet.gameObject.transform.localPosition = GetPetSprPos() + new Vector3(0, 400, 0);
            TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos());
        }
        else
        {
            sprPet.transform.localPosition = GetPetSprPos();
        }
    }

    //0下上，1左右，2上下
    public void PetOut(int dir)
    {
        // dir 0 leaves 400 units upward, 2 downward, and 1 slides 320 to the right; any other
        // value jumps the sprite to (1280, 1280).
        if (dir == 0)
        {            
            sprPet.gameObject.transform.localPosition = GetPetSprPos();
            TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(0, 400, 0));
        }
        else if (dir == 2)
        {
            sprPet.gameObject.transform.localPosition = GetPetSprPos();
            TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(0, -400, 0));
        }
        else if (dir == 1)
        {
            sprPet.gameObject.transform.localPosition = GetPetSprPos();
            TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(320, 0, 0));
        }
        else
        {
            sprPet.transform.localPosition = new Vector3(1280, 1280, 0);
        }
    }
}
