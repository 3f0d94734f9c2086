using System;
using Microsoft.Xna.Framework.Net;

namespace ZalriRel
{
    /// <summary>
    /// Información del evento de datos recibidos
    /// </summary>
    public class DataAvaibleEventArgs : EventArgs
    {
        /// <summary>
        /// Juegador local que recibe los datos
        /// </summary>
        public LocalNetworkGamer Target;

        /// <summary>
        /// Constructor de la información del evento
        /// </summary>
        /// <param name="target">Juegador local que recibe los datos</param>
        public DataAvaibleEventArgs(LocalNetworkGamer target)
        {
            // Target is the local gamer who has packets waiting to be read.
            Target = target;
        }
    }
}
