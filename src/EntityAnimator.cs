/*
 * Drives a map entity's four-frame walk animation and the draw order of its sprite and shadow.
 * SetEntity binds the entity proxy, installs the default facing source and chooses a sorting
 * layer, while SetSpriteRes loads the sprite sheet from an asset bundle in a coroutine. Each
 * frame, Update sorts by vertical position unless the entity is underwater, hides follow pets on
 * tiles with value 2, and sets the moving flag from how far the view lags behind the entity's next
 * position. It advances the frame every sixth of a second. SetFrame adds the facing's first-frame
 * offset, so the sheet holds four frames per direction.
 */
using UnityEngine;
using System.Collections;

public class EntityAnimator : MonoBehaviour
{
    public delegate int delegateFace();
    public delegateFace faceGen;
    PokeMon.EntityProxy owner = null;
    public SpriteRenderer spRender;
    Sprite[] _sprites = null;
    public GameObject goShadow;

    bool underWater = false;
    bool lastMoving;
    float curFrameTime = 0f;
    int curFrame = 0;
    float frameTime = 0.166666666f;
    /// <summary>
    /// Indexed by the value faceGen returns, so that value must be 0 to 3; facing 1, for example,
    /// starts at frame 8.
    /// </summary>
    static int[] face_first_frame = new int[4] { 12, 8, 0, 4 };

    void Start()
    {
        if (_sprites != null && _sprites.Length > 0)
        {
            spRender.sprite = _sprites[0];
        }
    }

    public void ResetSortingLayer()
    {
        bool bLinkByPet = false;
        // A follow pet copies its owner's shadow sorting layer so the pair draw together. Any
        // other entity, or a pet whose owner has no view, uses "sl-role2".
        if (owner.id.eType == PokeMon.EntityType.FollowPet)
        {
            PokeMon.RoleProxy roleOwner = (owner as PokeMon.FollowPet).ownerRole;
            if (roleOwner != null)
            {
                GameObject ownerRole = roleOwner.view as GameObject;
                if (ownerRole != null)
                {
                    SetSortingLayer(ownerRole.GetComponent<RoleAni>().goShadow.GetComponent<SpriteRenderer>().sortingLayerName);
                    bLinkByPet = true;
                }
            }
        }
        if(!bLinkByPet)
        {
            SetSortingLayer("sl-role2");
        }
    }

    public void SetSortingLayer(string layerName)
    {
        spRender.sortingLayerName = layerName;
        goShadow.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
    }

    public void SetSpriteRes(string res)
    {
        if (string.IsNullOrEmpty(res))
        {
            spRender.gameObject.SetActive(false);
            goShadow.gameObject.SetActive(false);
            return;
        }

        StartCoroutine(LoadEntitySprites(res));
    }

    IEnumerator LoadEntitySprites(string res)
    {
        string abName = res;
        // The full string names the bundle and the part after the first slash names the asset, so
        // "a/b" loads asset "b" from bundle "a". With no slash, IndexOf returns -1 and the whole
        // string is kept.
        res = res.Substring(res.IndexOf('/') + 1);
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }        

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            // Until this runs, _sprites stays null and SetFrame draws nothing.
            _sprites = ab.LoadAssetWithSubAssets<Sprite>(res);            
        }
    }

    public void SetEntity(PokeMon.EntityProxy ownerEntity)
    {
        owner = ownerEntity;
        faceGen = DefaultFace;
        ResetSortingLayer();
        PokeMon.EWalkable zd = (PokeMon.EWalkable)owner.curMap.info.GetZdAt(owner.pos.grid);
        if (zd == PokeMon.EWalkable.V2)
        {
            goShadow.GetComponent<SpriteRenderer>().sortingLayerName = "sl-underwater2";
        }
    }

    int DefaultFace()
    {
        return owner.move.faceDir;
    }

    public void SetUnderWater(int uw)
    {
        underWater = uw > 0;
        if (underWater)
        {
            spRender.sortingOrder = MapMonitor.cs.underWaterLayer;
            goShadow.GetComponent<SpriteRenderer>().sortingOrder = MapMonitor.cs.underWaterLayer - 1;
        }
    }

    void Update()
    {
        if (!spRender.gameObject.activeSelf)
        {
            return;
        }

        if (!underWater)
        {
            // A higher y gives a lower order, so entities further up the screen draw behind lower
            // ones.
            spRender.sortingOrder = -System.Convert.ToInt32(transform.localPosition.y);
        }

        if (owner == null)
        {
            return;
        }

        if(owner.id.eType == PokeMon.EntityType.FollowPet)
        {
            bool bVis = owner.myMap.info.GetZdAt(owner.pos.grid) != 2;
            spRender.enabled = bVis;
            goShadow.SetActive(bVis);
        }

        curFrameTime += Time.deltaTime;

        // This component writes the move flag that SetFrame and OnMoveStateChanged read. The view
        // counts as moving while it is at least minDistance from the next position.
        owner.move.moving = Vector2.Distance((Vector2)transform.localPosition, (Vector2)owner.GetNextPos()) >= EntityMoveMonitor.minDistance;
        if (lastMoving != owner.move.moving)
        {
            OnMoveStateChanged();
            lastMoving = owner.move.moving;
        }

        // curFrameTime is reset to zero rather than reduced, so time beyond the interval is
        // dropped and frames cycle 0 to 3.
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
        {
            return;
        }

        if (_sprites == null)
        {
            return;
        }

        int f = curFrame;
        // Standing still shows frame 1 of the current facing's four, unless always_moving is set.
        if (!owner.move.moving && !owner.always_moving)
        {
            f = 1;
        }

        f += face_first_frame[faceGen()];

        spRender.sprite = _sprites[f];
    }

    public void OnMoveStateChanged()
    {
        if (owner.move.moving)
        {
            // Starting to move restarts the cycle at frame 0 at once instead of waiting for the
            // next tick.
            curFrame = 0;
            curFrameTime = 0.0f;

            SetFrame();
        }

        if (owner.curMap.info.GetZdAt(owner.pos.grid) == 2)
        {
            goShadow.GetComponent<SpriteRenderer>().sortingOrder = MapMonitor.cs.underWaterLayer;
        }
    }
}
