// Stand-in for Steamworks.NET's client entry points and callback dispatch (Steamworks): results queue until RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly Queue<Action> pending = new Queue<Action>();
        static ulong lastCall;

        public static bool RestartAppIfNecessary(AppId_t appId) => false;
        public static bool Init() => true;
        public static void Shutdown() { pending.Clear(); SteamUserStats.Shutdown(); }

        public static void RunCallbacks()
        {
            for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
        }

        internal static SteamAPICall_t Queue<T>(T data, Action apply = null)
        {
            var call = new SteamAPICall_t(++lastCall);
            pending.Enqueue(() =>
            {
                apply?.Invoke();
                Callback<T>.Dispatch(data);
                CallResult<T>.Dispatch(call, data);
            });
            return call;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T>(func);
            registered.Add(c);
            return c;
        }

        internal static void Dispatch(T data)
        {
            foreach (var c in registered.ToArray()) c.func(data);
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        static readonly List<CallResult<T>> waiting = new List<CallResult<T>>();
        APIDispatchDelegate func;
        ulong call;

        CallResult(APIDispatchDelegate func) { this.func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>(func);

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) this.func = func;
            call = hAPICall.m_SteamAPICall;
            if (!waiting.Contains(this)) waiting.Add(this);
        }

        internal static void Dispatch(SteamAPICall_t hAPICall, T data)
        {
            foreach (var r in waiting.ToArray())
                if (r.call == hAPICall.m_SteamAPICall)
                {
                    waiting.Remove(r);
                    r.func?.Invoke(data, false);
                }
        }
    }
}
