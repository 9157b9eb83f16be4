/*
 * Drives a full-screen post-game backdrop whose material has top, middle and bottom gradient
 * colors. Update does two jobs: it moves the image alpha toward 1 or 0 depending on fadeIn, and it
 * blends the three gradient colors toward their targets. When the fade-out reaches 0, it restores
 * the default colors and deactivates the object. The backdrop's own Animator states control the
 * game camera: leaving the Show state turns the camera off, and entering the Hide state turns it
 * back on. Init must run before Show, because it captures the default colors and gives the image
 * its own material.
 */
using landetor.Scripts;
using landetor.Common;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
  public class PostGameBackdrop : IModal {
    /// <summary>
    /// The hashes serve both as Animator trigger ids and for matching state names in the animation
    /// callbacks.
    /// </summary>
    private static readonly int showHash = Animator.StringToHash("Show");
    private static readonly int hideHash = Animator.StringToHash("Hide");

    public Image backdrop;


    private float backdropAlpha;
    private bool fadeIn;

    /// <summary>
    /// Each array holds top, middle and bottom, in that order, matching ReadColors and WriteColors.
    /// </summary>
    private readonly Color[] defaultColors = new Color[3];
    private readonly Color[] currentColors = new Color[3];
    private readonly Color[] startColors = new Color[3];
    private readonly Color[] targetColors = new Color[3];
    private Camera currentCamera;
    private bool isBlendingColors;
    private float blendStartTime;
    private float blendStopTime;

    private void ReadColors(Color[] colors, Material material) {
      colors[0] = material.GetColor("_ColorTop");
      colors[1] = material.GetColor("_ColorMid");
      colors[2] = material.GetColor("_ColorBot");
    }

    private void WriteColors(Color[] colors, Material material) {
      material.SetColor("_ColorTop", colors[0]);
      material.SetColor("_ColorMid", colors[1]);
      material.SetColor("_ColorBot", colors[2]);
    }

    private void CopyColors(Color[] sourceColors, Color[] destinationColors) {
      for (int i = 0; i < 3; i++) {
        destinationColors[i] = sourceColors[i];
      }
    }

    public void Init() {
      gameObject.SetActive(false);
      // Defaults are read from the shared material before it is cloned; later writes then change
      // only this backdrop's copy.
      ReadColors(defaultColors, backdrop.material);
      CopyColors(defaultColors, currentColors);

      // These events are static and fire for every animator, so the handlers filter on this
      // object's Animator.
      AnimationStateCallback.OnAnimationStateEnter += OnAnimationStateEnter;
      AnimationStateCallback.OnAnimationStateExit += OnAnimationStateExit;

      backdrop.material = new Material(backdrop.material);
    }

    public void Show(bool instant = false) {
      fadeIn = true;

      SetBackDropAlpha( 1f );
      gameObject.SetActive(true);
      // Snaps to the default colors with alpha 0, then blends to alpha 1 over 0.5 seconds, or at
      // once when instant is set.
      SetColors(defaultColors, 0f, 0f);
      SetColors(defaultColors, instant ? 0f : 0.5f, 1f);
    }

    public void Show(Color topColor, Color midColor, Color bottomColor, bool instant = false) {
      fadeIn = true;

      SetBackDropAlpha( 1f );
      gameObject.SetActive(true);
      SetColors(topColor, midColor, bottomColor, 0f, 0f);
      SetColors(topColor, midColor, bottomColor, instant ? 0f : 0.5f, 1f);
    }

    private void OnAnimationStateEnter(Animator animator, AnimatorStateInfo stateInfo) {
      
      if ( animator == gameObject.GetComponent<Animator>() ) {

        // Entering the Hide state brings the game camera back before the fade-out completes.
        if ( stateInfo.shortNameHash == hideHash ) {
          EnableGameCamera();
        }
      }
    }

    private void OnAnimationStateExit(Animator animator, AnimatorStateInfo stateInfo) {
      
      if ( animator == gameObject.GetComponent<Animator>() ) {

        // The game camera is turned off only once the Show animation has finished, when the
        // backdrop covers the screen.
        if ( stateInfo.shortNameHash == showHash ) {
          
          DisableGameCamera();
        }
      }
    }

    public void DisableGameCamera() {
      
      // The camera found here is kept in currentCamera, so EnableGameCamera re-enables the same
      // one. If none is found, currentCamera is cleared and re-enabling does nothing.
      Camera gameCamera = RenderUtil.GetGameCamera( true );
      
      if( gameCamera ) {
        
        currentCamera = gameCamera;
        
        gameCamera.enabled = false;
        
        // While the game camera is off, the canvas camera clears only depth; re-enabling sets it
        // back to Skybox.
        GetComponent<Canvas>().worldCamera.clearFlags = CameraClearFlags.Depth;
      }
      else {
        currentCamera = null;
      } 
    }

    public void EnableGameCamera() {
      
      // Now enable the game camera.
      if( currentCamera ) {
        
        currentCamera.enabled = true;
        
        GetComponent<Canvas>().worldCamera.clearFlags = CameraClearFlags.Skybox;
      }
    }

    public void Hide() {
      fadeIn = false;
      
      gameObject.GetComponent<Animator>().SetTrigger( hideHash );
      
      // Fades the gradient from its current colors to alpha 0 over 0.5 seconds while the image
      // alpha falls in Update.
      SetColors(currentColors[0], currentColors[1], currentColors[2], 0.5f, 0f);
    }

    public void SetColors(Color[] colors, float duration, float? overrideAlpha = null) {
      SetColors(colors[0], colors[1], colors[2], duration, overrideAlpha);
    }

    public void SetColors(Color topColor, Color midColor, Color bottomColor, float duration,
        float? overrideAlpha = null) {
      // A duration of 0 writes the colors at once and cancels any running blend.
      if (duration == 0f) {
        currentColors[0] = topColor;
        currentColors[1] = midColor;
        currentColors[2] = bottomColor;
        if (overrideAlpha != null) {
          for (var i = 0; i < 3; i++) {
            currentColors[i].a = (float) overrideAlpha;
          }
        }
        WriteColors(currentColors, backdrop.material);

        isBlendingColors = false;
      } else {
        blendStartTime = Time.time;
        blendStopTime = blendStartTime + duration;
        targetColors[0] = topColor;
        targetColors[1] = midColor;
        targetColors[2] = bottomColor;
        if (overrideAlpha != null) {
          for (var i = 0; i < 3; i++) {
            targetColors[i].a = (float) overrideAlpha;
          }
        }
        // The blend starts from the colors shown now, so a new call made mid-blend continues from
        // there without a jump.
        CopyColors(currentColors, startColors);

        isBlendingColors = true;
      }
    }

    public void ResetColors(float duration) {
      SetColors(defaultColors[0], defaultColors[1], defaultColors[2], duration);
    }

    public void Update() {
      // Alpha changes by 3 per second; a full fade from 1 to 0 takes about a third of a second.
      SetBackDropAlpha( backdropAlpha + Time.deltaTime * 3f * ( fadeIn ? 1 : -1 ) );
      
      // At the end of a fade-out the defaults go back into the material, so the next Show starts
      // from them.
      if (!(fadeIn) && backdropAlpha <= 0f) {
        WriteColors(defaultColors, backdrop.material);
        EnableGameCamera();
        gameObject.SetActive(false);
      }

      if (isBlendingColors) {
        // t is the fraction of the duration that has elapsed. For example, with a start at 10.0
        // and a duration of 0.5, t is 0.5 at time 10.25, halfway between the start and target
        // colors.
        var t = (Time.time - blendStartTime) / (blendStopTime - blendStartTime);
        if (t >= 1f) {
          isBlendingColors = false;
          CopyColors(targetColors, currentColors);
        } else {
          for (var i = 0; i < 3; i++) {
            currentColors[i] = Color.Lerp(startColors[i], targetColors[i], t);
          }
        }
        WriteColors(currentColors, backdrop.material);
      }
    }
    
    private void SetBackDropAlpha( float alpha ) {
      
      Color backdropColor = backdrop.color;
      
      iTween.FadeTo( backdrop.gameObject, 1, 0.25f );
      
      // Alpha is kept within 0 to 1, so Update's step never overshoots and IsDone can compare
      // against the ends.
      backdropAlpha = Mathf.Clamp( alpha, 0f, 1f );
      
      backdropColor.a = backdropAlpha;
      
      backdrop.color = backdropColor;
    }

    public bool IsDone() {
      // True once the fade has reached its end in the current direction: 1 when fading in, 0 when
      // fading out.
      return (fadeIn && backdropAlpha >= 1f || !fadeIn && backdropAlpha <= 0f);
    }
  }
}
