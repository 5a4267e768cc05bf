// Stand-in for Dark Tonic's MasterAudio: the static calls the game makes. It plays nothing; it
// prints each sound and playlist change, and keeps the current playlist and clip, each bus's
// volume, the playlist's volume and the sounds asked for, readable by the host and tests.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        private static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
        private static readonly List<string> playedSounds = new List<string>();

        static MasterAudio()
        {
            PlaylistVolume = 1f;
        }

        /// <summary>
        /// The playlist playing, or null when none is.
        /// </summary>
        public static string CurrentPlaylist { get; private set; }

        /// <summary>
        /// The clip last triggered on the playlist, or null.
        /// </summary>
        public static string CurrentClip { get; private set; }

        public static float PlaylistVolume { get; private set; }

        /// <summary>
        /// The volume of each bus the game has faded (a bus not listed is at 1).
        /// </summary>
        public static IDictionary<string, float> BusVolumes
        {
            get { return busVolumes; }
        }

        /// <summary>
        /// Every sound asked for, as "group" or "group/variation", in order.
        /// </summary>
        public static IList<string> PlayedSounds
        {
            get { return playedSounds; }
        }

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            if (string.IsNullOrEmpty(sType))
            {
                return;
            }

            string sound = variationName == null ? sType : sType + "/" + variationName;
            playedSounds.Add(sound);
            Debug.Log("[sound] " + sound);
        }

        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans)
        {
            PlaySound(sType);
        }

        public static void StopAllOfSound(string sType)
        {
            Debug.Log("[sound] stop " + sType);
        }

        public static void StartPlaylist(string playlistName)
        {
            CurrentPlaylist = playlistName;
            CurrentClip = null;
            Debug.Log("[sound] playlist " + playlistName + " started");
        }

        public static void StopPlaylist()
        {
            Debug.Log("[sound] playlist " + CurrentPlaylist + " stopped");
            CurrentPlaylist = null;
            CurrentClip = null;
        }

        public static void TriggerPlaylistClip(string clipName)
        {
            CurrentClip = clipName;
            Debug.Log("[sound] playlist clip " + clipName);
        }

        /// <summary>
        /// Sets the bus to the target volume at once (no fade over time).
        /// </summary>
        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime)
        {
            busVolumes[busName] = newVolume;
            Debug.Log("[sound] bus " + busName + " volume " + newVolume.ToString(CultureInfo.InvariantCulture));
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
        {
            PlaylistVolume = targetVolume;
            Debug.Log("[sound] playlist volume " + targetVolume.ToString(CultureInfo.InvariantCulture));
        }
    }
}
