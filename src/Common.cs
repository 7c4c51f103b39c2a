using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Helpers shared by every screen: popups, prefab creation, child lookup, random draws and the
/// encrypted booleans. Its statics use Lock only (UserData's static initializer reads False).
/// </summary>
public static class Common {

	// Encrypted booleans, read back with UserData.EnctoDecBool.
	public static readonly string True = Lock.Encrypt("true");
	public static readonly string False = Lock.Encrypt("false");

	// The app id, used for the store review address.
	public const string packageName = ShopManager.Identier;

	/// <summary>
	/// Instantiates Resources/Popup/name under the scene's "UI_Popup" object and returns it.
	/// </summary>
	public static GameObject PopupCreate(string name) {
		GameObject prefab = Resources.Load<GameObject>("Popup/" + name);
		GameObject parent = GameObject.Find("UI_Popup");
		if (parent)
			return NGUITools.AddChild(parent, prefab);
		return Object.Instantiate(prefab) as GameObject;
	}

	/// <summary>
	/// Instantiates the Resources prefab at path and places it at position.
	/// </summary>
	public static GameObject Create(string path, Vector3 position) {
		GameObject go = Object.Instantiate(Resources.Load<GameObject>(path)) as GameObject;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Finds the descendant of root with that name, inactive ones included; null when there is none.
	/// </summary>
	public static GameObject Find(GameObject root, string name) {
		Transform parent = root.transform;
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild(i);
			if (child.name == name)
				return child.gameObject;
			GameObject found = Find(child.gameObject, name);
			if (found)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Draws count distinct numbers from min up to max (exclusive), in random order. Asking for more
	/// than the range holds gives the whole range.
	/// </summary>
	public static List<int> RandomDraw(int min, int max, int count) {
		List<int> pool = new List<int>();
		for (int i = min; i < max; i++)
			pool.Add(i);

		List<int> drawn = new List<int>();
		while (drawn.Count < count && pool.Count > 0) {
			int pick = Random.Range(0, pool.Count);
			drawn.Add(pool[pick]);
			pool.RemoveAt(pick);
		}
		return drawn;
	}

	/// <summary>
	/// Counts the label up from "from" to from + amount over the given seconds, one step a frame,
	/// shown with thousands separators, then calls onDone.
	/// </summary>
	public static IEnumerator Increase(int from, int amount, UILabel label, System.Action onDone, int seconds) {
		float time = 0f;
		label.text = from.ToString("N0");
		while (time < seconds) {
			yield return null;
			time += Time.deltaTime;
			float rate = time < seconds ? time / seconds : 1f;
			label.text = (from + (int)(amount * rate)).ToString("N0");
		}
		label.text = (from + amount).ToString("N0");
		if (onDone != null)
			onDone();
	}
}
