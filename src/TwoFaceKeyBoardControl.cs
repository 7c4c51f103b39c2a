/*
 * From one second after Start, flips a flag every second and swaps between two face sprites; Face
 * exposes the flag.
 */
using UnityEngine;

public class TwoFaceKeyBoardControl : MonoBehaviour {

	bool face;
	public bool Face {get{return face;}}
	 // Use this for initialization
	void Start () {
		InvokeRepeating("FaceChange", 1f, 1f);
	}
	
	void FaceChange () {
		face = !face;
		GetComponent<tk2dSprite>().SetSprite(face ? "KeyBoard_NagativeBossTwoFace1" : "KeyBoard_NagativeBossTwoFace");
	}
	
}
