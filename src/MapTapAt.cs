using System;
using UnityEngine;

/// <summary>
/// Console stand-in for the finger on the map's tap catcher (UIMap's goContainer). The console's
/// `click` carries no screen position, and UICamera.currentTouch.pos is what MainRoleCtrl.Tap2Move
/// reads, so `type UIMap/goContainer X Y` puts the touch over the centre of map cell (X, Y) as
/// the map is shown now (MainRoleCtrl.TouchPos2Grid turned round); `click UIMap/goContainer` then
/// taps there.
/// </summary>
public class MapTapAt : MonoBehaviour
{
	void OnConsoleType(string text)
	{
		string[] xy = text.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (xy.Length != 2 || MapMonitor.cs == null)
		{
			return;
		}
		Transform mapRoot = MapMonitor.cs.transform;
		float x = (Convert.ToInt32(xy[0]) * 32 + 16) * mapRoot.localScale.x + mapRoot.localPosition.x + Screen.width / 2;
		float y = mapRoot.localPosition.y + Screen.height / 2 - (Convert.ToInt32(xy[1]) * 32 + 16) * mapRoot.localScale.y;
		UICamera.currentTouch.pos = new Vector2(x, y);
		UICamera.lastEventPosition = UICamera.currentTouch.pos;
		Input.mousePosition = new Vector3(x, y, 0f);
	}
}
