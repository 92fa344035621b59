/*
 * Holds animation frames; the constructor keeps the caller's list itself, not a copy.
 */
using System.Collections.Generic;

namespace Tactics {
    public class Game2DAnimation {
        public Game2DAnimation(List<AnimFrame> frames) {
            this.frames = frames;
        }

        public List<AnimFrame> frames;
    }
}
