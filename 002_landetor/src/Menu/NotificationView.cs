/*
 * Shows short text notifications stacked in a group and reuses inactive elements before
 * instantiating new ones from a prefab. Each NotificationElement fades in and calls its dismiss
 * callback when clicked or once its lifetime has passed. NotificationView passes a callback that
 * deactivates the element, which returns it to the pool that GetFreeNotification searches. The dev
 * variants only appear in dev builds and wrap their text in rich-text colour tags.
 */
using UnityEngine;
using UnityEngine.UI;
using landetor.Scripts;
using landetor.Sound;
using landetor.Common;
using TeltaRex.Core;

namespace landetor.Menu
{
    public class NotificationElement : MonoBehaviour
    {
        public Text notificationText;
        public CanvasGroup canvasGroup;

        private VoidFunction onDismissCallback;

        private float initTime;
        private float timeToLive;

        public void Init(string text, float timeToLive, VoidFunction onDismissCallback)
        {
            this.onDismissCallback = onDismissCallback;
            this.timeToLive = timeToLive;
            // Alpha is reset to zero so a reused element fades in again.
            canvasGroup.alpha = 0f;
            notificationText.text = text;
            // Lifetime is measured from this call in scaled game time.
            initTime = Time.time;
        }

        public void OnClick()
        {
            if( onDismissCallback.IsValidCallback())
            {
                onDismissCallback();
            }
        }

        public void Update()
        {
            // After expiry the callback fires on every frame while the element stays active. With
            // the view's callback, it deactivates on the first call, which stops Update.
            if(initTime + timeToLive < Time.time )
            {
                if( onDismissCallback.IsValidCallback())
                {
                    onDismissCallback();
                }
            }
            if( canvasGroup.alpha < 1f)
            {
                // Rises by 4 per second, so a full fade-in from 0 to 1 takes about a quarter of a
                // second.
                canvasGroup.alpha += Time.deltaTime * 4f;
                if( canvasGroup.alpha > 1f)
                {
                    canvasGroup.alpha = 1f;
                }
            }
        }
    }

    public class NotificationView : MonoBehaviour
    {
        public Transform notificationGroup;

        private MenuSetup menuSetup;
        private SoundSetup soundSetup;
        private BuildSettings buildSettings;

        public void Init(MenuSetup menuSetup, SoundSetup soundSetup, BuildSettings buildSettings)
        {
            this.menuSetup = menuSetup;
            this.soundSetup = soundSetup;
            this.buildSettings = buildSettings;
        }

        string ColorText(string text, string hexColor)
        {
            // Builds a Unity rich-text colour tag. hexColor is passed without the leading # and
            // includes alpha, as in the eight-digit values below.
            return "<color=\"#" + hexColor + "\">" + text + "</color>";
        }

        /// <summary>
        /// Dev variants do nothing outside dev builds. Their default durations rise from 2 seconds
        /// for info to 5 for warnings and 10 for errors.
        /// </summary>
        public void ShowDevInfoNotification(string text, float timeToShow = 2f)
        {
            if( buildSettings.devBuild)
            {
                ShowNotification(text, timeToShow);
            }
        }

        public void ShowDevWarningNotification(string text, float timeToShow = 5f)
        {
            if (buildSettings.devBuild)
            {
                ShowNotification(ColorText(text, "FF9900FF"), timeToShow);
            }
        }

        public void ShowDevErrorNotification(string text, float timeToShow = 10f)
        {
            if (buildSettings.devBuild)
            {
                ShowNotification(ColorText(text, "FF2211FF"), timeToShow);
            }
        }

        NotificationElement GetFreeNotification()
        {
            // Returns the first inactive child that has a NotificationElement; children without
            // the component are skipped.
            for(int i = 0; i < notificationGroup.childCount; ++i)
            {
                var notif = notificationGroup.GetChild(i).gameObject.GetComponent<NotificationElement>();
                if (notif && notif.gameObject.activeSelf == false)
                {
                    return notif;
                }
            }
            return null;
        }

        NotificationElement AddNotification()
        {
            var notif = GetFreeNotification();
            if (notif)
            {
                notif.gameObject.SetActive(true);
                // Moved to the end of the sibling order, so a reused element is placed after the
                // notifications already showing.
                notif.gameObject.transform.SetAsLastSibling();
                return notif;
            }
            else
            {
                // No free element exists, so a new one is created under the group.
                return RenderUtil.InstantiatePrefab<NotificationElement>(menuSetup.notificationElement, notificationGroup.transform);
            }
        }

        void RemoveNotification(NotificationElement notificationElement)
        {
            notificationElement.gameObject.SetActive(false);
        }

        public void ShowNotification(string text, float timeToShow = 5f)
        {
            var notif = AddNotification();

            // The lambda captures this particular element, so its dismissal deactivates exactly
            // this one and frees it for reuse.
            notif.Init(text, timeToShow, () => RemoveNotification(notif));

            // The sound plays for every notification shown, including the dev variants.
            EffectsPlayer.PlaySoundEvent(soundSetup.notificationSoundEvent, null, transform, false);
        }

        public void ShowNotification( string header, string text, float timeToShow = 5f)
        {
            // The header is coloured, followed by a line break and " - " before the body text.
            ShowNotification(ColorText(header, "FFD609FF") + "\n - " + text, timeToShow);
        }

        public void SetDepth(float depth)
        {
            Vector3 currentPos = notificationGroup.transform.localPosition;
            // Only the z coordinate of the group changes; x and y keep their current values.
            currentPos.z = depth;
            notificationGroup.transform.localPosition = currentPos;
        }
    }
}
