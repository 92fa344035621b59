/*
 * Builds a textured cube and draws it through the shared Game1.effect at the screen spot given by
 * the inherited position. The drawOrder base only holds draw settings and has an empty Draw.
 * drawOrder3D builds its 36-vertex mesh once in the constructor. Each frame, Update advances the
 * spin and writes World and View into Game1.effect, and Draw then binds the texture and sends the
 * triangles. Because World and View live on that shared effect, Update must run right before this
 * object's Draw, or another object's matrices will be used.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public class drawOrder
    {
        public Vector2 position;
        public Color color;
        public float alpha;
        public float rotation;
        public Vector2 origin;
        public float scale;
        public SpriteEffects sprEffect;
        public float depth;

        public drawOrder()
        {
        }


        /// <summary>
        /// Does nothing here; subclasses override it to do the real drawing.
        /// </summary>
        public virtual void Draw()
        {
        }
    }

    public class drawOrder3D : drawOrder
    {
        public string texture = "";
        public string pR = "";
        public string pG = "";
        public string pB = "";

        public Nullable<Rectangle> sourceRect = null;

        // new variables for 3D implementation
        private VertexPositionNormalTexture[] cube;
        /// <summary>
        /// Spin angle in radians, grown by elapsedTime on each Update.
        /// </summary>
        private float angle = 0;

        /// <summary>
        /// size is half the edge length, since MakeCube places the corners at plus and minus size.
        /// </summary>
        public drawOrder3D(float size, string texture)
        {
            this.texture = texture;
            this.cube = this.MakeCube(size);
        }

        public bool Update(float elapsedTime)
        {
            float scaleFactor = 5;

            angle += elapsedTime;

            // Wraps to 0 instead of subtracting a full turn, so any overshoot is dropped: 6.3
            // becomes 0, not about 0.017.
            if (this.angle > 6.283185307179586)
            {
                this.angle = 0f;
            }

            // rotate the cube around the origin
            var rotationY = Matrix.CreateRotationY(angle);
            // Fixed tilt about X, so the top face stays in view while the cube spins about Y.
            var rotationX = Matrix.CreateRotationX(0.4f);

            // translate the cube away from the camera
            var translation = Matrix.CreateTranslation(0, 0, scaleFactor);

            // XNA multiplies row vectors, so each vertex is spun about Y first, then tilted, then
            // pushed 5 units along Z.
            Game1.effect.World = rotationY * rotationX * translation;

            // center the cube
            Vector2 drawPosForEffect = this.position / Game1.tileSize;
            // Turns position into a tile offset from the screen centre: with tileSize 32, position
            // (640,360) and screenCenter (400,240) give (7.5, 3.75).
            drawPosForEffect -= Game1.screenCenter / Game1.tileSize;

            // Scales each axis by a constant divided by the onscreen tile count: 7.5 tiles with 20
            // tiles across gives 7.5 * 3.75 / 20 = 1.40625.
            drawPosForEffect.X *= 3.7500002f / Game1.camera.onscreenDimensionsInTiles.X;
            drawPosForEffect.Y *= 2.3100000f / Game1.camera.onscreenDimensionsInTiles.Y;

            // Y is negated because screen Y grows downward while 3D Y grows upward; -10 moves the
            // scene away along Z.
            Matrix viewMatrix = Matrix.CreateTranslation(drawPosForEffect.X, -drawPosForEffect.Y, -10);
            Game1.effect.View = viewMatrix;

            return false;
        }

        public override void Draw()
        {
            Game1.effect.TextureEnabled = true;
            Game1.effect.Texture = Game1.textures[this.texture];

            // draw the cube
            foreach (var pass in Game1.effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // 12 triangles use all 36 vertices, so a change to the vertex count in MakeCube
                // must change this count too.
                Game1.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, this.cube, 0, 12);
            }
        }

        protected VertexPositionNormalTexture[] MakeCube(float size)
        {
            // 6 faces, each 2 triangles of 3 vertices, give 36 entries.
            VertexPositionNormalTexture[] cube = new VertexPositionNormalTexture[36];

            // cube ists the 6 sides (a "quadrat") of the cube
            Vector3[] quadrat = new Vector3[6];

            // list of the 4 edges of every sides, with texture coord for corner!
            Vector2[] darstellung = new Vector2[6];

            // all 4 edges of the parallel to y-z:
            Vector2 oben_links = new Vector2(0, 0);
            Vector2 oben_rechts = new Vector2(1, 0);
            Vector2 unten_links = new Vector2(0, 1);
            Vector2 unten_rechts = new Vector2(1, 1);

            // two triangle (unten = down)
            quadrat[0] = new Vector3(-size, +size, 0);
            // quadrat and darstellung hold one face flat in the z=0 plane as two triangles, with
            // texture corners in the same index order; every face below reuses them.
            darstellung[0] = oben_links;
            quadrat[1] = new Vector3(-size, -size, 0);
            darstellung[1] = unten_links;
            quadrat[2] = new Vector3(+size, +size, 0);
            darstellung[2] = oben_rechts;

            quadrat[3] = new Vector3(-size, -size, 0);
            darstellung[3] = unten_links;
            quadrat[4] = new Vector3(+size, -size, 0);
            darstellung[4] = unten_rechts;
            quadrat[5] = new Vector3(+size, +size, 0);
            darstellung[5] = oben_rechts;

            // the first two quadrat of the box-front
            for (int i = 0; i <= 2; i++)
            {
                // Front face, pushed out to z = +size.
                cube[i] = new VertexPositionNormalTexture(quadrat[i] + Vector3.UnitZ * size, Vector3.UnitZ * size, darstellung[i]);
                cube[i + 3] = new VertexPositionNormalTexture(quadrat[i + 3] + Vector3.UnitZ * size, Vector3.UnitZ * size, darstellung[i + 3]);
            }

            // the second two quadrat of the box-xy-surface (vorne = front)
            for (int i = 0; i <= 2; i++)
            {
                // Back face at z = -size; reading indices 2-i and 5-i flips the vertex order (i=0
                // takes quadrat[2]), so this face winds the other way from the front.
                cube[i + 6] = new VertexPositionNormalTexture(quadrat[2 - i] - Vector3.UnitZ * size, -Vector3.UnitZ * size, darstellung[2 - i]);
                cube[i + 6 + 3] = new VertexPositionNormalTexture(quadrat[5 - i] - Vector3.UnitZ * size, -Vector3.UnitZ * size, darstellung[5 - i]);

            }

            // the two quadrat of the box-left-surface (links = left)
            Matrix drehen_links = Matrix.CreateRotationY(-MathHelper.PiOver2);
            // The face is turned a quarter turn about Y to stand in the y-z plane, then shifted to
            // x = -size; the right face below uses reversed order and +size.
            for (int i = 0; i <= 2; i++)
            {
                cube[i + 12] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[i], drehen_links) - Vector3.UnitX * size, -Vector3.UnitX * size, darstellung[i]);
                cube[i + 12 + 3] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[i + 3], drehen_links) - Vector3.UnitX * size, -Vector3.UnitX * size, darstellung[i + 3]);
            }

            // the two quadrat of the box-right-surface (rechts = right)
            for (int i = 0; i <= 2; i++)
            {
                cube[i + 18] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[2 - i], drehen_links) + Vector3.UnitX * size, Vector3.UnitX * size, darstellung[2 - i]);
                cube[i + 18 + 3] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[5 - i], drehen_links) + Vector3.UnitX * size, Vector3.UnitX * size, darstellung[5 - i]);
            }

            // the two quadrat of the box-top-surface (oben = top)
            Matrix drehen_oben = Matrix.CreateRotationX(-MathHelper.PiOver2);
            // The same quarter turn about X lays the face in the x-z plane for the top (+size) and
            // bottom (-size, reversed order).
            for (int i = 0; i <= 2; i++)
            {
                cube[i + 24] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[i], drehen_oben) + Vector3.UnitY * size, Vector3.UnitY * size, darstellung[i]);
                cube[i + 24 + 3] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[i + 3], drehen_oben) + Vector3.UnitY * size, Vector3.UnitY * size, darstellung[i + 3]);
            }

            // the two quadrat of the box-bottom-surface (unten = down)
            for (int i = 0; i <= 2; i++)
            {
                cube[i + 30] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[2 - i], drehen_oben) - Vector3.UnitY * size, -Vector3.UnitY * size, darstellung[2 - i]);
                cube[i + 30 + 3] = new VertexPositionNormalTexture(Vector3.Transform(quadrat[5 - i], drehen_oben) - Vector3.UnitY * size, -Vector3.UnitY * size, darstellung[5 - i]);
            }

            return cube;
        }
    }
}
