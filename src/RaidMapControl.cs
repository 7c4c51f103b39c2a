using UnityEngine;

/// <summary>
/// The raid map: picking raid 1 or 2 opens its entry popup (RaidPopup), which starts it.
/// </summary>
public class RaidMapControl : MonoBehaviour {

    /// <summary>
    /// The raid being entered or fought (1 or 2); 0 outside raids.
    /// </summary>
    public static int SelectRaid = 0;

    public void OnRaid(int raid) {
        if (!MainManager.ButtonSwitch) {
            return;
        }
        SelectRaid = raid;
        Common.PopupCreate("Popup_Raid");
    }
}
