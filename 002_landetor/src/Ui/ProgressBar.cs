/*
 * Animates a fill image toward progress / maxProgress each frame, optionally mirrors the fill onto
 * a second image, and shows the raw progress as text. Callers set the public progress and
 * maxProgress fields; Update eases the displayed fraction, rising at twice speed per second and
 * falling at speed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Ui {
    public class ProgressBar : MonoBehaviour {
        public long progress;
        public long maxProgress;
        public Image progressBar;
        public Image progressBarMirror;
        public float speed = 1;
        public GameObject fullHighlight;
        public Text text;
        public bool bounceOnChange;
        public Animator animator;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// -1 never equals a valid fraction, so the first update always writes fillAmount.
        /// </summary>
        private float currentFraction = -1;

        private float fraction;
        private long previousProgress;
        private Vector3 scaleDirection;

        public void Awake()
        {
            scaleDirection = new Vector3(0.5f, 0.5f, 0);

            // Text is rewritten only when progress differs from previousProgress, which starts at
            // maxProgress.
            previousProgress = maxProgress;
        }

        public void SetHighlight(bool highlight)
        {
            if (fullHighlight) {
                fullHighlight.SetActive(highlight);
            }
        }

        public void SetFraction(float fraction)
        {
            this.fraction = fraction;
        }

        public  float GetFraction()
        {
            return this.fraction;
        }

        public void Update() {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            // With no positive maximum, the bar shows full and its text is hidden.
            float newFraction = 1;
            if (maxProgress > 0)
            {
                newFraction = (float)((double)progress / maxProgress);
                if (text)
                {
                    text.enabled = true;
                    if (previousProgress != progress)
                    {
                        text.text = progress.ToString();
                        // Punches the text only on changes that do not reach the maximum.
                        if (progress != maxProgress && bounceOnChange)
                        {
                            iTween.PunchScale(text.gameObject, scaleDirection, 0.6f);
                        }
                        previousProgress = progress;
                    }  
                }
                
            }
            else if (text)
            {
                text.enabled = false;
            }
     
            // With zero deltaTime, such as when timeScale is 0, the bar snaps to its target
            // instead of stalling.
            if (Time.deltaTime == 0)
            {
                fraction = newFraction;
            }
            else
            {
                // With speed 1 and deltaTime 0.1, a rise moves 0.2 per frame and a fall 0.1, each
                // clamped at the target.
                if (fraction < newFraction )
                {
                    fraction += Time.deltaTime * speed*2;
                    if (fraction > newFraction )
                    {
                        fraction = newFraction;
                    }
                }
                else 
                {
                    fraction -= Time.deltaTime * speed;
                    if (fraction < newFraction )
                    {
                        fraction = newFraction;
                    }
                }
            }

            if (currentFraction != fraction)
            {
                currentFraction = fraction;
            
                progressBar.fillAmount = fraction;
                if (progressBarMirror)
                {
                    progressBarMirror.fillAmount = fraction;
                }
            }
        }

        public void Bounce() {
            if (animator) {
                animator.SetTrigger("Hit");
            }
        }

        public void SetGroupAlpha(float alpha)
        {
            if(canvasGroup) {
                canvasGroup.alpha = alpha;
            }
        }
    }
}
