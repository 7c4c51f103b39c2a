/*
 * Shrinks a cover-flow cell as it moves off the scroll centre. Each frame it measures the cell's
 * offset along the table's axis and scales its starting localScale down, bottoming out at 1 -
 * downScale once the offset reaches one cell size.
 */
using UnityEngine;

public class CoverFlowItem : MonoBehaviour {
	private Vector3 scale;
	private float cellSize;
	private int direction;

	public int index{
		get {
			int idx = -1;
			int count = transform.parent.childCount;
			for(int i = 0 ; i < count; ++i) {
				if( transform == transform.parent.GetChild(i)) {
					idx = i;
					break;
				}
			}
			return idx;
		}
	}
	public float downScale = 0.4f;
		void Start () {
		scale = transform.localScale;
		direction = transform.parent.GetComponent<CoverFlowTable>().direction;
		cellSize = (direction == 0) ? transform.GetComponent<BoxCollider>().size.x : transform.GetComponent<BoxCollider>().size.y;
	}
		
	void Update () {
		Vector3 diff = transform.localPosition + transform.parent.parent.localPosition;
		float distProj = Mathf.Clamp( Mathf.Abs( direction == 0 ? diff.x : diff.y ), 0, cellSize );
		// Example: cellSize 100, offset 50, downScale 0.4 gives (100 - 20) / 100 = 0.8.
		float sscale   = (cellSize - distProj*downScale) / cellSize;
		transform.localScale = scale * sscale;
	}
}
