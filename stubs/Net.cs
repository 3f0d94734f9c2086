// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net (Xbox Live and system-link sessions), which MonoGame
// lacks. Only local sessions exist here: there is no Live or system-link service to join or be invited to.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public class NetworkSessionProperties { }

    public class AvailableNetworkSession { }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        /// <summary>
        /// Always empty in this stub, since no network is searched; in XNA this collection lists
        /// the sessions that a search finds.
        /// </summary>
        public AvailableNetworkSessionCollection() : base(new List<AvailableNetworkSession>()) { }
    }

    public class NetworkNotAvailableException : Exception
    {
        public NetworkNotAvailableException() : base("The network is not available.") { }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag) { Gamertag = gamertag; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer(SignedInGamer gamer) : base(gamer.Gamertag) { }

        /// <summary>Nothing sends packets in a local-only session.</summary>
        public bool IsDataAvailable { get { return false; } }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs { }
    public class GameEndedEventArgs : EventArgs { }
    public class NetworkSessionEndedEventArgs : EventArgs { }
    public class InviteAcceptedEventArgs : EventArgs { }

    public sealed class NetworkSession : IDisposable
    {
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly int maxLocalGamers;

        NetworkSession(int maxLocalGamers)
        {
            this.maxLocalGamers = maxLocalGamers;
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            // Always empty in this stub, since no other machine can join; in XNA it holds the
            // gamers on other machines in the session.
            RemoteGamers = new GamerCollection<NetworkGamer>(new List<NetworkGamer>());
        }

        /// <summary>Never raised: there is no invitation service.</summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted { add { } remove { } }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        /// <summary>
        /// Fixed at true in this stub, where sessions are only ever created here; in XNA it tells
        /// whether this machine is the session's host.
        /// </summary>
        public bool IsHost { get { return true; } }
        public bool AllowJoinInProgress { get; set; }

        /// <summary>Hosts a local session; other kinds need a network that is not here.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            if (sessionType != NetworkSessionType.Local)
                throw new NetworkNotAvailableException();
            return new NetworkSession(maxLocalGamers);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new NetworkNotAvailableException();
        }

        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new NetworkNotAvailableException();
        }

        public void AddLocalGamer(SignedInGamer gamer)
        {
            if (localGamers.Count >= maxLocalGamers)
                throw new InvalidOperationException("The session has no free local slot.");
            LocalNetworkGamer joined = new LocalNetworkGamer(gamer);
            localGamers.Add(joined);
            allGamers.Add(joined);
            if (GamerJoined != null)
                GamerJoined(this, new GamerJoinedEventArgs(joined));
        }

        public void StartGame()
        {
            if (GameStarted != null)
                GameStarted(this, new GameStartedEventArgs());
        }

        /// <summary>A local session has no traffic to pump.</summary>
        public void Update() { }

        public void Dispose()
        {
            foreach (LocalNetworkGamer gamer in localGamers)
                if (GamerLeft != null)
                    GamerLeft(this, new GamerLeftEventArgs(gamer));
            localGamers.Clear();
            allGamers.Clear();
            if (SessionEnded != null)
                SessionEnded(this, new NetworkSessionEndedEventArgs());
        }
    }
}
