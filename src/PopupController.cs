/*
 * Tracks open popup panels in a shared static list and stacks each new panel above earlier ones by
 * depth, passing this popup's black flag to BackGroundManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupController : MonoBehaviour {

	public static List<UIPanel> popups = new List<UIPanel>();
	public static int popupDepth = 0;
	public static int totalDepth = 0;

	public bool black = true;

	private void Awake()
	{
		popups.Add(this.gameObject.GetComponent<UIPanel>());
		popupDepth++;
		totalDepth++;
		BackGroundManager.black = black;
		if (this.GetComponent<UIPanel>())
		{
			// Depth is twice the running count, so the third popup created gets depth 6.
			this.GetComponent<UIPanel>().depth = totalDepth * 2;
		}
	}

	private void OnDestroy()
	{
		popups.Remove(this.gameObject.GetComponent<UIPanel>());
		if (popupDepth > 0) popupDepth--;
	}
}
