/*
 * Each frame while parent is set, this places the object on a named bone of the parent's
 * SkeletonAnimation and turns it about the z axis to point along the line from the game character
 * to the bone.
 */
using UnityEngine;

public class FireBreathControl : MonoBehaviour {

	public Transform parent;
	public string boneName;
	public Vector3 offset;
	private Vector3 pos = Vector3.zero;
	// Update is called once per frame
	void Update () {
		if(parent){
			BoneAttach();
		}
	}

	/// <summary>
	/// Only stores the bone name and offset; the object does not move until parent is also set.
	/// </summary>
	public void AttachInfo(string boneName, Vector3 offset){
		this.boneName = boneName;
		this.offset = offset;
	}
	
	private void BoneAttach(){
		Vector3 parentPos = parent.transform.position;
		pos.x = parent.GetComponent<SkeletonAnimation>().skeleton.FindBone(boneName).WorldX;
		pos.y = parent.GetComponent<SkeletonAnimation>().skeleton.FindBone(boneName).WorldY;
		transform.position = pos + parentPos + offset;

		Vector3 vDir = transform.position - GameManager.instance.character.transform.position;
		// Lowering y before Atan2 turns the aim slightly downward. For example, a gap of (1, 0.1)
		// becomes (1, 0), which gives an angle of 0 degrees.
		vDir.y -= 0.1f;          
		
		float ang = Mathf.Atan2(vDir.y, vDir.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(0f, 0f, ang);
	}
}
