using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Defines the state of an engine
    /// </summary>
    public struct EngineState
    {
        /// <summary>
        /// Are we loading the game?
        /// </summary>
        public bool IsLoading;

        /// <summary>
        /// Should we show the loading screen now?
        /// </summary>
        public bool ShowLoadingScreen;

        /// <summary>
        /// Has the content been loaded?
        /// </summary>
        public bool ContentLoaded;

        /// <summary>
        /// Is the engine drawing right now?
        /// </summary>
        public bool Drawing;

        /// <summary>
        /// Is the engine updating right now?
        /// </summary>
        public bool Updating;
    };

    /// <summary>
    /// Layer an entity is drawn on: the world, or the camera's background or foreground.
    /// </summary>
    public enum EntDrawMode
    {
        World, CameraBackground, CameraForeground,
        /// <summary>
        /// Board backdrop and plain screens are drawn in the world; moving pieces in camera space and
        /// overlays over all are drawn in the foreground.
        /// </summary>
        Static = World, Normal = World, Dynamic = CameraForeground, PostAll = CameraForeground
    }

    public enum EngineClearMode
    {
        /// <summary>
        /// Only ClearAll clears the audio as well; every other mode keeps it loaded.
        /// </summary>
        ClearAll, PreserveAudio, FullClear, Force, Slow
    }

    /// <summary>
    /// Defines text alignment. This eliminates the use of magic numbers.
    /// </summary>
    public enum TextAlign
    {
        /// <summary>
        /// Centered is the first member, so a default TextAlign value means centred.
        /// </summary>
        Centered, Right, Left
    }

    /// <summary>
    /// Defines different packet formats.
    /// </summary>
    public enum PacketType
    {
         /// <summary>
         /// Used for managing asynchronous and synchronous phases of communication.
         /// </summary>
         CONTROL,

         /// <summary>
         /// Usually used to flow data
         /// </summary>
         DATA,

         /// <summary>
         /// Used for managing syncronization.
         /// </summary>
         CRITICALCONTROL,

         /// <summary>
         /// Used to send configuration information.
         /// </summary>
         CRITICALDATA,

         /// <summary>
         /// Used for acknowledging a critical control packet.
         /// </summary>
         CRITICALCONTROLACK,

         /// <summary>
         /// Used for acknowledging a critical data packet.
         /// </summary>
         CRITICALDATAACK,
    }

    /// <summary>
    /// Defines different types of packet
    /// </summary>
    public enum ControlPacket
    {
        /// <summary>
        /// Request to sync with one of the members of the connection.
        /// </summary>
        SYNCREQUEST,

        /// <summary>
        /// Acknowledgment of a sync request.
        /// </summary>
        SYNCACK,
    }

    /// <summary>
    /// Defines generic data packet types.
    /// </summary>
    public enum DataPacket
    {
        /// <summary>
        /// Packet that defines player data.
        /// </summary>
        PLAYERDATA,

        /// <summary>
        /// Packet with a terminal status of the world.
        /// </summary>
        WORLDDATA,
        
        /// <summary>
        /// Packet with a terminal status of an enviroment.
        /// </summary>
        ENVIROMENTDATA,


    };
  
    /// <summary>
    /// Defines information monitored by the engine.
    /// </summary>
    public enum PerfData
    {
        /// <summary>
        /// Time an update cycle takes.
        /// </summary>
        Update,

        /// <summary>
        /// Time a draw cicle takes.
        /// </summary>
        Draw,

    };


    /// <summary>
    /// InOut and OutIn chain two fades, in the order their names give. None is the resting mode
    /// and fades in; PingPong fades out and back in.
    /// </summary>
    public enum FadeMode
    {
        In, Out, InOut, OutIn, None, PingPong = OutIn
    };

    /// <summary>
    /// Defines the performance levels of the simulator.
    /// </summary>
    public enum SimulatorPerfomance
    {
        /// <summary>
        /// Speed is set to 3 explicitly, so the value 2 has no name; code relying on consecutive
        /// values or casting integers must allow for this.
        /// </summary>
        Quality, Average, Speed = 3
    }

    public enum SpriteGridMode
    {
        /// <summary>
        /// Fixed uses a uniform frame grid; Mapped uses frame positions given per frame.
        /// </summary>
        Fixed, Mapped
    }

    public enum SpriteMode
    {
        /// <summary>
        /// Static shows one frame, Once plays through a single time, Repeat loops.
        /// </summary>
        Static, Once, Repeat
    }
}
