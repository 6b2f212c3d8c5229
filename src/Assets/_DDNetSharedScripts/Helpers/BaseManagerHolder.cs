/*
 * Static, settable slots that give shared code access to an online-play manager and a game holder.
 */
using Assets._DDNetSharedScripts.BaseInterfaces;

namespace Assets._DDNetSharedScripts.Helpers {

    public class BaseManagerHolder
    {
        public static IOnlinePlayManagerBase OnlinePlayManager { get; set; }
        public static IGameHolderBase GameHolder { get; set; }

    }
}
