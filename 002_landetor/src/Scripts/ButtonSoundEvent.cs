/*
 * Plays a sound event through EffectsPlayer at this transform on pointer down and on click, each
 * only when its SoundEvent is assigned. When a Button sits on the same object, sounds play only
 * while that Button is interactable. Without a Button, an assigned sound plays on every event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace landetor.Scripts
{
    public class ButtonSoundEvent : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public SoundEvent onClickSoundEvent;
        public SoundEvent onDownSoundEvent;

        private void PlaySound(SoundEvent soundEvent)
        {
            if (gameObject.GetComponent<Button>()) {
                if (gameObject.GetComponent<Button>().interactable) {
                    EffectsPlayer.PlaySoundEvent(soundEvent, null, transform);
                }
            } else {
                EffectsPlayer.PlaySoundEvent(soundEvent, null, transform);
            }
        }
            
        public void OnPointerDown (PointerEventData eventData)
        {
            if (onDownSoundEvent)
            {
                PlaySound(onDownSoundEvent);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClickSoundEvent)
            {
                PlaySound(onClickSoundEvent);
            }
        }

    }
}
