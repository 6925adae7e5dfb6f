// Stand-in for the Steam client (Steamworks.NET): Callback<T>, a handler that SteamAPI.RunCallbacks calls with each result of type T.
namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_func;

        private Callback(DispatchDelegate func)
        {
            m_func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamAPI.s_callbacks.Add(callback);
            return callback;
        }

        internal void Dispatch(T param)
        {
            m_func(param);
        }
    }
}
