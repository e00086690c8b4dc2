// Stand-in for Introloop's IntroloopPlayer, IntroloopAudio and settings (Introloop plugin, not available here): plays, fades, pauses, resumes and stops a looping track and says what it is doing.
using System;
using System.Linq;
using UnityEngine;

public class IntroloopAudio : UnityEngine.Object { }

public class IntroloopSettings
{
    public bool logInformation;
}

// Lives across scene loads, as the plugin's player does; fades run on unscaled time, so they go on while the game is paused.
public class IntroloopPlayer
{
    private static IntroloopPlayer instance;
    public IntroloopSettings introloopSettings = new IntroloopSettings();
    private IntroloopAudio audio;
    private string state = "Stopped", afterFade;
    private float volume, target, fadeSpeed;

    public static IntroloopPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IntroloopPlayer();
                Host.AfterUpdate += instance.Tick;
                Host.ResetHooks += instance.Forget;
            }
            return instance;
        }
    }

    // Host-facing: what the player is doing, e.g. "TitleTheme: Playing (fading out)", or "Stopped".
    public string Status
    {
        get
        {
            if (state == "Stopped") return state;
            string fade = volume == target ? "" : target > volume ? " (fading in)" : " (fading out)";
            return (audio == null ? "(no audio)" : audio.name) + ": " + state + fade;
        }
    }

    public void Play(IntroloopAudio audio) { PlayFade(audio, 0f); }
    public void PlayFade(IntroloopAudio audio, float fadeLengthSeconds)
    {
        this.audio = audio;
        state = "Playing";
        volume = 0f;
        Say("Playing " + audio?.name + Over(fadeLengthSeconds, "in"));
        Fade(1f, fadeLengthSeconds, null);
    }
    public void Stop() { StopFade(0f); }
    public void StopFade(float fadeLengthSeconds)
    {
        if (state == "Stopped") return;
        Say("Stopping " + audio?.name + Over(fadeLengthSeconds, "out"));
        Fade(0f, fadeLengthSeconds, "Stopped");
    }
    public void PauseFade(float fadeLengthSeconds)
    {
        if (state != "Playing") return;
        Say("Pausing " + audio?.name + Over(fadeLengthSeconds, "out"));
        Fade(0f, fadeLengthSeconds, "Paused");
    }
    public void ResumeFade(float fadeLengthSeconds)
    {
        if (state != "Paused") return;
        state = "Playing";
        Say("Resuming " + audio?.name + Over(fadeLengthSeconds, "in"));
        Fade(1f, fadeLengthSeconds, null);
    }

    private void Fade(float to, float seconds, string stateAfter)
    {
        target = to;
        afterFade = stateAfter;
        fadeSpeed = seconds > 0 ? 1f / seconds : 0f;
        if (seconds <= 0) volume = to;
        Advance(0f);
    }

    private void Tick() { Advance(Time.unscaledDeltaTime); }
    private void Advance(float seconds)
    {
        float step = fadeSpeed * seconds;
        volume = Math.Abs(target - volume) <= step ? target : volume + Math.Sign(target - volume) * step;
        if (volume != target || afterFade == null) return;
        state = afterFade;
        afterFade = null;
        Say(state + " " + audio?.name);
    }

    private static string Over(float seconds, string direction) { return seconds > 0 ? ", fading " + direction + " over " + seconds + " s" : ""; }

    // The game's own IntroloopLogger (shipped with the plugin) prints when logInformation is on.
    private void Say(string message)
    {
        Type logger = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("IntroloopLogger")).FirstOrDefault(t => t != null);
        logger?.GetMethod("Log")?.Invoke(null, new object[] { message });
    }

    private void Forget()
    {
        Host.AfterUpdate -= Tick;
        Host.ResetHooks -= Forget;
        instance = null;
    }
}
