using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Clase que maneja las redes XNA
    /// </summary>
    public class NetworkManager : EngineComponent
    {
        /// <summary>
        /// Dispatcher para el evento de juegador unido
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void GamerJoinedDispatcher(object sender, GamerJoinedEventArgs e);

        /// <summary>
        /// Dispatcher para el evento de juegador abandonó
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void GamerLeftDispatcher(object sender, GamerLeftEventArgs e);

        /// <summary>
        /// Dispatcher para el evento de juego empezado
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void GameStartedDispatcher(object sender, GameStartedEventArgs e);

        /// <summary>
        /// Dispatcher para el evento de juego terminado
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void GameEndedDispatcher(object sender, GameEndedEventArgs e);

        /// <summary>
        /// Dispatcher para el evento de sesión terminada
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void NetworkSessionEndedDispatcher(object sender, NetworkSessionEndedEventArgs e);
        
        /// <summary>
        /// Dispatcher para el evento de invitación
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void InviteAcceptedDispatcher(object sender, InviteAcceptedEventArgs e);
        
        /// <summary>
        /// Dispatcher para el evento de datos recividos
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        public delegate void DataAvaibleDispatcher(object sender, DataAvaibleEventArgs e);

        /// <summary>
        /// Estado de la sesión
        /// </summary>
        private SessionStatus _status;

        /// <summary>
        /// Sesión XNA
        /// </summary>
        private NetworkSession _session;

        /// <summary>
        /// Tipo de sesión de red
        /// </summary>
        private NetworkSessionType _type;

        /// <summary>
        /// Número máximo de juegadores
        /// </summary>
        private int _maximumPlayers;

        /// <summary>
        /// Número de juegadores privados 
        /// </summary>
        private int _privatePlayerSlots;

        /// <summary>
        /// Número máximo de juegadores locales
        /// </summary>
        private int _maximumLocalPlayers;

        /// <summary>
        /// Juegadores locales
        /// </summary>
        private List<SignedInGamer> _localplayers;

        /// <summary>
        /// Estado de la sesión
        /// </summary>
        public SessionStatus Status
        {
            // This status also guards StartGame and Updater.
            get { return _status;  }
        }

        /// <summary>
        /// Sesión XNA
        /// </summary>
        public NetworkSession Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Juegadores locales
        /// </summary>
        public GamerCollection<LocalNetworkGamer> LocalPlayers
        {
            // This and the other session properties dereference _session, so they throw before a
            // session is started or joined, and after it ends.
            get { return _session.LocalGamers; }
        }

        /// <summary>
        /// Juegadores todos
        /// </summary>
        public GamerCollection<NetworkGamer> AllPlayers
        {
            get { return _session.AllGamers; }
        }

        /// <summary>
        /// Juegadores remotos
        /// </summary>
        public GamerCollection<NetworkGamer> RemotePlayers
        {
            get { return _session.RemoteGamers; }
        }

        /// <summary>
        /// Es el host de la sesión o no
        /// </summary>
        public bool IsHost
        {
            get { return _session.IsHost; }
        }

        /// <summary>
        /// Que cuando todos lleguen puedan unirse a la sesión en empezada o no
        /// </summary>
        public bool JoinInProgress
        {
            // This requires an active session. The value is set on the current session, so a new
            // session does not keep it.
            get { return _session.AllowJoinInProgress; }
            set { _session.AllowJoinInProgress = value; }
        }
        
        /// <summary>
        /// Constructor del manejador de redes
        /// </summary>
        /// <param name="engine">Motor</param>
        public NetworkManager(Engine engine)
            : base(engine)
        {
            // The invite handler is attached to the static NetworkSession.InviteAccepted event, so
            // every instance of this class adds one more handler.
            _status = SessionStatus.Unused;
            SetOnInviteAccepted(new InviteAcceptedDispatcher(OnInviteAccepted));
        }

        /// <summary>
        /// Selecciona el evento disparado cuándo un juegador se une
        /// </summary>
        /// <param name="dispatcher">Dispatcher del método</param>
        public void SetOnGamerJoined(GamerJoinedDispatcher dispatcher)
        {
            // The handler is attached to the current session only. After StartSession or
            // JoinSession creates a new session, handlers must be attached again.
            _session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(dispatcher);
        }

        /// <summary>
        /// Selecciona el evento disparado cuándo un juegador abandona
        /// </summary>
        /// <param name="dispatcher">Dipatcher del método</param>
        public void SetOnGamerLeft(GamerLeftDispatcher dispatcher)
        {
            _session.GamerLeft += new EventHandler<GamerLeftEventArgs>(dispatcher);
        }

        /// <summary>
        /// Selecciona el evento disparado cuándo el juego empieza
        /// </summary>
        /// <param name="dispatcher">Dispatcher del método</param>
        public void SetOnGameStarted(GameStartedDispatcher dispatcher)
        {
            _session.GameStarted += new EventHandler<GameStartedEventArgs>(dispatcher);
        }

        /// <summary>
        /// Selecciona el evento disparado cuándo el juego termina
        /// </summary>
        /// <param name="dispatcher">Dispatcher del método</param>
        public void SetOnGameEnded(GameEndedDispatcher dispatcher)
        {
            _session.GameEnded += new EventHandler<GameEndedEventArgs>(dispatcher);
        }

        /// <summary>
        /// Selecciona el evento disparado cuándo la sesión termina
        /// </summary>
        /// <param name="dispatcher">Dispatcher del método</param>
        public void SetOnSessionEnded(NetworkSessionEndedDispatcher dispatcher)
        {
            _session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(dispatcher);
        }
      
        /// <summary>
        /// Selecciona el evento disparado cuándo llegan datos
        /// </summary>
        /// <param name="dispatcher">Dispatcher del método</param>
        public void SetOnDataAvaiable(DataAvaibleDispatcher dispatcher)
        {
            // Unlike the other Set methods, this event belongs to the manager, so it survives
            // session changes.
            DataAvaiable += dispatcher;
        }

        /// <summary>
        /// Evento disparado por llegada de información
        /// </summary>
        public event DataAvaibleDispatcher DataAvaiable;

        /// <summary>
        /// Selecciona el evento disparado cuándo es aceptada una invitación
        /// </summary>
        /// <param name="dispatcher">Método llamado</param>
        public void SetOnInviteAccepted(InviteAcceptedDispatcher dispatcher)
        {
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(dispatcher);
        }

        /// <summary>
        /// Añade un juegador local
        /// </summary>
        /// <param name="gamer">Juegador</param>
        public void AddLocalPlayer(SignedInGamer gamer)
        {
            // Local players are only tracked after StartSession has created the list. Adds before
            // it, beyond the maximum, or with a repeated gamertag, are ignored without notice.
            if (_localplayers != null && _localplayers.Count < _maximumLocalPlayers)
            {
                bool exist = false;
                // Comprobación de existencia
                foreach(SignedInGamer g in _localplayers)
                {
                    if (g.Gamertag == gamer.Gamertag)
                    {
                        exist = true;
                        break;
                    }
                }

                // Si no existe, añadimos
                if (!exist)
                    _localplayers.Add(gamer);
            }
        }

        /// <summary>
        /// Elimina un juegador local
        /// </summary>
        /// <param name="gamer">Juegador</param>
        public void RemoveLocalPlayer(SignedInGamer gamer)
        {
            // The player is removed by reference, not by gamertag, once a session made the list.
            if (_localplayers != null)
                _localplayers.Remove(gamer);
        }

        /// <summary>
        /// Inicia una sesión de red
        /// </summary>
        /// <param name="type">Tipo de la sesión</param>
        /// <param name="maxgamers">Número máximo de juegadores</param>
        /// <param name="maxlocals">Número máximo de juegadores locales</param>
        /// <param name="privateslots">Número de juegadores privados</param>
        /// <param name="sessionprops">Propiedades de la sesión</param>
        public void StartSession(NetworkSessionType type, int maxgamers, int maxlocals, int privateslots, NetworkSessionProperties sessionprops)
        {
            // Any previous session is disposed before the new one is created. The local player
            // list is reset after creation.
            ClearSession();

            _type = type;
            _maximumPlayers = maxgamers;
            _maximumLocalPlayers = maxlocals;
            _privatePlayerSlots = privateslots;
            // Note the argument order: local players come before total players in Create.
            _session = NetworkSession.Create(type, maxlocals, maxgamers, privateslots, sessionprops);
            _status = SessionStatus.Hosting;
            _localplayers = new List<SignedInGamer>();
        }

        /// <summary>
        /// Buscar una sesión de red
        /// </summary>
        /// <param name="index">Índice de la sesión en las sesiones obtenidas</param>
        public void JoinSession(AvailableNetworkSessionCollection sessions, int index)
        {
            // The join reuses whatever collection index the caller passes. The index must be
            // within range of that collection.
            ClearSession();
            _session = NetworkSession.Join(sessions[index]);

            _status = SessionStatus.Joined;

            // Joined sessions reset the manager when the host ends them. Hosted sessions do not
            // get this handler.
            SetOnSessionEnded(new NetworkSessionEndedDispatcher(OnEndSession));
        }

        /// <summary>
        /// Se llama cuándo la invitación es aceptada
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        private void OnInviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            ClearSession();
            // This joins with at most one local gamer. The local player list is not created here.
            _session = NetworkSession.JoinInvited(1);
            _status = SessionStatus.Joined;
        }

        /// <summary>
        /// Se llama cuándo la sesión termina
        /// </summary>
        /// <param name="sender">Objeto que dispara el evento</param>
        /// <param name="e">Información del evento</param>
        private void OnEndSession(object sender, NetworkSessionEndedEventArgs e)
        {
            EndSession();
        }

        /// <summary>
        /// Termina la sesión iniciada
        /// </summary>
        public void EndSession()
        {
            ClearSession();
            _status = SessionStatus.Unused;
        }

        /// <summary>
        /// Empieza el juego
        /// </summary>
        public void StartGame()
        {
            // Only the host starts the game. The tracked local players are added to the session
            // right before it starts.
            if (_status != SessionStatus.Hosting)
                return;

            foreach (SignedInGamer g in _localplayers)
                _session.AddLocalGamer(g);

            _session.StartGame();
        }

        /// <summary>
        /// Limpia la sesión actual
        /// </summary>
        private void ClearSession()
        {
            if (_session != null)
            {
                _session.Dispose();
                _session = null;
            }
        }

        /// <summary>
        /// Actualizador de estados y mensajes
        /// </summary>
        /// <param name="gameTime">Tiempo de juego</param>
        protected override void Updater(GameTime gameTime)
        {
            // The session is checked for null as well as status, because ClearSession may leave a
            // status without a session.
            if (_status != SessionStatus.Unused && _session != null)
            {
                if (_session.LocalGamers != null)
                {
                    foreach (LocalNetworkGamer gamer in _session.LocalGamers)
                    {
                        // The event fires once per local gamer that has data, before
                        // session.Update is called. Subscribers must read the packets themselves.
                        if (gamer.IsDataAvailable && DataAvaiable != null)
                            DataAvaiable(this, new DataAvaibleEventArgs(gamer));                        
                    }
                }

                _session.Update();
            }

            base.Updater(gameTime);
        }
    }
}
