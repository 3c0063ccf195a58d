/*
 * Plays Android's shutter click through MediaActionSound, loading the sound once at construction
 * so each play call only starts it.
 */
using Android.Media;
using DordeVik.Interfaces;

namespace DordeVik;

public class CameraSound : ICameraSound
{
    private readonly MediaActionSound _sound = new();

    public CameraSound()
    {
        _sound.Load(MediaActionSoundType.ShutterClick);
    }

    public void PlayShutterSound()
    {
        _sound.Play(MediaActionSoundType.ShutterClick);
    }
}
