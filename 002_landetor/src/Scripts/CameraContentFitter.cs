/*
 * Fits an orthographic camera so the visible half-width equals contentSize, and redoes the math
 * only when the screen size or contentSize changes. With clip on, the size comes from the target
 * aspect, and the viewport is shrunk and centred to letterbox or pillarbox any mismatch. With clip
 * off, the viewport stays full screen and the size follows the window aspect. With scaleGrid off,
 * the size is pinned to 14.1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Scripts
{
    public class CameraContentFitter : MonoBehaviour
    {
        public int targetWidth = 640;
        public int targetHeight = 1136;
        public bool scaleGrid = true;
        public bool clip;

        public float contentSize = 10f;

        private int screenWidth;
        private int screenHeight;

        private float currentContentSize;

        private Camera camera;

        void Awake()
        {
            camera = GetComponent<Camera>();
        }

        public void SetContentSize(float contentSize, bool scaleGrid)
        {
            this.contentSize = contentSize;
            this.scaleGrid = scaleGrid;
            // Calls Update directly, so the new size applies at once rather than on the next
            // frame.
            Update();
        }

        void Update()
        {
            if (scaleGrid)
            {
                // Check if new bounds, need to update the size
                if (screenWidth != Screen.width || screenHeight != Screen.height || this.contentSize != currentContentSize)
                {
                    // compute the proportional scaling
                    screenWidth = Screen.width;
                    screenHeight = Screen.height;
                    currentContentSize = contentSize;

                    var targetAspect = (float)targetWidth / (float)targetHeight;
                    var windowAspect = (float)Screen.width / (float)Screen.height;
                    // A value above 1 means the window is wider than the target; e.g. 1536x2048
                    // against 640x1136 gives 0.75 / 0.563 ≈ 1.33.
                    var scaleheight = windowAspect / targetAspect;

                    var scalewidth = 1f / scaleheight;
                    
                    if (clip) {
                            camera.orthographicSize = (1f / targetAspect) * (contentSize);
                    } else {

                            camera.orthographicSize = (1f / windowAspect) * (contentSize);
                            if (scaleheight > 1f) {
                                // Wider windows keep the target's height instead, so the extra
                                // width shows more of the scene at the sides.
                                camera.orthographicSize *= scaleheight;
                            }
                    }

                    // determines which viewport gets clipped away for feeling in blanks
                    Rect cameraRect = camera.rect;

                    if (clip)
                    {
                        // A taller window keeps full width with a shorter centred viewport, and a
                        // wider one keeps full height with a narrower viewport.
                        if (scaleheight < 1f)
                        {
                            scalewidth = 1f;
                        }
                        else
                        {
                            scaleheight = 1f;
                        }
                    }
                    else
                    {
                        scalewidth = scaleheight = 1f;
                    }
                    
                    cameraRect.width = scalewidth;
                    cameraRect.height = scaleheight;
                    // Centres the rect; e.g. width 0.75 gives x = 0.125.
                    cameraRect.x = (1f - scalewidth) / 2f;
                    cameraRect.y = (1f - scaleheight) / 2f;

                    camera.rect = cameraRect;
                }
            }
            else {
                camera.orthographicSize = 14.1f;
            }
        }
    }
}
