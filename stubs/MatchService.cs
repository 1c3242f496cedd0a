// Stand-in for the real-time multiplayer service: on this machine, a quick match pairs two
// participants, a message goes to the other one, and leaving ends the match for both.
using System.Collections.Generic;

namespace Multiplayer
{
    public interface IMatchListener
    {
        void OnRoomConnected();
        void OnMessage(byte[] data);
    }

    public static class MatchService
    {
        private static IMatchListener waiting;
        private static readonly Dictionary<IMatchListener, IMatchListener> peers = new Dictionary<IMatchListener, IMatchListener>();

        public static void QuickMatch(IMatchListener player)
        {
            if (waiting == null || waiting == player)
            {
                waiting = player;
                return;
            }
            IMatchListener other = waiting;
            waiting = null;
            peers[player] = other;
            peers[other] = player;
            other.OnRoomConnected();
            player.OnRoomConnected();
        }

        public static void SendMessage(IMatchListener from, byte[] data)
        {
            if (peers.TryGetValue(from, out IMatchListener to))
            {
                to.OnMessage(data);
            }
        }

        public static void Leave(IMatchListener player)
        {
            if (waiting == player)
            {
                waiting = null;
            }
            if (peers.Remove(player, out IMatchListener other))
            {
                peers.Remove(other);
            }
        }
    }
}
