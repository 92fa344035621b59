/*
 * Enumerates area-of-effect shape kinds. The values are explicit and not contiguous, so anything
 * that stores or compares them as numbers depends on these exact values.
 */
namespace Tactics
{
    public enum AoEShapeType
    {
        plus = 0,
        walkpath = 1,
        walkpathShape_straightLinesPlus1 = 111,
        walkpathShape_straightLinesPlus2 = 112,
        line = 2,
        wideLine = 3,
        circle = 4,
        player = 5,
        playerParty = 6,
        allButPlayerParty = 66,
        allActors = 7,
        allTiles = 8,
        allActors_nonIncapped = 17,
        useWeaponAoE = 10,
        useWeaponAVAoE = 11,
        diagonalX = 25,
        castersNextDelayedSpell = 26,
    }
}
