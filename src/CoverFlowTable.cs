/*
 * Turns a centre-on-child scroll view into a selectable list. Awake finds the scroll view, records
 * its axis and hooks the centring callback. Start waits one frame and then applies
 * defaultSelected. Each finished drag compares the centred item's sibling index with the stored
 * one, and on a change stores it and raises SelectedChanged.
 */
using UnityEngine;
using System.Collections;

public class CoverFlowTable : MonoBehaviour {

	[HideInInspector]
	public int direction;
	private UIScrollView scrollView;
	private UICenterOnChild centerOnChild;
	private int _selectedIdx;
	public delegate void OnSelectedChanged(int idx);
	public int defaultSelected = -1;
	public OnSelectedChanged SelectedChanged;

	public int selectedIndex {
		get { return _selectedIdx; }
		set {
			_selectedIdx = value;
			Transform cent = transform.GetChild(_selectedIdx);
			if(null != cent) {
				centerOnChild.CenterOn(cent);
			}
		}
	}

	public string selectedName {
		get { return centerOnChild.centeredObject.name; }
	}
	
	public GameObject selectedGameObject {
		get { return centerOnChild.centeredObject; }
	}
	// Use this for initialization
	void Awake () {
		scrollView = transform.GetComponent<UIScrollView>();
		centerOnChild = transform.GetComponent<UICenterOnChild>();

		if(scrollView == null) {
			scrollView = transform.parent.GetComponent<UIScrollView>();
			
		}
		
		if(scrollView == null) {
			return;
		}
		// 0 means horizontal and 1 anything else; CoverFlowItem reads this in its Start to choose
		// x or y.
		direction = (scrollView.movement == UIScrollView.Movement.Horizontal) ? 0 : 1;
		centerOnChild.onFinished = DragFinished;
	}

	void Start() {
		StartCoroutine(WaitingForSomeThing());
	}

	IEnumerator WaitingForSomeThing() {
		yield return null;	//Waiting one frame
		if(defaultSelected != -1) {
			selectedIndex = defaultSelected;
		}
	}
	void DragFinished() {
		CoverFlowItem itmComp = centerOnChild.centeredObject.GetComponent<CoverFlowItem>();
		// This test keeps SelectedChanged quiet when a drag settles on the child that is already
		// selected.
		if(null != itmComp && selectedIndex != itmComp.index) {
			selectedIndex = itmComp.index;
			if(SelectedChanged != null) {
				SelectedChanged(selectedIndex);
			}
		}
				
	}
	
}
