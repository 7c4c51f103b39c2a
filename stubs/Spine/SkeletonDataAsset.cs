// Stand-in for spine-unity (Esoteric Software, 2.x): SkeletonDataAsset, built from the placeholder table Resources/Skeleton.json.
using System.Collections.Generic;
using System.Text.Json;
using Spine;
using UnityEngine;

/// <summary>
/// Skeleton data: animation names with a length, an optional loop flag and timed events, and slot
/// names. Every asset reads the one placeholder table
/// { "animations": { "Attack_1": { "length": 0.5, "loop": false, "events": [ { "time": 0.2, "name": "Effect_0" } ] } },
///   "slots": [ "body" ] } (slots optional).
/// </summary>
public class SkeletonDataAsset : ScriptableObject {
    private static string cachedText;
    private static Dictionary<string, SpineAnimation> cachedAnimations = new Dictionary<string, SpineAnimation>();
    private static List<string> cachedSlots = new List<string> { "body" };

    private Dictionary<string, SpineAnimation> animations = new Dictionary<string, SpineAnimation>();
    private List<string> slotNames = new List<string> { "body" };

    public IList<string> SlotNames {
        get { return slotNames; }
    }

    /// <summary>Called by Resources.Load&lt;SkeletonDataAsset&gt;(path): any path gives the placeholder skeleton.</summary>
    public static SkeletonDataAsset LoadFromResources(string path) {
        SkeletonDataAsset asset = CreateInstance<SkeletonDataAsset>();
        asset.name = path;
        // The path argument only names the asset; every asset reads the same Resources/Skeleton
        // table, whereas a spine-unity SkeletonDataAsset reads the skeleton JSON assigned to it.
        TextAsset table = Resources.Load<TextAsset>("Skeleton");
        Parse(table == null ? "" : table.text);
        asset.animations = cachedAnimations;
        asset.slotNames = cachedSlots;
        return asset;
    }

    /// <summary>The table's animation, or one of length 1 with no events for a name it lacks.</summary>
    public SpineAnimation FindAnimation(string animationName) {
        SpineAnimation found;
        // A null name, or one the table lacks, gives a new animation of length 1 with no events,
        // where Spine's SkeletonData.FindAnimation returns null for a name it does not have.
        if (animationName != null && animations.TryGetValue(animationName, out found))
            return found;
        return Unknown(animationName);
    }

    internal static SpineAnimation Unknown(string animationName) {
        return new SpineAnimation(animationName ?? "", 1f, false);
    }

    private static void Parse(string text) {
        if (text == cachedText)
            return;
        var animations = new Dictionary<string, SpineAnimation>();
        var slots = new List<string>();
        if (!string.IsNullOrWhiteSpace(text)) {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(text, options)) {
                JsonElement root = doc.RootElement, anims, slotList;
                if (root.TryGetProperty("animations", out anims)) {
                    foreach (JsonProperty a in anims.EnumerateObject()) {
                        JsonElement v = a.Value, length, loop, events;
                        float len = v.TryGetProperty("length", out length) ? length.GetSingle() : 1f;
                        bool loops = v.TryGetProperty("loop", out loop) && loop.ValueKind == JsonValueKind.True;
                        var anim = new SpineAnimation(a.Name, len, loops);
                        if (v.TryGetProperty("events", out events)) {
                            foreach (JsonElement e in events.EnumerateArray()) {
                                JsonElement time, name;
                                float t = e.TryGetProperty("time", out time) ? time.GetSingle() : 0f;
                                string n = e.TryGetProperty("name", out name) ? name.GetString() : "";
                                int i = anim.Events.Count;
                                while (i > 0 && anim.Events[i - 1].Key > t)
                                    i--;
                                anim.Events.Insert(i, new KeyValuePair<float, EventData>(t, new EventData(n)));
                            }
                        }
                        animations[a.Name] = anim;
                    }
                }
                if (root.TryGetProperty("slots", out slotList))
                    foreach (JsonElement s in slotList.EnumerateArray())
                        slots.Add(s.GetString());
            }
        }
        if (slots.Count == 0)
            slots.Add("body");
        cachedText = text;
        cachedAnimations = animations;
        cachedSlots = slots;
    }
}
