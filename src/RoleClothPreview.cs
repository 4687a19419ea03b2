/*
 * Builds a still preview of a role's outfit from a RoleVisualData, with a name tag and a speech
 * bubble. SetVisual starts RefreshParts, which hides every part, loads the body, hair, face, hat
 * and cloth sheets one at a time and tints the hair. Only after that does it size the name tag and
 * the bubble around their labels. Each sheet needs 16 sprites, and a loaded part shows one fixed
 * frame rather than an animation.
 */
using System;
using UnityEngine;
using System.Collections;
using PokeMon;

public class RoleClothPreview : MonoBehaviour {

	private RoleVisualData visual;

	EMoveAct lastAct;
	bool lastMoving;
	float curFrameTime;
	int curFrame;

	public SpriteRenderer[] parts;

	public UILabel labName;
	public UISprite sprNameTag;

	public UILabel labBubble;
	public UISprite sprBubble;

	private Sprite[,] frameSprites = new Sprite[7, 16];
	private Color hairColor = new Color(1f,1f,1f);

	public void SetVisual(RoleVisualData v)
	{
		visual = v;
		StartCoroutine(RefreshParts());

	}

    IEnumerator LoadRolePart(RolePart rp, string partTexture)
    {
        string abName = "role_texture/" + partTexture;

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            // Unlike RoleAni, this takes every sprite in the bundle rather than the sub-assets of
            // one named asset, so a bundle holding anything but exactly 16 sprites is rejected.
            Sprite[] sprites = ab.LoadAllAssets<Sprite>();
            if (sprites == null || sprites.Length != 16)
            {
                Debug.LogError("partTexture not exist or invalid " + partTexture);
            }
            else
            {
                int offset = 0;

                for (int i = offset; i < 16; i++)
                {
                    frameSprites[(int)rp, i] = sprites[i - offset];
                }

                // Frame 9 in the 4 × direction + step layout that RoleAni uses is direction 2,
                // step 1.
                parts[(int)rp].sprite = frameSprites[(int)rp, 9];
                parts[(int)rp].gameObject.SetActive(true);

                Debug.LogWarning("SpriteRender sortingLayer=" + parts[(int)rp].sortingLayerID + "," + parts[(int)rp].sortingLayerName);
            }
        }
    }

    public IEnumerator RefreshParts()
    {
        foreach (SpriteRenderer part in parts)
        {
            part.sprite = null;
            part.gameObject.SetActive(false);
        }

        string zitai = "walk";
        // ride is fixed at 0, so the preview always uses walk textures and never loads mount
        // parts.
        int ride = 0;
       
        if (ride == 0)
        {
            zitai = "walk";
        }
        else
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Ride, ride.ToString()));

            yield return StartCoroutine(LoadRolePart(RolePart.RideFront, ride.ToString() + "_2"));
            if (visual.ride < 561004)
            {
                zitai = "ride";
            }
            else
            {
                zitai = "fly";
            }
        }

        string suffix = "_";
        suffix += zitai;

        ClothInfo body = ClothInfo.GetInfo(visual.body);
        if (body != null)
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Body, body.res + suffix));
        }

        ClothInfo hair = ClothInfo.GetInfo(visual.hair);
        if (hair != null)
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Hair, hair.res + suffix));
        }

        ColorInfo ci = ColorInfo.GetInfo(visual.hair_color);
        if (ci != null)
        {
            hairColor = new Color(ci.r / 255f, ci.g / 255f, ci.b / 255f);
        }
        parts[(int)RolePart.Hair].color = hairColor;

        ClothInfo face = ClothInfo.GetInfo(visual.face);
        if (face != null)
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Face, face.res + suffix));
        }

        ClothInfo hat = ClothInfo.GetInfo(visual.hat);
        if (hat != null)
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Hat, hat.res + suffix));
        }

        ClothInfo cloth = ClothInfo.GetInfo(visual.cloth);
        if (cloth != null)
        {
            yield return StartCoroutine(LoadRolePart(RolePart.Cloth, cloth.res + suffix));
        }

        RefreshNameTag();

        RefreshBubble();
    }

    void RefreshNameTag()
    {
        // The name shown is the main role's, not one carried in visual.
        labName.text = PokeMon.WorldProxy.instance.mainRole.id.name;
        labName.AssumeNaturalSize();

        string nameTag = "0";
        int x = 0, y = 0;
        // A positive tag selects a NameTagInfo whose res, font color index and offsets style the
        // tag; otherwise the label is white on sprite '0'.
        if (visual.tag > 0)
        {
            NameTagInfo tagInfo = InfoMgr<NameTagInfo>.GetInfo(visual.tag);
            nameTag = tagInfo.res;
            labName.color = fontColor[tagInfo.fc];
            x = tagInfo.x;
            y = tagInfo.y;
        }
        else
        {
            labName.color = Color.white;
            nameTag = "0";
        }

        if (string.IsNullOrEmpty(nameTag))
        {
            nameTag = "0";
        }

        sprNameTag.atlas = ResMgr.atlasNameTag;
        sprNameTag.spriteName = nameTag;
        UISpriteData grid = sprNameTag.GetAtlasSprite();
        // The frame is at least the sprite's own width: a label 80 wide at scale 1 with 10-pixel
        // borders on each side gives 100, or 120 if the sprite is 120 wide.
        sprNameTag.width = Mathf.Max(Convert.ToInt32(labName.width * labName.transform.localScale.x) + grid.borderRight + grid.borderLeft, grid.width);
        sprNameTag.height = grid.height;

        sprNameTag.transform.localPosition = Vector3.zero;
        // Horizontally the label sits midway between the borders, shifted by x. Vertically it
        // moves to borderBottom - height/2 when a bottom border exists, so a border of 8 and a
        // height of 40 give -12.
        labName.transform.localPosition = new Vector3((grid.borderLeft - grid.borderRight) / 2 + x, grid.borderBottom > 0 ? grid.borderBottom - grid.height / 2 : 0, 0);
    }

    void RefreshBubble()
    {
        labBubble.text = StrInfo.GetFormatVal("欢迎光临");
        labBubble.AssumeNaturalSize();

        int x = 0;
        int y = -2;
        string bubbleSpr = "0";
        // With no bubble id the label is black, shifted 10 left and placed on sprite '0';
        // otherwise BubbleInfo supplies the sprite, the color index and the offsets.
        if (visual.bubble > 0)
        {
            BubbleInfo bi = BubbleInfo.GetInfo(visual.bubble);
            bubbleSpr = bi.res;
            labBubble.color = fontColor[bi.fc];
            x = bi.x;
            y = bi.y;
        }
        else
        {
            labBubble.color = Color.black;
            x = -10;
        }

        if (ResMgr.atlasBubble != null)
        {
            sprBubble.atlas = ResMgr.atlasBubble;
            sprBubble.spriteName = bubbleSpr;
        }

        UISpriteData grid = sprBubble.GetAtlasSprite();
        // A missing atlas sprite is logged and the bubble is left unsized.
        if (grid == null)
        {
            Debug.LogError("spr not exist " + bubbleSpr);
            return;
        }
        int gridWidth = grid.width - grid.borderLeft - grid.borderRight;
        // Width and height each grow past the sprite's size only when the label plus borders need
        // more room.
        sprBubble.width = Mathf.Max(grid.width, Convert.ToInt32(labBubble.width * labBubble.transform.localScale.x) + grid.borderRight + grid.borderLeft);
        sprBubble.height = Mathf.Max(grid.height, labBubble.height + grid.borderBottom + grid.borderTop);

        sprBubble.transform.localPosition = Vector3.zero;
        // Borders of 12 left and 4 right with x 0 put the label at x 4.
        labBubble.transform.localPosition = new Vector3((grid.borderLeft - grid.borderRight) / 2 + x, (grid.borderBottom - grid.borderTop) / 2 + y, 0);
    }

    /// <summary>
    /// Static step times per act, filled once by the first instance's Awake.
    /// </summary>
    static float[] frameTimeOf = null;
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
	void Start () {
	
	}

    /// <summary>
    /// Indexed by the info tables' fc value: 0 is white and 1 is black.
    /// </summary>
    static Color[] fontColor = { Color.white, Color.black};
}
