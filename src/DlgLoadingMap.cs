using UnityEngine;

public class DlgLoadingMap : MonoBehaviour {

	public UILabel labTips;
	public UIProgressBar bar;

	/// <summary>
	/// Holds the most recently shown instance so the static Step and Hide can reach it without a
	/// reference, even before its Start has run.
	/// </summary>
	static DlgLoadingMap cs;

	void Start()
	{
		if( cs != this ) {
			cs = this;
			bar.value = 0;
		}
	}

	void OnDestroy()
	{
		// Clears only if this is still the current instance, so a newer dialog isn't dropped by an
		// older one's destroy.
		if( cs == this ) {
			cs = null;
		}
	}

	void Update()
	{
		
	}

	public static void Step( int step )
	{
		if( cs != null ) {
			// step is a percentage: Step(25) advances the bar by 0.25.
			cs.bar.value += step/100f;
		}
	}

	public static void Hide()
	{
		if( cs != null ) {
			Object.Destroy( cs.gameObject );
		}
	}

	public static DlgLoadingMap Show( string tips )
	{
		// Removes any existing map loading screen so only one is shown.
		Hide();

		GameObject go = DlgUtil.ShowDlg( "Dlg/DlgLoadingMap", true );
		DlgLoadingMap ins = go.GetComponent<DlgLoadingMap>();
		ins.labTips.text = tips;
		ins.bar.value = 0;
		cs = ins;

		return ins;
	}
}
