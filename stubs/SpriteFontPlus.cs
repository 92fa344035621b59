// STAND-IN for SpriteFontPlus (a font library that is not served here). Only what src/ calls:
// TextureWithOffset and BMFontLoader.LoadXml, which reads an AngelCode BMFont XML description
// and builds an XNA SpriteFont from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteFontPlus
{
    /// <summary>
    /// A font page texture and where the page starts inside it.
    /// </summary>
    public class TextureWithOffset
    {
        public Texture2D Texture { get; }
        public Point Offset { get; }

        public TextureWithOffset(Texture2D texture)
        {
            Texture = texture ?? throw new ArgumentNullException(nameof(texture));
            Offset = Point.Zero;
        }
    }

    public static class BMFontLoader
    {
        /// <summary>
        /// Builds a SpriteFont from BMFont XML. Each page file name is passed to textureGetter.
        /// A SpriteFont holds one texture, so every page must resolve to the same texture.
        /// XNA's SpriteFont has no pair kerning, so the kernings block has no place in it; the
        /// per-glyph spacing comes from each char's xoffset and xadvance.
        /// </summary>
        public static SpriteFont LoadXml(string xml, Func<string, TextureWithOffset> textureGetter)
        {
            XElement font = XDocument.Parse(xml).Root;

            XElement common = font.Element("common");
            int lineHeight = readInt(common, "lineHeight");

            Dictionary<int, TextureWithOffset> pages = new Dictionary<int, TextureWithOffset>();
            Texture2D texture = null;
            foreach (XElement page in font.Element("pages").Elements("page"))
            {
                TextureWithOffset pageTexture = textureGetter((string)page.Attribute("file"));
                if (texture == null)
                    texture = pageTexture.Texture;
                else if (pageTexture.Texture != texture)
                    throw new NotSupportedException("A SpriteFont holds one texture; every BMFont page must resolve to it.");
                pages[readInt(page, "id")] = pageTexture;
            }

            SortedDictionary<char, XElement> chars = new SortedDictionary<char, XElement>();
            foreach (XElement c in font.Element("chars").Elements("char"))
                chars[(char)readInt(c, "id")] = c;

            List<Rectangle> glyphBounds = new List<Rectangle>();
            List<Rectangle> cropping = new List<Rectangle>();
            List<char> characters = new List<char>();
            List<Vector3> kerning = new List<Vector3>();
            foreach (KeyValuePair<char, XElement> entry in chars)
            {
                XElement c = entry.Value;
                Point offset = pages[c.Attribute("page") == null ? 0 : readInt(c, "page")].Offset;
                int width = readInt(c, "width");
                int height = readInt(c, "height");
                int xoffset = readInt(c, "xoffset");
                int xadvance = readInt(c, "xadvance");

                glyphBounds.Add(new Rectangle(readInt(c, "x") + offset.X, readInt(c, "y") + offset.Y, width, height));
                // The cropping position is where the glyph image sits in its cell: xoffset is
                // already the left bearing, so only yoffset goes here.
                cropping.Add(new Rectangle(0, readInt(c, "yoffset"), width, height));
                characters.Add(entry.Key);
                // Left bearing, glyph width, right bearing: the three add up to xadvance.
                kerning.Add(new Vector3(xoffset, width, xadvance - width - xoffset));
            }

            char? defaultCharacter = null;
            if (chars.ContainsKey('?'))
                defaultCharacter = '?';
            else if (chars.ContainsKey(' '))
                defaultCharacter = ' ';

            return new SpriteFont(texture, glyphBounds, cropping, characters, lineHeight, 0f, kerning, defaultCharacter);
        }

        private static int readInt(XElement element, string attribute)
        {
            return int.Parse((string)element.Attribute(attribute), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
