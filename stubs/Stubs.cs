// Stand-ins for BepInEx, Unity and the game, which can't run here. Main loads the plugin as BepInEx does.
using System.Collections;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute { public BepInPlugin(string guid, string name, string version) { } }

    public class ManualLogSource
    {
        /// <summary>
        /// Writes the bare message to the console, unlike BepInEx, which passes it to its log
        /// listeners with level and source.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine(data);
        public void LogError(object data) => Console.WriteLine(data);
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; } = new();
        /// <summary>
        /// Info gives the plugin's assembly here, where BepInEx gives a PluginInfo.
        /// </summary>
        public Assembly Info => GetType().Assembly;
    }
}

namespace UnityEngine
{
    public struct Vector3 { }
    public enum AudioType { MPEG }

    public class AudioClip { public string name; }

    public class AudioSource
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        public void Play() => isPlaying = true;
    }

    public class MonoBehaviour
    {
        // No frames pass here: a coroutine runs to its end at once.
        public void StartCoroutine(IEnumerator routine) { while (routine.MoveNext()) { } }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string path, AudioType type) => new() { path = path };
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { DataProcessingError, Success }
        internal string path;
        public string error;
        public Result result => error == null ? Result.Success : Result.DataProcessingError;

        // Nothing is decoded; only a file without data fails.
        public object SendWebRequest()
        {
            error = new FileInfo(path).Length == 0 ? "no audio data" : null;
            // Unity returns an operation that a coroutine waits on; this null lets the yield pass
            // at once.
            return null;
        }

        public void Dispose() { }
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest request) => new() { name = Path.GetFileName(request.path) };
    }
}

public class SFX_Instance
{
    public AudioClip[] clips;

    public void PlayFromSource(Vector3 position, AudioSource source)
    {
        source.clip = clips[0];
        source.Play();
    }
}

public class Mandrake : MonoBehaviour
{
    public SFX_Instance sfxScream;
    private void Start() { }
}

public class MandrakeScreamFX : MonoBehaviour
{
    public SFX_Instance sfxScream;
    public AudioSource source;
    public void StartScreamFX() => sfxScream.PlayFromSource(default, source);
}

public static class Program
{
    // Unity calls Awake and Start by name.
    public static void Call(object target, string name) =>
        target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    public static void Main(string[] args)
    {
        Call(Activator.CreateInstance(Assembly.LoadFrom(args[0]).GetTypes().First(t => t.IsDefined(typeof(BepInPlugin)))), "Awake");
        var scream = new SFX_Instance { clips = new[] { new AudioClip { name = "scream" } } };
        Call(new Mandrake { sfxScream = scream }, "Start");
        var source = new AudioSource();
        new MandrakeScreamFX { sfxScream = scream, source = source }.StartScreamFX();
        Console.WriteLine("The mandrake screams " + source.clip.name + (source.loop ? " on a loop" : ""));
    }
}
