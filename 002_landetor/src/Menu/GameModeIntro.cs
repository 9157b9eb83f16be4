/*
 * Plays a start animation when a game mode begins, unless the intro is switched off in the global
 * tweak values. Awake caches the Animator and the child Text and starts hidden; Show clears the
 * text, activates the object and fires the animator's "start" trigger.
 */
using TeltaRex.Core;
using landetor.Game;
using landetor.GameLogic.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
    public class GameModeIntro : MonoBehaviour
    {
        private Animator animator;
        private Text text;
        /// <summary>
        /// The trigger name is hashed once so SetTrigger avoids a string lookup on each Show.
        /// </summary>
        private readonly int startTrigger = Animator.StringToHash("start");

        public void Init()
        {
            gameObject.SetActive(false);
        }

        public void Awake()
        {
            animator = gameObject.GetComponent<Animator>();
            text = gameObject.GetComponentInChildren<Text>();
            Hide();
        }

        public void Update()
        {

        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(GameEndConditions gameEndConditions)
        {
            if (Globals.Get().tweakValues.disableIntro)
            {
                return;
            }
            text.text = string.Empty;
            gameObject.SetActive(true);
            animator.SetTrigger(startTrigger);
        }
    }
}
