/*
 * Plays the victory outro: activates the object, fires the animator's "start" trigger, plays the
 * win jingle and switches the music to the post-win track. Awake caches the Animator and hides the
 * object; Init must supply the sound manager and setup before Show is called.
 */
using landetor.Sound;
using UnityEngine;

namespace landetor.Menu
{
    public class GameVictoryOutro : MonoBehaviour
    {
        private readonly int startTrigger = Animator.StringToHash("start");
        private Animator animator;
        private SoundManager soundManager;
        private SoundSetup soundSetup;

        public void Awake()
        {
            animator = gameObject.GetComponent<Animator>();
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Init(SoundManager soundManager, SoundSetup soundSetup)
        {
            this.soundManager = soundManager;
            this.soundSetup = soundSetup;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            animator.SetTrigger(startTrigger);
            soundManager.PlaySoundEvent(soundSetup.winJingle);
            soundManager.PlayMusic(soundSetup.postWinJingle);
        }
    }
}
