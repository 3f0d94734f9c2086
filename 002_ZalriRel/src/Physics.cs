/*
 * Runs a Farseer 2D simulator and a JigLibX 3D system side by side and steps both on each update.
 * Registering an entity adds its body to the matching simulator, and in 2D its geometry too. The
 * entity is also kept in a list so it can be removed again, and the simulators are exposed for
 * direct use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class Physics : EngineComponent
    {
        List<Physical2DEntity> _entities2D;
        List<Physical3DEntity> _entities3D;
        FarseerGames.FarseerPhysics.PhysicsSimulator _physicsSimulator2D;
        JigLibX.Physics.PhysicsSystem _physicsSimulator3D;
        /// <summary>
        /// Gravity for the 2D simulator, pointing along positive Y.
        /// </summary>
        Vector2 _farseergravity = new Vector2(0, 250);

        public FarseerGames.FarseerPhysics.PhysicsSimulator PhysicsSimulator2D
        {
            get { return this._physicsSimulator2D; }
        }

        public JigLibX.Physics.PhysicsSystem PhysicsSimulator3D
        {
            get { return this._physicsSimulator3D; }
        }

        public Physics(Engine engine)
            : base(engine)
        {
            this._physicsSimulator2D = new FarseerGames.FarseerPhysics.PhysicsSimulator(this._farseergravity);
            _physicsSimulator2D.EnableDiagnostics = true;

            this._physicsSimulator3D = new JigLibX.Physics.PhysicsSystem();
            // JigLibX grid collision with 32 cells on each axis, each cell 30 units wide.
            _physicsSimulator3D.CollisionSystem = new JigLibX.Collision.CollisionSystemGrid(32, 32, 32, 30f, 30f, 30f);

            this._entities2D = new List<Physical2DEntity>();
            this._entities3D = new List<Physical3DEntity>();
        }

        public void Register2DEntity(Physical2DEntity entity)
        {
            // Registering an entity again leaves it registered once.
            if (this._entities2D.Contains(entity))
                return;
            if(entity.PBody != null)
                this._physicsSimulator2D.Add(entity.PBody);
            if (entity.PGeom != null)
                this._physicsSimulator2D.Add(entity.PGeom);
            this._entities2D.Add(entity);
        }

        /// <summary>
        /// Removes the body and geometry from the simulator and the entity from the list;
        /// List.Remove on an absent entity does nothing.
        /// </summary>
        public void Unregister2DEntity(Physical2DEntity entity) {
            if (entity.PBody != null)
                this._physicsSimulator2D.Remove(entity.PBody);
            if (entity.PGeom != null)
                this._physicsSimulator2D.Remove(entity.PGeom);
            this._entities2D.Remove(entity);
        }

        public void UnregisterAll2D()
        {
            // Empties the simulator as a whole, not only the listed entities, unlike
            // UnregisterAll3D, which removes body by body.
            this._physicsSimulator2D.Clear();
            this._entities2D.Clear();
        }




        /// <summary>
        /// No duplicate check here, unlike Register2DEntity, so registering twice lists the entity
        /// twice.
        /// </summary>
        public void Register3DEntity(Physical3DEntity entity)
        {
            if (entity.PBody != null)
                this._physicsSimulator3D.AddBody(entity.PBody);
            this._entities3D.Add(entity);
        }

        public void Unregister3DEntity(Physical3DEntity entity)
        {
            if (entity.PBody != null)
                this._physicsSimulator3D.RemoveBody(entity.PBody);
            this._entities3D.Remove(entity);
        }

        public void UnregisterAll3D()
        {
            foreach (Physical3DEntity ent in _entities3D)
                this._physicsSimulator3D.RemoveBody(ent.PBody);
            this._entities3D.Clear();
        }

        protected override void Updater(GameTime gameTime)
        {
            // The whole elapsed time, seconds included.
            _physicsSimulator2D.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f);
            // 3D steps are capped at 1/60 s. A 50 ms frame integrates 0.0167 s of 3D time, while
            // the 2D simulator above advances the full 0.05 s.
            float timeSinceLastFrame = (float)gameTime.ElapsedGameTime.Ticks / TimeSpan.TicksPerSecond;
            if (timeSinceLastFrame < 1f / 60f)
            {
                _physicsSimulator3D.Integrate(timeSinceLastFrame);
            }
            else
            {
                _physicsSimulator3D.Integrate(1f / 60f);
            }
        }
    }
}
