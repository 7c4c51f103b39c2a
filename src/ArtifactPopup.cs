/*
 * Shows an artifact popup filled from a zero-based index and destroys it on close.
 */
using UnityEngine;

public class ArtifactPopup : MonoBehaviour
{
	public UILabel		t_head;
	public UILabel		t_info;
	public UISprite		sp_artifact;
	private bool		black = true;
	
	public void Init(int select)
	{
		// Sprite names are one-based, so select 0 shows Ati01.
		this.sp_artifact.spriteName = "Ati0" + (select + 1);
		this.t_head.text = Localization.Get("artifactname" + select);
		this.t_info.text = Localization.Get("artifactinfo" + select);
	}
	
	public void OnClose()
	{
		Destroy(this.gameObject);
	}
}
