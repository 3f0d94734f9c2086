/*
 * Loads four terrain material textures into a name-keyed list the first time the class is used.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
  /// <summary>
  /// Statická třída která slouží k nahrávání textur (používá se na terénní objekt)
  /// </summary>
	public static class TextureManager
	{
		public static ZList<Texture2D> Textures;

		static TextureManager()
		{
			Textures = new ZList<Texture2D>();
			// The static constructor requires the engine's content to be loaded. If it throws, the
			// class fails to initialize and later uses fail as well.
			if (!Engine.ContentLoaded)
			{
				throw new Exception("Instancing TextureManager before load content.");
			}
			Textures.Add("Sand", Engine.Instance.Content.Load<Texture2D>("Content/Textures/Materials/sand"));
			Textures.Add("Rock", Engine.Instance.Content.Load<Texture2D>("Content/Textures/Materials/rock"));
      Textures.Add("Grass", Engine.Instance.Content.Load<Texture2D>("Content/Textures/Materials/grass"));
      Textures.Add("Snow", Engine.Instance.Content.Load<Texture2D>("Content/Textures/Materials/snow"));
    }
	}
}
