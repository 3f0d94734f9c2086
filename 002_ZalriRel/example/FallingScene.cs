using Microsoft.Xna.Framework;
using ZalriRel;

namespace ZalriRelExample
{
    /// <summary>
    /// A box and a sphere fall onto a plane under the engine's 3D physics, seen by the main 3D
    /// camera following the sphere, with the black and white post effect on that camera.
    /// </summary>
    public class FallingScene : Engine
    {
        public BoxObject Box;
        public SphereObject Sphere;

        public FallingScene()
            : base("example.xml")
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            LoadNewContent(LoadingScreenMode.Hide, SceneLoader, EngineClearMode.ClearAll);
        }

        public void SceneLoader()
        {
            Model3D cube = new Model3D("Content/Models/cube");
            cube.CreateEffectMapping("Lambert");
            cube.SetActiveEffect("Lambert");

            RegisterPhysical3DEntity(new PlaneObject(this, cube, 0));
            Box = new BoxObject(this, cube, new Vector3(2, 2, 2), Matrix.Identity, new Vector3(0, 6, 0));
            RegisterPhysical3DEntity(Box);
            Sphere = new SphereObject(this, cube, 1, Matrix.Identity, new Vector3(3, 10, 0));
            RegisterPhysical3DEntity(Sphere);

            Camera3D camera = Cameras3D["main"];
            camera.FollowModeData = new Camera3DFollowOptions { Ent = Sphere, Positioning = new Vector3(0.4f, 0.5f, 1), Distance = 14 };
            camera.PostEffects.Effects["BlackAndWhite"].Enable = true;
        }

        static void Main()
        {
            using (FallingScene scene = new FallingScene())
            {
                scene.Run();
            }
        }
    }
}
