/*
 * Provides a single audio hub that survives scene loads. The static current property lazily
 * creates it from a Resources prefab and runs init. init binds the prefab's AudioSource components
 * by their order and applies saved volumes. Play methods then route clips in one of two ways: onto
 * those bound sources, where a new clip replaces what was playing, or through one-shot
 * PlayClipAtPoint calls at the main camera, which can overlap. Volumes are 0–100 integers that are
 * read from PlayerPrefs at start and written back only by Save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour{
    /// <summary>
    /// Holds the shared instance; it stays null until current is first read.
    /// </summary>
    static SoundManager _current;
    private AudioSource audioSource;
    private AudioSource audioSource2;
    private AudioSource audioSource3;
    private AudioSource audioSource4;
    private AudioSource audioSource5;

    public AudioClip ClickSound;
    public AudioClip GateCloseSound;
    public AudioClip GateMovingSound;
    public AudioClip IdolHorrorSound;
    AudioSource BombWarningSound;
    AudioSource TockSound;
    AudioSource JewelPopSound;
    AudioSource WheelRotateSound;
    public AudioClip IncorrectMoveSound;
    public AudioClip BananaCollectSound;
    
    public AudioClip BombExplosionSound;
    public AudioClip CreateGoldSound;
    public AudioClip GoldExplodeSound;
    public AudioClip CreateSilverSound;
    public AudioClip SilverExplodeSound;
    public AudioClip BoardDropSound;
    public AudioClip BoardLandedSound;
    public AudioClip BoardMoveUpSound;
    public AudioClip BlockDestroySound;
    public AudioClip TimeBonusSound;
    public AudioClip OrbExplosionSound;
    public AudioClip OrbCreationSound;
    public AudioClip[] CreateFireSound;
    public AudioClip FireHitSound;
    public AudioClip PuzzleTurnSound;
    public AudioClip PuzzleRevealSound;
    public AudioClip WhipSound;
    public AudioClip BuyBoosterSound;
    public AudioClip BuyItemSuccessSound;
    public AudioClip[] ItemRevealSounds;
    public AudioClip StarSound;
    public AudioClip WebCreateSound;
    public AudioClip WebDestroySound;
    public AudioClip WallHealSound;
    public AudioClip JungleFruitPopSound;
    public AudioClip[] BoosterSounds;
    public AudioClip JewelMoveSound;
    public AudioClip[] LevelStarReachSounds;
    public AudioClip BoosterBuyHighlightSound;

    AudioSource ScoreCountingSound;
    public AudioClip LevelCompleteSong;
    public AudioClip[] SpellBookOpenClose;

    public AudioClip LeafDestroySound;

    /// <summary>
    /// These are percentages in 0–100. The setters clamp them, and init overwrites any inspector
    /// value with the saved one.
    /// </summary>
    public int SoundVolume = 100;
    public int MusicVolume = 100;
    
    public static SoundManager current {
        get {
            // Unity's object test treats a destroyed instance as missing, so a fresh one is
            // created in that case too.
            if (!_current)
            {
                // The prefab must carry this component and at least nine AudioSource components,
                // because init indexes up to 8.
                GameObject soundManagerObject = GameObject.Instantiate(Resources.Load("SoundManager") as GameObject);
                _current = soundManagerObject.GetComponent<SoundManager>();
                _current.init();
                // The object outlives scene loads, which is why OnSceneChanged has to stop the
                // bomb warning itself.
                DontDestroyOnLoad(soundManagerObject);                
            }
            return _current;
        }
    }

    /// <summary>
    /// This method has no body. Calling it through current is enough to create and initialise the
    /// instance.
    /// </summary>
    public void StartUp(){}

    void OnSceneChanged(Scene oldScene, Scene newScene)
    {
        // Stops the warning so one started in the previous scene does not keep playing in the new
        // one.
        if (BombWarningSound.isPlaying)
        {
            BombWarningSound.Stop();
        }
    }
    public void init()
    {
        // The mapping depends on component order on the prefab. Indices 0–4 are dedicated sources,
        // and 5 onward are the numbered general channels.
        TockSound = GetComponents<AudioSource>() [0];
        JewelPopSound = GetComponents<AudioSource>() [1];
        WheelRotateSound = GetComponents<AudioSource>() [2];
        BombWarningSound = GetComponents<AudioSource>() [3];
        ScoreCountingSound = GetComponents<AudioSource>() [4];
        audioSource = GetComponents<AudioSource>()[5];
        audioSource2 = GetComponents<AudioSource>()[6];
        audioSource3 = GetComponents<AudioSource>()[6];
        audioSource4 = GetComponents<AudioSource>()[7];
        audioSource5 = GetComponents<AudioSource>()[8];
        // Each key defaults to 100 when nothing is saved. This must come after the sources are
        // bound, because SetSoundVolume writes to all of them.
        SetSoundVolume(PlayerPrefs.GetInt("Sound-Volume", 100));
        SetMusicVolume(PlayerPrefs.GetInt("Music-Volume", 100));
        // Only instances set up through init react to scene changes.
        SceneManager.activeSceneChanged += OnSceneChanged;

    }
    public void SetSoundVolume(int newSoundVolume)
    {
        // Each source gets its own fraction of the level. For example, 60 gives TockSound 0.1,
        // JewelPop and WheelRotate 0.3, and every other source 0.6.
        SoundVolume = Mathf.Clamp(newSoundVolume, 0, 100);
        TockSound.volume = SoundVolume/600f;
        JewelPopSound.volume = SoundVolume/200f;
        WheelRotateSound.volume = SoundVolume/200f;
        BombWarningSound.volume = SoundVolume/100f;
        audioSource.volume = SoundVolume/100f;
        audioSource2.volume = SoundVolume / 100f;
        audioSource3.volume = SoundVolume / 100f;
        audioSource4.volume = SoundVolume / 100f;
        audioSource5.volume = SoundVolume / 100f;
        ScoreCountingSound.volume = SoundVolume / 100f;

    }

    /// <summary>
    /// No AudioSource here is changed. The value is stored, used later by PlayMusic, and passed on
    /// to MenuMusic.current when that exists.
    /// </summary>
    public void SetMusicVolume(int newMusicVolume)
    {
        MusicVolume = Mathf.Clamp(newMusicVolume,0,100);
        // Skips the call when there is no music object or its GameObject has been destroyed.
        if(MenuMusic.current!= null  && MenuMusic.current.gameObject)
        {
            MenuMusic.current.OnVolumeChange();             
        }
    }

    /// <summary>
    /// Picks the first idle channel of audioSource and audioSource2. If both are busy, it falls
    /// back to audioSource3 even while that source is playing, cutting its current clip off.
    /// </summary>
    public void PlayOnAudioSource(AudioClip clip)
    {
        if (!audioSource.isPlaying)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
        else if (!audioSource2.isPlaying)
        {
            audioSource2.clip = clip;
            audioSource2.Play();
        }
        else
        {
            audioSource3.clip = clip;
            audioSource3.Play();
        }
    }

    /// <summary>
    /// Channels are numbered 1–5. Any other index is silently ignored, and the chosen channel
    /// restarts with the new clip.
    /// </summary>
    public void PlayOnAudioSource(AudioClip clip, int _index)
    {
        switch (_index)
        {
            case 1:
                audioSource.clip = clip;
                audioSource.Play();
                break;
            case 2:
                audioSource2.clip = clip;
                audioSource2.Play();
                break;
            case 3:
                audioSource3.clip = clip;
                audioSource3.Play();
                break;
            case 4:
                audioSource4.clip = clip;
                audioSource4.Play();
                break;
            case 5:
                audioSource5.clip = clip;
                audioSource5.Play();
                break;
            default:
                break;


        }
        
        //Play sound on  specific audio source
    }

    public void PlayClickSound()
    {
        PlayOnAudioSource(ClickSound);
    }

    public void PlayBuyCoinSound()
    {
        PlayOnAudioSource(BuyItemSuccessSound);
    }
    public void PlayBuyBoosterSound()
    {
        PlayOnAudioSource(BuyBoosterSound);
    }

    public void PlayLevelStarReachSound(int star)
    {
        // star is a zero-based index. Values at or past the array length play nothing.
        if (star < LevelStarReachSounds.Length) PlayOnAudioSource(LevelStarReachSounds[star]);
    }
    public void PlayJewelMoveSound()
    {
        PlayOnAudioSource(JewelMoveSound);
    }
    public void PlayLeafDestroySound()
    {
        // Using audioSource5 directly means rapid calls restart the clip instead of overlapping.
        audioSource5.clip = LeafDestroySound;
        audioSource5.Play();
    }

    public void PlayBuyBoosterHighlightSound()
    {
        PlaySound(BoosterBuyHighlightSound);
    }

    public void PlayGateCloseSound()
    {
        PlaySound(GateCloseSound);
    }

    public void PlayGateMovingSound()
    {
        PlaySound(GateMovingSound);
    }

    public void PlayIdolHorrorSound()
    {
        PlaySound(IdolHorrorSound);
    }

    public void PlayIncorrectMoveSound()
    {
        PlaySound(IncorrectMoveSound);
    }

    public void PlayTimeBonusSound()
    {
        PlaySound(TimeBonusSound);
    }
    public void PlaySoundJungleFruitPop()
    {
        // This writes straight to audioSource3, replacing whatever the PlayOnAudioSource fallback
        // may be playing there.
        audioSource3.clip = JungleFruitPopSound;
        audioSource3.Play();
    }
    public void PlayCreateSilverSound()
    {
        // The gold and silver create and explode sounds all share audioSource4, so each one
        // interrupts the previous.
        audioSource4.clip = CreateSilverSound;
        audioSource4.Play();
    }

    public void PlayBoosterSound(int boosterId)
    {
        // boosterId is a zero-based index and must be below BoosterSounds.Length.
        PlaySound(BoosterSounds[boosterId]);
    }

    public void PlaySilverExplosionSound()
    {
        audioSource4.clip = SilverExplodeSound;
        audioSource4.Play();
    }

    public void PlayCreateGoldSound()
    {
        audioSource4.clip = CreateGoldSound;
        audioSource4.Play();
    }

    public void PlayGoldExplosionSound()
    {
        audioSource4.clip = GoldExplodeSound;
        audioSource4.Play();
    }

    public void PlayBoardDropSound()
    {
        PlaySound(BoardDropSound);
    }

    public void PlayBoardLandedSound()
    {
        PlayOnAudioSource(BoardLandedSound);
    }

    public void PlayBoardMoveUpSound()
    {
        PlaySound(BoardMoveUpSound);
    }
    public void PlayBrickSound()
    {            
        PlaySound(BlockDestroySound);
    }

    public void PlayJewelLandSound()
    {
        // TockSound, JewelPopSound and WheelRotateSound keep the clip set on the prefab. Each Play
        // restarts that one source.
        TockSound.Play();
    }

    public void PlayJewelPopSound()
    {
        JewelPopSound.Play();
    }

    public void PlayBombExplosionSound()
    {      
        PlaySound(BombExplosionSound);
    }

    public void PlayOrbCreationSound()
    {
        PlaySound(OrbCreationSound);
    }

    public void PlayOrbExplosionSound()
    {
        PlaySound(OrbExplosionSound);
    }

    public void PlayCreateFireSound(int index)
    {
        // index must be a valid position in CreateFireSound.
        PlaySound(CreateFireSound[index]);
    }

    public void PlayHitFireSound()
    {
        PlaySound(FireHitSound);
    }

    public void PlayPuzzleTurnSound()
    {
        PlaySound(PuzzleTurnSound);
    }

    public void PlayPuzzleRevealSound()
    {
        PlaySound(PuzzleRevealSound);
    }

    public void PlayBoardMoveSound()
    {
        PlayOnAudioSource(WhipSound);
    }
    
    public void PlayStarSound()
    {
        PlaySound(StarSound);
    }

    public void PlayItemRevealSound(int index)
    {
        PlaySound(ItemRevealSounds[index]);
    }

    public void PlayWheelRotateSound()
    {
        WheelRotateSound.Play();
    }

    public void PlaySound(AudioClip sound)
    {
        // A temporary source is spawned at the main camera position, so these clips overlap
        // freely. This requires Camera.main to exist. At SoundVolume 50 the clip plays at 0.5.
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, SoundVolume / 100f);
    }
    public void PlaySound(AudioClip sound, float volume)
    {
        // The extra factor scales the sound level. For example, SoundVolume 50 with volume 0.4
        // gives 0.2.
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, SoundVolume / 100f * volume);
    }
    public void PlayMusic(AudioClip sound)
    {
        // Music one-shots follow MusicVolume instead of SoundVolume.
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, MusicVolume / 100f);
    }

    public void PlayBombWarningSound(bool _play)
    {
        if (_play)
        {
            // Guarding on isPlaying lets callers request the warning every frame without
            // restarting it from the beginning.
            if (!BombWarningSound.isPlaying)
            {
                BombWarningSound.Play();   
            }
        }
        else 
        {
            // Passing false stops the warning whether or not it is playing.
            BombWarningSound.Stop();
        }           
    }

    public void PlayScoreCountingSound(bool _play)
    {
        if (_play)
        {
            // Same pattern as the bomb warning: repeated true calls keep one playback running, and
            // false stops it.
            if (!ScoreCountingSound.isPlaying)
            {
                ScoreCountingSound.Play();              
            }

        }
        else
        {
            ScoreCountingSound.Stop();
        }        
    }

    public void PlayLevelCompleteMusic()
    {
        PlayMusic(LevelCompleteSong);
    }

    //0 = close, 1= open
    public void PlayOpenSpellbook(bool _open)
    {
        if(_open)
        {
            // The array is read as index 1 for opening and index 0 for closing, so it needs at
            // least two clips.
            PlaySound(SpellBookOpenClose[1]);
        }
        else
        {
            PlaySound(SpellBookOpenClose[0]);
        }
    }
    
    public void Save()
    {
        // These use the same keys init reads. The setters never persist, so volume changes are
        // lost unless Save is called.
        PlayerPrefs.SetInt("Sound-Volume", SoundVolume);
        PlayerPrefs.SetInt("Music-Volume", MusicVolume);
        PlayerPrefs.Save();
    }
}
