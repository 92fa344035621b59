using System.Collections.Generic;

namespace Tactics
{
    /// <summary>
    /// Contains cached data that can be used by other classes
    /// for various things
    /// </summary>
    public partial class Data
    {
		/// <summary>
		/// Replaces both tables with new empty ones, discarding any previously loaded affecters and
		/// effects.
		/// </summary>
		private static void loadAvAffectersAndEffects() {
			avAffecters = new Dictionary<string, ActorValueAffecter>();
			avEffects = new Dictionary<string, ActorValueEffect>();
		}
	}
}
