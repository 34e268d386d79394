// Stand-in for Unity Ads (UnityEngine.Advertisements): plays nothing; Show reports the placement
// started and Finished to every listener.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public interface IUnityAdsListener
    {
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static void AddListener(IUnityAdsListener listener)
        {
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public static void RemoveListener(IUnityAdsListener listener)
        {
            listeners.Remove(listener);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("[Ads] initialized (game id " + gameId + ", test mode " + testMode + ")");
        }

        /// <summary>
        /// No ad plays in this stub: each listener hears start and Finished at once, whereas Unity
        /// Ads reports them around a shown ad.
        /// </summary>
        public static void Show(string placementId)
        {
            Debug.Log("[Ads] show " + placementId + ": finished");
            foreach (IUnityAdsListener listener in listeners.ToArray())
            {
                if (listener is Object o && o == null) { listeners.Remove(listener); continue; } // destroyed
                listener.OnUnityAdsDidStart(placementId);
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            }
        }
    }
}
