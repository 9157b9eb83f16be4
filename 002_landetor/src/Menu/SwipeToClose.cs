/*
 * Slides a panel along local y between its open position and a closed position height units above
 * or below, following touch drags and finishing with curve-driven animations. Input arrives as
 * OnDown, OnDrag and OnUp, either from Update polling SPInput or from a close area; OnUp picks
 * Open or Close from a tap, the drag velocity or how far open the panel is. Close and Open only
 * set flags and a start time; Update then blends from the drag velocity into the curve over 0.3
 * seconds and deactivates the object when a close ends. SetPosition keeps openFraction and
 * background alpha in step with every move.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TeltaRex.Core.Logging;

namespace landetor.Menu
{
	public class SwipeToClose : MonoBehaviour {		
		public bool fullScreen = true;

		public float height = 1800;
		public float bounceLength = 50;

		public UIUtils.Direction origin = UIUtils.Direction.Up;

		public float velocityThreshold = 100;
		/// <summary>
		/// At 0.1 a slow release keeps the panel open only when openFraction is above 0.9.
		/// </summary>
		private float closeOnReleaseThreshold = 0.1f;

		private AnimationCurve openCurve, closeCurve;

		private Vector3 openPosition;
		private float blend, velocity, clickTime;
		private bool down, closeAreaDown, opening, closing;

		private float openFraction;
		private float animationTime;
		private float latestDelta;
		private float totalMoved;
		private bool swipeEnabled = true;

		private CanvasScaler canvasScaler;

		/// <summary>
		/// Reused buffer; only y is ever set, so x and z stay zero and the closed position differs
		/// from the open one only in y.
		/// </summary>
		private Vector3 closedWorker = new Vector3();
		
		public List<Image> fadingBackgrounds;
		public VoidFunction onClose;
		/// <summary>
		/// Taken from the first background; every background's alpha is scaled from this one value.
		/// </summary>
		private float startAlpha;

		public void Awake() {

			if (fadingBackgrounds.Count > 0) {
				startAlpha = fadingBackgrounds[0].color.a;
			}

			openPosition = transform.localPosition;

			Animator animator = gameObject.GetComponent<Animator>();
			if (animator != null) {
				SPLogger.LogWarning("SwipeToClose on the same object as an animator, the animator will likely rule this menu");
			}

    		closeCurve = landetor.Globals.Get().menuSetup.swipeToCloseCurve;
    		openCurve = landetor.Globals.Get().menuSetup.swipeToOpenCurve;
		}
		
		public void Start() {
			canvasScaler = UIUtils.FindFirstComponentInParents<CanvasScaler>(transform);
		}

		public void SetEnabled(bool enabled) {

			swipeEnabled = enabled;
		}

		private Vector3 GetClosedPosition() {
			
			closedWorker.y = origin == UIUtils.Direction.Up ? height : -height;
			return openPosition + closedWorker;
		}
		
		private void Move(float deltaY) {
			
			Vector3 newPosition = transform.localPosition;
			newPosition.y += deltaY;
			SetPosition(newPosition);
		}
		
		private void SetPosition(Vector3 pos) {
			
			pos.z = transform.localPosition.z;
			transform.localPosition = pos;
			
			// 1 at the open position and 0 at the closed one: with open y 0, closed y 1800 and the
			// panel at 450, this gives 1 - 0.25 = 0.75; dragging past open gives values above 1.
			openFraction = 1 - ((transform.localPosition.y - openPosition.y) / (GetClosedPosition().y - openPosition.y));

			for (int i = 0; i < fadingBackgrounds.Count; i++) {
				Color tempColor = fadingBackgrounds[i].color;
				tempColor.a = openFraction * startAlpha;
				fadingBackgrounds[i].color = tempColor;
			}
		}

		public void OnDownCloseArea(bool swipe) {
			if (!swipe) {
				clickTime = 0f;
				closeAreaDown = true;
			}
			OnDown();
		}

		public void OnDown() {
			totalMoved = 0;
			velocity = 0;
			down = true;
			latestDelta = 0;
		}

		public void OnUp() {
			
			if (down && swipeEnabled) {
				blend = 0;
				
				// A tap on the close area closes it: pressed without the swipe flag, released
				// within 0.4 seconds and moved less than 50 units.
				if (closeAreaDown && clickTime <= 0.4f && totalMoved < 50.0f) {
					Close();
				}
				else if (velocity > velocityThreshold) {
					
					// Zoomed down, swiping down
					if (origin == UIUtils.Direction.Up) {
						Close();
					} else {
						Open();
					}
				}
				else if (velocity < -velocityThreshold) {
					
					// Zoomed down, swiping up
					if (origin == UIUtils.Direction.Up) {
						Open();
					} else {
						Close();
					}
				}
				else {
					velocity = 0;
					if (openFraction > 1 - closeOnReleaseThreshold) {
						Open();
					} else {
						Close();
					}
				}
			}
			down = false;
			closeAreaDown = false;
		}

		public void OnDrag(Vector2 delta) {
			if (swipeEnabled) {
				// Converts screen pixels to reference units: a reference height of 1920 on a 960
				// pixel screen doubles the delta.
				float referenceScaleMultiplier = canvasScaler ? canvasScaler.referenceResolution.y / Screen.height : 1f;
				latestDelta = delta.y * referenceScaleMultiplier;

				totalMoved += Mathf.Abs(latestDelta);
				float disp = origin == UIUtils.Direction.Up ? openPosition.y - transform.localPosition.y : transform.localPosition.y - openPosition.y;
				// disp is how far the panel is past its open position, away from closed; at disp
				// 25 the factor is 0.5, so a 10 unit drag moves 5, or 7.5 when dragging back
				// toward closed, where the factor is halved.
				float factor = Mathf.Clamp(disp / bounceLength, 0, 0.99f);
				if ((latestDelta > 0 && origin == UIUtils.Direction.Up) || (latestDelta < 0 && origin == UIUtils.Direction.Down)) {
					factor *= 0.5f;
				}
				latestDelta -= latestDelta * factor;
				Move(latestDelta);
			}
		}

		void Update() {

			// A touch not yet ended counts as held; with fullScreen any touch starts a press,
			// otherwise only OnDown from outside does.
			if (SPInput.touchCount > 0 && SPInput.touches[0].phase != TouchPhase.Ended) {
				if (down) {
					SPTouch touch = SPInput.touches[0];
					OnDrag(touch.delta);
				} else if (fullScreen) {
					OnDown();
				}
			} else if (down) {
				OnUp();
			}

			if (down) {
				clickTime += Time.deltaTime;
			}

			// velocity is the last drag delta, so it is in units per frame, not per second.
			velocity = latestDelta;
			
			if (closing || opening) {
				
				float blendDuration = 0.3f;
				blend = Mathf.Min(1, blend + Time.deltaTime * (1 / (blendDuration)));
				AnimationCurve curve = closing ? closeCurve : openCurve;
				
				animationTime += Time.deltaTime;

				// The animation runs until the curve's last key time is reached and the blend is
				// full; curve value 1 means open and 0 means closed.
				if (animationTime < curve[curve.length - 1].time || blend < 1) {
					
					float factor = curve.Evaluate(animationTime);
					float targetPos = (factor * openPosition.y) + (1 - factor) * (GetClosedPosition().y);
					float delta = targetPos - transform.localPosition.y;

					// At blend 0.5 the step is half the old drag velocity plus half the distance
					// to the curve target.
					float scrollDelta = (1 - blend) * velocity + blend * delta;

					Move(scrollDelta);
				}
				else {
					if (closing) {
						gameObject.SetActive(false);
					}
					SetPosition(closing ? GetClosedPosition() : openPosition);
							
					closing = false;
					opening = false;
				}
			}
		}

		public void Hide() {
			Close(false);
		}

		public bool IsHiding() {
			return closing;
		}

		public bool IsOpening() {
			return opening;
		}

		private void Close(bool callback = true) {
			if (callback && onClose != null) {
				onClose();
			}
			// Starts partway along the curve: at openFraction 0.75 the close begins a quarter of
			// the way to the curve's end time.
			animationTime = closeCurve[closeCurve.length - 1].time * (1 - openFraction);
			blend = 0;
			closing = true;
			opening = false;
		}

		public void Open(bool forceFromClosed = false, bool instant = false) {
			
			if (forceFromClosed) {
				openFraction = 0;
    			SetPosition(GetClosedPosition());
			}
			else if (instant) {
				openFraction = 1;
    			SetPosition(openPosition);
			}
			
			// Only an openFraction other than exactly 1 starts an animation, so instant opening,
			// which sets it to 1, snaps without animating.
			if (openFraction < 1 || openFraction > 1) {
				animationTime = openCurve[openCurve.length - 1].time * openFraction;
				blend = 0;
				opening = true;
				closing = false;
			}
		}
	}
}
