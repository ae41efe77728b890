// Stand-ins for Unity's services; nothing leaves the machine:
// - analytics stand-in: Analytics.CustomEvent records each event into UnityHost.AnalyticsEvents;
// - ad stand-in: Advertisement is ready when UnityHost.AdReady says so, and Show ends at once with
//   UnityHost.AdResult (Finished unless a test sets another result; Failed when no ad is ready);
// - billing stand-in: UnityPurchasing.Purchase answers every purchase with UnityHost.PurchasesPay,
//   false (unpaid) unless a test's own call makes it pay;
// - sign-in stand-in: Social has no signed-in user, so authentication and every report call back false.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            UnityHost.AnalyticsEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName,
                new Dictionary<string, object>(eventData ?? new Dictionary<string, object>())));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => UnityHost.AdReady;
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = UnityHost.AdReady ? UnityHost.AdResult : ShowResult.Failed;
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}

namespace UnityEngine.Purchasing
{
    // Not Unity IAP's API: a tiny store for the game's InAppPurchasing. Purchase(productId, onResult)
    // calls onResult at once with whether the product was paid (UnityHost.PurchasesPay).
    public static class UnityPurchasing
    {
        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = UnityHost.PurchasesPay;
            Debug.Log("Purchase of " + productId + (paid ? " paid" : " not paid"));
            onResult?.Invoke(paid);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class NoUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }
        public static ILocalUser localUser { get; } = new NoUser();
        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
    }
}
