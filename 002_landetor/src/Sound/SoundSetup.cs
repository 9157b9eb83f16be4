/*
 * Asset that gathers the audio mixer, the sound events the game plays for music, jingles,
 * interface feedback and hero voice lines, and a set of mixer snapshots. It contains no logic;
 * each field is a reference held as data on the asset.
 */
using landetor.Sound;
using UnityEngine;
using UnityEngine.Audio;

namespace landetor.Sound {
public class SoundSetup : ScriptableObject
{
    public AudioMixer mixer;

    public SoundEvent mapMusic;
    public SoundEvent introPostSequenceMusic;

    public SoundEvent slowMotionJingle;
    public SoundEvent winJingle;
    public SoundEvent postWinJingle;
    public SoundEvent starScreenWinJingle;
    public SoundEvent endgameJingle;
    public SoundEvent loseJingle;
    public SoundEvent levelStartJingle;
    public SoundEvent reinforcementSFX;
    public SoundEvent tutorialPopupSFX;
    public SoundEvent showMenuSoundEvent;
    public SoundEvent notificationSoundEvent;
    public SoundEvent generalButtonSoundEvent;
    public SoundEvent claimDailyRewardSoundEvent;
    public SoundEvent claimQuestSoundEvent;
    public SoundEvent smallButtonSoundEvent;
    public SoundEvent turnCounterSFX1;
    public SoundEvent unitRankUp;
    public SoundEvent introPopup1;
	public SoundEvent spawnTileSpawn;

	// Hero voice overs
	public SoundEvent heroVOAttack;
	public SoundEvent heroVOBossTauntDragon;
	public SoundEvent heroVOBossTauntDraugr;
	public SoundEvent heroVOBossGeneral;
	public SoundEvent heroVOEnterLevel;
	public SoundEvent heroVOFinalAttack;
	public SoundEvent heroVOHeroAbility;
	public SoundEvent heroVOLevelUp;
	public SoundEvent heroVOReinforce;
	public SoundEvent heroVOTakingDamage;
	public SoundEvent heroVOLose;

    /// <summary>
    /// These snapshots suit SoundManager.SetMixerSnapshot, which blends to one over half a second.
    /// </summary>
    public AudioMixerSnapshot mapAudioMixerSnapshot;
    public AudioMixerSnapshot defaultAudioMixerSnapshot;
    public AudioMixerSnapshot basecampAudioMixerSnapshot;
    public AudioMixerSnapshot pregameMenuAudioMixerSnapshot;
    public AudioMixerSnapshot fastForwardAudioMixerSnapshot;
}
}
