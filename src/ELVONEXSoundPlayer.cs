/*
 * Plays sounds picked from named lists of clips through ELVONEXSoundManager, either by list type
 * or by choosing a random list. Every public entry point funnels into
 * PlaySoundFromListWithRandomOption. That method checks a required active object and the sibling
 * Button's interactable state, takes the first list whose Type contains the requested name, and
 * applies random volume, delay and pitch spread. It also records the spawned sound object. When no
 * list matches, the request is passed to the sound player on the main config object. Awake caches
 * the button and activation animation that the state checks depend on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ELVONEXSoundPlayer : MonoBehaviour
{
    [HideInInspector]
    public ELVONEXSoundObject LastPlayedSoundObject;
    [HideInInspector]
    public string LastPlayedSoundListType = string.Empty;
    /// <summary>
    /// When set, Update calls PlayOnEnable again on every frame in which LastPlayedSoundObject is
    /// null, so a destroyed sound is replaced and a first attempt that failed keeps being retried.
    /// </summary>
    public bool PlayAgainIfLastWasFinished;
    public string PlayOnEnable = string.Empty;
    private Button MyButton;
    private ELVONEXActivationAnimation MyActivationAnimation;
    public GameObject RequiredActiveObjectToPlaySounds;
    public List<ELVONEXSoundPlayer.SoundsListData> SoundsLists = new List<ELVONEXSoundPlayer.SoundsListData>();

    private void Awake()
    {
        if (this.MyActivationAnimation == null)
            this.MyActivationAnimation = this.GetComponent<ELVONEXActivationAnimation>();
        if (!(this.MyButton == null))
            return;
        this.MyButton = this.GetComponent<Button>();
    }

    private void OnEnable()
    {
        if (!(this.PlayOnEnable != string.Empty))
            return;
        this.PlaySoundFromListWithRandomOption(this.PlayOnEnable, false);
    }

    public void PlayRandomSoundFromList()
    {
        this.PlaySoundFromListWithRandomOption(string.Empty, true);
    }

    public void PlaySoundFromList(string listType)
    {
        this.PlaySoundFromListWithRandomOption(listType, false);
    }

    public void PlaySoundFromListWhenOnActive(string listType)
    {
        // Without an activation animation this always plays; with one, only while its last state
        // is INACTIVE or IDLE.
        if (this.MyActivationAnimation && this.MyActivationAnimation.LastState != ELVONEXActivationAnimation.ACTIVE_STATE.INACTIVE && this.MyActivationAnimation.LastState != ELVONEXActivationAnimation.ACTIVE_STATE.IDLE)
            return;
        this.PlaySoundFromList(listType);
    }

    public void PlaySoundFromListWhenOnDeactive(string listType)
    {
        // Plays only in the ON_DEACTIVE state, or whenever no activation animation is present.
        if (this.MyActivationAnimation && this.MyActivationAnimation.LastState != ELVONEXActivationAnimation.ACTIVE_STATE.ON_DEACTIVE)
            return;
        this.PlaySoundFromList(listType);
    }

    public ELVONEXSoundObject PlaySoundFromListWithRandomOption(string listType, bool play_random)
    {
        // A missing required object or button does not block playback; only an inactive object or
        // a non-interactable button returns null.
        if (this.RequiredActiveObjectToPlaySounds && !this.RequiredActiveObjectToPlaySounds.GetActive() || this.MyButton && !this.MyButton.interactable)
            return null;
        // Reseeds the shared UnityEngine.Random state from real time, so 2.5 s gives seed 250000;
        // every other user of Random is affected.
        UnityEngine.Random.seed = Mathf.CeilToInt(100000f * Time.realtimeSinceStartup);
        ELVONEXSoundObject playedSound = null;
        if (listType != string.Empty || play_random)
        {
            ELVONEXSoundPlayer.SoundsListData soundsListData = null;
            int randomIndex = -1;
            // The int overload excludes the upper bound, so randomIndex is a valid position; with
            // no lists it is 0 and the loop below never runs.
            if (play_random)
                randomIndex = UnityEngine.Random.Range(0, this.SoundsLists.Count);
            if (this.SoundsLists.Count > 0)
            {
                int index = 0;
                foreach (ELVONEXSoundPlayer.SoundsListData listData in this.SoundsLists)
                {
                    // In random mode the list at randomIndex replaces listType with its own Type,
                    // so the next test matches that same list; a list with an empty Type matches
                    // nothing.
                    if (index == randomIndex)
                        listType = listData.Type;
                    // This is a substring test and the first hit wins: asking for "Click" picks a
                    // list typed "ButtonClick" if it comes before one typed "Click".
                    if (listType != string.Empty && listData.Type.Contains(listType))
                    {
                        soundsListData = listData;
                        break;
                    }
                    ++index;
                }
            }
            if (listType != string.Empty)
            {
                if (soundsListData != null)
                {
                    if (ELVONEXSoundManager.Get())
                    {
                        float ExtraVolume = 0.0f;
                        // Each spread adds a uniform offset in [-spread, spread], so Volume 1 with
                        // spread 0.2 gives 0.8 to 1.2.
                        if (soundsListData.VolumeRandomSpread > 0.0f)
                            ExtraVolume = UnityEngine.Random.Range(-soundsListData.VolumeRandomSpread, soundsListData.VolumeRandomSpread);
                        float ExtraDelay = 0.0f;
                        if (soundsListData.StartDelayRandomSpread > 0.0f)
                            ExtraDelay = UnityEngine.Random.Range(-soundsListData.StartDelayRandomSpread, soundsListData.StartDelayRandomSpread);
                        // Non-3D sounds are spawned at the origin and 3D sounds at this object's
                        // position.
                        GameObject spawnedSound = ELVONEXSoundManager.Get().SpawnRandomSound(soundsListData.SoundsList, soundsListData.Do3D ? this.transform.position : Vector3.zero, soundsListData.Volume + ExtraVolume, soundsListData.Do3D, soundsListData.Loop, soundsListData.FadeInTime, soundsListData.StartDelayTime + ExtraDelay, soundsListData.SoundGroup, soundsListData.DoPitch, false);
                        if (spawnedSound)
                        {
                            ELVONEXSoundObject component = spawnedSound.GetComponent<ELVONEXSoundObject>();
                            if (component)
                            {
                                float pitch;
                                playedSound = component;
                                // The spread is added to whatever pitch the spawned object already
                                // has.
                                if (soundsListData.PitchRandomSpread > 0.0f)
                                {
                                    pitch = component.GetPitch() + Random.Range(-soundsListData.PitchRandomSpread, soundsListData.PitchRandomSpread);
                                    component.SetPitch(pitch);
                                }
                                if (soundsListData.FadeOutWhenPlayerGone)
                                    component.SetFadeOutWhenObjectGone(this.gameObject);
                                component.FadeOutSpeed = soundsListData.FadeOutSpeed;
                                component.FadeOutAfterTime = soundsListData.FadeOutAfterTime;
                                component.Is3D = soundsListData.Do3D;
                            }
                        }
                    }
                }
                else if (ELVONEXMainConfig.Get() && ELVONEXMainConfig.Get().gameObject != this.gameObject)
                {
                    // This is a single hop: the main config's own player fails the gameObject test
                    // above, so it never forwards again.
                    ELVONEXSoundPlayer component = ELVONEXMainConfig.Get().GetComponent<ELVONEXSoundPlayer>();
                    if (component && component != this)
                        playedSound = component.PlaySoundFromListWithRandomOption(listType, false);
                }
            }
        }
        // The record changes only on success, so a failed attempt keeps the previous sound; in
        // random mode the stored type is the picked list's Type.
        if (playedSound)
        {
            this.LastPlayedSoundObject = playedSound;
            this.LastPlayedSoundListType = listType;
        }
        return playedSound;
    }

    private void Update()
    {
        if (!this.PlayAgainIfLastWasFinished || this.PlayOnEnable == null || !(this.LastPlayedSoundObject == null))
            return;
        this.PlaySoundFromListWithRandomOption(this.PlayOnEnable, false);
    }

    /// <summary>
    /// Each entry describes one named set of clips and how to play them, and it can be edited in
    /// the Inspector.
    /// </summary>
    [System.Serializable]
    public class SoundsListData
    {
        public string Type;
        public bool Do3D;
        public float Volume = 1f;
        public float VolumeRandomSpread;
        public bool DoPitch;
        public float PitchRandomSpread;
        public bool Loop;
        public bool FadeOutWhenPlayerGone;
        public float FadeOutSpeed = 1f;
        public float FadeOutAfterTime;
        public float FadeInTime;
        public float StartDelayTime;
        public float StartDelayRandomSpread;
        public string SoundGroup = string.Empty;
        public AudioClip[] SoundsList;
    }
}
