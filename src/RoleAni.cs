/*
 * Drives a player role drawn from layered part sprites. SetRoleEntity stores the proxy and starts
 * CreateRoleParts, which clears every part and loads the ride, body, hair, face, hat and cloth
 * sheets one after another into frameSprites, picking walk, ride or fly textures from the ride id.
 * On each frame Update re-sorts the parts and reloads them if the ride changed. It also derives
 * the moving flag from the proxy's grid cells, lifts the parts during act 2, and steps a four-step
 * cycle timed by move speed and act, giving every part the same frame index.
 */
using System;
using UnityEngine;
using System.Collections;
using PokeMon;

public class RoleAni : MonoBehaviour
{
	int rideState;

    public SpriteRenderer[] parts;
    public GameObject goShadow;
    private RoleProxy owner;
    /// <summary>
    /// For each part, indexed by RolePart, 16 frames read as 4 × direction + step.
    /// </summary>
    private Sprite[,] frameSprites = new Sprite[7, 16];
    private Color hairColor = new Color(1f, 1f, 1f);

	void ResetEntityState()
	{
		// Reloads only when the ride id differs from the one the last load recorded.
		if (owner.move.ride != rideState) {
			StartCoroutine (CreateRoleParts ());
		}
	}

    void OnRoleVisualChanged()
    {
        StartCoroutine(CreateRoleParts());
    }

    bool underWater;
    public void SetUnderWater(int uw)
    {
        underWater = uw > 0;
    }

