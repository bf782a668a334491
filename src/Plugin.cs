/*
 * Replaces the mandrake's scream sound with an MP3 loaded from the plugin's own folder. Awake
 * applies the Harmony patches and starts a coroutine that loads the clip into the shared static
 * ScreamClip. Until that load succeeds, all three patches leave the game's behaviour as it is. Two
 * patches put the new clip in place: one after Mandrake.Start and one before StartScreamFX, which
 * also makes the source loop. A third patch stops PlayFromSource from restarting that clip while
 * it is already playing.
 */
using System.Collections;
using System.IO;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Networking;

namespace SleepPhonkMandrake
{
    [BepInPlugin("local.peak.sleepphonkmandrake", "Sleep Phonk Mandrake", "1.0.2")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Stays null until LoadScream succeeds, so patches that run before the load finishes keep
        /// the original sound.
        /// </summary>
        internal static AudioClip ScreamClip;

        private void Awake()
        {
            new Harmony("local.peak.sleepphonkmandrake").PatchAll();
            StartCoroutine(LoadScream());
            Logger.LogInfo("Sleep Phonk Mandrake loaded");
        }

        [HarmonyPatch(typeof(Mandrake), "Start")]
        private static class MandrakeStartPatch
        {
            private static void Postfix(Mandrake __instance)
            {
                if (ScreamClip != null && __instance.sfxScream != null)
                {
                    __instance.sfxScream.clips = new[] { ScreamClip };
                }
            }
        }

        [HarmonyPatch(typeof(MandrakeScreamFX), "StartScreamFX")]
        private static class MandrakeScreamFXPatch
        {
            private static void Prefix(MandrakeScreamFX __instance)
            {
                // Swapping again here covers scream effects on mandrakes whose Start ran before
                // the clip had loaded.
                if (ScreamClip != null && __instance.sfxScream != null)
                {
                    __instance.sfxScream.clips = new[] { ScreamClip };
                }

                if (ScreamClip != null && __instance.source != null)
                {
                    __instance.source.loop = true;
                }
            }
        }

        [HarmonyPatch(typeof(SFX_Instance), "PlayFromSource")]
        private static class SFXPlayFromSourcePatch
        {
            private static bool Prefix(Vector3 position, AudioSource source)
            {
                if (ScreamClip != null && source != null && source.clip == ScreamClip && source.isPlaying)
                {
                    source.loop = true;
                    // Returning false skips the original PlayFromSource, so the looping clip keeps
                    // playing instead of starting over.
                    return false;
                }
                return true;
            }
        }

        private IEnumerator LoadScream()
        {
            // Info.Location is the plugin DLL's path, so the MP3 must sit beside the DLL.
            var audioPath = Path.Combine(Path.GetDirectoryName(Info.Location), "sleepphonk.mp3");
            if (!File.Exists(audioPath))
            {
                Logger.LogError("sleepphonk.mp3 not found next to the plugin");
                yield break;
            }

            using (var request = UnityWebRequestMultimedia.GetAudioClip(audioPath, AudioType.MPEG))
            {
                // The coroutine pauses here until the read finishes, so Awake does not wait for
                // it.
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Logger.LogError("Could not load sleepphonk.mp3: " + request.error);
                    yield break;
                }

                ScreamClip = DownloadHandlerAudioClip.GetContent(request);
                Logger.LogInfo("Mandrake scream replaced with sleepphonk.mp3");
            }
        }
    }
}
