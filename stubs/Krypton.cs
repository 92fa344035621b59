// STAND-IN for the missing part of Krypton, the 2D lighting renderer (the project's own files of it
// are src/Krypton/). The renderer is not rebuilt: there are no shadows and the light map is never
// laid over the scene, so the game draws without lighting. What the game reads back stays real:
// mMap is a render target holding the ambient colour plus each light, unshadowed, so the game's
// own glow sprites and darkness checks (Camera.getLightColorAtScreenPos) work on it.
// Only the members that src/ calls are declared, and what ILight2D asks for.
using System.Collections.Generic;
using Krypton.Common;
using Krypton.Lights;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Krypton.Common
{
    /// <summary>
    /// An axis-aligned rectangle in light space, from Min (lower left) to Max (upper right).
    /// </summary>
    public struct BoundingRect
    {
        public Vector2 Min;
        public Vector2 Max;

        public BoundingRect(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }
    }
}

namespace Krypton.Lights
{
    /// <summary>
    /// A point light. X and Y are in light space (origin at the screen centre, Y up) and Range is
    /// its radius there.
    /// </summary>
    public class Light2D : ILight2D
    {
        public Texture2D Texture { get; set; }
        public float Range { get; set; }
        public Color Color { get; set; }
        public float Intensity { get; set; }
        public float Angle { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public ShadowType ShadowType { get; set; }
        public float Fov { get; set; }

        public BoundingRect Bounds
        {
            get { return new BoundingRect(new Vector2(X - Range, Y - Range), new Vector2(X + Range, Y + Range)); }
        }

        /// <summary>
        /// Adds the light's texture, sized to its range and tinted by its colour and intensity, to
        /// the light map. The stand-in casts no shadows, so the hulls are not used.
        /// </summary>
        public void Draw(KryptonRenderHelper renderHelper, List<ShadowHull> hulls)
        {
            if (Texture == null)
                return;
            Vector2 center = renderHelper.lightToMap(new Vector2(X, Y));
            float diameter = renderHelper.lightLengthToMap(Range) * 2f;
            renderHelper.SpriteBatch.Draw(Texture, center, null, Color * MathHelper.Clamp(Intensity, 0f, 1f), -Angle,
                new Vector2(Texture.Width, Texture.Height) / 2f, diameter / Texture.Width, SpriteEffects.None, 0f);
        }
    }
}

namespace Krypton
{
    /// <summary>
    /// A shape that would cast shadows. The stand-in casts none; the hull keeps its placement.
    /// </summary>
    public class ShadowHull
    {
        public Vector2 Position;
        public Vector2 Scale = Vector2.One;
        public Vector2 Size;
        public Vector2 screenOffset;
        public float Opacity = 1f;

        public static ShadowHull CreateRectangle(Vector2 size)
        {
            return new ShadowHull { Size = size };
        }
    }

    /// <summary>
    /// What a light needs to draw itself into the light map: the sprite batch and the mapping
    /// from light space to light map pixels.
    /// </summary>
    public class KryptonRenderHelper
    {
        public SpriteBatch SpriteBatch { get; }
        /// <summary>
        /// Light space to clip space.
        /// </summary>
        public Matrix Matrix;
        public int MapWidth;
        public int MapHeight;

        public KryptonRenderHelper(GraphicsDevice graphicsDevice)
        {
            SpriteBatch = new SpriteBatch(graphicsDevice);
        }

        public Vector2 lightToMap(Vector2 point)
        {
            Vector2 clip = Vector2.Transform(point, Matrix);
            return new Vector2((clip.X + 1f) * 0.5f * MapWidth, (1f - clip.Y) * 0.5f * MapHeight);
        }

        public float lightLengthToMap(float length)
        {
            return length * Matrix.M11 * 0.5f * MapWidth;
        }
    }

    public static class LightTextureBuilder
    {
        /// <summary>
        /// A size x size white disc whose brightness falls off linearly from the centre to the
        /// edge; alpha is left opaque so additive drawing adds the brightness.
        /// </summary>
        public static Texture2D CreatePointLight(GraphicsDevice device, int size)
        {
            Texture2D texture = new Texture2D(device, size, size);
            Color[] data = new Color[size * size];
            float radius = size / 2f;
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float dx = x + 0.5f - radius;
                    float dy = y + 0.5f - radius;
                    float brightness = MathHelper.Clamp(1f - (float)System.Math.Sqrt(dx * dx + dy * dy) / radius, 0f, 1f);
                    data[y * size + x] = new Color(brightness, brightness, brightness, 1f);
                }
            }
            texture.SetData(data);
            return texture;
        }
    }

    public class KryptonEngine
    {
        private readonly Game game;
        private KryptonRenderHelper renderHelper;

        public List<ILight2D> Lights = new List<ILight2D>();
        public List<ShadowHull> Hulls = new List<ShadowHull>();
        public Color AmbientColor = Color.Black;
        /// <summary>
        /// Light space to clip space.
        /// </summary>
        public Matrix Matrix = Matrix.Identity;
        /// <summary>
        /// How soft shadow edges are. The stand-in casts no shadows.
        /// </summary>
        public float Bluriness;
        /// <summary>
        /// The light map. It keeps its contents between render target switches, since the game
        /// draws into it after LightMapPrepare.
        /// </summary>
        public RenderTarget2D mMap;

        /// <summary>
        /// The effect named by effectAssetName is the shadow renderer's; the stand-in does not
        /// load it.
        /// </summary>
        public KryptonEngine(Game game, string effectAssetName)
        {
            this.game = game;
        }

        public void Initialize()
        {
            GraphicsDevice device = game.GraphicsDevice;
            renderHelper = new KryptonRenderHelper(device);
            RenderTargets_Reset(new Rectangle(0, 0, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight));
        }

        /// <summary>
        /// Makes the light map the size of screen.
        /// </summary>
        public void RenderTargets_Reset(Rectangle screen)
        {
            if (mMap != null)
                mMap.Dispose();
            mMap = new RenderTarget2D(game.GraphicsDevice, System.Math.Max(1, screen.Width), System.Math.Max(1, screen.Height),
                false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Renders the light map: the ambient colour plus every light whose bounds reach into
        /// view, then gives the render targets back as they were.
        /// </summary>
        public void LightMapPrepare(Rectangle view)
        {
            GraphicsDevice device = game.GraphicsDevice;
            RenderTargetBinding[] previousTargets = device.GetRenderTargets();

            renderHelper.Matrix = Matrix;
            renderHelper.MapWidth = mMap.Width;
            renderHelper.MapHeight = mMap.Height;

            device.SetRenderTarget(mMap);
            device.Clear(AmbientColor);
            renderHelper.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            foreach (ILight2D light in Lights)
            {
                BoundingRect bounds = light.Bounds;
                Vector2 a = renderHelper.lightToMap(bounds.Min);
                Vector2 b = renderHelper.lightToMap(bounds.Max);
                Rectangle onMap = new Rectangle((int)System.Math.Min(a.X, b.X), (int)System.Math.Min(a.Y, b.Y),
                    (int)System.Math.Abs(b.X - a.X) + 1, (int)System.Math.Abs(b.Y - a.Y) + 1);
                if (onMap.Intersects(view))
                    light.Draw(renderHelper, Hulls);
            }
            renderHelper.SpriteBatch.End();

            device.SetRenderTargets(previousTargets);
        }

        /// <summary>
        /// Would lay the light map over the scene. The stand-in draws without lighting, so the
        /// scene is left as it was drawn.
        /// </summary>
        public void Draw(GameTime gameTime = null)
        {
        }
    }
}
