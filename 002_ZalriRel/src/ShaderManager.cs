/*
 * Loads a fixed set of named effects once, on first use of the class, and swaps a model's per-part
 * effects between the originals and clones of one named effect. CreateEffectMapping fills two
 * dictionaries, original to clone and clone to original. MapEffect installs the clones and
 * UnmapEffect puts the originals back, so the two calls must alternate and both need dictionaries
 * built from that same model.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZalriRel;

namespace ZalriRel
{
    public static class ShaderManager
    {
        public static ZList<Effect> Shaders = new ZList<Effect>();
        public static ZList<FXParametersModifier> ShaderModifiers = new ZList<FXParametersModifier>();
        public static ZList<FXParametersModifier> DefaultShaderModifiers = new ZList<FXParametersModifier>();

        static ShaderManager()
        {
            // This runs on first access to any member; a throw here surfaces as a
            // TypeInitializationException and leaves the class unusable for the rest of the
            // process.
            if (!Engine.ContentLoaded)
                throw new Exception("Instancing RenderEffectContainer before load content.");

            Shaders.Add("SpriteBatch", Engine.Instance.Content.Load<Effect>("Content/Effects/SpriteBatch"));
            Shaders.Add("Lambert", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Lambert"));
            Shaders.Add("Toon", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Toon"));
            Shaders.Add("NormalDepth", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/NormalDepth"));
            Shaders.Add("ShaderModelEffect", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/ShaderModelEffect"));
            Shaders.Add("BasicEffect", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/BasicEffect"));
            Shaders.Add("NormalLamberToon", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/NormalLamberToon"));

            Shaders.Add("MultiTextured", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Enviroment/Multitextured"));
            Shaders.Add("Water", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Enviroment/Water"));
            Shaders.Add("Ocean", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Enviroment/Ocean"));
            Shaders.Add("EnvironmentMap", Engine.Instance.Content.Load<Effect>("Content/Effects/Render/Enviroment/EnvironmentMap"));
        }

        public static void CreateEffectMapping(Model model, string effect, ref Dictionary<Effect, Effect> originalMapping, ref Dictionary<Effect, Effect> newMapping)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The loop variable's type casts every effect to BasicEffect, so a model whose
                // parts already hold other effects, such as mapped clones, throws
                // InvalidCastException.
                foreach (BasicEffect effectClass in mesh.Effects)
                {
                    // Skipping mapped originals gives an effect shared by several parts a single
                    // clone and keeps Add from throwing on a duplicate key.
                    if (!originalMapping.ContainsKey(effectClass))
                    {
                        // A separate clone per original keeps parameter changes off the loaded
                        // shader; only texture and its enabled flag carry over, and only where the
                        // effect declares them.
                        Effect newEffect = Shaders[effect].Clone();
                        if (newEffect.Parameters["Texture"] != null)
                            newEffect.Parameters["Texture"].SetValue(effectClass.Texture);
                        if (newEffect.Parameters["TextureEnabled"] != null)
                            newEffect.Parameters["TextureEnabled"].SetValue(effectClass.TextureEnabled);
                        originalMapping.Add(effectClass, newEffect);
                        newMapping.Add(newEffect, effectClass);
                    }
                }
            }
        }

        public static void MapEffect(Model model, Dictionary<Effect, Effect> originalMapping)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // A part whose effect is not a key, for example after MapEffect already ran,
                    // makes the Dictionary indexer throw KeyNotFoundException.
                    part.Effect = originalMapping[part.Effect];
                }
            }
        }

        public static void UnmapEffect(Model model, Dictionary<Effect, Effect> newMapping)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Reverse lookup, valid only while the clones installed by MapEffect are in
                    // place.
                    part.Effect = newMapping[part.Effect];
                }
            }
        }
    }
}
