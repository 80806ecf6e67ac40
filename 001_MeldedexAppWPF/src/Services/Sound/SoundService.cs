/*
 * Plays one of several embedded WAV sounds chosen from a gauge reading. The volume grows with the
 * reading's distance from 3. On first use of Players, each sound is copied from the assembly to a
 * temp file and opened in its own MediaPlayer. Play(float) picks the sound and only switches when
 * it changes, then sets the volume. Play(SoundsEnum) stops the previous sound and starts the new
 * one at full volume. All public methods share _currentSound and one lock.
 */
namespace Meldedex.App.WPF.Services.Sound;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Logging;
using Properties;

public class SoundService : ISoundService
{

    private SoundService() { }

    private static ISoundService? _instance;

    /// <summary>
    /// Built on first use, so a replacement set beforehand never creates the media players' owner.
    /// </summary>
    public static ISoundService Instance
    {
        // Built on first read. The internal setter lets code in the same assembly put in a
        // replacement.
        get => _instance ??= new SoundService();
        internal set => _instance = value;
    }

    private const double MinimumVolumeLevel = 0.10;

    private const double MaximumVolumeLevel = 0.70;

    /// <summary>
    /// Holds one player per enum value except None. An empty dictionary means the players have not
    /// been loaded yet.
    /// </summary>
    private readonly Dictionary<SoundsEnum, MediaPlayer> _mediaPlayers = new();

    /// <summary>
    /// None means no sound is being tracked as playing.
    /// </summary>
    private SoundsEnum _currentSound = SoundsEnum.None;

    /// <summary>
    /// Monitor locks are reentrant, so Play(float) can call StopAll and Play(SoundsEnum) while it
    /// already holds this lock.
    /// </summary>
    private readonly object _soundLock = new();

    #region Properies

    internal Dictionary<SoundsEnum, MediaPlayer> Players
    {
        get
        {
            // Players are loaded lazily on first access, so any method that touches Players may
            // pay the cost of loading.
            if (!_mediaPlayers.Any())
            {
                Init();
            }

            return _mediaPlayers;
        }
    }

    #endregion

    #region Public Methods


    /// <summary>
    /// Play
    /// </summary>
    /// <param name="se"></param>
    public void Play(SoundsEnum se)
    {
        var start = DateTime.Now;

        lock (_soundLock)
        {

            // Asking for None only logs and changes nothing.
            if (se != SoundsEnum.None)
            {
                LoggerService.LogDebug("Start Playing sound: " + Enum.GetName(se));
                if (_currentSound != SoundsEnum.None)
                {
                    var stopStart = DateTime.Now;
                    Players[_currentSound].Stop();
                    var stopEndTime = (int)(DateTime.Now - stopStart).TotalMilliseconds;
                    // The elapsed milliseconds are shown as seconds.milliseconds, so 1234 ms
                    // prints as "01.234".
                    LoggerService.LogDebug($"Stopped Playing sound: {Enum.GetName(_currentSound)}: ET: {stopEndTime / 1000:D2}.{stopEndTime % 1000:D3}");
                }

                _currentSound = se;
                // Starts at maximum volume. When called from Play(float), this is overwritten with
                // the volume for the gauge reading.
                Players[_currentSound].Volume = MaximumVolumeLevel;
                Players[_currentSound].Play();

                var elapsedTime = (int)(DateTime.Now - start).TotalMilliseconds;
                LoggerService.LogDebug($"Started Playing sound: {Enum.GetName(se)}: ET: {elapsedTime / 1000:D2}.{elapsedTime % 1000:D3}");
            }
            else
            {
                var elapsedTime = (int)(DateTime.Now - start).TotalMilliseconds;
                LoggerService.LogDebug($"Not playing: {Enum.GetName(se)}. ET: {elapsedTime / 1000:D2}.{elapsedTime % 1000:D3}");
            }
        }
    }

    /// <summary>
    /// Play
    /// </summary>
    /// <param name="gaugeData"></param>
    public void Play(float gaugeData)
    {
        var start = DateTime.Now;

        lock (_soundLock)
        {
            LoggerService.LogDebug($"GaugeData: {gaugeData}");
            var se = GetTargetSound(gaugeData);

            // A reading in the mid band with the green sound turned off maps to None and silences
            // every player.
            if (se == SoundsEnum.None)
            {
                _currentSound = SoundsEnum.None;
                StopAll();
                return;
            }
            else
            {
                // Playback restarts only when the target sound changes, so repeated readings in
                // the same band do not restart the clip.
                if (_currentSound != se)
                {
                    StopAll();
                    Play(se);
                }
                else
                {
                    var elapsedTime = (int)(DateTime.Now - start).TotalMilliseconds;
                    LoggerService.LogDebug($"Already playing Sound {Enum.GetName(se)}. CurrentSound is {Enum.GetName(_currentSound)}. ET: {elapsedTime / 1000:D2}.{elapsedTime % 1000:D3}");
                }
            }

            // Reached only with a sound other than None. The volume follows every reading, even
            // when the sound did not change.
            Players[_currentSound].Volume = GetVolume(gaugeData);
        }
    }

