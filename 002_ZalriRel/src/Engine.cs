using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
   /// Game Engine. Makes game development more easily.
    /// </summary>
   /// <remarks>
   /// Engine core. It's a manager of all game objects.
   /// </remarks>
    public class Engine : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Content loader manjuplator. Is called when new reload game request handled.
        /// </summary>
        /// <remarks>Is called once per request.</remarks>
        public delegate void ContentLoader ();
        /// <summary>
        /// Engine instance. This variable is static and single instance.
        /// </summary>
        public static Engine Instance = null;
        #region Fields.

        /// <summary>
        /// Shared random numbers generator.
        /// </summary>
        public static Random Rnd;

        /// <summary>
        /// Number format used by the engine.
        /// </summary>
        public static NumberFormatInfo NumberFormatProvider;

        /// <summary>
        /// Engines status variables.
        /// </summary>
        /// <remarks>
        /// Status is used to monitor what currently engine do.
        /// </remarks>
        private EngineState _status;
        /// <summary>
        /// Engine graphic context.
        /// </summary>
        private GraphicsDeviceManager _graphics;
        /// <summary>
        /// Engines loading screen 2D entity.
        /// </summary>
        private LoadingScreen _loadscreen;

        /// <summary>
        /// Engine collection of other components.
        /// </summary>
        public EngineComponentsCollection EngineComponents = new EngineComponentsCollection();

        /// <summary>
        /// Manages stats record, readout and other stat performance output.
        /// </summary>
        public PerfomanceMonitor PerfMonitor = null;


        /// <summary>
        /// Engines 2D size.
        /// </summary>
        public IntegralSize PrefResolution;

        /// <summary>
        /// Engines backgroud color. By default is white.
        /// </summary>
        private Color _backgroud = Color.White;

        /// <summary>
        /// Show performance monitor overlay.
        /// </summary>
        public bool ShowPerfMonitor;

        /// <summary>
        /// 3D scene engine manager.
        /// </summary>
        protected Scene3DEngine Scene3D;
        /// <summary>
        /// 2D scene engine manager.
        /// </summary>
        protected SceneEngine2D Scene2D;

        /// <summary>
        /// Sources loaded XACT file instances.
        /// </summary>
        private ZList<XACT> _xacts = new ZList<XACT>();


        /// <summary>
        /// Engines title safe overlay controller.
        /// </summary>
        private TitleSafer _titleSafe;

        private Physics _physics;

        /// <summary>
        /// Should engine show FarseerPhysics2d view simulator.
        /// </summary>
        public bool SimulatorView2D;
        private PhysicsSimulatorView _simulatorView2D;

        
        /// <summary>
        /// Content loader container.
        /// </summary>
        private ContentLoader _contentloader;

        /// <summary>
        /// List of killed entities.
        /// </summary>
        private List<Physical2DEntity> _killList2D = new List<Physical2DEntity>();

        /// <summary>
        /// List of all loaded menus.
        /// </summary>
        private ZList<Menu2D> _menus = new ZList<Menu2D>();
        /// <summary>
        /// Name of currently loaded menu.
        /// </summary>
        private string _showedmenu = null;

        /// <summary>
        /// Input controller.
        /// </summary>
        private InputControlManager _controls;
        /// <summary>
        /// Network session controller.
        /// </summary>
        private NetworkManager _netmanager;
        /// <summary>
        /// Locales controller.
        /// </summary>
        private Locales _locales;
        #endregion
        #region Properties.

        /// <summary>
        /// Is requested content already loaded.
        /// </summary>
        static private bool _contentloaded = false;
        /// <summary>
        /// Is requested content already loaded.
        /// </summary>
        static public bool ContentLoaded
        {
            get
            {
                return Engine._contentloaded;
            }
        }
        /// <summary>
        /// Engines status variables.
        /// </summary>
        /// <remarks>
        /// Status is used to monitor what currently engine do.
        /// </remarks>
        public EngineState Status
        {
            get
            {
                return this._status;
            }
        }

        /// <summary>
        /// Engine graphic context.
        /// </summary>
        public GraphicsDeviceManager Graphics
        {
            get
            {
                return this._graphics;
            }
        }
        /// <summary>
        /// Engine global scale. Multiply local coordinates with this value
        /// to ajust to different resolutions.
        /// </summary>
        public Vector2 GameScale
        {
            get
            {
                return new Vector2((float)this._graphics.PreferredBackBufferWidth / (float)PrefResolution.Width, 
                    (float)this._graphics.PreferredBackBufferHeight / (float)PrefResolution.Height);
            }
        }
        /// <summary>
        /// 2D Cameras
        /// </summary>
        public ZList<Camera2D> Cameras2D
        {
            get
            {
                return this.Scene2D.Cameras2D;
            }
        }

        /// <summary>
        /// 3D Cameras
        /// </summary>
        public ZList<Camera3D> Cameras3D
        {
            get
            {
                return this.Scene3D.Cameras3D;
            }
        }


        /// <summary>
        /// Title safe controller instance.
        /// </summary>
        public TitleSafer TitleSafeWindow
        {
            get
            {
                return _titleSafe;
            }
        }

        /// <summary>
        /// Physics manager.
        /// </summary>
        public Physics Physics
        {
            get
            {
                return _physics;
            }
        }

        /// <summary>
        /// Debug string for FarseerPhysics2d simulator.
        /// </summary>
        public string SimulatorView2DDebugStr
        {
            set
            {
                _simulatorView2D.DebugStr = value;
            }
        }

        /// <summary>
        /// All loaded menus collection.
        /// </summary>
        public ZList<Menu2D> Menus
        {
            get
            {
                return _menus;
            }
        }
        /// <summary>
        /// Name of currently shown menu.
        /// </summary>
        public string CurrentMenuName
        {
            get
            {
                return this._showedmenu;
            }
        }
        /// <summary>
        /// Instance of currently showed menu.
        /// </summary>
        public Menu2D CurrentMenu
        {
            get
            {
                if (this._showedmenu != null)
                {
                    return this._menus[this._showedmenu];
                }
                return null;
            }
        }
        /// <summary>
        /// Input controller.
        /// </summary>
        public InputControlManager Controls
        {
            get 
            { 
                return this._controls; 
            }
        }
        /// <summary>
        /// Network session controller.
        /// </summary>
        public NetworkManager NetManager
        {
            get
            {
                return this._netmanager;
            }
        }
        /// <summary>
        /// Locales controller.
        /// </summary>
        public Locales Locales
        {
           get
           {
              return this._locales;
           }
        }
        #endregion

        /// <summary>
        /// Only one engine may exist; the constructor sets the static Instance before building any
        /// subsystem, so those subsystems can already reach the engine through it, and a second
        /// construction throws.
        /// </summary>
        public Engine(string filename)
        {          
            if (Engine.Instance != null)
                throw new System.InvalidOperationException("Multiple engine instances");
            Engine.Instance = this;

            // Numbers are formatted with a comma as decimal separator and a dot as group separator
            // in groups of three, so 1234.5 is written as "1.234,5" whatever the machine culture
            // is.
            NumberFormatProvider = new NumberFormatInfo();
            NumberFormatProvider.NumberDecimalSeparator = ",";
            NumberFormatProvider.NumberGroupSeparator = ".";
            NumberFormatProvider.NumberGroupSizes = new int[] { 3 };
            // The seed is only the millisecond part of the clock, so it is always in 0..999 and
            // two engines started at the same millisecond of different seconds get the same
            // sequence.
            Rnd = new Random(DateTime.Now.Millisecond);
            // A fresh ContentManager is created here so that components built below, such as the
            // performance monitor, can take it before Initialize runs.
            this.Content = new ContentManager(this.Services);
            this._graphics = new GraphicsDeviceManager(this);            
            PerfMonitor = new PerfomanceMonitor(this, this.Content);
            this._status.IsLoading = false;
            this._status.ShowLoadingScreen = false;
            this._status.ContentLoaded = false;
            _physics = new Physics(this);
            // The simulator view wraps the 2D simulator of the physics manager, so the physics
            // manager must be created first.
            _simulatorView2D = new PhysicsSimulatorView(_physics.PhysicsSimulator2D);
            _simulatorView2D.EnableGridView = false;
            _simulatorView2D.EnableEdgeView = true;
            _simulatorView2D.EnableAABBView = true;
            _simulatorView2D.EnableCoordinateAxisView = true;
            Scene2D = new SceneEngine2D(this);

            // Settings must be read after the 2D scene exists and before the 3D scene, the input,
            // network and title safe controllers are made, because TitleSafer reads PrefResolution
            // in its constructor; moving this call below it would leave that rectangle at zero
            // size.
            ProcessXML(filename);
            
            Scene3D = new Scene3DEngine(this);
            Graphics.GraphicsProfile = GraphicsProfile.HiDef;
            this._controls = new InputControlManager(this);
            this._netmanager = new NetworkManager(this);
            this._titleSafe = new TitleSafer(this);
        }
        /// <summary>
        /// The 2D scene is initialized before the resolution is applied, and the controls and
        /// physics are added to the engine components first so that Clear can add them back in the
        /// same order.
        /// </summary>
        protected override void Initialize()
        {
            Scene2D.Initialize();
            SetResolution(PrefResolution);
            EngineComponents.Add(_controls);
            EngineComponents.Add(_physics);
            EngineComponents.Add(_netmanager);
            this.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            base.Initialize();
        }
        /// <summary>
        /// Reads the engine settings file. Every section is optional; a missing "resolution" leaves
        /// PrefResolution at its default, and GameScale then divides by zero width and height.
        /// </summary>
        private void ProcessXML(string filename)
        {
            XMLContainer engineparameters = new XMLContainer(filename);
            XMLContainerNode locales = engineparameters.GetFirstChild("locales");
            if (locales != null)
            {
               this._locales = new Locales(locales.GetStringAttribute("file"));
            }
            XMLContainerNode loadscreen = engineparameters.GetFirstChild("loadscreen");
            if (loadscreen != null)
            {
                this._loadscreen = new LoadingScreen(this, loadscreen.GetStringAttribute("file"));
                // This test is always true after a constructor call; the loading screen flag is
                // set only when the settings file has a "loadscreen" section.
                if (this._loadscreen != null)
                {
                    this._status.ShowLoadingScreen = true;
                }               
            }
            XMLContainerNode preferedresolution = engineparameters.GetFirstChild("resolution");
            if (preferedresolution != null)
            {
                PrefResolution = new IntegralSize(
                    preferedresolution.GetIntegerAttribute("width"),
                    preferedresolution.GetIntegerAttribute("height")
                    );
            }
        }
        /// <summary>
        /// The fonts must be loaded before the monitor is registered, because registering calls its
        /// LoadContent. The static ContentLoaded flag is separate from the status flag and only
        /// becomes true once, here.
        /// </summary>
        protected override void LoadContent()
        {
            this._simulatorView2D.LoadContent(this._graphics.GraphicsDevice, this.Content);

            PerfMonitor.Font1 = this.Content.Load<SpriteFont>("Content/Fonts/Font");
            PerfMonitor.Font2 = this.Content.Load<SpriteFont>("Content/Fonts/Font2");
            if (this.ShowPerfMonitor)
            {
                RegisterDrawable2DEntity(PerfMonitor, "alwaysontop");
            }

            this.Scene2D.LoadContent();
            this.Scene3D.LoadContent();
            
            Engine._contentloaded = true;
        }
        /// <summary>
        /// New loading screen settings.
        /// </summary>
        public enum LoadingScreenMode { Hide = 0, Show = 1, WithMenuReturn, Reload };
        /// <summary>
        /// The content is not loaded here. The loader is stored and runs in EndDraw of the next
        /// frame, after the loading screen has been drawn once. The performance monitor is
        /// registered again because Clear removed it from every camera.
        /// </summary>
        public void LoadNewContent(LoadingScreenMode loadingscreen, ContentLoader loader, EngineClearMode clearmode)
        {
            this.Clear(clearmode);
            this._status.ShowLoadingScreen = (loadingscreen != LoadingScreenMode.Hide);
            this._contentloader = loader;
            if (this.ShowPerfMonitor)
            {
                RegisterDrawable2DEntity(PerfMonitor, "alwaysontop");
            }
        }

        /// <summary>
        /// Add new XACT instance.
        /// </summary>
        /// <param name="id">XACT instance unique identifier.</param>
        /// <param name="filename">XACT xgs sound description file.</param>
        public void LoadXACT(string id, string filename)
        {
            // The XACT collection is created with the engine and is never set to null, so these
            // null branches in the audio methods are only reached if that changes.
            if (this._xacts != null)
            {
                this._xacts.Add(id, new XACT(filename));
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }
        /// <summary>
        /// Return cue from selected xact.
        /// </summary>
        /// <param name="xact">XACT instance name.</param>
        /// <param name="soundbank">Name of soundbank defined in xact file.</param>
        /// <param name="sound">Existing cue name.</param>
        /// <returns>Instance of Cue object or  null.</returns>
        public Cue GetCue(string xact, string soundbank, string sound)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    return this._xacts[xact].GetCue(soundbank, sound);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }
        /// <summary>
        /// Immediately play selected cue.
        /// </summary>
        /// <param name="xact">XACT instance name.</param>
        /// <param name="soundbank">Name of soundbank defined in xact file.</param>
        /// <param name="sound">Existing cue name.</param>
        /// <param name="name">Name of cue instance to be played.</param>
        public void PlaySound(string xact, string soundbank, string sound, string name)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    this._xacts[xact].Play(name, soundbank, sound);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }
        /// <summary>
        /// Immediately play selected cue instance once. Playback will stop when cue complete.
        /// </summary>
        /// <param name="xact">XACT name</param>
        /// <param name="bank">SoundBank</param>
        /// <param name="sound">Sound name</param>
        public void PlaySound(string xact, string bank, string sound)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    this._xacts[xact].PlayOnce(bank, sound);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }       
        /// <summary>
        /// Stop spesific cue.
        /// </summary>
        /// <param name="xact">XACT instance name.</param>
        /// <param name="name">Name of cue instance to be stopped.</param>
        public void StopSound(string xact, string name)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    this._xacts[xact].Stop(name);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }
        /// <summary>
        /// Sets the volume of the SoundBank or WaveBank in a given category. 
        /// </summary>
        /// <param name="xact">Name of XACT instance.</param>
        /// <param name="categorie">Name of category for volume changes.</param>
        /// <param name="vol">Volume in decibels.</param>
        public void SetVolume(string xact, string categorie, float vol)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    this._xacts[xact].SetVolume(categorie, vol);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }
        /// <summary>
        /// Returns the volume of the SoundBank or WaveBank in a given category. 
        /// </summary>
        /// <param name="xact">Name of XACT instance.</param>
        /// <param name="categorie">Name of category.</param>
        public float GetVolume(string xact, string categorie)
        {
            if (this._xacts != null)
            {
                if (xact != null && this._xacts.ContainsKey(xact))
                {
                    return this._xacts[xact].GetVolume(categorie);
                }
                else
                {
                    throw new KeyNotFoundException("XACT name not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Audio Engine not initialiced.");
            }
        }

        /// <summary>
        /// Registers 2D entity to engine art of render in specified layer.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="camera">Camera name to assign entity.</param>
        /// <param name="layer">Drawing layer in camera.</param>
        public void RegisterDrawable2DEntity (Drawable2DEntity ent, string camera, int layer)
        {
            ent.Initialize();
            ent.LoadContent();
            EngineComponents.Add(ent);
            Cameras2D[camera].Add(ent, layer);
        }
        /// <summary>
        /// Registers 2D entity to engine art of render in specified layer
        /// of the 'fullscreen' camera.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="layer">Drawing layer in camera.</param>
        public void RegisterDrawable2DEntity(Drawable2DEntity ent, int layer)
        {
            RegisterDrawable2DEntity(ent, "fullscreen", layer);
        }
        /// <summary>
        /// Registers 2D entity to engine art of render in specified layer.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="camera">Camera name to assign entity.</param>
        /// <remarks>
        /// Use 'alwaysontop' if you want to entity never been hidden by any execpt
        /// debug entities.
        /// </remarks>
        public void RegisterDrawable2DEntity(Drawable2DEntity ent, string camera)
        {
            // Layer 3 is the default layer for entities registered without an explicit one; menus
            // use layer 2 on the "alwaysontop" camera.
            RegisterDrawable2DEntity(ent, camera, 3);
        }
        /// <summary>
        /// Registers 2D entity to engine art of render in specified layer.
        /// </summary>
        /// <param name="ent">New entity.</param>
        public void RegisterDrawable2DEntity(Drawable2DEntity ent)
        {
            RegisterDrawable2DEntity(ent, 3);
        }
        /// <summary>
        /// Unregisters 2D entity from engine.
        /// </summary>
        /// <param name="ent">Existing entity instance.</param>
        public void UnregisterDrawable2DEntity(Drawable2DEntity ent)
        {
            EngineComponents.Remove(ent);
            Scene2D.Remove(ent);
        }
        /// <summary>
        /// Registers 2D physical entity to engine art of render in specified layer and 
        /// registers it's primitives.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="camera">Camera name to assign entity.</param>
        /// <param name="layer">Drawing layer in camera.</param>
        public void RegisterPhysical2DEntity(Physical2DEntity ent, string camera, int layer)
        {
            RegisterDrawable2DEntity(ent, camera, layer);
            _physics.Register2DEntity(ent);
        }
        /// <summary>
        /// Registers 2D physical entity to engine art of render in specified layer and 
        /// registers it's primitives.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="camera">Camera name to assign entity.</param>
        public void RegisterPhysical2DEntity(Physical2DEntity ent, string camera)
        {
            RegisterDrawable2DEntity(ent, camera);
            _physics.Register2DEntity(ent);
        }
        /// <summary>
        /// Registers 2D physical entity to engine art of render in specified layer and 
        /// registers it's primitives.
        /// </summary>
        /// <param name="ent">New entity.</param>
        /// <param name="layer">Drawing layer in camera.</param>
        public void RegisterPhysical2DEntity(Physical2DEntity ent, int layer)
        {
            RegisterDrawable2DEntity(ent, "fullscreen", layer);
            _physics.Register2DEntity(ent);
        }
        /// <summary>
        /// Registers 2D physical entity to engine art of render in specified layer and 
        /// registers it's primitives.
        /// </summary>
        /// <param name="ent">New entity.</param>
        public void RegisterPhysical2DEntity(Physical2DEntity ent)
        {
            RegisterDrawable2DEntity(ent);
            _physics.Register2DEntity(ent);
        }
        /// <summary>
        /// Unregisters 2D physical entity from engine.
        /// </summary>
        /// <param name="ent">Existing entity instance.</param>
        public void UnregisterPhysical2DEntity(Physical2DEntity ent)
        {
            UnregisterDrawable2DEntity(ent);
            _physics.Unregister2DEntity(ent);
        }

        /// <summary>
        /// Registers 3D entity to engine art of render in specified layer.
        /// </summary>
        /// <param name="ent">New entity.</param>
        public void RegisterDrawable3DEntity(Drawable3DEntity ent)
        {
            // Unlike the 2D path, 3D entities are added to the components before their content is
            // loaded and Initialize is not called.
            EngineComponents.Add(ent);
            ent.LoadContent();
            Scene3D.Add(ent);
            
        }
        /// <summary>
        /// Registers 3D physical entity to engine art of render in specified layer and 
        /// registers it's primitives.
        /// </summary>
        /// <param name="ent">New entity.</param>
        public void RegisterPhysical3DEntity(Physical3DEntity ent)
        {
            RegisterDrawable3DEntity(ent);
            _physics.Register3DEntity(ent);
        }
        /// <summary>
        /// Unregisters 3D entity from engine.
        /// </summary>
        /// <param name="ent">Existing entity instance.</param>
        public void UnregisterDrawable3DEntity(Drawable3DEntity ent)
        {
            EngineComponents.Remove(ent);
            Scene3D.Remove(ent);
        }
        /// <summary>
        /// Unregisters 3D physical entity from engine.
        /// </summary>
        /// <param name="ent">Existing entity instance.</param>
        public void UnregisterPhysical3DEntity(Physical3DEntity ent)
        {
            UnregisterDrawable3DEntity(ent);
            _physics.Unregister3DEntity(ent);
        }
        /// <summary>
        /// Clears all engines components.
        /// </summary>
        public void Clear()
        {
            this.Clear(EngineClearMode.ClearAll);
        }
        /// <summary>
        /// Clears all or selected engine components.
        /// </summary>
        /// <param name="clearmode">Type of engine clear operation.</param>
        public void Clear(EngineClearMode clearmode)
        {
            this.EngineComponents.Clear();
            this.EngineComponents.Add(_controls);
            this.EngineComponents.Add(_physics);
            this.EngineComponents.Add(_netmanager);
            this.Scene2D.Clear();
            this.Scene3D.Clear();
            this._menus.Clear();
            _physics.UnregisterAll2D();
            _physics.UnregisterAll3D();

            if (clearmode == EngineClearMode.ClearAll)
            {
                foreach (KeyValuePair<string, XACT> pair in this._xacts)
                {
                    pair.Value.Clear();
                }
                this._xacts.Clear();
            }
            this._status.ContentLoaded = false;
            _showedmenu = null;
            ClearEnd();
        }
        /// <summary>
        /// Function is going to be called after all engine cleared.
        /// Used to clear game specific components.
        /// </summary>
        protected virtual void ClearEnd()
        {
        }
        #region Kill functions.
        /// <summary>
        /// Entities are not removed at once but queued; Update marks them dead and unregisters them
        /// at the start of the next frame while content is loaded, so a body is never removed from
        /// physics while the simulator steps over it.
        /// </summary>
        public void Kill(Physical2DEntity ent)
        {
            this._killList2D.Add(ent);
        }
        #endregion
        #region Cameras.
        /// <summary>
        /// The 3D camera joins the updated components before its content is loaded; the 2D overload
        /// only records the layer depth.
        /// </summary>
        protected void AddCamera (string name, Camera3D cam)
        {
            EngineComponents.Add(cam);
            Cameras3D.Add(name, cam);
            cam.LoadContent();
        }
        /// <summary>
        /// Adds new 2D Camera to engine.
        /// </summary>
        /// <param name="name">Camera's name.</param>
        /// <param name="cam">Instance of Camera2D class object.</param>
        /// <param name="layer">Layer on wich to put the camera.</param>
        protected void AddCamera(string name, Camera2D cam, int layer)
        {
            Cameras2D.Add(name, cam);
            cam.LayerDepth = layer;
        }
        #endregion
        /// <summary>
        /// Set new device resolution.
        /// </summary>
        public void SetResolution(IntegralSize newres)
        {
            // Only the preferred back buffer size changes; ApplyChanges resets the device, so
            // effects that read the back buffer size in LoadContent keep their old size until
            // reloaded.
            this._graphics.PreferredBackBufferWidth = newres.Width;
            this._graphics.PreferredBackBufferHeight = newres.Height;
            
            this._graphics.ApplyChanges();
        }
        protected override void Draw(GameTime gameTime)
        {
            this._status.Drawing = true;
            if (this.ShowPerfMonitor)
            {
                this.PerfMonitor.StartTimeEvent(DateTime.Now, PerfData.Draw);
            }
            if (this._status.ContentLoaded)
            {              
                // The viewport always covers the whole back buffer, undoing any smaller viewport
                // set by a camera in the previous frame.
                Viewport viewport = new Viewport();

                viewport.X = 0;
                viewport.Y = 0;
                viewport.Width = this._graphics.PreferredBackBufferWidth;
                viewport.Height = this._graphics.PreferredBackBufferHeight;

                this._graphics.GraphicsDevice.Viewport = viewport;
                this._graphics.GraphicsDevice.Clear(_backgroud);

                this.Scene3D.Draw();
                this.Scene2D.Draw();

                if (SimulatorView2D)
                {
                    _simulatorView2D.Offset = Cameras2D["fullscreen"].Offset;
                    _simulatorView2D.Draw();
                }
                
            }
            else if (this._status.ShowLoadingScreen
                && this.Cameras2D.ContainsKey("alwaysontop")
                && this._loadscreen != null)
            {
                // The loading screen is registered on every frame drawn before the content is
                // loaded, then drawn and rendered only through the "alwaysontop" camera. EndDraw
                // unregisters it after the loader has run.
                this.RegisterDrawable2DEntity(this._loadscreen);
                this._loadscreen.Draw(this.Cameras2D["alwaysontop"]);
                this.Cameras2D["alwaysontop"].Render();
            }
        }
        /// <summary>
        /// Sealed so the content load always runs after the frame is presented. The loader runs at
        /// most once per request because ContentLoaded is set right before it, even when no loader
        /// is stored.
        /// </summary>
        protected sealed override void EndDraw()
        {
            base.EndDraw();
            if (!this._status.ContentLoaded)
            {
                // Marked loaded before the loader runs, so a loader that asks for other content
                // leaves that request pending for the next frame.
                this._status.ContentLoaded = true;
                if (this._contentloader != null)
                {
                    try
                    {
                        this._contentloader();
                    }
                    catch (Exception) when (!this._status.ContentLoaded)
                    {
                        // The loader asked for other content, and the clear of that request
                        // removed what it was still building; the new request runs instead.
                    }
                }
                if (this._status.ShowLoadingScreen)
                {
                    UnregisterDrawable2DEntity(this._loadscreen);
                }
            }
            // Draw and EndDraw together time one frame; the timing event is only opened when the
            // monitor is shown.
            if (this.ShowPerfMonitor)
            {
                this.PerfMonitor.EndTimeEvent(DateTime.Now, PerfData.Draw);
            }
            this._status.Drawing = false;
        }
        /// <summary>
        /// Shows title safe check screen.
        /// </summary>
        /// <remarks>
        /// Pad Left/Right/Up/Down - changes size.
        /// Right Pad - changes position.
        /// Back Button - exit title safe check screen.
        /// </remarks>
        public void ShowTitleSafeAdjust(GameController controller)
        {
            _titleSafe.Controller = controller;
            RegisterDrawable2DEntity(_titleSafe);
        }

        /// <summary>
        /// The Update time event is started and ended only when ShowPerfMonitor is true.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            this._status.Updating = true;
            base.Update(gameTime);
            if (ShowPerfMonitor)
            {
                this.PerfMonitor.StartTimeEvent(DateTime.Now, PerfData.Update);
            }
            if (this._status.ContentLoaded)
            {
                // The kill list is only drained while content is loaded, so entities queued during
                // loading wait for the first loaded frame.
                if (this._killList2D.Count > 0)
                {
                    foreach (Physical2DEntity ent in this._killList2D)
                    {
                        ent.Dead = true;
                        UnregisterPhysical2DEntity(ent); 
                    }
                    this._killList2D.Clear();
                }
            }
            this.EngineComponents.Update(gameTime);
            Scene3D.Update(gameTime);
            Scene2D.Update(gameTime);
            foreach (KeyValuePair<string, XACT> pair in this._xacts)
            {
                pair.Value.Update(gameTime);
            }
            if (ShowPerfMonitor)
            {
                PerfMonitor.EndTimeEvent(DateTime.Now, PerfData.Update);
            }
            this._status.Updating = false;
        }
        #region Menus
        /// <summary>
        /// Register new menu.
        /// </summary>
        /// <param name="name">Unique name of menu.</param>
        /// <param name="menu2d">Menu2D class instance.</param>
        /// <remarks>
        /// Use ShowMenu function to activate the menu.
        /// </remarks>
        public void AddMenu(string name, Menu2D menu2d)
        {
            this._menus.Add(name, menu2d);
        }
        /// <summary>
        /// Activates menu by name.
        /// </summary>
        /// <param name="name">Menu name instance.</param>
        public void ShowMenu(string name)
        {
            ShowMenu(name, this.Controls.AnyController);
        }
        /// <summary>
        /// Activates menu by name.
        /// </summary>
        /// <param name="name">Menu name instance.</param>
        /// <param name="controller">
        /// Controller to be used for that instance.
        /// </param>
        public void ShowMenu(string name, GameController controller)
        {
            if (_showedmenu == name)
            {//Already showed.
                return;
            }
            CloseMenu();
            this._menus[name].Enabled = true;
            RegisterDrawable2DEntity(this._menus[name], "alwaysontop", 2);
            this._menus[name].Open();
            this._showedmenu = name;
            CurrentMenu.Controller = controller;
        }
        /// <summary>
        /// Closes currently showed menu.
        /// </summary>
        public void CloseMenu()
        {
            if (_showedmenu != null)
            {
                if (this._menus != null)
                {
                    if (this._menus.ContainsKey(this._showedmenu))
                    {      
                        this._menus[this._showedmenu].Enabled = false;
                        this.UnregisterDrawable2DEntity(this._menus[this._showedmenu]);
                        this._menus[this._showedmenu].Close();
                        this._showedmenu = null;
                    }
                }
            }

        }
        /// <summary>
        /// Remove (unregister) menu from scene.
        /// </summary>
        /// <param name="name">Menu instance name.</param>
        public void RemoveMenu(string name)
        {
            // A menu that is shown is closed before removal so it is not left registered on the
            // camera.
            if (_showedmenu == name)
            {
                CloseMenu();
            }
            this._menus.Remove(name);
        }
        /// <summary>
        /// Sets new action for selected menu item.
        /// </summary>
        /// <param name="menu">Menu name.</param>
        /// <param name="item">Item name.</param>
        /// <param name="action">New action.</param>
        public void SetMenuItemAction(string menu, string item, MenuItemAction action)
        {
            if (this._menus != null)
            {
                if (this._menus.ContainsKey(menu))
                {
                    if (this._menus[menu].Items != null
                        && this._menus[menu].Items.ContainsKey(item))
                    {
                        this._menus[menu].Items[item].Action = action;
                    }
                    else
                    {
                        throw new KeyNotFoundException("Menu item not found.");
                    }
                }
                else
                {
                    throw new KeyNotFoundException("Menu not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Menus not initialized.");
            }
        }
        /// <summary>
        /// Sets new enabler for selected menu item.
        /// </summary>
        /// <param name="menu">Menu name.</param>
        /// <param name="item">Item name.</param>
        /// <param name="enabler">New enabler.</param>
        public void SetMenuItemEnabler(string menu, string item, MenuItemEnabler enabler)
        {
            if (this._menus != null)
            {
                if (this._menus.ContainsKey(menu))
                {
                    if (this._menus[menu].Items != null
                        && this._menus[menu].Items.ContainsKey(item))
                    {
                        this._menus[menu].Items[item].Enabler = enabler;
                    }
                    else
                    {
                        throw new KeyNotFoundException("Menu item not found.");
                    }
                }
                else
                {
                    throw new KeyNotFoundException("Menu not found.");
                }
            }
            else
            {
                throw new NullReferenceException("Menus not initialized.");
            }
        }
        
        
        #endregion

        
    }
}
