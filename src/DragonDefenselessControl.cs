using UnityEngine;

public class DragonDefenselessControl : MonoBehaviour {
	private UIProgressBar pb;

	public bool tuto;
	private float time = 2f;

	// Use this for initialization
	void Start () {
		pb = GetComponent<UIProgressBar>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!tuto){
			if(time > 0){
				time -= Time.deltaTime;
				// Maps the 2-second countdown onto the bar's 0–1 range: 2 s left shows 1, 1 s
				// shows 0.5.
				pb.value = time * 0.5f ;
			}else{
				GameManager.touchEnable = false;
				Destroy(gameObject);
			}
		}
	}
}
