using UnityEngine;

/// <summary>
/// Scrolls one background layer while enabled: the texture offset of its renderer's material moves
/// by speed (texture widths a second), so the repeating texture loops.
/// </summary>
public class BgOffset : MonoBehaviour {

	public float speed = 0.1f;

	void Update() {
		Vector2 offset = renderer.material.mainTextureOffset;
		offset.x = (offset.x + speed * Time.deltaTime) % 1f;
		renderer.material.mainTextureOffset = offset;
	}
}
