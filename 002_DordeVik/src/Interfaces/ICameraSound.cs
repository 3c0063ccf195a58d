/*
 * Declares a contract for playing a camera shutter sound.
 */
namespace DordeVik.Interfaces
{
    public interface ICameraSound
    {
        public void PlayShutterSound();
    }
}
