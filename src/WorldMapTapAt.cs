using System;
using Tiled2Unity;
using UnityEngine;

/// <summary>
/// Console stand-in for the finger on the world map (DlgWorld's dragObj). The console's `click`
/// carries no screen position, and UICamera.currentTouch.pos is what DlgWorld.OnTap reads, so
/// `type Dlg/DlgWorld/dragObj X Y` puts the touch over the Tiled pixel (X, Y) of the world map as
/// it is shown now (DlgWorld.OnTap turned round); `click Dlg/DlgWorld/dragObj` then taps there.
/// </summary>
public class WorldMapTapAt : MonoBehaviour
{
	void OnConsoleType(string text)
	{
		string[] xy = text.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		TiledMap map = GetComponentInChildren<TiledMap>();
		if (xy.Length != 2 || map == null)
		{
			return;
		}
		Transform t = map.transform;
		float x = (Convert.ToSingle(xy[0]) * t.localScale.x + t.localPosition.x) * DlgUtil.dlgScale.x + Screen.width / 2;
		float y = Screen.height / 2 - (Convert.ToSingle(xy[1]) * t.localScale.x - t.localPosition.y) * DlgUtil.dlgScale.x;
		UICamera.currentTouch.pos = new Vector2(x, y);
		UICamera.lastEventPosition = UICamera.currentTouch.pos;
	}
}
