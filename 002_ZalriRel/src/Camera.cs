using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Defines dfifferent camera drawing states
    /// </summary>
    public enum CameraDrawMode
    {
        /// <summary>
        /// Only the image to be drawn on the background of the scene
        /// </summary>
        Background,

        /// <summary>
        /// Only the actual world
        /// </summary>
        World,

        /// <summary>
        /// Only the foreground, either split screen effects or heads up display
        /// </summary>
        Foreground,

        /// <summary>
        /// Plain screen images go on the background.
        /// </summary>
        Default = Background
    }

    /// <summary>
    /// Defines the way in which a camera draws the world.
    /// </summary>
    public enum CameraBackground
    {
        /// <summary>
        /// Background is one flat color
        /// </summary>
        Flat,

        /// <summary>
        /// Background is a texture that doesnt scale with the actual world.
        /// </summary>
        Textured,

        /// <summary>
        /// Background is a combination of a flat and one or more textured backgrounds.
        /// </summary>
        Resolved
    }

    /// <summary>
    /// Defines the modes of rendering of the several cameras attached to an engine
    /// </summary>
    public enum CameraRendering
    {
        /// <summary>
        /// Images are drawn into the games backbuffer
        /// </summary>
        BackBuffer,

        /// <summary>
        /// Images are drawn into a render target
        /// </summary>
        RenderTarget,
    }

    /// <summary>
    /// Defines how a camera moves towards its focus.
    /// </summary>
    public enum CameraFocusMode
    {
        /// <summary>
        /// Moves to the focus at once.
        /// </summary>
        Inmediate,
        /// <summary>
        /// Moves toward the focus at a fixed speed, so the time taken depends on distance.
        /// </summary>
        ProgressiveConstantSpeed,
        /// <summary>
        /// Reaches the focus in a fixed time, so the speed depends on distance.
        /// </summary>
        ProgressiveConstantTime,
        /// <summary>
        /// Glides to the focus in the given milliseconds.
        /// </summary>
        Lerp
    }

    /// <summary>
    /// Defines zoom effects of a camera.
    /// </summary>
    public enum CameraZoomFX
    {
        None,
        /// <summary>
        /// Zoom effects of the camera; None applies no zoom effect.
        /// </summary>
        JumpOut,
        JumpIn
    }
}
