using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Tactics
{
    /// <summary>
    /// Plays the sound effects loaded from Content/Sound (sounds, by file name) at the volumes of
    /// the options, and one song at a time, which fades out before the next one starts. Sounds
    /// played at a tile get quieter with distance from the camera and lean to its side.
    /// </summary>
    public sealed class SoundManager
    {
        public static SoundManager I { get; } = new SoundManager();

        /// <summary>Every loaded sound and song, by name.</summary>
        public Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

        private float _masterVolume = 1f;
        private float _musicVolume = 0.5f;
        /// <summary>Scales every sound and song (the options show it times 100).</summary>
        public float masterVolume
        {
            get { return _masterVolume; }
            set { _masterVolume = value; songMasterVolume = value; }
        }
        /// <summary>Scales the songs (the options show it times 200).</summary>
        public float musicVolume
        {
            get { return _musicVolume; }
            set { _musicVolume = value; songMusicVolume = value; }
        }
        /// <summary>Scales the sound effects (the options show it times 200).</summary>
        public float soundVolume = 0.5f;

        /// <summary>The song asked for last; "" when no song is wanted.</summary>
        public string currentSong = "";
        /// <summary>
        /// The level the song fades toward, from 0 to 1. Setting 0 fades the song out, as when
        /// leaving a zone; asking again for the same song fades it back in.
        /// </summary>
        public float song_targetVolume = 1f;
        /// <summary>Set by a song that zone changes should leave playing.</summary>
        public bool songOverridesTravelChanges = false;

        // The levels the song is played at. The options preview changes these alone.
        private float songMusicVolume = 0.5f, songMasterVolume = 1f;

        private SoundEffectInstance songInstance = null;
        private float songVolume = 1f, songPitch = 0f;
        private bool songLoop = true;
        /// <summary>The song's fade level, moving toward song_targetVolume.</summary>
        private float song_currentVolume = 0f;
        private bool musicPaused = false;

        // The song waiting for the current one to fade out.
        private string nextSong = null;
        private float nextSongVolume = 1f, nextSongPitch = 0f, nextSongDelay = 0f;
        private bool nextSongLoop = true, nextSongFadeIn = true;

        /// <summary>Fade speed of songs, in full volume per second.</summary>
        const float songFadeSpeed = 0.8f;
        /// <summary>Most sound effects that may play at once; more are not started.</summary>
        const int maxPlayingSounds = 48;
        /// <summary>How far a sound's pitch is varied at random when asked to vary.</summary>
        const float pitchVariation = 0.05f;

        private class PlayingSound
        {
            public string name;
            public SoundEffectInstance instance;
        }
        private List<PlayingSound> playingSounds = new List<PlayingSound>();
        private bool soundsPaused = false;

        private class QueuedSound
        {
            public string name;
            public float volume, pitch, delay, distanceMult, dropoffDist;
            public TileCoord worldPos;
        }
        private List<QueuedSound> queuedSounds = new List<QueuedSound>();

        #region Volume

        /// <summary>The real volume of a sound effect of that volume, after the sound and master volumes.</summary>
        public float getActualVolumeForSound(float volume)
        {
            return MathHelper.Clamp(volume * soundVolume * masterVolume, 0f, 1f);
        }

        private float getActualVolumeForSong()
        {
            return MathHelper.Clamp(songVolume * song_currentVolume * songMusicVolume * songMasterVolume, 0f, 1f);
        }

        /// <summary>
        /// Plays the song at these music and master volumes, without changing the saved options;
        /// the options window previews its sliders this way.
        /// </summary>
        public void changeSongVolume(float musicVolume, float masterVolume)
        {
            songMusicVolume = musicVolume;
            songMasterVolume = masterVolume;
            if (songInstance != null) songInstance.Volume = getActualVolumeForSong();
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Plays a sound once. pitchChange is from -1 (an octave down) to 1 (an octave up); pan from
        /// -1 (left) to 1 (right). varyPitch adds a slight random pitch so repeats sound less alike.
        /// A name that was not loaded plays nothing.
        /// </summary>
        public void playSound(string name, float volume = 1f, float pitchChange = 0f, float pan = 0f, bool varyPitch = true)
        {
            if (varyPitch) pitchChange += ((float)Game1.random.NextDouble() * 2f - 1f) * pitchVariation;
            startSound(name, getActualVolumeForSound(volume), pitchChange, pan);
        }

        /// <summary>
        /// Plays a sound from a tile. Its volume falls off with the tile's distance from the camera
        /// times distanceMult, reaching silence at dropoffDist tiles, and it leans toward the side
        /// the tile is on.
        /// </summary>
        public void playSound(string name, float volume, float pitchChange, TileCoord worldPos, float distanceMult, float dropoffDist)
        {
            float pan;
            float falloff = getDistanceFalloff(worldPos, distanceMult, dropoffDist, out pan);
            if (falloff <= 0f) return;
            startSound(name, getActualVolumeForSound(volume * falloff), pitchChange, pan);
        }

        /// <summary>Plays a sound after delay seconds, from a tile when one is given; see playSound.</summary>
        public void queueSound(string name, float volume, float pitchChange, float delay, TileCoord worldPos = null, float distanceMult = 0f, float dropoffDist = 9999f)
        {
            QueuedSound q = new QueuedSound();
            q.name = name;
            q.volume = volume;
            q.pitch = pitchChange;
            q.delay = delay;
            q.worldPos = worldPos;
            q.distanceMult = distanceMult;
            q.dropoffDist = dropoffDist;
            queuedSounds.Add(q);
        }

        private float getDistanceFalloff(TileCoord worldPos, float distanceMult, float dropoffDist, out float pan)
        {
            pan = 0f;
            if (worldPos == null || Game1.camera == null || dropoffDist <= 0) return 1f;
            Vector2 offset = worldPos.ToVector2() - Game1.camera.position;
            float distance = offset.Length() * distanceMult;
            if (distance >= dropoffDist) return 0f;
            pan = MathHelper.Clamp(offset.X * distanceMult / dropoffDist, -1f, 1f);
            return 1f - distance / dropoffDist;
        }

        private void startSound(string name, float actualVolume, float pitch, float pan)
        {
            if (string.IsNullOrEmpty(name)) return;
            SoundEffect effect;
            if (!sounds.TryGetValue(name, out effect)) return;
            removeStoppedSounds();
            if (playingSounds.Count >= maxPlayingSounds) return;
            SoundEffectInstance instance = effect.CreateInstance();
            instance.Volume = MathHelper.Clamp(actualVolume, 0f, 1f);
            instance.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
            instance.Pan = MathHelper.Clamp(pan, -1f, 1f);
            instance.Play();
            if (soundsPaused) instance.Pause();
            PlayingSound p = new PlayingSound();
            p.name = name;
            p.instance = instance;
            playingSounds.Add(p);
        }

        private void removeStoppedSounds()
        {
            for (int i = playingSounds.Count - 1; i >= 0; i--)
                if (playingSounds[i].instance.State == SoundState.Stopped)
                {
                    playingSounds[i].instance.Dispose();
                    playingSounds.RemoveAt(i);
                }
        }

        /// <summary>Stops every playing and waiting sound of that name, and the song if it is that one.</summary>
        public void stopSound(string name)
        {
            if (string.IsNullOrEmpty(name)) return;
            for (int i = playingSounds.Count - 1; i >= 0; i--)
                if (playingSounds[i].name == name)
                {
                    playingSounds[i].instance.Stop();
                    playingSounds[i].instance.Dispose();
                    playingSounds.RemoveAt(i);
                }
            queuedSounds.RemoveAll(q => q.name == name);
            if (currentSong == name) playSong("", 0f, 0f, true, false);
        }

        /// <summary>Stops every sound effect and drops the waiting ones; the song plays on.</summary>
        public void clearAllSounds()
        {
            foreach (PlayingSound p in playingSounds)
            {
                p.instance.Stop();
                p.instance.Dispose();
            }
            playingSounds.Clear();
            queuedSounds.Clear();
        }

        public void pauseSounds()
        {
            soundsPaused = true;
            foreach (PlayingSound p in playingSounds)
                if (p.instance.State == SoundState.Playing) p.instance.Pause();
        }

        public void resumeSounds()
        {
            soundsPaused = false;
            foreach (PlayingSound p in playingSounds)
                if (p.instance.State == SoundState.Paused) p.instance.Resume();
        }

        #endregion

        #region Songs

        /// <summary>
        /// Asks for a song; "" asks for silence. The song playing fades out first (or stops at once
        /// when fadeIn is false), then after delay seconds the new one starts, fading in when fadeIn.
        /// Asking for the song already playing only sets its volume and pitch and fades it back to
        /// full, unless restartIfPlaying. overridesTravelChanges marks a song that zone changes
        /// should not replace.
        /// </summary>
        public void playSong(string songName, float volume = 1f, float pitch = 0f, bool loop = true, bool fadeIn = true, float delay = 0f, bool overridesTravelChanges = false, bool restartIfPlaying = false)
        {
            if (songName == null) songName = "";
            songOverridesTravelChanges = overridesTravelChanges;

            if (!restartIfPlaying && songName == currentSong)
            {
                if (nextSong != null)
                {
                    // Already on its way: only its volume and pitch change.
                    nextSongVolume = volume;
                    nextSongPitch = pitch;
                    return;
                }
                if (songInstance != null || songName == "")
                {
                    songVolume = volume;
                    songPitch = pitch;
                    song_targetVolume = 1f;
                    if (songInstance != null) songInstance.Pitch = MathHelper.Clamp(songPitch, -1f, 1f);
                    return;
                }
            }

            currentSong = songName;
            nextSong = songName;
            nextSongVolume = volume;
            nextSongPitch = pitch;
            nextSongLoop = loop;
            nextSongFadeIn = fadeIn;
            nextSongDelay = Math.Max(0f, delay);
            if (!fadeIn) stopSongInstance();
            else song_targetVolume = 0f;
        }

        /// <summary>
        /// True when that song is the one asked for (playing or about to) and not fading out. A volume or pitch of -2
        /// matches any; otherwise it must be the one the song was asked for with. "" is playing
        /// when no song is wanted.
        /// </summary>
        public bool isSongPlaying(string songName, float volume = -2f, float pitch = -2f)
        {
            if (songName == null) songName = "";
            if (currentSong != songName) return false;
            if (songName == "") return true;
            if (nextSong == null && song_targetVolume <= 0f) return false;
            float askedVolume = nextSong != null ? nextSongVolume : songVolume;
            float askedPitch = nextSong != null ? nextSongPitch : songPitch;
            if (volume != -2f && volume != askedVolume) return false;
            if (pitch != -2f && pitch != askedPitch) return false;
            return true;
        }

        public void pauseMusic()
        {
            musicPaused = true;
            if (songInstance != null && songInstance.State == SoundState.Playing) songInstance.Pause();
        }

        public void resumeMusic()
        {
            musicPaused = false;
            if (songInstance != null && songInstance.State == SoundState.Paused) songInstance.Resume();
        }

        private void stopSongInstance()
        {
            if (songInstance != null)
            {
                songInstance.Stop();
                songInstance.Dispose();
                songInstance = null;
            }
            song_currentVolume = 0f;
        }

        private void startNextSong()
        {
            string name = nextSong;
            nextSong = null;
            stopSongInstance();
            songVolume = nextSongVolume;
            songPitch = nextSongPitch;
            songLoop = nextSongLoop;
            song_targetVolume = 1f;
            song_currentVolume = nextSongFadeIn ? 0f : 1f;
            SoundEffect effect;
            if (name == "" || !sounds.TryGetValue(name, out effect)) return;
            songInstance = effect.CreateInstance();
            songInstance.IsLooped = songLoop;
            songInstance.Pitch = MathHelper.Clamp(songPitch, -1f, 1f);
            songInstance.Volume = getActualVolumeForSong();
            songInstance.Play();
            if (musicPaused) songInstance.Pause();
        }

        #endregion

        /// <summary>Starts waiting sounds whose delay ran out, fades the song and changes songs.</summary>
        public void Update(float elapsedTime)
        {
            foreach (QueuedSound q in queuedSounds.ToArray())
            {
                q.delay -= elapsedTime;
                if (q.delay > 0) continue;
                queuedSounds.Remove(q);
                playSound(q.name, q.volume, q.pitch, q.worldPos, q.distanceMult, q.dropoffDist);
            }
            removeStoppedSounds();

            if (musicPaused) return;
            float fadeStep = songFadeSpeed * elapsedTime;
            if (nextSong != null)
            {
                // The old song fades out, then the new one waits out its delay.
                if (songInstance != null && song_currentVolume > 0f)
                    song_currentVolume = Math.Max(0f, song_currentVolume - fadeStep);
                else
                {
                    stopSongInstance();
                    nextSongDelay -= elapsedTime;
                    if (nextSongDelay <= 0f) startNextSong();
                }
            }
            else if (song_currentVolume < song_targetVolume)
                song_currentVolume = Math.Min(song_targetVolume, song_currentVolume + fadeStep);
            else if (song_currentVolume > song_targetVolume)
                song_currentVolume = Math.Max(song_targetVolume, song_currentVolume - fadeStep);

            if (songInstance != null)
            {
                if (songInstance.State == SoundState.Stopped && !songLoop)
                {
                    // A song played once has ended.
                    stopSongInstance();
                    if (nextSong == null) currentSong = "";
                }
                else songInstance.Volume = getActualVolumeForSong();
            }
        }
    }
}
