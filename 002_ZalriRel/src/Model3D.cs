/*
 * Wraps a content-loaded XNA Model and draws it with per-mesh effect setup. CreateEffectMapping
 * builds, for each effect name, dictionaries of original and replacement effects through
 * ShaderManager. SetActiveEffect swaps effects on the model and records the name. Draw then runs
 * the modifier registered for that name before setting the camera matrices.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
  /// <summary>
  /// Třída která zobrazuje na obrazovky 3D modely
  /// </summary>
	public class Model3D
	{
    /// <summary>
    /// Model
    /// </summary>
    public Model Model;

    /// <summary>
    /// Modifikátor pro převedení efektu
    /// </summary>
		public FXParametersModifier EffectModifier;

    /// <summary>
    /// Aktivní efekt
    /// </summary>
		public string ActiveEffect;
    
		/// <summary>
		/// Both lists are keyed by effect name and filled together by CreateEffectMapping, so a
		/// name present in one is present in the other.
		/// </summary>
		private ZList<Dictionary<Effect, Effect>> _originalfxs = new ZList<Dictionary<Effect, Effect>>();
		private ZList<Dictionary<Effect, Effect>> _newfxs = new ZList<Dictionary<Effect, Effect>>();

    public Model3D(string filename)
		{
			this.Model = Engine.Instance.Content.Load<Model>(filename);
		}

		public void CreateEffectMapping(string effect)
		{
			Dictionary<Effect, Effect> original = new Dictionary<Effect, Effect>();
			Dictionary<Effect, Effect> news = new Dictionary<Effect, Effect>();
			ShaderManager.CreateEffectMapping(this.Model, effect, ref original, ref news);
			_originalfxs.Add(effect, original);
			_newfxs.Add(effect, news);
		}

		public void SetActiveEffect(string effect)
		{
			if (!_originalfxs.ContainsKey(effect))
			{
				throw new Exception(effect + " effect not mapped");
			}
			// An unmapped name throws before the model changes. On the first call there is no
			// earlier active name to unmap.
			if (this.ActiveEffect != null)
			{
				ShaderManager.UnmapEffect(this.Model, _newfxs[this.ActiveEffect]);
			}	
			ShaderManager.MapEffect(this.Model, _originalfxs[effect]);
			this.ActiveEffect = effect;
		}

		public void Draw(Camera3D cam, Matrix world, FXParametersModifier EntEffectModifier)
		{
			Viewport old = cam.Engine.GraphicsDevice.Viewport;
			Matrix[] transforms = null;
			int numBones = 0;

			if (this.Model != null)
			{
				GraphicsDevice rs = Engine.Instance.GraphicsDevice;
				rs.BlendState = BlendState.Opaque;
				rs.DepthStencilState = DepthStencilState.Default;
				if (transforms == null || numBones != this.Model.Bones.Count)
				{
					transforms = new Matrix[this.Model.Bones.Count];
					numBones = this.Model.Bones.Count;
				}
				this.Model.CopyAbsoluteBoneTransformsTo(transforms);
				foreach (ModelMesh mesh in this.Model.Meshes)
				{

					foreach (Effect effect in mesh.Effects)
					{
						// Modifiers run in a fixed order: first the ShaderManager modifier for the
						// active effect, with a specific one preferred over the default, then the
						// model's own modifier, then the entity's. World, View and Projection are
						// set after all of them.
						if (this.ActiveEffect != null)
						{
							if (ShaderManager.ShaderModifiers.ContainsKey(this.ActiveEffect))
							{
								ShaderManager.ShaderModifiers[this.ActiveEffect].Invoke(effect);
							}
							else if (ShaderManager.DefaultShaderModifiers.ContainsKey(this.ActiveEffect))
							{
								ShaderManager.DefaultShaderModifiers[this.ActiveEffect].Invoke(effect);
							}
						}
						if (this.EffectModifier != null)
						{
							this.EffectModifier.Invoke(effect);
						}
						if (EntEffectModifier != null)
						{
							EntEffectModifier.Invoke(effect);
						}
						// Each mesh's absolute bone transform is applied before the entity's world
						// matrix, so meshes keep their place within the model.
						effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
						effect.Parameters["View"].SetValue(cam.View);
						effect.Parameters["Projection"].SetValue(cam.Projection);
					}
					mesh.Draw();
				}
			}
			cam.Engine.GraphicsDevice.Viewport = old;
		}
	}
}
