/*
 * Animates a single-sprite NPC from a sprite sheet loaded out of an asset bundle. SetEntity must
 * supply the proxy before Start, because Start and OnPropChanged read its properties. SetSpriteRes
 * either hides the sprite and shadow or starts the load. Each frame, Update sorts the sprite by
 * height and derives the proxy's moving flag from the distance to its next position. Every
 * frameTime seconds it advances a four-step cycle, and SetFrame maps that step to a sprite by
 * facing direction.
 */
using System;
using UnityEngine;
using System.Collections;
using PokeMon;

public class NpcAnimator : MonoBehaviour
{
    private EntityProxy owner;
    public SpriteRenderer spRender;
    private Sprite[] _sprites;
    private float frameTime = 0.16666667f;
    public GameObject goShadow;

    int soDelta;
    bool underWater;
    bool lastMoving;
    float curFrameTime;
    int curFrame;

    // Use this for initialization
    void Start()
    {
        if (_sprites != null && _sprites.Length > 0)
        {
            spRender.sprite = _sprites[0];
        }

        OnPropChanged();
    }

    public void SetSortingLayer(string layerName)
    {
        spRender.sortingLayerName = layerName;
        goShadow.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        if (owner != null)
        {
            EWalkable zd = (EWalkable)owner.curMap.info.GetZdAt(owner.pos.grid);
            if (zd == EWalkable.V2)
            {
                //狼人的特殊处理，因为狼人下水后要叠加水波浪底特效，所以要把影子归类到阴影层以先后排序。
                goShadow.GetComponent<SpriteRenderer>().sortingLayerName = "sl-underwater2";
            }
        }
    }

    public void SetSpriteRes(string res)
    {
        if (string.IsNullOrEmpty(res))//兼容一下没有sprite res的NPC。
        {
            spRender.gameObject.SetActive(false);
            goShadow.gameObject.SetActive(false);
        }
        else
        {
            SetSortingLayer("sl-role2");
            StartCoroutine(LoadNpcSprites(res));
        }
    }

    IEnumerator LoadNpcSprites(string res)
    {
        string abName = res;
        // The full string names the bundle and the text after the first '/' names the asset; with
        // no '/', IndexOf gives -1 and the whole string serves for both.
        res = res.Substring(res.IndexOf('/') + 1);

        if(ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine (ResMgr.cs.PrepareAssetBundle(abName));
        }

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            _sprites = ab.LoadAssetWithSubAssets<Sprite>(res);
        }
    }

    public void OnPropChanged()
    {
        // 'sod' offsets the depth-based sorting order; the shadow shows only while the sprite is
        // active and 'hs' is 0.
        soDelta = owner.propMgr.GetPropInt("sod");
        goShadow.SetActive(spRender.gameObject.activeSelf && owner.propMgr.GetPropInt("hs") == 0);
    }


    public void SetEntity(EntityProxy ownerEntity)
    {
        owner = ownerEntity;
    }

    public void SetUnderWater(int uw)
    {
        underWater = uw > 0;
        if (underWater)
        {
            SetSortingLayer("sl-role1");
        }
    }
    void Update()
    {
        if (!spRender.gameObject.activeSelf)
            return;

        if (!underWater)
        {
            // Lower on screen draws in front: with soDelta 5, a local y of 120 gives order -115
            // and y 80 gives -75. Under water the order is left unchanged.
            spRender.sortingOrder = soDelta - Convert.ToInt32(transform.localPosition.y);
        }

        if (owner == null)
            return;

        curFrameTime += Time.deltaTime;
        // The moving flag on the shared proxy is written here each frame, and a change runs
        // OnMoveStateChanged.
        owner.move.moving = Vector2.Distance(transform.localPosition, owner.GetNextPos()) >= EntityMoveMonitor.minDistance;
        if (lastMoving != owner.move.moving)
        {
            OnMoveStateChanged();
            lastMoving = owner.move.moving;
        }

        if (curFrameTime >= frameTime)
        {
            curFrameTime = 0f;
            curFrame++;
            if (curFrame >= 4)
            {
                curFrame = 0;
            }
            SetFrame();
        }
    }

    void SetFrame()
    {
        if (!spRender.gameObject.activeSelf)
            return;
		if (_sprites == null)
			return;
        
        // Steps 0,1,2,3 show frames 0,1,2,1, and a standing NPC holds frame 1. Each direction owns
        // a quarter of the sheet: with 16 sprites, step 2 facing 2 gives 2 + 4 × 2 = 10.
        int sprIdx = curFrame;

        if (sprIdx == 3)
        {
            sprIdx = 1;
        }

        if (!owner.move.moving)
        {
            sprIdx = 1;
        }

        sprIdx += (_sprites.Length / 4) * (owner.move.faceDir % 4);

        if (sprIdx >= _sprites.Length)
            Debug.LogError("sprIdx=" + sprIdx + ">=" + _sprites.Length);
        spRender.sprite = _sprites[sprIdx];
    }

    public void OnMoveStateChanged()
    {
        // Only a switch into moving restarts at step 0; after stopping, the next timed step shows
        // frame 1.
        if (Vector2.Distance(transform.localPosition, owner.GetNextPos()) >= EntityMoveMonitor.minDistance)
        {
            curFrame = 0;
            curFrameTime = 0f;
            SetFrame();
        }
    }
}