    public void SetSortingLayer(string layerName)
    {
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].sortingLayerName = layerName;
        }
        goShadow.GetComponent<SpriteRenderer>().sortingOrder = 0;
		goShadow.GetComponent<SpriteRenderer>().sortingLayerName = layerName;


        // Follow pets are told to reset their own sorting layers so they track the role's layer.
        if (owner != null && owner.followPetMgr != null)
        {
            owner.followPetMgr.DoEach(delegate (FollowPet pet)
            {
                pet.SendMsgToView("ResetSortingLayer");
                return true;
            });
        }
    }

    /// <summary>
    /// Set while CreateRoleParts runs, so calls from Update, ResetEntityState or a visual change
    /// made during a load return at once instead of starting a second load.
    /// </summary>
    bool bLoadingParts = false;

    public void SetRoleEntity(RoleProxy role)
    {
        owner = role;

        StartCoroutine(CreateRoleParts());
    }

    private IEnumerator LoadRolePart(RolePart rp, string partTexture)
    {
        string abName = "role_texture/" + partTexture;

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }

        Debug.Log("LoadAssetBundle " + abName);
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            Sprite[] sprites = ab.LoadAssetWithSubAssets<Sprite>(partTexture);

            // A sheet needs exactly 16 sprites; otherwise the error is logged and the part stays
            // hidden from the clearing in CreateRoleParts.
            if (sprites == null || sprites.Length != 16)
            {
                Debug.LogError("partTexture not exist " + partTexture);
            }
            else
            {
                int offset = 0;

                for (int i = offset; i < 16; i++)
                {
                    frameSprites[(int)rp, i] = sprites[i - offset];
                }

                parts[(int)rp].sprite = frameSprites[(int)rp, 0];
                parts[(int)rp].gameObject.SetActive(true);
            }
        }
    }

    private IEnumerator CreateRoleParts()
    {
        if (!bLoadingParts)
        {
            bLoadingParts = true;

            foreach (SpriteRenderer part in parts)
            {
                part.sprite = null;
                part.gameObject.SetActive(false);
            }

            string zitai = "walk";
            if (owner.move.ride == 0)
            {
                zitai = "walk";
            }
            else
            {
                // Riding loads the mount sheet named by the ride id and its front layer named with
                // '_2' before any body part.
                yield return StartCoroutine(LoadRolePart(RolePart.Ride, owner.move.ride.ToString()));

                yield return StartCoroutine(LoadRolePart(RolePart.RideFront, owner.move.ride.ToString() + "_2"));
                // Ride ids below 561004 use '_ride' textures and higher ones '_fly'; the suffix is
                // appended to each cloth resource name.
                if (owner.move.ride < 561004)
                {
                    zitai = "ride";
                }
                else
                {
                    zitai = "fly";
                }
            }

			// Recorded after the mount loads, so Update keeps calling CreateRoleParts until a load
			// matching the current ride has run.
			rideState = owner.move.ride;

            string suffix = "_";
            suffix += zitai;

            ClothInfo body = ClothInfo.GetInfo(owner.visual.body);
            if (body != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Body, body.res + suffix));
            }

            ClothInfo hair = ClothInfo.GetInfo(owner.visual.hair);
            if (hair != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Hair, hair.res + suffix));
            }

            ColorInfo colorInfo = ColorInfo.GetInfo(owner.visual.hair_color);
            if (colorInfo != null)
            {
                // Channels are scaled to 0..1, so r 255 gives 1.0 and 128 about 0.5; with no color
                // entry the previous hair color is kept.
                hairColor = new Color(colorInfo.r / 255f, colorInfo.g / 255f, colorInfo.b / 255f);
            }
            parts[(int)RolePart.Hair].color = hairColor;

            ClothInfo face = ClothInfo.GetInfo(owner.visual.face);
            if (face != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Face, face.res + suffix));
            }

            ClothInfo hat = ClothInfo.GetInfo(owner.visual.hat);
            if (hat != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Hat, hat.res + suffix));
            }

            ClothInfo cloth = ClothInfo.GetInfo(owner.visual.cloth);
            if (cloth != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Cloth, cloth.res + suffix));
            }

            bLoadingParts = false;
        }
    }

    public void OnMoveStateChanged()
    {
        // Starting to move shows step 0 of the facing row at once, so faceDir 2 gives index 8;
        // stopping is handled by the next timed step.
        if (owner.move.moving)
        {
            curFrame = 0;
            curFrameTime = 0f;
            int sprIdx = curFrame;
            sprIdx += 4 * owner.move.faceDir;
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].sprite = frameSprites[i, sprIdx];
            }
        }
    }

    static float[] frameTimeOf = null;

    /// <summary>
    /// The static per-act step times are filled once for all instances; act 3 steps faster than the
    /// rest.
    /// </summary>
    void Awake()
    {
        if (frameTimeOf == null)
        {
            frameTimeOf = new float[4];
            frameTimeOf[0] = 0.16666667f;
            frameTimeOf[2] = 0.16666667f;
            frameTimeOf[1] = 0.16666667f;
            frameTimeOf[3] = 0.08f;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    bool lastMoving;
    int lastAct;

    float curFrameTime;
    int curFrame;

    // Update is called once per frame
    void Update()
    {
        if (owner == null)
            return;
        AdjustRenderOrder();

		if (rideState != owner.move.ride) {
			StartCoroutine (CreateRoleParts ());
		}

        curFrameTime += Time.deltaTime;
        // The moving flag is written to the shared proxy here, from grid cells rather than
        // on-screen distance.
        owner.move.moving = owner.pos.grid != owner.move.gridNext ;
        if (lastMoving != owner.move.moving)
        {
            OnMoveStateChanged();
            lastMoving = owner.move.moving;
        }

        if (lastAct != owner.move.moveAct)
        {
            // Act 2 lifts every part 15 units, and leaving it puts them back at zero.
            if (lastAct == 2)
            {
                foreach (SpriteRenderer part in parts)
                {
                    part.transform.localPosition = Vector3.zero;
                }
            }
            if (owner.move.moveAct == 2)
            {
                foreach (SpriteRenderer part in parts)
                {
                    part.transform.localPosition = new Vector3(0, 15f, 0f);
                }
            }
            lastAct = owner.move.moveAct;
        }

        {
            // A step lasts 100 / moveSpeed × frameTimeOf[act] seconds: at speed 200, act 0 gives
            // 0.5 × 0.1667 ≈ 0.083 s and act 3 gives 0.04 s.
            if (curFrameTime >= (100f / owner.move.moveSpeed * frameTimeOf[owner.move.moveAct]))
            {
                curFrameTime = 0f;
                curFrame++;
                if (curFrame >= 4)
                {
                    curFrame = 0;
                }
                int sprIdx = curFrame;

                if (sprIdx == 3)
                {
                    sprIdx = 1;
                }

                // Standing still freezes on step 1. The cycle keeps running only when riding with
                // a visual ride id above 562000 or when standing on a V2 tile.
                if (!owner.move.moving)
                {
                    if (owner.move.ride > 0 && owner.visual.ride > 562000)
                    {

                    }
                    else
                    {
                        if (owner.myMap.info.GetZdAt(owner.pos.grid) != (byte)EWalkable.V2)
                        {
                            sprIdx = 1;
                        }
                    }
                }

                if (owner.move.moveAct == 1)
                {
                    sprIdx = 1;
                }

                // Act 3 ignores faceDir and shows step 1 of each direction row in turn, giving
                // indices 1, 5, 9 and 13; every other act adds 4 × faceDir.
                if (owner.move.moveAct == 3)
                {
                    sprIdx = 1 + 4 * curFrame;
                }
                else
                    sprIdx += 4 * owner.move.faceDir;

                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].sprite = frameSprites[i, sprIdx];
                }
            }
        }
    }

    void AdjustRenderOrder()
    {
        int sod = 0;
        sod = -Convert.ToInt32(transform.localPosition.y);
        EWalkable zd = (EWalkable)owner.curMap.info.GetZdAt(owner.pos.grid);
        // Layer sl-role3 is used on a V4 tile unless h is 3, and always when h is 5; every other
        // case uses sl-role2.
        if ((zd == EWalkable.V4 && owner.pos.h != 3)
            || owner.pos.h == 5)
        {
            SetSortingLayer("sl-role3");
        }
        else
        {
            SetSortingLayer("sl-role2");
        }
        //所有部件排序增加同样的偏移，保持相对顺序，避免鱼竿挡住身体。
        for (int i = 0; i < parts.Length; i++)
        {
            // At a local y of 200 the parts get orders -200, -199 and so on, so lower roles draw
            // in front and part order within a role stays fixed.
            parts[i].sortingOrder = sod + i;
        }

        if (zd == EWalkable.V2)
        {
            //狼人的特殊处理，因为狼人下水后要叠加水波浪底特效，所以要把影子归类到阴影层以先后排序。
            goShadow.GetComponent<SpriteRenderer>().sortingLayerName = "sl-underwater2";
        }
    }
}
