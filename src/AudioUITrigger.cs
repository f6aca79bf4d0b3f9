/*
 * Public methods that can be bound to Unity UI events or animation events, each passing a fixed or
 * caller-given sound name to AudioController's Play, Stop or StopCategory. Setting the ignore flag
 * makes every method return before any audio call, which silences one trigger without unbinding
 * its events.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioUITrigger : MonoBehaviour
{
    public bool ignore = false;

    public void UICustomAudio(string audiotoplay)
    {
        if (ignore) { return; }
        AudioController.Play(audiotoplay);
    }
    public void UI_In()
    {
        if (ignore) { return; }
        AudioController.Play("UI_In");
    }
    public void UI_TapToPlay()
    {
        if (ignore) { return; }
        AudioController.Play("UI_TapToPlay");
    }

    public void UI_Out()
    {
        if (ignore) { return; }
        AudioController.Play("UI_Out");
    }

    public void UI_Tick()
    {
        if (ignore) { return; }
        AudioController.Play("UI_Tick");
    }

    public void UI_Off()
    {
        if (ignore) { return; }
        // UI_Off plays the "UI_Other" sound; its name does not match the method name.
        AudioController.Play("UI_Other");
    }

    public void UI_Purchase()
    {
        if (ignore) { return; }
        AudioController.Play("UI_Purchase_Generic");
    }

    public void FootstepSFX()
    {
        if (ignore) { return; }
        AudioController.Play("Player_Footstep");
    }

    public void PlaySFX(string audioToPlay)
    {
        if (ignore) { return; }
        AudioController.Play(audioToPlay);
    }

    public void StopAudio(string audioToStop)
    {
        if (ignore) { return; }
        AudioController.Stop(audioToStop);
    }

    public void StopAudioCategory(string audioToStop)
    {
        if (ignore) { return; }
        // Stops a whole category by name, always passing 0 as the second argument.
        AudioController.StopCategory(audioToStop, 0);
    }
}
