// Stand-in for the IOS Native plug-in (Stan's Assets): store types the game names; the iOS store is never started on Android.
using System;
using UnityEngine;

public enum InAppPurchaseState {
    Purchased,
    Restored,
    Deferred,
    Failed
}

public enum IOSDialogResult {
    YES,
    NO
}

public class ISN_Result {
    public bool IsSucceeded { get; }
}

public class IOSStoreKitResponse {
    public string productIdentifier;
    public string receipt;
    public InAppPurchaseState state;
}

public class IOSStoreKitVerificationResponse {
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager> {
    // Nothing starts the iOS store on Android, so this is never raised.
#pragma warning disable CS0067
    public event Action<ISN_Result> OnStoreKitInitComplete;
#pragma warning restore CS0067
}

public static class IOSNativePopUpManager {
    public static void showMessage(string title, string message) {
        Debug.Log("[IOSMessage] " + title + ": " + message);
    }
}
