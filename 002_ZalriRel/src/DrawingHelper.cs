/*
 * Builds brush textures pixel by pixel: each shape method fills a Color array row by row, with the
 * pixel at (x, y) stored at index y * width + x, then hands it to Baked, which creates a texture
 * of that size and uploads the array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Bakes filled shapes with a one-pixel border into textures, for the brushes.
    /// </summary>
    public static class DrawingHelper
    {
        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, Color color, Color borderColor)
        {
            // Two extra pixels give a spare column and row for the antialiasing margin: radius 3
            // gives an 8 by 8 texture whose centre is (4, 4).
            int diameter = radius * 2 + 2;
            Color[] data = new Color[diameter * diameter];
            Vector2 centre = new Vector2(diameter / 2f);
            for (int y = 0; y < diameter; y++)
                for (int x = 0; x < diameter; x++)
                {
                    // Each pixel is measured from its own centre, so with radius 3, pixel (1, 4)
                    // lies 2.55 away and takes the border colour, while pixel (0, 4) lies 3.54
                    // away and stays transparent.
                    float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), centre);
                    data[y * diameter + x] = d > radius ? Color.Transparent : d > radius - 1 ? borderColor : color;
                }
            return Baked(graphicsDevice, diameter, diameter, data);
        }

        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color color, Color borderColor)
        {
            // Only the outer ring of pixels takes the border colour, so a width or height of 1 or
            // 2 gives a texture that is all border.
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    data[y * width + x] = x == 0 || y == 0 || x == width - 1 || y == height - 1 ? borderColor : color;
            return Baked(graphicsDevice, width, height, data);
        }

        private static Texture2D Baked(GraphicsDevice graphicsDevice, int width, int height, Color[] data)
        {
            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
            return texture;
        }
    }
}
