/*
 * Holds a reusable template for an actor's body. The template keeps an ordered list of part names,
 * one connection record per part, flags kept as membership lists, and per-part dictionaries of
 * origins, size mods, palettes, animation aliases and render requirements. addBodyPart registers
 * parts one at a time and only allows a connection to a part that is already registered.
 * makeNewBodyParts turns the template into a fresh dictionary of BodyPart objects and resolves AV
 * requirement IDs through Data.avs at that point. The copy constructor gives the clone its own
 * collections and connection objects, but the Formula objects are shared.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Tactics
{
    public class BodyStructure
    {
        /// <summary>
        /// Insertion order. Because addBodyPart checks the parent first, each part comes after the
        /// part it connects to, and makeNewBodyParts uses this order to number the trailing parts.
        /// </summary>
        public List<string> bodyParts;

        /// <summary>
        /// Holds exactly one connection per registered part, keyed by part name. The per-frame
        /// offsets are filled in later through each entry's addData.
        /// </summary>
        public Dictionary<string, BodyPartConnection> BodyPartConnections;

        public List<string> bodyPartsThatIgnoreDarkness;
        public List<string> bodyPartsThatIgnorePalettes;
        public List<string> bodyPartsThatRotateWithConnectedTo;
        public List<string> bodyPartsWithSolidCollision;
        public List<string> bodyPartsProtectedFromAvs;
        public List<string> bodyPartsThatDontUseFacingRotRows;
        public List<string> trailingBodyParts;

        public Dictionary<string, Vector2> bodyPartOrigins;
        public Dictionary<string, Vector2> bodyPartSizeMods;
        public Dictionary<string, string> bodyPartPaletteOverrides;
        public Dictionary<string, string> bodyPartAnimAliases;
        public Dictionary<string, string> bodyPart_avReqs; //stores the ID string of the required AV. We don't evaluate this string during the body structure's building, just after it's constructed during processing of the bodyparts.

        /// <summary>
        /// The Formula objects are handed as-is to each BodyPart that makeNewBodyParts creates.
        /// </summary>
        public Dictionary<string, Formula> bodyPart_fReqs;

        public BodyStructure()
        {
            bodyParts = new List<string>();
            BodyPartConnections = new Dictionary<string, BodyPartConnection>();
            bodyPartOrigins = new Dictionary<string, Vector2>();
            bodyPartSizeMods = new Dictionary<string, Vector2>();

            bodyPartsThatIgnoreDarkness = new List<string>();
            bodyPartsThatIgnorePalettes = new List<string>();
            bodyPartsThatDontUseFacingRotRows = new List<string>();
            bodyPartsThatRotateWithConnectedTo = new List<string>();
            bodyPartsWithSolidCollision = new List<string>();
            bodyPartsProtectedFromAvs = new List<string>();
            bodyPartAnimAliases = new Dictionary<string, string>();
            trailingBodyParts = new List<string>();

            bodyPart_fReqs = new Dictionary<string, Formula>();
            bodyPart_avReqs = new Dictionary<string, string>();
            bodyPartPaletteOverrides = new Dictionary<string, string>();
        }

        /// <summary>
        /// Each BodyPartConnection is rebuilt through its copy constructor, so the per-frame
        /// connection data can be edited without touching the source.
        /// </summary>
        public BodyStructure(BodyStructure cloneFrom)
        {
            bodyParts = new List<string>(cloneFrom.bodyParts);

            BodyPartConnections = new Dictionary<string, BodyPartConnection>();
            foreach(string s in cloneFrom.BodyPartConnections.Keys)
            {
                BodyPartConnections.Add(s, new BodyPartConnection(cloneFrom.BodyPartConnections[s]));
            }

            bodyPartsThatIgnoreDarkness = new List<string>(cloneFrom.bodyPartsThatIgnoreDarkness);
            bodyPartsThatIgnorePalettes = new List<string>(cloneFrom.bodyPartsThatIgnorePalettes);
            bodyPartsThatDontUseFacingRotRows = new List<string>(cloneFrom.bodyPartsThatDontUseFacingRotRows);
            bodyPartsThatRotateWithConnectedTo = new List<string>(cloneFrom.bodyPartsThatRotateWithConnectedTo);
            bodyPartsWithSolidCollision = new List<string>(cloneFrom.bodyPartsWithSolidCollision);
            trailingBodyParts = new List<string>(cloneFrom.trailingBodyParts);

            bodyPartOrigins = new Dictionary<string, Vector2>(cloneFrom.bodyPartOrigins);
            bodyPartSizeMods = new Dictionary<string, Vector2>(cloneFrom.bodyPartSizeMods);
            bodyPartAnimAliases = new Dictionary<string, string>(cloneFrom.bodyPartAnimAliases);
            bodyPartsProtectedFromAvs = new List<string>(cloneFrom.bodyPartsProtectedFromAvs);

            bodyPart_fReqs = new Dictionary<string, Formula>(cloneFrom.bodyPart_fReqs);
            bodyPart_avReqs = new Dictionary<string, string>(cloneFrom.bodyPart_avReqs);
            bodyPartPaletteOverrides = new Dictionary<string, string>(cloneFrom.bodyPartPaletteOverrides);
        }

        /// <summary>
        /// A missing parent is reported through Game1.debug_error, and the part is then skipped
        /// entirely. Registering the same name twice throws at the origins Dictionary.Add, after
        /// the name has already been added to bodyParts and the flag lists.
        /// </summary>
        public void addBodyPart(string partName, string connectedTo = "", bool ignoreDarkness = false, bool rotateWithConnectedTo = true, bool trailingPart = false, bool solidCollision = false, bool protectedFromAvs = false, Vector2? origin = null, Vector2? spriteSizeMod = null, bool ignorePalettes = false, string paletteOverride = "", bool useFacingRotRows = true)
        {
            if (connectedTo != "" && !bodyParts.Contains(connectedTo))
            {
                Game1.debug_error(connectedTo + " body part does not exist yet!  Can't make connections to nonexistent parts.");
                return;
            }

            bodyParts.Add(partName);

            if (ignoreDarkness)
                bodyPartsThatIgnoreDarkness.Add(partName);
            if (ignorePalettes)
                bodyPartsThatIgnorePalettes.Add(partName);
            if (rotateWithConnectedTo)
                bodyPartsThatRotateWithConnectedTo.Add(partName);
            if (trailingPart)
                trailingBodyParts.Add(partName);
            if (solidCollision)
                bodyPartsWithSolidCollision.Add(partName);
            if (protectedFromAvs)
                bodyPartsProtectedFromAvs.Add(partName);
            if (!useFacingRotRows)
                bodyPartsThatDontUseFacingRotRows.Add(partName);

            // Uses the same default anchor, Game1.tileCenter, as BodyPart's own constructor.
            if (origin == null)
                bodyPartOrigins.Add(partName, Game1.tileCenter);
            else
                bodyPartOrigins.Add(partName, (Vector2)origin);

            if (spriteSizeMod == null)
                bodyPartSizeMods.Add(partName, Vector2.Zero);
            else
                bodyPartSizeMods.Add(partName, (Vector2)spriteSizeMod);

            // Only parts with a non-empty override get an entry, so a missing key means the part
            // has no override.
            if (paletteOverride != "")
                bodyPartPaletteOverrides.Add(partName, paletteOverride);

            // Starts with no connection data, which makes every getter return its default until
            // addData is called.
            BodyPartConnections.Add(partName, new BodyPartConnection(partName, connectedTo));
        }

        public Dictionary<string, BodyPart> makeNewBodyParts()
        {
            Dictionary<string, BodyPart> bodyPartsNew = new Dictionary<string, BodyPart>();

            // The counter starts at -1 and rises before each trailing part, and every part
            // receives the current value. Example: parts A (trailing), B and C (trailing) get 0, 0
            // and 1, while any part before the first trailing part gets -1.
            int trailPart = -1;

            //construct body parts
            foreach (string b in bodyParts)
            {
                if (trailingBodyParts.Contains(b))
                    trailPart += 1;

                // The sprite starts as "" and goes through the sprite setter. The palette override
                // and facing-row flag are applied below rather than here.
                bodyPartsNew.Add(b, new BodyPart(b,
                                                    BodyPartConnections[b].connectedTo,
                                                    "",
                                                    bodyPartsThatIgnoreDarkness.Contains(b),
                                                    bodyPartsThatRotateWithConnectedTo.Contains(b),
                                                    trailPart,
                                                    bodyPartsWithSolidCollision.Contains(b),
                                                    bodyPartsProtectedFromAvs.Contains(b),
                                                    origin: bodyPartOrigins[b],
                                                    spriteSizeMod: bodyPartSizeMods[b],
                                                    ignorePalettes: bodyPartsThatIgnorePalettes.Contains(b)));

                if (bodyPartAnimAliases.ContainsKey(b))
                    bodyPartsNew[b].partID_animAlias = bodyPartAnimAliases[b];

                if (bodyPart_fReqs.ContainsKey(b))
                    bodyPartsNew[b].fReq = bodyPart_fReqs[b];

                // The AV ID is resolved here, so the AV must already be in Data.avs whenever
                // bodies are built.
                if (bodyPart_avReqs.ContainsKey(b))
                    bodyPartsNew[b].avIndexReq = Data.avs[bodyPart_avReqs[b]].IDnum;

                if (bodyPartPaletteOverrides.ContainsKey(b))
                    bodyPartsNew[b].paletteOverride = bodyPartPaletteOverrides[b];

                // BodyPart defaults to using facing rows, so only parts listed here are switched
                // to strip wrapping.
                if (bodyPartsThatDontUseFacingRotRows.Contains(b))
                    bodyPartsNew[b].useFacingRotRows = false;
            }

            return bodyPartsNew;
        }
    }
}
