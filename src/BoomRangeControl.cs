using UnityEngine;

/// <summary>
/// Blast range of a boom piece: the same trigger list as a hole's range (KeyBoard holds the pieces
/// inside it).
/// </summary>
public class BoomRangeControl : HoleRangeControl {
}
