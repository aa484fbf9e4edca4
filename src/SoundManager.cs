/*
 * Every volume is a product: the sound's master volume, the user level divided by 10 and clamped
 * to 0..1, and, for music only, the duck level. Clip loading is asynchronous. A source starts
 * playing with no clip and gets its clip when the load finishes, and all requests for the same
 * sound id share one load. Music fades and the fading mute run as coroutines held in _bgmFade;
 * while one runs, direct music volume changes are not applied. Each public entry that touches
 * sources calls Setup first, so the order of the first calls does not matter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using AppData;
using BriteLix;

/// <summary>
/// Plays the background music and the sound effects named in MasterSound, with the player's volumes
/// (SoundEnum.userBGMVol / userSFXVol, 0..10, as in UserOption) and the mute and ducking state.
/// One music track at a time on bgmAudioSource; effects on a pool of at most SoundEnum.maxPoolSound
/// sources. Clips are fetched by WWWAudioService from the sound's resource and cached by sound id.
/// The instance is made by the host; _Instance is null until then.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// Gives static access to the singleton's stored instance; the setter lets the host replace it.
    /// </summary>
    public static SoundManager _Instance
    {
        get
        {
            return Singleton<SoundManager>.mInstance;
        }
        set
        {
            Singleton<SoundManager>.mInstance = value;
        }
    }

    /// <summary>
    /// The top of the user volume scale. A user level of 5 gives a factor of 0.5, and levels above
    /// 10 clamp to 1.
    /// </summary>
    private const float MAX_USER_VOLUME = 10f;
    private const float BGM_FADE_TIME = 0.5f;
    private const float WAIT_LOAD_SOUND_TIME_OUT = 0.5f;

    public AudioSource bgmAudioSource;
    public AudioMixerGroup sfxNormal;
    public AudioMixerGroup sfxDucking;

    /// <summary>
    /// Grows by one AudioSource component on this object each time no source is free, up to the
    /// pool cap, and never shrinks.
    /// </summary>
    private readonly List<AudioSource> _sfxPool = new List<AudioSource>();
    /// <summary>
    /// Maps each playing effect type to its source, so one type owns at most one source. A type is
    /// free again when its entry is removed.
    /// </summary>
    private readonly Dictionary<SoundTypeEnum, AudioSource> _activeSfx = new Dictionary<SoundTypeEnum, AudioSource>();
    private readonly Dictionary<string, AudioClip> _clipCache = new Dictionary<string, AudioClip>();
    /// <summary>
    /// A sound id present here has a load in flight; the list holds every callback waiting for that
    /// clip.
    /// </summary>
    private readonly Dictionary<string, List<Action<AudioClip>>> _clipLoading = new Dictionary<string, List<Action<AudioClip>>>();
    /// <summary>
    /// Built on first lookup and rebuilt only after ResetMasterSoundEnum sets it back to null.
    /// </summary>
    private Dictionary<SoundTypeEnum, MasterSound> _soundByType;

    private MasterSound _currentBgm;
    /// <summary>
    /// Non-null while a music fade or fading mute runs; ApplyBgmVolume leaves the volume to that
    /// coroutine.
    /// </summary>
    private Coroutine _bgmFade;
    /// <summary>
    /// Counts ducking effects still playing. The music returns to full level only when the count
    /// falls back to 0.
    /// </summary>
    private int _duckCount;

    public string CurrentBgmId { get; private set; }

    public bool IsBgmMuted { get; private set; }

    public bool IsSfxMuted { get; private set; }

    /// <summary>BGM level while an effect ducks it (0..1), 1 when nothing ducks.</summary>
    public float DuckLevel { get; private set; }

    public float UserBGMVolume { get; private set; }

    public float UserSFXVolume { get; private set; }

    private bool _isSetup;

    /// <summary>
    /// Runs its body once. It starts DuckLevel at 1, adds a music source when none was assigned,
    /// and takes the starting volumes from SoundEnum.
    /// </summary>
    private void Setup()
    {
        if (_isSetup)
        {
            return;
        }
        _isSetup = true;
        DuckLevel = 1f;
        if (bgmAudioSource == null)
        {
            bgmAudioSource = gameObject.AddComponent<AudioSource>();
        }
        bgmAudioSource.playOnAwake = false;
        bgmAudioSource.loop = true;
        if (sfxNormal == null)
        {
            sfxNormal = new AudioMixerGroup();
            sfxNormal.name = "SFX";
        }
        if (sfxDucking == null)
        {
            sfxDucking = new AudioMixerGroup();
            sfxDucking.name = "SFX Ducking";
        }
        UserBGMVolume = SoundEnum.userBGMVol;
        UserSFXVolume = SoundEnum.userSFXVol;
    }

    #region Setting

    /// <summary>
    /// Takes the volumes from the player's options.
    /// </summary>
    public void InitSetting()
    {
        Setup();
        var userOption = SF.Get<UserOptionService>().GetUserOption();
        if (userOption != null)
        {
            UpdateUserBGMVol(userOption.MusicBackground);
            UpdateUserSFXVol(userOption.SoundEffect);
        }
    }

    public void UpdateUserBGMVol(float value)
    {
        Setup();
        // SoundEnum is updated too, so the stored user level and this instance stay the same.
        SoundEnum.userBGMVol = value;
        UserBGMVolume = value;
        ApplyBgmVolume();
    }

    public void UpdateUserSFXVol(float value)
    {
        Setup();
        SoundEnum.userSFXVol = value;
        UserSFXVolume = value;
        // Effects already playing are set to the new level at once; effects started later get it
        // in PlaySFX.
        foreach (var pair in _activeSfx)
        {
            MasterSound master = GetMasterSound(pair.Key);
            pair.Value.volume = SfxVolume(master);
        }
    }

    private float BgmVolume(MasterSound master)
    {
        // A missing sound, or one whose master volume is 0 or less, counts as 1. For example,
        // master volume 0.8, user level 5 and duck level 0.5 give 0.8 × 0.5 × 0.5 = 0.2.
        float baseVolume = master != null && master.Volume > 0 ? master.Volume : 1f;
        return baseVolume * Mathf.Clamp01(UserBGMVolume / MAX_USER_VOLUME) * DuckLevel;
    }

    private float SfxVolume(MasterSound master)
    {
        float baseVolume = master != null && master.Volume > 0 ? master.Volume : 1f;
        // Effects use the same rule without the duck level.
        return baseVolume * Mathf.Clamp01(UserSFXVolume / MAX_USER_VOLUME);
    }

    private void ApplyBgmVolume()
    {
        // While a fade runs, the new level is not set here; the fade decides the volume until it
        // ends.
        if (_bgmFade == null)
        {
            bgmAudioSource.volume = BgmVolume(_currentBgm);
        }
    }

    #endregion

    #region Master sound

    /// <summary>
    /// Builds the sound type index from the master data if it is not built yet.
    /// </summary>
    public void GetEnumIfNot()
    {
        if (_soundByType != null)
        {
            return;
        }
        var index = new Dictionary<SoundTypeEnum, MasterSound>();
        var all = CRUDFactory.GetCRUDByModel<MasterSound>().GetAll();
        if (all != null)
        {
            foreach (var pair in all)
            {
                MasterSound sound = pair.Value;
                // The first sound found for a type is kept and later duplicates are ignored; NONE
                // is never indexed. Which sound counts as first depends on the order GetAll
                // returns.
                if (sound != null && sound.SoundType != SoundTypeEnum.NONE && !index.ContainsKey(sound.SoundType))
                {
                    index.Add(sound.SoundType, sound);
                }
            }
        }
        _soundByType = index;
    }

    /// <summary>
    /// Forgets the sound type index and the cached clips after the master data changed.
    /// </summary>
    public void ResetMasterSoundEnum()
    {
        _soundByType = null;
        // Clears the cached clips so they are fetched again, but loads already in flight are not
        // cancelled and still cache their result when they finish.
        _clipCache.Clear();
    }

    private MasterSound GetMasterSound(SoundTypeEnum type)
    {
        GetEnumIfNot();
        MasterSound sound;
        // A type with no sound gives null, which the play and load paths treat as nothing to play.
        _soundByType.TryGetValue(type, out sound);
        return sound;
    }

    #endregion

    #region Clips

    /// <summary>
    /// Every callback is answered with a clip or null. A cached clip or a missing sound or resource
    /// answers synchronously, before this method returns. When a load for the same id is already
    /// running, the callback joins its waiting list instead of starting a second fetch.
    /// </summary>
    private void LoadClip(MasterSound sound, Action<AudioClip> callback)
    {
        if (sound == null)
        {
            callback(null);
            return;
        }
        AudioClip clip;
        if (_clipCache.TryGetValue(sound.Id, out clip))
        {
            callback(clip);
            return;
        }
        List<Action<AudioClip>> waiting;
        if (_clipLoading.TryGetValue(sound.Id, out waiting))
        {
            waiting.Add(callback);
            return;
        }
        MasterResource resource = sound.MasterResource;
        if (resource == null)
        {
            callback(null);
            return;
        }
        waiting = new List<Action<AudioClip>> { callback };
        _clipLoading.Add(sound.Id, waiting);
        string soundId = sound.Id;
        // The waiting list is removed before the callbacks run, so a callback that asks for the
        // same sound starts fresh or hits the cache. A failed load is not cached, so the next
        // request tries again.
        Action<AudioClip> done = (loaded) =>
        {
            List<Action<AudioClip>> callbacks;
            // A second completion for the same load finds no entry and does nothing, so waiters
            // are answered only once.
            if (!_clipLoading.TryGetValue(soundId, out callbacks))
            {
                return;
            }
            _clipLoading.Remove(soundId);
            if (loaded != null && !_clipCache.ContainsKey(soundId))
            {
                _clipCache.Add(soundId, loaded);
            }
            foreach (var cb in callbacks)
            {
                cb(loaded);
            }
        };
        // The error path logs and completes with null, so waiters are not left pending.
        WWWAudioService.GetAudioClip(resource, (id, loaded) => done(loaded), (resume, error, message) =>
        {
            Logger.Log("SoundManager load sound " + soundId + " failed: " + message);
            done(null);
        });
    }

    public void LoadAsyncAudioClip(SoundTypeEnum soundType, Action<AudioClip> callback)
    {
        Setup();
        LoadClip(GetMasterSound(soundType), callback);
    }

    /// <summary>
    /// Waits until the source has its clip (set by its AudioSourceBinding), at most half a second of
    /// real time.
    /// </summary>
    public IEnumerator WaitLoadSound(AudioSource audioSource)
    {
        // Uses real time, so the wait is not affected by time scale. It ends early once the source
        // has a clip or has been destroyed.
        float start = Time.realtimeSinceStartup;
        while (audioSource != null && audioSource.clip == null && Time.realtimeSinceStartup - start < WAIT_LOAD_SOUND_TIME_OUT)
        {
            yield return null;
        }
    }

    #endregion

    #region BGM

    /// <summary>
    /// An id missing from the master data still becomes the current track: it loops at base volume
    /// 1 and plays nothing, because no clip can load.
    /// </summary>
    public void PlayBGM(string bgmId, bool fade = false)
    {
        Setup();
        if (string.IsNullOrEmpty(bgmId))
        {
            return;
        }
        MasterSound sound = CRUDFactory.GetCRUDByModel<MasterSound>().FindById(bgmId);
        // A running fade is stopped first; otherwise it would keep changing the new track's
        // volume.
        StopBgmFade();
        CurrentBgmId = bgmId;
        _currentBgm = sound;
        bgmAudioSource.Stop();
        bgmAudioSource.clip = null;
        // Loops unless the master data says otherwise; an unknown sound loops.
        bgmAudioSource.loop = sound == null || sound.IsLoop;
        bgmAudioSource.mute = IsBgmMuted;
        float target = BgmVolume(sound);
        if (fade)
        {
            bgmAudioSource.volume = 0f;
            // Fades in from silence to the computed level over half a second.
            _bgmFade = StartCoroutine(FadeBgm(target, BGM_FADE_TIME, false));
        }
        else
        {
            bgmAudioSource.volume = target;
        }
        bgmAudioSource.Play();
        // The source plays empty until the clip arrives. When the clip is already cached, the
        // callback runs right away.
        LoadClip(sound, (clip) =>
        {
            // Only the track still wanted gets its clip.
            if (clip != null && CurrentBgmId == bgmId)
            {
                bgmAudioSource.clip = clip;
                bgmAudioSource.Play();
            }
        });
    }

    private void PlayBgmIfNotPlaying(string bgmId)
    {
        if (string.IsNullOrEmpty(bgmId))
        {
            return;
        }
        // The same track with no fade running is left alone. During a fade, for example a
        // fade-out, the track restarts at full level.
        if (CurrentBgmId == bgmId && _bgmFade == null)
        {
            return;
        }
        PlayBGM(bgmId, false);
    }

    private MasterAppSetting AppSetting()
    {
        return CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
    }

    private T Config<T>() where T : MasterConfig, ConfigSerialzer, new()
    {
        return SF.Get<MasterAppSettingService>().GetConfig<T>();
    }

    public void PlayBgmHome()
    {
        var setting = AppSetting();
        // Nothing plays when the settings are missing; an empty id is skipped by
        // PlayBgmIfNotPlaying.
        if (setting != null) PlayBgmIfNotPlaying(setting.BgSoundId);
    }

    /// <summary>
    /// The title has no track of its own in the master data; it plays the home music when the master
    /// data is there.
    /// </summary>
    public void PlayBgmTitle()
    {
        PlayBgmHome();
    }

    public void PlayBgmGacha()
    {
        var setting = AppSetting();
        if (setting != null) PlayBgmIfNotPlaying(setting.BgSoundGachaId);
    }

    public void PlayBgmPvP()
    {
        var setting = AppSetting();
        if (setting != null) PlayBgmIfNotPlaying(setting.BgSoundPvpId);
    }

    public void PlayBgmCoop()
    {
        var setting = AppSetting();
        if (setting != null) PlayBgmIfNotPlaying(setting.BgSoundCoopId);
    }

    public void PlayBgmGachi()
    {
        var config = Config<ArenaConfig>();
        // Each arena, training and challenge entry reads its track id from its own config and
        // plays nothing when that config is missing.
        if (config != null) PlayBgmIfNotPlaying(config.TopBgSoundId);
    }

    public void PlayBgmGachiOffline()
    {
        PlayBgmGachi();
    }

    public void PlayBgmGachiBattle()
    {
        var config = Config<ArenaConfig>();
        if (config != null) PlayBgmIfNotPlaying(config.BattleBgSoundId);
    }

    public void PlayBgmGachiResult()
    {
        var config = Config<ArenaConfig>();
        if (config != null) PlayBgmIfNotPlaying(config.EndBgSoundId);
    }

    public void PlayBgmMasterArenaLeague()
    {
        var config = Config<ArenaConfig>();
        if (config != null) PlayBgmIfNotPlaying(config.MasterLeagueBgmId);
    }

    public void PlayBgmGachiTrainingOpening()
    {
        var config = Config<TrainingArenaConfig>();
        if (config != null) PlayBgmIfNotPlaying(config.BgSoundTrainingOpenId);
    }

    public void PlayBgmHeroesChallenge()
    {
        var config = Config<HeroesChallengeConfig>();
        if (config != null) PlayBgmIfNotPlaying(config.TopBgSoundId);
    }

    public void PlayBgmCollectionRewardDetail(string bgmId)
    {
        PlayBgmIfNotPlaying(bgmId);
    }

    /// <summary>
    /// Clearing the current id means the next scene entry always restarts its track.
    /// </summary>
    public void StopBGM()
    {
        Setup();
        StopBgmFade();
        bgmAudioSource.Stop();
        bgmAudioSource.clip = null;
        CurrentBgmId = null;
        _currentBgm = null;
    }

    /// <summary>
    /// Lowers the music to silence over time; it keeps playing until StopFadeOut or another track.
    /// </summary>
    public void FadeOutBgm(float time)
    {
        Setup();
        StopBgmFade();
        // The music source keeps playing at volume 0; StopFadeOut brings the volume back.
        _bgmFade = StartCoroutine(FadeBgm(0f, time, false));
    }

    /// <summary>
    /// Ends a fade-out and puts the music back to its volume.
    /// </summary>
    public void StopFadeOut()
    {
        Setup();
        StopBgmFade();
        // The volume is recomputed from the current user level and duck level, not taken from its
        // value before the fade.
        ApplyBgmVolume();
    }

    private void StopBgmFade()
    {
        if (_bgmFade != null)
        {
            StopCoroutine(_bgmFade);
            _bgmFade = null;
        }
    }

    /// <summary>
    /// Uses unscaled time, so fades run while the game is paused. It interpolates from the current
    /// volume; for example, from 0 to 0.6 over 0.5 s gives 0.3 after 0.25 s. With a time of 0 the
    /// loop is skipped and the volume jumps to the target. Clearing _bgmFade at the end lets
    /// ApplyBgmVolume work again.
    /// </summary>
    private IEnumerator FadeBgm(float target, float time, bool stopAtEnd)
    {
        float from = bgmAudioSource.volume;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.unscaledDeltaTime;
            bgmAudioSource.volume = Mathf.Lerp(from, target, time > 0f ? elapsed / time : 1f);
            yield return null;
        }
        bgmAudioSource.volume = target;
        if (stopAtEnd)
        {
            bgmAudioSource.Stop();
        }
        _bgmFade = null;
    }

    #endregion

    #region SFX

    public void PlaySFX(SoundTypeEnum soundType)
    {
        PlaySFX(soundType, null);
    }

    /// <summary>
    /// Plays the effect of this type; onEnd runs when it has finished playing; with isDucking the music is lowered meanwhile.
    /// </summary>
    public void PlaySFX(SoundTypeEnum soundType, Action onEnd, bool isDucking = false)
    {
        Setup();
        // NONE plays nothing but still runs onEnd at once.
        if (soundType == SoundTypeEnum.NONE)
        {
            if (onEnd != null) onEnd();
            return;
        }
        MasterSound sound = GetMasterSound(soundType);
        AudioSource source;
        // Playing a type that is already playing restarts it on the same source instead of
        // layering a second copy.
        if (!_activeSfx.TryGetValue(soundType, out source))
        {
            source = GetFreeSfxSource();
            // When the pool is at its cap and every source is busy, the effect is dropped and
            // onEnd runs at once.
            if (source == null)
            {
                if (onEnd != null) onEnd();
                return;
            }
            _activeSfx.Add(soundType, source);
        }
        source.Stop();
        source.clip = null;
        source.loop = sound != null && sound.IsLoop;
        source.volume = SfxVolume(sound);
        source.mute = IsSfxMuted;
        source.outputAudioMixerGroup = isDucking ? sfxDucking : sfxNormal;
        source.Play();
        if (isDucking)
        {
            // Music lowered to half while the effect plays, as PlayWithDucking's callers do by default.
            _duckCount++;
            // Min keeps the deepest level when ducks overlap, so a 0.3 duck from PlayWithDucking
            // is not raised to 0.5.
            DuckLevel = Mathf.Min(DuckLevel, 0.5f);
            ApplyBgmVolume();
            StartCoroutine(EndDucking(source));
        }
        // The clip is used only if the type still maps to this source, so a stopped or replaced
        // effect is not restarted.
        LoadClip(sound, (clip) =>
        {
            AudioSource current;
            if (clip != null && _activeSfx.TryGetValue(soundType, out current) && current == source)
            {
                source.clip = clip;
                source.Play();
            }
        });
        StartCoroutine(WaitSfxEnd(soundType, source, onEnd));
    }

    private AudioSource GetFreeSfxSource()
    {
        // A pooled source is free when no playing type maps to it.
        foreach (AudioSource s in _sfxPool)
        {
            if (!_activeSfx.ContainsValue(s))
            {
                return s;
            }
        }
        if (_sfxPool.Count >= SoundEnum.maxPoolSound)
        {
            return null;
        }
        AudioSource created = gameObject.AddComponent<AudioSource>();
        created.playOnAwake = false;
        _sfxPool.Add(created);
        return created;
    }

    /// <summary>
    /// A looping effect stays until StopSFX; any other ends when its source stops playing.
    /// </summary>
    private IEnumerator WaitSfxEnd(SoundTypeEnum soundType, AudioSource source, Action onEnd)
    {
        yield return null;
        // A looping effect keeps waiting until it is stopped. When the type is stopped or moved to
        // another source, the coroutine exits without running onEnd.
        while (source != null && (source.isPlaying || source.loop))
        {
            AudioSource current;
            if (!_activeSfx.TryGetValue(soundType, out current) || current != source)
            {
                yield break;
            }
            yield return null;
        }
        AudioSource still;
        if (_activeSfx.TryGetValue(soundType, out still) && still == source)
        {
            _activeSfx.Remove(soundType);
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }

    public void StopSFX(SoundTypeEnum soundType)
    {
        Setup();
        AudioSource source;
        if (_activeSfx.TryGetValue(soundType, out source))
        {
            // Removing the entry first makes the waiting coroutine exit, so onEnd does not run for
            // a stopped effect.
            _activeSfx.Remove(soundType);
            source.Stop();
        }
    }

    public void PlayClick()
    {
        PlaySFX(SoundTypeEnum.SELECT_BUTTON);
    }

    public void PlayCancel()
    {
        PlaySFX(SoundTypeEnum.CANCEL_BUTTON);
    }

    public void FooterClick()
    {
        PlaySFX(SoundTypeEnum.FOOTER_BUTTON);
    }

    /// <summary>
    /// Plays a scene's own effect source. With isDucking the music is lowered to duckValue (0..1)
    /// while the effect plays.
    /// </summary>
    public void PlayWithDucking(AudioSource audioSource, bool isDucking, float duckValue)
    {
        Setup();
        if (audioSource == null)
        {
            return;
        }
        audioSource.outputAudioMixerGroup = isDucking ? sfxDucking : sfxNormal;
        // Uses the user level only, not a master volume, and the source gets the current mute
        // state when it starts.
        audioSource.volume = Mathf.Clamp01(UserSFXVolume / MAX_USER_VOLUME);
        audioSource.mute = IsSfxMuted;
        audioSource.Play();
        if (isDucking)
        {
            _duckCount++;
            // duckValue is clamped to 0..1, and the lower of it and the current level is kept. For
            // example, 0.3 while at 0.5 gives 0.3.
            DuckLevel = Mathf.Min(DuckLevel, Mathf.Clamp01(duckValue));
            ApplyBgmVolume();
            StartCoroutine(EndDucking(audioSource));
        }
    }

    private IEnumerator EndDucking(AudioSource audioSource)
    {
        // A destroyed source counts as finished, so the count still goes down.
        yield return null;
        while (audioSource != null && audioSource.isPlaying)
        {
            yield return null;
        }
        _duckCount--;
        if (_duckCount <= 0)
        {
            // The count is clamped at 0 in case it went below.
            _duckCount = 0;
            DuckLevel = 1f;
            ApplyBgmVolume();
        }
    }

    /// <summary>
    /// Fades a scene's own source to the given volume; with stopAtEnd the source stops there.
    /// </summary>
    public void FadeSound(AudioSource audioSource, float volume, float time, bool stopAtEnd)
    {
        if (audioSource == null)
        {
            return;
        }
        StartCoroutine(FadeSource(audioSource, volume, time, stopAtEnd));
    }

    private IEnumerator FadeSource(AudioSource audioSource, float target, float time, bool stopAtEnd)
    {
        float from = audioSource.volume;
        float elapsed = 0f;
        // Ends early if the source is destroyed. A time of 0 skips the loop and sets the target at
        // once.
        while (elapsed < time && audioSource != null)
        {
            elapsed += Time.unscaledDeltaTime;
            audioSource.volume = Mathf.Lerp(from, target, time > 0f ? elapsed / time : 1f);
            yield return null;
        }
        if (audioSource != null)
        {
            audioSource.volume = target;
            if (stopAtEnd)
            {
                audioSource.Stop();
            }
        }
    }

    #endregion

    #region Mute

    /// <summary>
    /// Mutes the music (faded out when fade is set) and, with includeSfx, the effects too.
    /// </summary>
    public void Mute(bool fade = false, bool includeSfx = false)
    {
        Setup();
        // The fade is used only when the music is not already muted; otherwise the mute is
        // immediate and any fade is cancelled.
        if (fade && !IsBgmMuted)
        {
            StopBgmFade();
            _bgmFade = StartCoroutine(FadeMuteBgm());
        }
        else
        {
            StopBgmFade();
            IsBgmMuted = true;
            bgmAudioSource.mute = true;
        }
        if (includeSfx)
        {
            IsSfxMuted = true;
            // Only pooled sources are muted here; a scene's own source takes the mute state when
            // it is next played through PlayWithDucking.
            foreach (AudioSource s in _sfxPool)
            {
                s.mute = true;
            }
        }
    }

    /// <summary>
    /// Always lasts half a second. After muting it clears _bgmFade and restores the computed
    /// volume, so UnMute brings the music back at its normal level.
    /// </summary>
    private IEnumerator FadeMuteBgm()
    {
        float from = bgmAudioSource.volume;
        float elapsed = 0f;
        while (elapsed < BGM_FADE_TIME)
        {
            elapsed += Time.unscaledDeltaTime;
            bgmAudioSource.volume = Mathf.Lerp(from, 0f, elapsed / BGM_FADE_TIME);
            yield return null;
        }
        IsBgmMuted = true;
        bgmAudioSource.mute = true;
        _bgmFade = null;
        ApplyBgmVolume();
    }

    /// <summary>
    /// Clears both mute flags, even if Mute muted only the music.
    /// </summary>
    public void UnMute()
    {
        Setup();
        StopBgmFade();
        IsBgmMuted = false;
        IsSfxMuted = false;
        bgmAudioSource.mute = false;
        foreach (AudioSource s in _sfxPool)
        {
            s.mute = false;
        }
        ApplyBgmVolume();
    }

    public void FadeMute()
    {
        Mute(true, false);
    }

    /// <summary>
    /// Unmutes the music and brings it back up over the fade time.
    /// </summary>
    public void FadeUnMute()
    {
        Setup();
        // The mute state is read before UnMute clears it; only music that was muted fades in from
        // silence, otherwise the volume stays as UnMute set it.
        bool wasMuted = IsBgmMuted;
        UnMute();
        if (wasMuted)
        {
            bgmAudioSource.volume = 0f;
            _bgmFade = StartCoroutine(FadeBgm(BgmVolume(_currentBgm), BGM_FADE_TIME, false));
        }
    }

    #endregion
}
