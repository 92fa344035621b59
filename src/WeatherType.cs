/*
 * Weather kinds with explicit, non-contiguous numeric values; none is zero.
 */
namespace Tactics
{
    public enum WeatherType
    {
        none = 0,
        rain = 1,
        storm = 2,
        snow = 3,
        gale = 4,
        krill = 15,
    }
}
