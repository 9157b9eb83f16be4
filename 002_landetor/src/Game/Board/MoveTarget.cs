/*
 * A marker whose material colour is stepped toward a requested colour on each SetColor call. It is
 * switched off while transparent or when it matches the background colour. Init must run first: it
 * hides the object, tints its children and caches the material and its starting colour. Update is
 * empty, so the colour only changes when a caller invokes SetColor.
 */
using UnityEngine;

using landetor.Common;
using landetor.GameLogic.Board;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic.Core;
using landetor.GameLogic;

namespace landetor.Game.Board
{
  public class MoveTarget : MonoBehaviour
  {
    public Renderer moveTargetRenderer;

    public void Init(Color color)
    {
      gameObject.SetActive(false);

      RenderUtil.ColorMaterialChildren(gameObject, color, true);

      material = moveTargetRenderer.material;
      oldColor = material.color;
    }

    Material material;
    Color oldColor;
    Color newColor;

    public void SetColor(Color color, Color backgroundColor)
    {
      // Each channel moves at most 0.04 per call, so going from 0 to 1 takes 25 calls.
      newColor.r = Lerp(oldColor.r, color.r, 0.04f);
      newColor.g = Lerp(oldColor.g, color.g, 0.04f);
      newColor.b = Lerp(oldColor.b, color.b, 0.04f);
      newColor.a = Lerp(oldColor.a, color.a, 0.04f);

      // Once the target is reached, the material write and activation check are skipped.
      if (newColor != oldColor)
      {
        oldColor = newColor;

        material.color = newColor;
        // Visible only if alpha is above zero and at least one channel differs from the
        // background.
        gameObject.SetActive(newColor.a > 0 && (newColor.r != backgroundColor.r || newColor.g != backgroundColor.g || newColor.b != backgroundColor.b || newColor.a != backgroundColor.a));
      }
    }

    /// <summary>
    /// Steps by a fixed amount rather than interpolating proportionally, and snaps when close.
    /// Source 0.5 toward 0.52 with speed 0.04 lands exactly on 0.52.
    /// </summary>
    public float Lerp(float source, float destination, float speed = 0.04f)
    {
      if (source < destination - speed)
        source += speed;
      else if (source > destination + speed)
        source -= speed;
      else
        source = destination;

      return source;
    }

    //The move target shouldn't update by itself.
    public void Update()
    {
    }
  }
}
