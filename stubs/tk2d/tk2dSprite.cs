// Stand-in for 2D Toolkit (Unikron Software): tk2dBaseSprite and tk2dSprite, keeping color, sprite name and sorting order.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
    public string spriteName = "";

    public Color color { get; set; } = Color.white;

    public int SortingOrder { get; set; }

    /// <summary>Remembers the sprite name; the placeholder collection has every name.</summary>
    public bool SetSprite(string spriteName) {
        this.spriteName = spriteName;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite {
}
