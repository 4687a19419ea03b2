/*
 * Store screen that fills a scroll view with one DlgIap_Item cell per IapInfo entry and routes
 * taps to OnTapItem, which only logs the name.
 */
using UnityEngine;
using PokeMon;

public class DlgIap : MonoBehaviour
{
	public UIButton btnBack;
	public UIScrollView listIap;

	void Start () 
	{
		btnBack.onClick.Add( new EventDelegate( OnBtnBack ) );	

		GameObject prefab = Resources.Load( "Dlg/Prefab/DlgIap_item" ) as GameObject;

		int idx = 0;
		IapInfo.Traversal((IapInfo info )=>{
			GameObject node = Instantiate( prefab ) as GameObject;
			node.transform.parent = listIap.transform;
			node.transform.localScale = Vector3.one;
			// Cells sit in two columns 332 apart and rows 372 apart from y 420, so idx 3 lands at
			// x 166, y 48.
			node.transform.localPosition = new Vector3( -166+(idx%2)*332, 420-(idx/2)*372, 0);
			++idx;

			node.GetComponent<DlgIap_Item>().SetIapItem( this, info );
		});
	}

	public void OnTapItem( IapInfo info )
	{
		Debug.LogWarning( "Tap "+info.GetName());
	}

	void OnBtnBack()
	{
		GameObject.Destroy( gameObject );
		ResMgr.PlaySndForCond( "关闭界面" );
	}

	void Update()
	{
		
	}

	public static void Show()
	{
		DlgUtil.ShowDlg( "Dlg/DlgIap", true );		
	}
}
