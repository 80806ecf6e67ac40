/*
 * Plays sounds by enum value or gauge reading, and stops all playback.
 */
using Meldedex.Common.Enums;

namespace Meldedex.App.WPF.Services.Sound
{
    public interface ISoundService
    {
        void Play(SoundsEnum se);

        void Play(float gaugeData);

        bool StopAll();
    }
}
