/*
 * Plays the assigned sound event at this transform each time the component is enabled. If the
 * object has a Button, the sound plays only while that button is interactable; otherwise it plays
 * unconditionally.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Scripts
{
    public class OnEnableSoundEvent : MonoBehaviour
    {
        public SoundEvent soundEvent;

        private void PlaySound(SoundEvent soundEvent)
        {
            if(gameObject.GetComponent<Button>())
            {
                if(gameObject.GetComponent<Button>().interactable)
                {
                    EffectsPlayer.PlaySoundEvent(soundEvent, null, transform, false, false);
                }
            }
            else
            {
                EffectsPlayer.PlaySoundEvent(soundEvent, null, transform, false, false);
            }
        }

        public void OnEnable()
        {
            PlaySound(soundEvent);
        }
    }
}