    /// <summary>
    /// GetVolume
    /// </summary>
    /// <param name="gaugeData"></param>
    /// <returns></returns>
    internal static double GetVolume(float gaugeData)
    {
        // The volume is linear in the distance from 3 over a span of 3. A reading of 3 gives 0.10,
        // and a reading of 0 or 6 gives 0.70. A reading of 4.5 gives 0.10 + 0.5 × 0.60 = 0.40.
        // Readings outside 0 to 6 give more than 0.70, so 7.5 gives 1.00.
        var midPoint = 3F;
        var range = 3F;
        var relativeVolume = Math.Abs(gaugeData - midPoint) / range;
        return relativeVolume * (MaximumVolumeLevel - MinimumVolumeLevel) + MinimumVolumeLevel;
    }

    /// <summary>
    /// StopAll
    /// </summary>
    /// <returns></returns>
    public bool StopAll()
    {
        var start = DateTime.Now;

        lock (_soundLock)
        {
            LoggerService.LogDebug("Begin Stopping all sounds.");
            // Stops every non-None sound, whether or not it is playing.
            foreach (SoundsEnum se in Enum.GetValues(typeof(SoundsEnum)))
            {
                if (se != SoundsEnum.None)
                {
                    Players[se].Stop();
                    LoggerService.LogDebug($"Stopped {Enum.GetName(se)}");
                }
            }

            var elapsedTime = (int)(DateTime.Now - start).TotalMilliseconds;
            LoggerService.LogDebug($"Stopped all. ET: {elapsedTime / 1000:D2}.{elapsedTime % 1000:D3}");

            // Always returns true.
            return true;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Init
    /// </summary>
    private void Init()
    {
        var start = DateTime.Now;
        LoggerService.LogDebug($"Init: Media Players Count: {_mediaPlayers.Count}");

        foreach (SoundsEnum se in Enum.GetValues(typeof(SoundsEnum)))
        {
            if (se == SoundsEnum.None)
            {
                continue;
            }

            var seFilename = se.ToFileName();
            // The resource name is the assembly's Resources.Waves path plus the enum's file name.
            var resourceName = "Meldedex.App.WPF.Resources.Waves." + seFilename + ".wav";

            var tempFileName = ExtractResourceToTempFile(resourceName);
            // Each player is opened silent (volume 0) and stays that way until Play sets its
            // volume.
            var mediaPlayer = new MediaPlayer();
            mediaPlayer.Open(new Uri(tempFileName, UriKind.Absolute));
            mediaPlayer.Volume = 0.0;
            _mediaPlayers[se] = mediaPlayer;

            LoggerService.LogDebug($"Sound {seFilename} Loaded");
        }

        var elapsedTime = (int)(DateTime.Now - start).TotalMilliseconds;
        LoggerService.LogInfo($"Media Players initialized. ET: {elapsedTime / 1000:D2}.{elapsedTime % 1000:D3}");
    }

    /// <summary>
    /// ExtractResourceToTempFile
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    /// <exception cref="FileNotFoundException"></exception>
    private static string ExtractResourceToTempFile(string resourceName)
    {
        // A fresh GUID name means each extraction writes a new file in the temp folder.
        var tempFileName = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.wav");
        var assembly = Assembly.GetExecutingAssembly();

        using (var stream = assembly.GetManifestResourceStream(resourceName))
        {
            if (stream is null)
            {
                // A missing resource throws and stops Init, which leaves the players that were
                // already added in place.
                throw new FileNotFoundException("Resource not found.", resourceName);
            }

            using (var fileStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(fileStream);
            }
        }

        return tempFileName;
    }

    /// <summary>
    /// GetTargetSound
    /// </summary>
    /// <param name="gaugeData"></param>
    /// <returns></returns>
    private static SoundsEnum GetTargetSound(float gaugeData)
    {
        SoundsEnum seToPlay;

        // Readings equal to either bound fall into the middle band.
        if (gaugeData < Consts.GaugeDataLow)
        {
            seToPlay = SoundsEnum.Low;
        }
        else if (gaugeData > Consts.GaugeDataHigh)
        {
            seToPlay = SoundsEnum.High;
        }
        else
        {
            // The middle band plays Mid only when the PlayGreenSound setting is on. Otherwise it
            // returns None.
            seToPlay = Settings.Default.PlayGreenSound ? SoundsEnum.Mid : SoundsEnum.None;
        }

        return seToPlay;
    }

    #endregion
}
