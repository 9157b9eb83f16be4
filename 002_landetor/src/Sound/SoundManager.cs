/*
 * Plays configured sound events by instantiating prefabs that carry an AudioSource, randomizing
 * each sound's chance, delay, volume and pitch. It also keeps music and ambience instances so they
 * can be faded in and out. Init must run before anything else: it stores the settings and mixer,
 * creates the "Sounds" parent object and mutes the mixer, and FixedUpdate restores each mixer
 * group from the settings a few fixed steps later. Every PlaySoundEvent overload ends up in the
 * one taking a CreatedSound list, which walks the event's containers and applies per-container
 * gate and repeat-avoidance state. Headless mode turns playback, stopping and FixedUpdate into
 * no-ops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using landetor.Sound;
using UnityEngine;
using UnityEngine.Audio;

namespace landetor.Sound {
public class SoundManager : MonoBehaviour
{
    Settings settings;
    AudioMixer mixer;
    /// <summary>
    /// Fixed steps left before mixer volumes are restored from settings; zero means no restore is
    /// pending.
    /// </summary>
    private int waitFrames;

    /// <summary>
    /// One entry per pair of sound event instance ID and container index, created on first play.
    /// Entries are never removed, so the list grows with each distinct pair played.
    /// </summary>
    private readonly List<PlayingSoundContainer> playingSoundEvents = new List<PlayingSoundContainer>();
    /// <summary>
    /// Instances started by PlayMusic. FadeInSound checks this list each frame to decide whether to
    /// keep going, and StopPlaying removes the instances of the category it stops.
    /// </summary>
    List<CreatedSound> playingMusic;
    GameObject soundsContainer;
    bool headless;

    /// <summary>
    /// Added to every instantiated sound so StopPlaying can pick out music sources among the
    /// children of the Sounds container.
    /// </summary>
    public class SoundCategoryWrapper : MonoBehaviour
    {
        public SoundCategory category;
    }

    /// <summary>
    /// Remembers recently picked indices so a random container avoids repeating them. The history
    /// list is only created by GetRandomFreeItem, and AddItem ignores items until then.
    /// </summary>
    public class RandomList
    {
        private List<int> usedItems;

        /// <summary>
        /// When numUsedItems is zero or less, or is at least numItems, history is ignored and any
        /// index can come back. Otherwise it makes up to 15 draws that skip used indices. With 4
        /// items and used {1,3}, it returns the first draw of 0 or 2, or 0 if all 15 draws hit used
        /// ones.
        /// </summary>
        public int GetRandomFreeItem(int numItems, int numUsedItems)
        {
            if (numItems <= numUsedItems || numUsedItems <= 0)
            {
                return UnityEngine.Random.Range(0, numItems);
            }

            if (usedItems == null)
            {
                usedItems = new List<int>(numUsedItems);
            }

            // Try to find a new random item
            int n = 15;
            for (int i = 0; i < n; i++)
            {
                int randomItem = UnityEngine.Random.Range(0, numItems);
                if (!usedItems.Contains(randomItem))
                {
                    return randomItem;
                }
            }

            // Failed to find a free item, just return the first
            return 0;
        }

        /// <summary>
        /// Drops the oldest entries until there is room, then appends the item if it is new. With
        /// numUsedItems 2 and history [1,3], adding 0 removes 1 and gives [3,0].
        /// </summary>
        public void AddItem(int item, int numUsedItems)
        {
            if (usedItems == null)
            {
                return;
            }

            // Remove items if needed
            while ((usedItems.Count > 0) && (usedItems.Count >= numUsedItems))
            {
                usedItems.RemoveAt(0);
            }

            if (!usedItems.Contains(item))
            {
                usedItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Per-container playback state shared by every play of the same event container.
    /// lastStartedTime starts at 0 and drives the gate.
    /// </summary>
    public class PlayingSoundContainer
    {
        public int soundEventInstanceId;
        public int containerId;
        public float lastStartedTime;
        public int count = 0;
        public RandomList randomList = new RandomList();

        public PlayingSoundContainer(int soundEventInstanceId, int containerId)
        {
            this.soundEventInstanceId = soundEventInstanceId;
            this.containerId = containerId;
        }
    }

    /// <summary>
    /// Pairs a sound definition with its spawned object, so fades can read the definition's fade
    /// times and category.
    /// </summary>
    public class CreatedSound
    {
        public SoundEvent.Sound sound;
        public GameObject soundEffect;

        public CreatedSound(SoundEvent.Sound sound, GameObject soundEffect)
        {
            this.sound = sound;
            this.soundEffect = soundEffect;
        }
    }


    /// <summary>
    /// Must be called before any other method here, because they use the mixer, the Sounds
    /// container and the music list. Sound stays muted until FixedUpdate has counted down the five
    /// fixed steps and applied the stored settings.
    /// </summary>
    public void Init(Settings settings, AudioMixer mixer)
    {
        this.settings = settings;
        this.mixer = mixer;

        soundsContainer = new GameObject();
        soundsContainer.name = "Sounds";
        soundsContainer.transform.SetParent(gameObject.transform);

        playingMusic = new List<CreatedSound>();

        waitFrames = 5;
        EnableSound(false);
    }

    /// <summary>
    /// A null snapshot is ignored; otherwise the mixer blends to it over half a second.
    /// </summary>
    public void SetMixerSnapshot(AudioMixerSnapshot snapshot)
    {
        if (snapshot != null)
            snapshot.TransitionTo(0.5f);
    }

    /// <summary>
    /// Stops current music and ambience, with their fade-outs, before starting the new event. The
    /// new instances go into playingMusic before their fade-ins start, because FadeInSound quits at
    /// once for sounds that are not in that list. A null environment only stops what is playing.
    /// </summary>
    public void PlayMusic(SoundEvent environment)
    {
        if (headless)
        {
            return;
        }

        StopPlaying(SoundCategory.Music);
        StopPlaying(SoundCategory.Ambience);

        if (environment)
        {
            var createdSounds = new List<CreatedSound>();
            PlaySoundEvent(environment, null, false, createdSounds);

            playingMusic.AddRange(createdSounds);

            foreach (var createdSound in createdSounds)
            {
                StartFadeIn(createdSound);
            }
        }
    }

    /// <summary>
    /// 0 dB leaves the exposed parameter at unity gain. -80 dB is the bottom of the Unity mixer
    /// range and serves as off.
    /// </summary>
    void EnableSound(bool enabled)
    {
        mixer.SetFloat("SoundVolume", enabled ? 0 : -80f);
    }

    void EnableMusic(bool enabled)
    {
        mixer.SetFloat("MusicVolume", enabled ? 0 : -80f);
    }

    void EnableAmbience(bool enabled)
    {
        mixer.SetFloat("AmbienceVolume", enabled ? 0 : -80f);
    }

    public void ToggleSound()
    {
        SetSoundEnabled(!GetSoundEnabled());
    }

    public void ToggleMusic()
    {
        SetMusicEnabled(!GetMusicEnabled());
    }

    public void ToggleAmbience()
    {
        SetAmbienceEnabled(!GetAmbienceEnabled());
    }

    /// <summary>
    /// Stores the flag, then applies the value read back from the settings rather than the
    /// argument.
    /// </summary>
    public void SetSoundEnabled(bool soundEnabled)
    {
        settings.SetSoundEnabled(soundEnabled);
        EnableSound(GetSoundEnabled());
    }

    public void SetMusicEnabled(bool musicEnabled)
    {
        settings.SetMusicEnabled(musicEnabled);
        EnableMusic(musicEnabled);
    }

    public void SetAmbienceEnabled(bool ambienceEnabled)
    {
        settings.SetAmbienceEnabled(ambienceEnabled);
        EnableAmbience(ambienceEnabled);
    }

    public bool GetSoundEnabled()
    {
        return settings.GetSoundEnabled();
    }

    public bool GetMusicEnabled()
    {
        return settings.GetMusicEnabled();
    }

    public bool GetAmbienceEnabled()
    {
        return settings.GetAmbienceEnabled();
    }

    public void SetHeadlessMode(bool headless)
    {
        this.headless = headless;
    }

    /// <summary>
    /// For Music, every tagged music AudioSource under the Sounds container is stopped at once,
    /// including ones not tracked in playingMusic. Then, for any category, tracked instances of
    /// that category fade out if they have a fade-out time, or are destroyed. All other instances
    /// are kept.
    /// </summary>
    public void StopPlaying(SoundCategory soundCategory)
    {
        if (headless)
        {
            return;
        }

        if (soundCategory == SoundCategory.Music)
        {
            AudioSource[] audios = soundsContainer.GetComponentsInChildren<AudioSource>();
            foreach (AudioSource audio in audios)
            {
                SoundCategoryWrapper wrapper = audio.GetComponent<SoundCategoryWrapper>();
                if ((wrapper != null) && (wrapper.category == SoundCategory.Music))
                {
                    audio.Stop();
                }
            }
        }

        // Music has to be checked individually
        var newPlayingMusic = new List<CreatedSound>();
        for (int i = 0; i < playingMusic.Count; i++)
        {
            var createdSound = playingMusic[i];
            if (createdSound.sound.category == soundCategory)
            {
                if (createdSound.sound.fadeOutTime > 0)
                    StartCoroutine(FadeOutSound(createdSound));
                else
                    Destroy(createdSound.soundEffect);
            }
            else
            {
                newPlayingMusic.Add(createdSound);
            }
        }
        // Swapping in the filtered list takes the stopped sounds out of playingMusic, which makes
        // their running FadeInSound loops break on the next frame.
        playingMusic.Clear();
        playingMusic = newPlayingMusic;
    }

    /// <summary>
    /// fadeInTime is in milliseconds and is capped at 2 s: 500 gives 0.5 s, and 3000 gives 2 s. The
    /// current, already randomized volume becomes the target, and the source restarts from silence.
    /// A time of zero or less leaves the volume untouched.
    /// </summary>
    private void StartFadeIn(CreatedSound createdSound)
    {
        float fadeTime = Mathf.Min(createdSound.sound.fadeInTime / 1000f, 2f);
        if (fadeTime > 0)
        {
            var audioSource = createdSound.soundEffect.GetComponent<AudioSource>();
            var wantedVolume = audioSource.volume;
            audioSource.volume = 0;
            StartCoroutine(FadeInSound(createdSound, audioSource, fadeTime, wantedVolume));
        }
    }

    /// <summary>
    /// Raises the volume linearly by deltaTime / fadeTime per frame. A 0.5 s fade at 60 fps adds
    /// about 0.033 per frame and takes roughly 30 frames. If the sound leaves playingMusic, the
    /// loop stops and the volume stays where it is.
    /// </summary>
    private IEnumerator FadeInSound(CreatedSound createdSound, AudioSource audioSource, float fadeTime, float volume)
    {
        float fade = 0;
        float fadeSpeed = 1 / fadeTime;

        while (fade < 1.0f)
        {
            if (!playingMusic.Contains(createdSound))
            {
                break;
            }

            fade += Time.deltaTime * fadeSpeed;
            fade = Mathf.Min(1, fade);
            audioSource.volume = volume * fade;

            // Yielding 0 resumes the coroutine on the next frame.
            yield return 0;
        }
    }

    /// <summary>
    /// Uses the same millisecond conversion and 2 s cap as the fade-in, lowers the volume linearly
    /// toward zero, then destroys the object. With no fade time the object is destroyed
    /// immediately.
    /// </summary>
    private IEnumerator FadeOutSound(CreatedSound createdSound)
    {
        float fadeTime = Mathf.Min(createdSound.sound.fadeOutTime / 1000f, 2f);
        if (fadeTime > 0)
        {
            var audioSource = createdSound.soundEffect.GetComponent<AudioSource>();
            var wantedVolume = audioSource.volume;

            float fade = 1.0f;
            float fadeSpeed = 1 / fadeTime;

            while (fade > 0)
            {
                fade -= Time.deltaTime * fadeSpeed;
                audioSource.volume = wantedVolume * fade;

                yield return 0;
            }
        }

        Destroy(createdSound.soundEffect);
    }

    /// <summary>
    /// Init sets the counter to 5, so the three mixer groups get their stored settings on the fifth
    /// fixed step. In headless mode the counter never runs down.
    /// </summary>
    public void FixedUpdate()
    {
        if (headless)
        {
            return;
        }

        if (waitFrames > 0)
        {
            waitFrames--;
            if (waitFrames == 0)
            {
                EnableSound(GetSoundEnabled());
                EnableMusic(GetMusicEnabled());
                EnableAmbience(GetAmbienceEnabled());
            }
        }
    }

    /// <summary>
    /// Plays with no parent transform, no parent following and no output list.
    /// </summary>
    public void PlaySoundEvent(SoundEvent soundEvent)
    {
        PlaySoundEvent(soundEvent, null, null, false);
    }

    /// <summary>
    /// Gives callers the spawned GameObjects instead of CreatedSound entries. The temporary list is
    /// only built when the caller asks for output.
    /// </summary>
    public void PlaySoundEvent(SoundEvent soundEvent, List<GameObject> createdSounds, Transform parentTransform, bool followParent)
    {
        if (soundEvent)
        {
            List<CreatedSound> tempList = createdSounds != null ? new List<CreatedSound>() : null;
            PlaySoundEvent(soundEvent, parentTransform, followParent, tempList);

            // Convert to the non list version
            if (createdSounds != null)
            {
                foreach (CreatedSound createdSound in tempList)
                {
                    createdSounds.Add(createdSound.soundEffect);
                }
            }
        }
    }

    /// <summary>
    /// Each container with at least one sound either plays every sound or picks one at random. A
    /// null output list is replaced with a local one, so the created instances are simply not
    /// returned.
    /// </summary>
    public void PlaySoundEvent(SoundEvent soundEvent, Transform parentTransform, bool followParent, List<CreatedSound> createdSounds)
    {
        if (headless)
        {
            return;
        }

        if (soundEvent)
        {
            if (createdSounds == null)
            {
                createdSounds = new List<CreatedSound>();
            }

            for (int container_i = 0; container_i < soundEvent.soundContainers.Count; container_i++)
            {
                SoundEvent.SoundContainer container = soundEvent.soundContainers[container_i];
                if (container.sounds.Count > 0)
                {
                    var playingSound = GetPlayingSound(soundEvent, container_i);

                    // gate is in milliseconds since the container last started a sound. With gate
                    // 200, a last start at 10.0 s and the time now 10.15 s, 10.2 >= 10.15, so the
                    // container is skipped. Because lastStartedTime starts at 0, a container is
                    // also skipped until Time.time passes gate / 1000.
                    if ((container.gate > 0) && (playingSound.lastStartedTime + (container.gate / 1000f) >= Time.time))
                    {
                        continue;
                    }
                    if (container.random)
                    {
                        int randomIndex = playingSound.randomList.GetRandomFreeItem(container.sounds.Count, container.randomDontRepeatLastCount);
                        if ((randomIndex >= 0) && PlaySoundEventContainer(playingSound, container.sounds[randomIndex], createdSounds, parentTransform, followParent))
                        {
                            // An index is recorded only when a sound was actually spawned, so a
                            // failed chance roll or a disabled sound does not count as a repeat.
                            playingSound.randomList.AddItem(randomIndex, container.randomDontRepeatLastCount);
                        }
                    }
                    else
                    {
                        for (int sound_i = 0; sound_i < container.sounds.Count; sound_i++)
                        {
                            PlaySoundEventContainer(playingSound, container.sounds[sound_i], createdSounds, parentTransform, followParent);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disabled sounds are rejected before the chance roll. The result is true only when an
    /// instance was created.
    /// </summary>
    bool PlaySoundEventContainer(PlayingSoundContainer playingSoundContainer, SoundEvent.Sound sound, List<CreatedSound> createdSounds, Transform transform, bool followParent)
    {
        if (sound.disabled)
        {
            return false;
        }

        GameObject newSound = PlaySoundEventContainer(playingSoundContainer, sound, transform, followParent);
        if (newSound)
        {
            if (createdSounds != null)
            {
                createdSounds.Add(new CreatedSound(sound, newSound));
            }

            return true;
        }

        return false;
    }

    GameObject PlaySoundEventContainer(PlayingSoundContainer playingSoundContainer, SoundEvent.Sound sound, Transform transform, bool followParent)
    {
        // The float Range includes both ends, so with chance 0.25 the sound plays when the roll is
        // below 0.25, and chance 0 never plays.
        float randomValue = UnityEngine.Random.Range(0f, 1f);
        if (randomValue >= sound.chance)
        {
            return null;
        }

        GameObject soundEffect = Instantiate(sound.sound);
        SoundCategoryWrapper wrapper = soundEffect.AddComponent<SoundCategoryWrapper>();
        wrapper.category = sound.category;

        AudioSource audioSource = soundEffect.GetComponent<AudioSource>();

        // The delays are ints, so this is the integer Range, which excludes its maximum. Min 100
        // and max 300 give 100 to 299 ms, that is 0.1 to 0.299 s, and equal bounds give exactly
        // the minimum.
        float delay = UnityEngine.Random.Range(sound.delayMin, sound.delayMax) / 1000f;
        audioSource.PlayDelayed(delay);

        // Scales the prefab's own volume and pitch rather than replacing them. A prefab volume of
        // 0.8 with range 0.5 to 1.0 and a roll of 0.5 gives 0.8 × 0.75 = 0.6.
        audioSource.volume *= (sound.volumeScaleMin + (UnityEngine.Random.Range(0f, 1f) * (sound.volumeScaleMax - sound.volumeScaleMin)));
        audioSource.pitch *= (sound.pitchMin + (UnityEngine.Random.Range(0f, 1f) * (sound.pitchMax - sound.pitchMin)));

        // Set before parenting so the next gate check measures from this start.
        playingSoundContainer.lastStartedTime = Time.time;

        if (transform)
        {
            // Appends the parent object's name so instances can be told apart in the hierarchy.
            soundEffect.name = soundEffect.name + " - " + transform.gameObject.name;
        }

        // Connect to the parent?
        if (followParent)
        {
            // The sound keeps its local pose under the parent. With followParent set and no
            // transform, the object stays at the scene root, outside the Sounds container that
            // StopPlaying searches.
            if (transform)
            {
                soundEffect.transform.SetParent(transform, false);
            }
        }
        else
        {
            // Non-following sounds sit under the Sounds container and are only placed at the
            // parent's position once, at spawn.
            soundEffect.transform.SetParent(soundsContainer.transform, false);
            if (transform)
            {
                soundEffect.transform.position = transform.position;
            }
        }

        // Looping sounds get no timed destroy; they last until StopPlaying removes them or an
        // ancestor is destroyed.
        if (!audioSource.loop)
        {
            // Kept for clip length plus delay plus a 0.5 s margin, whether or not it follows its
            // parent; with no clip the object is destroyed immediately.
            Destroy(soundEffect, audioSource.clip ? audioSource.clip.length + delay + 0.5f : 0);
        }

        return soundEffect;
    }

    /// <summary>
    /// Finds the state for this event and container by a linear search on instance ID and container
    /// index, adding a fresh entry the first time a pair is seen.
    /// </summary>
    private PlayingSoundContainer GetPlayingSound(SoundEvent soundEvent, int containerId)
    {
        int soundEventInstanceId = soundEvent.GetInstanceID();
        for (int i = 0; i < playingSoundEvents.Count; i++)
        {
            if ((playingSoundEvents[i].soundEventInstanceId == soundEventInstanceId) && (playingSoundEvents[i].containerId == containerId))
            {
                return playingSoundEvents[i];
            }
        }

        PlayingSoundContainer newContainer = new PlayingSoundContainer(soundEventInstanceId, containerId);
        playingSoundEvents.Add(newContainer);
        return newContainer;
    }
}
}
