using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Scripting task types (triggers, dialog nodes, zone looks, special zones, the interface),
    /// one family each, run as the game runs them: Tasker.executeTask, a zone trigger stepped on,
    /// a dialog, the UI part input a timer or the game sends.
    /// </summary>
    [Collection("game")]
    public class ScriptingTaskTests
    {
        readonly GameFixture game;
        public ScriptingTaskTests(GameFixture game) { this.game = game; }

        static bool Run(string task) { return Tasker.executeTask(new Task(task), Game1.currentGameState.playerActorID); }

        static bool ErrorShown(string part) { return Game1.debugMessages.Values.Any(m => m.Contains(part)); }

        [Fact]
        public void TriggerSteppedOnLaysDownACorpse()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            Actor player = zm.getPlayer();
            // A line across the road two tiles east; the body is laid down below the road.
            TileCoord line = player.positionTC + new TileCoord(2, 0);
            TileCoord body = player.positionTC + new TileCoord(2, 3);
            zm.z.triggers.Add(new Trigger(new TileCoord(line.X, 0), new TileCoord(line.X, zm.z.sizeY - 1),
                new TriggerEffect("spawn_corpse", "banditPrefab", "", 0, body.X, body.Y), false) { numID = zm.z.getUnusedTriggerNum() });

            // The party walks east as while the Right key is held down.
            List<Keys> keys = GameFixture.HeldKeys();
            keys.Add(Keys.Right);
            try { Assert.True(game.Until(() => zm.z.actors.Values.Any(a => a.ID.StartsWith("banditPrefab")), 300)); }
            finally { keys.Remove(Keys.Right); }
            Actor corpse = zm.z.actors.Values.Single(a => a.ID.StartsWith("banditPrefab"));
            Assert.Equal(body, corpse.positionTC);
            Assert.True(corpse.incapacitated);
            Assert.False(corpse.givesXP);

            Assert.False(Run("spawn_corpse,noSuchPrefab"));
            Assert.True(ErrorShown("noSuchPrefab"));
        }

        [Fact]
        public void SpecialZoneSlidesScalesAndMergesIn()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            Assert.True(Run("loadSpecialZone_precision,bz_boat,@X0,@Y0"));
            ZoneManager.SpecialZone sz = zm.getSpecialZone("bz_boat");

            Assert.True(Run("moveSpecialZone_precision,bz_boat,@X2.5,@Y1,20"));
            Assert.True(Run("scaleSpecialZone,bz_boat,0.5,20"));
            game.Frames(30);
            Assert.Equal(new Vector2(2.5f, 1), sz.position);
            Assert.Equal(0.5f, sz.scale);

            Assert.True(Run("mergeSpecialZone,bz_boat"));
            Assert.Null(zm.getSpecialZone("bz_boat"));
            Assert.False(Run("moveSpecialZone,bz_boat,@X1,@Y1"));
            Assert.True(ErrorShown("bz_boat"));
        }

        [Fact]
        public void AnAreaCopiedOutOfTheZoneIsJudgedByTheTilesItCopies()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            string corner = zm.z.tiles[0, 0].terrainTypeID;
            // A see-through terrain, as a mod defines it; the copy leaves such tiles out.
            DataManager.readInTextFileData("[TerrainType] ID=bgNothing; name=Nothing; sprite=8; R=1; G=2; B=3; transparent=True;", true);
            ZoneManager.SpecialZone sz = null;
            try
            {
                zm.changeTileToNewTerrainType(0, 0, zm.z, "bgNothing");
                zm.changeTileToNewTerrainType(5, 5, zm.z, "c_sand1");
                // As the build mode's grab copies tile (5,5) out into a new one-tile zone.
                sz = zm.addSpecialZone(new Zone("grabZone", 1, 1, "c_dirt1"));
                sz.position = new Vector2(5, 5);
                zm.mergeSpecialZone(sz, TileCoord.Zero, TileCoord.Zero, true, false, false, true, true);
                Assert.Equal("c_sand1", sz.zone.tiles[0, 0].terrainTypeID);
            }
            finally
            {
                zm.specialZones.Remove(sz);
                zm.changeTileToNewTerrainType(0, 0, zm.z, corner);
                TerrainType t = Data.terrainTypes["bgNothing"];
                Data.terrainTypes.Remove(t.ID); Data.terrainTypes_array[t.IDnum] = null; Data.terrainTypesByColor.Remove(t.color);
            }
        }

        [Fact]
        public void EnemyMoraleReachesAnActorOnTheZoneCornerOnce()
        {
            game.NewGame();
            Actor merchant = ZoneManager.I.getActor("merchant1");
            Assert.True(InputManager.I.talkToActor("merchant1"));
            merchant.positionTC = TileCoord.Zero;
            float before = merchant.getActorValue("morale");
            Assert.True(Run("enemyMoraleUp,1"));
            Assert.Equal(before + 1, merchant.getActorValue("morale"));
        }

        [Fact]
        public void DialogNodeTasksSteerTheTalk()
        {
            game.NewGame();
            InputManager im = InputManager.I;
            GameState gs = Game1.currentGameState;
            Actor merchant = ZoneManager.I.getActor("merchant1");
            merchant.facingRot = 270;
            Assert.True(im.talkToActor("merchant1"));

            // The node she opens with next time, and the node picked from a global variable.
            Assert.True(Run("setDefaultNode,merchant_news"));
            Assert.Equal("merchant_news", merchant.dialogNodeID);
            gs.setGlobalVar("merchantTopic", "buy");
            Assert.True(Run("goToNodeID_plus_GlobalVar,merchant_,merchantTopic"));
            Assert.Equal("merchant_buy", im.currentDialogNode);
            float seen = gs.getGlobalVar("D_merchant_buy");
            Assert.True(Run("modNodeIDGlobalVar_999,merchant_buy"));
            Assert.Equal(seen + 999, gs.getGlobalVar("D_merchant_buy"));

            // She turns back to the facing she had when the talk began.
            merchant.facingRot = 90;
            Assert.True(Run("setFacingRotToPrev"));
            Assert.Equal(270, merchant.facingRot);

            Assert.False(Run("incDefaultNode"));
            Assert.True(ErrorShown("merchant_news2"));
        }

        [Fact]
        public void ZoneDarknessFollowsTheTriggerTheGameHandsItsColour()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            // As ZoneManager.enterLocation does for a place dark by the time of day.
            Data.globalTriggers["tSetZoneDarkness"].triggerEffects[0].sValue = "10,20,30";
            InputManager.I.handleUIPartInput("trigger", "tSetZoneDarkness", -1);
            Assert.Equal(new Color(10, 20, 30), zm.z.darknessColor);
            Assert.Equal(new Color(10, 20, 30), Game1.camera.darknessColor);

            // A change is walked to by the view.
            Assert.True(Run("changeZoneDarkColor,40,20,30"));
            Assert.Equal(new Color(10, 20, 30), Game1.camera.darknessColor);
            game.Frames(20);
            Assert.True(Game1.camera.darknessColor.R > 10);

            Assert.True(Run("setZonePalettes,Grass,pRed"));
            Assert.Equal("pRed", zm.z.zoneGrassPalette);
            Assert.False(Run("setZonePalettes,Lava,pRed"));
            Assert.True(ErrorShown("Lava"));
        }

        [Fact]
        public void InterfaceTasksHideAndShowThePartyWindows()
        {
            game.NewGame();
            InputManager im = InputManager.I;
            Assert.True(Run("disableUI"));
            Assert.True(Game1.currentGameState.hiddenUI);
            Assert.True(im.hideQuickslots && im.hideCharstats);
            Assert.True(Run("enableUI"));
            Assert.False(im.hideQuickslots || im.hideCharstats);

            // The help gem shows beside the quickslots (a window the UI draws).
            Assert.True(Run("unlockHelpGem"));
            Assert.True(Tactics.UI.UIManager.I.windowsDict["helpGem"].visible);
            Assert.True(Run("hideQuickslots"));
            Assert.False(Tactics.UI.UIManager.I.windowsDict["helpGem"].visible);
        }

        [Fact]
        public void TriggerEffectAndLocationVariables()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            // One trigger effect on its own: its type, its text and its number.
            Assert.True(Run("triggerEffect,setGlobalVar,scriptTestVar,7"));
            Assert.Equal(7, gs.getGlobalVar("scriptTestVar"));

            // The party stands in Harbour Town (zTown1's location).
            Assert.True(Run("setGlobalVarPlusLocID,visited_,1"));
            Assert.Equal(1, gs.getGlobalVar("visited_portTown"));

            Assert.False(Run("triggerEffect,noSuchEffect"));
            Assert.True(ErrorShown("noSuchEffect"));
        }
    }
}
