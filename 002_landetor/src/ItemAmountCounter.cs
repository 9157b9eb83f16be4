/*
 * Slides a parent panel into view showing an item icon and a number that counts from a start
 * amount to an end amount with sound effects, then slides the panel back. Show stores the
 * fast-forward controller that MoveTo reads later, so every move depends on Show having run first.
 * The isShowing guard keeps Hide from doing anything before that. The sliding flags are cleared
 * from the move callbacks, so callers can poll them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using landetor.Scripts;

public class ItemAmountCounter : MonoBehaviour 
{
    public Text amountText;
    public Image iconImage;
    public Vector3 transitionOffset;
    public float transitionDuration;

	private bool isShowing;
	private bool isSlidingIn;
	private bool isSlidingOut;
	private landetor.Menu.FastForwardController fastForwardController;

	/// <summary>
	/// When fast-forwarding, the target position is set at once and onDone runs synchronously.
	/// Otherwise iTween animates the move and onDone is delayed by the same time, so the flag
	/// clears when the tween should finish.
	/// </summary>
	void MoveTo(GameObject gameObject, Vector3 to, float time, landetor.VoidFunction onDone)
    {
        if (fastForwardController.ShouldFastForward())
        {
            gameObject.transform.localPosition = to;
            onDone ();
        }
        else
        {
            iTween.MoveToLocal (gameObject, to, time);
            StartCoroutine (DelayedCall (time, onDone));            
        }

	}

	IEnumerator DelayedCall(float delay, landetor.VoidFunction call)
	{
		yield return new WaitForSeconds (delay);
		call ();
	}

    //  Shows the text consisting of the icon and the current amount of the item, counting up to the end amount
    public void Show (Sprite icon, int startAmount, int endAmount, float duration, landetor.Scripts.Effects effects, landetor.Menu.FastForwardController fastForwardController)
    {
        this.iconImage.sprite = icon;
        this.fastForwardController = fastForwardController;

        this.amountText.text = startAmount.ToString();
        this.isShowing = true;
		this.isSlidingIn = true;
		MoveTo (this.transform.parent.gameObject, transitionOffset, transitionDuration, delegate() {
			isSlidingIn = false;
		});
        landetor.UIUtils.CountUp(amountText, startAmount, endAmount, duration, 0.5f, 
        delegate { 
            effects.PlayEffect("SFX_CountUp");
		}, 
        (value) => {
            amountText.text = ( (int) value).ToString();
        },
		delegate {
			effects.StopEffect("SFX_CountUp");
            effects.PlayEffect("SFX_CountUp_End");
		}, fastForwardController);
    }

    public void Hide()
    {
        if (isShowing){
            this.isShowing = false;
            this.isSlidingOut = true;
            MoveTo (this.transform.parent.gameObject, Vector3.zero, transitionDuration, delegate() {
				isSlidingOut = false;
			});
        }
    }

    public bool IsSlidingIn() {
        return isSlidingIn;
    }

    public bool IsSlidingOut() {
        return isSlidingOut;
    }
}
