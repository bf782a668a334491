/*
 * Tests drive the plugin through the stubs, each first calling Wake, which clears the static
 * Plugin.ScreamClip, captures console output and calls Awake by reflection as the loader does. A
 * missing or empty track must be logged and leave the scream unlooped. A loaded track must replace
 * a started Mandrake's clips and play looped, while other sounds still play on sources not playing
 * the track.
 */
using SleepPhonkMandrake;
using UnityEngine;
using Xunit;

public class PluginTests
{
    private readonly SFX_Instance scream = new() { clips = new[] { new AudioClip() } };
    private readonly AudioSource source = new();

    private static string Wake()
    {
        // ScreamClip is static, so a clip left by an earlier test would hide a failed load.
        Plugin.ScreamClip = null;
        var log = new StringWriter();
        Console.SetOut(log);
        Program.Call(new Plugin(), "Awake");
        return log.ToString();
    }

    private void Scream() => new MandrakeScreamFX { sfxScream = scream, source = source }.StartScreamFX();

    [Fact]
    public void AwakeLogsAndLoadsTheTrack()
    {
        var log = Wake();
        Assert.Contains("Sleep Phonk Mandrake loaded", log);
        Assert.Contains("Mandrake scream replaced with sleepphonk.mp3", log);
        Assert.Equal("sleepphonk.mp3", Plugin.ScreamClip.name);
    }

    [Fact]
    public void MissingOrEmptyTrackKeepsTheOwnScream()
    {
        var track = Path.Combine(AppContext.BaseDirectory, "sleepphonk.mp3");
        // The track is renamed rather than deleted so finally can restore it for the other tests,
        // which share the file in the output folder.
        File.Move(track, track + ".bak");
        try
        {
            Assert.Contains("sleepphonk.mp3 not found next to the plugin", Wake());
            File.WriteAllText(track, "");
            Assert.Contains("Could not load sleepphonk.mp3: ", Wake());
            Scream();
            Assert.False(source.loop);
        }
        finally
        {
            File.Move(track + ".bak", track, true);
        }
    }

    [Fact]
    public void StartedMandrakeHasOnlyTheTrack()
    {
        Wake();
        Program.Call(new Mandrake { sfxScream = scream }, "Start");
        Assert.Equal(new[] { Plugin.ScreamClip }, scream.clips);
    }

    [Fact]
    public void ScreamEffectLoopsTheTrack()
    {
        Wake();
        Scream();
        Assert.Same(Plugin.ScreamClip, source.clip);
        Assert.True(source.loop);
    }

    [Fact]
    public void PlayCallSkipsOnlyASourcePlayingTheTrack()
    {
        Wake();
        Scream();
        var beep = new SFX_Instance { clips = new[] { new AudioClip() } };
        // source still plays the track, so this call must leave its clip alone.
        beep.PlayFromSource(default, source);
        Assert.Same(Plugin.ScreamClip, source.clip);
        var quiet = new AudioSource();
        beep.PlayFromSource(default, quiet);
        Assert.True(quiet.isPlaying);
    }
}
