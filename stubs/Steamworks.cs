// STAND-IN for Steamworks (the platform's sign-in and workshop service, as its C# binding spells it).
// The service is not rebuilt and never runs here: Steam is reported as not running, every
// workshop call answers with an invalid handle or a failure, and a pending call result is
// delivered as an I/O failure. Only the members that src/ calls are declared.
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultNone = 0,
        k_EResultOK = 1,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
    }

    public struct UGCUpdateHandle_t
    {
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);

        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
    }

    public static class SteamAPI
    {
        /// <summary>
        /// Call results waiting for an answer. No service runs, so each one is answered as an I/O
        /// failure by the next RunCallbacks.
        /// </summary>
        internal static readonly List<ICallResult> pendingCallResults = new List<ICallResult>();

        public static bool IsSteamRunning()
        {
            return false;
        }

        /// <summary>
        /// Delivers the pending call results. Without a running service none of them can succeed,
        /// so each callback gets an empty result with the I/O failure flag set.
        /// </summary>
        public static void RunCallbacks()
        {
            List<ICallResult> due = new List<ICallResult>(pendingCallResults);
            pendingCallResults.Clear();
            foreach (ICallResult callResult in due)
                callResult.deliverFailure();
        }
    }

    internal interface ICallResult
    {
        void deliverFailure();
    }

    public sealed class CallResult<T> : ICallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        /// <summary>
        /// Waits for the answer to hAPICall. No service ever answers, so the next RunCallbacks
        /// reports the call as failed.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            if (!SteamAPI.pendingCallResults.Contains(this))
                SteamAPI.pendingCallResults.Add(this);
        }

        void ICallResult.deliverFailure()
        {
            if (m_Func != null)
                m_Func(default(T), true);
        }
    }

    /// <summary>
    /// Workshop item publishing. Nobody is signed in, so no update can be started: every call
    /// answers with an invalid handle or false.
    /// </summary>
    public static class SteamUGC
    {
        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            return UGCUpdateHandle_t.Invalid;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            return false;
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
        {
            return false;
        }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
        {
            return false;
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return false;
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            return false;
        }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            return SteamAPICall_t.Invalid;
        }
    }
}
