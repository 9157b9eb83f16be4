/*
 * Draws the tutorial's forced-move marker. It has a source marker, a target, an arrow stretched
 * between them, a delete circle and a reinforce mode that highlights a hero's button.
 * SetPositions, SetDismiss and SetReinforce each choose which of the from, to and arrow transforms
 * are active, and SetUnitSelected swaps between active and inactive visuals. Update rescales the
 * arrow every frame from the distance stored by SetPositions. Hide deactivates the object and,
 * half a second later, clears the hero's button highlight if SetReinforce stored a hero.
 */
using System.Collections;
using landetor.Game.Board;
using UnityEngine;

namespace landetor.Game.Tutorial {

public class ForcedMoveComponent : MonoBehaviour {
    /// <summary>
    /// Turns the from-to distance into the arrow's z scale: a distance of 4 gives a z scale of 0.6.
    /// </summary>
    public float scale = 0.15f;
    public float dismissScale = 0.7f;

    public Transform fromTransform;
    public Transform toTransform;
    public Transform arrowTransform;
    public Transform reinforceTransform;

    public GameObject targetInactive;
    public GameObject targetActive;
    public GameObject arrowInactive;
    public GameObject arrowActive;
    public GameObject deleteCircle;

    private float distance;
    /// <summary>
    /// Stays null unless SetReinforce ran, so the delayed highlight removal checks it first.
    /// </summary>
    private PlayerBaselineHero hero;

    /// <summary>
    /// Selected shows the active target and arrow and hides the source marker; deselected shows the
    /// inactive pair and the source marker.
    /// </summary>
    public void SetUnitSelected(bool selected) {
        fromTransform.gameObject.SetActive(!selected);
        targetActive.SetActive(selected);
        targetInactive.SetActive(!selected);
        arrowActive.SetActive(selected);
        arrowInactive.SetActive(!selected);
    }

    public void SetShowDelete(bool show) {
        this.deleteCircle.SetActive(show);
    }

    public void SetPositions(Vector3 from, Vector3 to) {
        fromTransform.gameObject.SetActive(true);
        toTransform.gameObject.SetActive(true);
        arrowTransform.gameObject.SetActive(true);

        // Restores full size, because SetDismiss may have shrunk the source marker to
        // dismissScale.
        fromTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        fromTransform.localPosition = from;
        toTransform.localPosition = to;
        arrowTransform.localPosition = from;
        // Points the arrow's forward axis at the target, so stretching its z scale lengthens it
        // along the move.
        arrowTransform.LookAt(toTransform);

        distance = (from - to).magnitude;

        SetArrowScale();
    }

    public void SetDismiss(Vector3 position) {
        fromTransform.gameObject.SetActive(true);
        toTransform.gameObject.SetActive(false);
        arrowTransform.gameObject.SetActive(false);

        fromTransform.localPosition = position;
        fromTransform.localScale = new Vector3(dismissScale, dismissScale, dismissScale);
    }

    public void SetReinforce(PlayerBaselineHero hero) {
        fromTransform.gameObject.SetActive(false);
        toTransform.gameObject.SetActive(false);
        arrowTransform.gameObject.SetActive(false);
        this.hero = hero;
        hero.SetHighlightedButton(true);
    }

    public void Update() {
        SetArrowScale();
    }

    /// <summary>
    /// Changes only z, keeping the x and y set on the prefab.
    /// </summary>
    private void SetArrowScale() {
        Vector3 localScale = arrowTransform.localScale;
        arrowTransform.localScale = new Vector3(localScale.x, localScale.y, scale * distance);
    }

    public void Hide() {
        gameObject.SetActive(false);
        // Runs through Globals because this object was just deactivated, and Unity does not run
        // coroutines on inactive objects.
        Globals.Get().StartChildCoroutine(RemoveButtonHighlight());
    }

    private IEnumerator RemoveButtonHighlight() {
        yield return new WaitForSeconds(0.5f);
        if (hero != null) {
            hero.SetHighlightedButton(false);
        }
    }
}

}
