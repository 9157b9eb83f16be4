/*
 * One highlighted tile built from a fill, border pieces and corner pieces, with its alpha driven
 * by animation curves. InitWithNeighbours enables only the edge pieces facing tiles that are not
 * highlighted, so a group of tiles draws one shared outline. Init then picks the material, hides
 * the strong fill for weak tiles and restarts the fade-in. Each Update advances time along the
 * current curve. After fade-in it moves to fade-out if the tile is not permanent, or loops the
 * idle curve otherwise. A finished fade-out destroys the object, and Hide jumps straight to
 * fade-out.
 */
using UnityEngine;

using landetor.Common;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Board
{
  public class TileHighlightComponent : MonoBehaviour
  {
    [Header("Parts")]
    public GameObject weakFill;
    public GameObject strongFill;

    public GameObject topBorder;
    public GameObject leftBorder;
    public GameObject rightBorder;
    public GameObject bottomBorder;

    public GameObject topLeftTurnIn;
    public GameObject topLeftTurnOut;
    public GameObject topRightTurnIn;
    public GameObject topRightTurnOut;
    public GameObject bottomLeftTurnIn;
    public GameObject bottomLeftTurnOut;
    public GameObject bottomRightTurnIn;
    public GameObject bottomRightTurnOut;

    public GameObject topLeftVertical;
    public GameObject topLeftHorizontal;
    public GameObject topRightVertical;
    public GameObject topRightHorizontal;
    public GameObject bottomLeftVertical;
    public GameObject bottomLeftHorizontal;
    public GameObject bottomRightVertical;
    public GameObject bottomRightHorizontal;

    [Header("Looks")]
    public AnimationCurve fadeIn;
    public AnimationCurve fadeOut;
    public AnimationCurve idle;

    public Material green;
    public Material red;
    public Material yellow;
    public Material purple;

    private float time = 0;
    private bool fadingIn;
    private bool fadingOut;
    /// <summary>
    /// False for permanent highlights, which then stay on the idle curve until Hide is called.
    /// </summary>
    private bool autoHide = true;

    public void Init(bool permanent, UnitElement color, bool weak)
    {
      autoHide = !permanent;
      // YELLOW, PURPLE and RED have their own materials; any other element falls back to green.
      Material material = (color == UnitElement.YELLOW) ? yellow : ((color == UnitElement.PURPLE) ? purple : ((color == UnitElement.RED) ? red : green));
      RenderUtil.MaterialSpriteChildren(gameObject, material);
      strongFill.SetActive(!weak);

      // Resets to fade-in from time zero and applies the first alpha right away, before the next
      // frame renders.
      Start();
      UpdateAlpha();
    }

    public void InitWithNeighbours(
        bool permanent,
        UnitElement color,
        bool weak,
        bool tl,
        bool t,
        bool tr,
        bool l,
        bool r,
        bool bl,
        bool b,
        bool br
        )
    {
      // Each straight border shows only where that neighbour is not highlighted.
      topBorder.SetActive(!t);
      leftBorder.SetActive(!l);
      rightBorder.SetActive(!r);
      bottomBorder.SetActive(!b);
      // Turn-in pieces round an outer corner when both adjacent sides and the diagonal are empty.
      // Turn-out pieces carry the outline into a highlighted diagonal.
      topLeftTurnIn.SetActive(!l && !tl && !t);
      topLeftTurnOut.SetActive(!l && tl);
      topRightTurnIn.SetActive(!r && !tr && !t);
      topRightTurnOut.SetActive(!r && tr);
      bottomLeftTurnIn.SetActive(!l && !bl && !b);
      bottomLeftTurnOut.SetActive(!l && bl);
      bottomRightTurnIn.SetActive(!r && !br && !b);
      bottomRightTurnOut.SetActive(!r && br);
      // Straight corner fillers continue a border into a neighbour on one side when the other side
      // and the diagonal are empty. A tile with only a right neighbour gets top, left and bottom
      // borders, two left turn-ins, and the top-right and bottom-right horizontal fillers.
      topLeftVertical.SetActive(t && !l && !tl);
      topLeftHorizontal.SetActive(l && !t && !tl);
      topRightVertical.SetActive(t && !r && !tr);
      topRightHorizontal.SetActive(r && !t && !tr);
      bottomLeftVertical.SetActive(b && !l && !bl);
      bottomLeftHorizontal.SetActive(l && !b && !bl);
      bottomRightVertical.SetActive(b && !r && !br);
      bottomRightHorizontal.SetActive(r && !b && !br);

      Init(permanent, color, weak);
    }

    public void Start()
    {
      fadingIn = true;
      time = 0;
    }

    public void Hide()
    {
      fadingIn = false;
      fadingOut = true;
      time = 0;
    }

    public void Update()
    {
      time += Time.deltaTime;
      UpdateAlpha();
    }

    private void UpdateAlpha()
    {
      AnimationCurve curve = fadingIn ? fadeIn : (fadingOut ? fadeOut : idle);
      // A curve's length is the time of its last key.
      float endTime = curve[curve.length - 1].time;
      if (time > endTime)
      {
        if (fadingOut)
        {
          Remove();
          return;
        }

        // Fade-in hands over to fade-out only for auto-hiding tiles. When the idle curve ends,
        // both flags stay false and time resets, so idle loops.
        fadingOut = fadingIn && autoHide;
        fadingIn = false;

        time = 0;
        curve = fadingIn ? fadeIn : (fadingOut ? fadeOut : idle);
      }

      RenderUtil.AlphaSpriteChildren(gameObject, curve.Evaluate(time));
    }

    private void Remove()
    {
      Destroy(gameObject);
    }
  }
}
