/*
 * Drives a unit summon presentation on a Unity object. Init stores the menu services and
 * subscribes to the shared animation state callbacks, and it must run before StartSequence, which
 * needs those services to tint the backdrop. StartSequence stores the unit, resets the one-shot
 * flags, fades the post-game backdrop to the unit's element colours, fires the animator trigger
 * and arms a countdown. Each frame, Update counts down, dims the UI while the sequence runs, and
 * performs the unlock and crystal break once each when their public flags turn on. The backdrop
 * colours fade back when this object's Animator enters the end state.
 */
using UnityEngine;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Menu;
using landetor.Scripts;

namespace landetor
{
	public class UnitSummoningSequence : MonoBehaviour
	{
		public Animator summonSequenceAnimator;
		public Animator crystalAnimator;
		public float summonSequenceDuration = 8;
		public GameObject crystalIntact;
		public GameObject crystalCracked;
		public CanvasGroup uiGroup;
		public float bgAlpha;

		/// <summary>
		/// The public flags are set from outside; each paired private flag latches so its action
		/// runs only once per sequence, until Reset clears both.
		/// </summary>
		public bool triggerUnlock = false;
		bool didTriggerUnlock = false;
		public bool breakCrystal = false;
		bool didBreakCrystal = false;

		public float backgroundFadeDuration;

		UnitType unitType;
		UnitViewDefinition unitView;
		UnitCardLock unitLock;
		Renderer crystalIntactRenderer;
		Renderer[] crystalCrackedRenderer;
		MenuSystems menuSystems;
		MenuSetup menuSetup;

		public void Init(MenuSystems menuSystems, MenuSetup menuSetup)
		{
			this.menuSystems = menuSystems;
			this.menuSetup = menuSetup;

			Scripts.AnimationStateCallback.OnAnimationStateEnter += OnAnimationStateEnter;
			Scripts.AnimationStateCallback.OnAnimationStateExit += OnAnimationStateExit;
		}

		/// <summary>
		/// This hash is compared with AnimatorStateInfo.shortNameHash, so it matches the state name
		/// without its layer path.
		/// </summary>
		static readonly int summoningEndHash = Animator.StringToHash("UI_SummonUnitSequence_End");

		void Start()
		{
		}

		/// <summary>
		/// Seconds left in the sequence; zero or below means idle.
		/// </summary>
		float time;

		// Update is called once per frame
		void Update()
		{
			if (time > 0)
			{
				time -= Time.deltaTime;
				// For example, with a duration of 8 the countdown passes zero after about 8
				// seconds of frames. Disabling the component then stops Update and makes IsRunning
				// false.
				if (time <= 0) { enabled = false; }
			}

			if (uiGroup)
			{
				// For example, a bgAlpha of 0.3 shows the UI at alpha 0.7 during the sequence.
				if (IsRunning()) { uiGroup.alpha = 1 - bgAlpha; }
				else { uiGroup.alpha = 1; }
			}

			if (triggerUnlock && !didTriggerUnlock)
			{
				if (unitView) { unitView.TriggerUnlocked(); }
				// Only unitView is null-checked here, so a lock must have been passed to
				// StartSequence before triggerUnlock is set.
				unitLock.Unlock();
				didTriggerUnlock = true;
			}
			if (breakCrystal && !didBreakCrystal)
			{
				crystalIntact.SetActive(false);
				crystalCracked.SetActive(true);
				didBreakCrystal = true;
			}
		}

		public void StartSequence(UnitType unitType, UnitViewDefinition unitView, UnitCardLock unitLock)
		{
			enabled = true;

			this.unitType = unitType;
			this.unitView = unitView;
			this.unitLock = unitLock;

			Reset();

			BlendBackgroundToUnitColor();

			summonSequenceAnimator.SetTrigger("Start");

			crystalIntactRenderer = crystalIntact.GetComponent<Renderer>();
			crystalCrackedRenderer = crystalCracked.GetComponentsInChildren<Renderer>();
			// Every cracked piece gets the intact crystal's runtime material, so the broken
			// crystal looks the same as the whole one.
			foreach (Renderer r in crystalCrackedRenderer) { r.sharedMaterial = crystalIntactRenderer.material; }


			time = summonSequenceDuration;
		}

		public void Reset()
		{
			triggerUnlock = false;
			breakCrystal = false;

			didTriggerUnlock = false;
			didBreakCrystal = false;

			crystalIntact.SetActive(true);
			crystalCracked.SetActive(false);
		}

		public bool IsRunning()
		{
			return (time > 0) && enabled;
		}

		void BlendBackgroundToUnitColor()
		{
			UnitElement e = unitType.data.element;
			menuSystems.PostGameBackdrop.SetColors(menuSetup.GetSummonBackgroundTopColor(e),
			                                       menuSetup.GetSummonBackgroundMiddleColor(e),
			                                       menuSetup.GetSummonBackgroundBottomColor(e),
			                                       backgroundFadeDuration);
		}

		void OnAnimationStateEnter(Animator animator, AnimatorStateInfo stateInfo)
		{
			// GetComponent is looked up on every callback, so only the Animator on this same
			// GameObject counts, not summonSequenceAnimator or crystalAnimator unless they live
			// here.
			if (animator == gameObject.GetComponent<Animator>() && stateInfo.shortNameHash == summoningEndHash)
			{
				menuSystems.PostGameBackdrop.ResetColors(backgroundFadeDuration);
			}
		}

		void OnAnimationStateExit(Animator animator, AnimatorStateInfo stateInfo)
		{

		}
	}
}
