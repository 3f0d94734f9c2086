namespace ZalriRel
{
    /// <summary>
    /// Defines diferent types of session
    /// </summary>
    public enum SessionStatus
    {
        /// <summary>
        /// The session is inoperable.
        /// </summary>
        Unused,

        /// <summary>
        /// The sesion is hosting a game server.
        /// </summary>
        Hosting, 
        
        /// <summary>
        /// The session is a client in connection with the server.
        /// </summary>
        Joined
    }
}
