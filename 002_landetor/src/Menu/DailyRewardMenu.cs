/*
 * Drives a modal that shows one reward schedule's rewards as a grid of item icons, marks those
 * already claimed, and lets the player claim the next one through the reward schedule progression.
 * Init must run first, since it stores the services and hooks the swipe-close handler. Show picks
 * the first active schedule, and TryShow picks the first active schedule from a given index that
 * the progression says should be shown; both end in ShowAndUpdate, which rebuilds the icons and
 * refreshes the view. Closing dismisses the current schedule and then tries the schedules after
 * it, so pending schedules appear one after another before the modal hides. Update refreshes
 * labels and buttons every frame from server time and the claim state, which Claim changes from
 * its asynchronous callback.
 */
using System.Collections.Generic;
using landetor.UserProgress;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;
using landetor.Client;
using landetor.Client.Services;
using TeltaRex.Core;
using landetor.Game.Events;
using landetor.Sound;

namespace landetor.Menu
{
    public class DailyRewardMenu : IModal
    {
		public SwipeToClose swipeToClose;

		public Button claimButton;
        public Button nextDayButton;
        public Button resetButton;

        public GameObject lootGrid;
        public Text rewardText;
        public Text infoText;
        public GameObject claimSpinner;
		public GameObject noConnection;
        private MenuSystems _menuSystems;
        private Settings _settings;
		private MenuSetup _menuSetup;
		private RewardScheduleProgression _rewardScheduleProgression;
		private Universe _universe;
		private RewardSchedule _rewardSchedule;
		/// <summary>
		/// Outcome of the latest claim request, reset to None whenever a schedule is shown.
		/// </summary>
		private ClaimState _claimState;
		/// <summary>
		/// Entry i belongs to rewards[i] of the current schedule, and UpdateState indexes it that
		/// way, so CreateRewardIcons must run after every schedule change and before the next
		/// UpdateState.
		/// </summary>
		private readonly List<ItemIcon> _rewardIcons = new List<ItemIcon>();
	    private GameEventService _gameEventService;
        private SoundManager _soundManager;
        private SoundSetup _soundSetup;

	    private enum ClaimState
        {
            None,
            InProgress,
            Success,
            Fail
		}

        public void Init(MenuSystems menuSystems, MenuSetup menuSetup, UserProgression userProgression, Settings settings, Universe universe, SoundManager soundManager, SoundSetup soundSetup)
        {
            _menuSetup = menuSetup;
            _menuSystems = menuSystems;
            _settings = settings;
            _universe = universe;
            _soundManager = soundManager;
            _soundSetup = soundSetup;
            _gameEventService = userProgression.gameServices.gameEventService;
	        _rewardScheduleProgression = userProgression.rewardScheduleProgression;
			gameObject.SetActive(false);
	        // A swipe-close goes through OnClose, which dismisses the schedule and moves on to the
	        // next pending one.
	        swipeToClose.onClose += OnClose;
		}

        public void Show()
		{
            var serverTimeUtc = TimeManager.ServerTimeUtc();
            // Falls back to the first schedule when none is active at server time, so at least one
            // schedule must exist.
            _rewardSchedule = _universe.rewardSchedules[0];

            for (int i = 0; i < _universe.rewardSchedules.Count; i++)
            {
                var schedule = _universe.rewardSchedules[i];
	            if (schedule.IsActive(serverTimeUtc))
	            {
		            _rewardSchedule = schedule;
					break;
	            }
            }

	        ShowAndUpdate();
        }

		private void Show(RewardSchedule rewardSchedule)
        {
            _rewardSchedule = rewardSchedule;
			ShowAndUpdate();
        }

		private void ShowAndUpdate()
		{
			swipeToClose.Open(true, false);
			_menuSystems.modalManager.ShowDirection(this, 150, false, UIUtils.Direction.Down);
			CreateRewardIcons();
			// Resetting here keeps a previous schedule's success or failure text from carrying
			// over.
			_claimState = ClaimState.None;
			UpdateState();
		}

		/// <summary>
		/// The index lets Hide continue the search after the schedule just closed. Returns false
		/// while locked or while a claim is pending, so the view is not switched before the claim
		/// callback sets its state.
		/// </summary>
		public bool TryShow(int index = 0)
        {
            if (!_rewardScheduleProgression.IsUnlocked())
            {
                return false;
            }

            if (_claimState == ClaimState.InProgress)
            {
                return false;
            }

            var serverTimeUtc = TimeManager.ServerTimeUtc();
            for (int i = index; i < _universe.rewardSchedules.Count; i++)
            {
                var schedule = _universe.rewardSchedules[i];
                if (schedule.IsActive(serverTimeUtc) && _rewardScheduleProgression.ShouldShowDailyReward(serverTimeUtc, schedule))
                {
                    Show(schedule);
                    return true;
                }
            }

			return false;
        }

		private void OnClose()
		{
			_rewardScheduleProgression.DismissReward(_rewardSchedule);
			Hide();
		}

		private void Hide()
        {
	        // Stays 0 when there is no current schedule or it is not in the list, so the search
	        // restarts from the first schedule.
	        int index = 0;
	        if (_rewardSchedule != null)
	        {
		        for (int i = 0; i < _universe.rewardSchedules.Count; i++)
		        {
			        if (_rewardSchedule == _universe.rewardSchedules[i])
			        {
				        // For example, closing the schedule at position 1 resumes the search at
				        // position 2.
				        index = i + 1;
						break;
			        }
		        }
	        }

            if (!TryShow(index))
            {
                // Only when no later schedule needs showing does the modal slide out upward.
                UIUtils.Hide(this, UIUtils.Direction.Up);
            }
        }

		public void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape follows the same path as a swipe-close.
				swipeToClose.Hide();
				OnClose();
			}

			// Runs every frame so the countdown and online state stay current.
			UpdateState();
		}

		private void UpdateState()
        {
            if (_rewardSchedule != null)
            {
                var serverTimeUtc = TimeManager.ServerTimeUtc();

                var rewardScheduleProgressionData = _rewardScheduleProgression.GetRewardScheduleProgressionData(_rewardSchedule);
                int numClaimedScheduledRewards = _rewardScheduleProgression.GetNumClaimedScheduledRewards(serverTimeUtc, _rewardSchedule, rewardScheduleProgressionData);

                int slot = _rewardSchedule.GetSlot(serverTimeUtc);

                var outOfRewards = numClaimedScheduledRewards >= _rewardSchedule.rewards.Count;
                // True only when the claimed count exceeds the zero-based slot: 3 claimed on slot
                // 1 gives 2 > 0, true; 1 claimed on slot 1 gives false.
                var missedSomeRewards = (numClaimedScheduledRewards - slot) > 0;

                // In cheat mode a claim is also allowed when claims are ahead of the slot and
                // rewards remain.
                var canClaim = _rewardScheduleProgression.CanClaimScheduledReward(serverTimeUtc, _rewardSchedule, rewardScheduleProgressionData) ||
                               (!outOfRewards && missedSomeRewards && _settings.IsCheatMode());

                var timeToNextSlot = _rewardSchedule.GetTimeToNextSlot(serverTimeUtc);

                var rewards = _rewardSchedule.rewards;
                for (int i = 0; i < rewards.Count; i++)
                {
                    var rewardIcon = _rewardIcons[i];
                    rewardIcon.check.SetActive(i < numClaimedScheduledRewards);

                    // Only the first unclaimed icon is highlighted, and only when a claim is
                    // possible.
                    if (i == numClaimedScheduledRewards && canClaim)
                    {
                        rewardIcon.Select();
                    }
                    else
                    {
                        rewardIcon.Deselect();
                    }
                }

				var isOnline = _gameEventService.IsOnline();
				noConnection.SetActive(!isOnline && _claimState != ClaimState.InProgress);
                claimSpinner.SetActive(_claimState == ClaimState.InProgress);
				// Claiming needs both a claimable reward and a connection.
				claimButton.interactable = canClaim && isOnline;

				if (canClaim)
                {
                    // With 2 rewards claimed this reads "Claim reward 3".
                    rewardText.text = "Claim reward " + (numClaimedScheduledRewards + 1);
                }
                else
                {
                    rewardText.text = "Claimed rewards " + numClaimedScheduledRewards;
                }
                // The slot is zero-based, so slot 0 shows "Day 1".
                infoText.text = "Day " + (slot + 1);

                if (!isOnline)
                {
                    if (_claimState == ClaimState.InProgress)
                    {
                        infoText.text += "\n\nClaiming reward...";
                    }
					else
					{
						infoText.text += "\n\nConnecting...";
					}
                }
				else
				{
					if (_claimState == ClaimState.Fail || _claimState == ClaimState.InProgress)
					{
						infoText.text += "\n\nFailed to claim reward!";
					}
					else if (_claimState == ClaimState.Success)
					{
					    infoText.text += "\n\nReward claimed!";
					}

					if (!canClaim)
					{
						// The countdown is built from the TimeSpan's hour, minute and second
						// components.
						infoText.text += "\n\nNext reward in\n" + timeToNextSlot.Hours + "h " + timeToNextSlot.Minutes + "m " + timeToNextSlot.Seconds + "s";
					}
				}

                // The cheat next-day button works only when nothing is claimable and claims are
                // not ahead of the slot.
                nextDayButton.interactable = !canClaim && !missedSomeRewards;
            }

            // The cheat buttons follow the cheat setting even when no schedule is set.
            nextDayButton.gameObject.SetActive(_settings.IsCheatMode());
            resetButton.gameObject.SetActive(_settings.IsCheatMode());
        }

        private void CreateRewardIcons()
        {
            // Old icons are destroyed and the list cleared so switching schedules does not stack
            // icons.
            lootGrid.DestroyChildren();

	        _rewardIcons.Clear();
			if (_rewardSchedule != null)
            {
                var rewards = _rewardSchedule.rewards;
                for (int i = 0; i < rewards.Count; i++)
                {
                    var reward = rewards[i];

					var itemIcon = _menuSetup.AddItemToGrid(lootGrid.transform, reward.item.GetExperimentItem(), reward.amount, _menuSystems.ItemCardPopup, true, false);

					// Each icon takes this modal's canvas sorting layer so it draws together with
					// the modal.
					var sortingLayerID = gameObject.GetComponent<Canvas>().sortingLayerID;
	                itemIcon.transform.SetSortingLayer(sortingLayerID);
					_rewardIcons.Add(itemIcon);
                }
            }
        }

        public void Cheat_NextDailyReward()
        {
            // After the cheat changes progression, the view is refreshed at once and red-dot
            // indicators are asked to update.
            _rewardScheduleProgression.Cheat_NextScheduledReward(_rewardSchedule);
            UpdateState();
            GlobalEvents.RequestRedDotUpdate();
        }

        public void Cheat_ResetDailyRewardSchedule()
        {
            // Same refresh pattern as the next-day cheat, applied to the current schedule.
            _rewardScheduleProgression.Cheat_ResetRewardSchedule(_rewardSchedule);
            UpdateState();
            GlobalEvents.RequestRedDotUpdate();
        }

        public void Claim()
        {
            // Set before the request so the spinner shows and TryShow refuses to switch schedules
            // until the callback runs.
            _claimState = ClaimState.InProgress;

			_rewardScheduleProgression.ClaimScheduledReward(_rewardSchedule, (response, failure) =>
            {
                // A null failure means the claim succeeded.
                if (failure == null)
				{
					GlobalEvents.RequestRedDotUpdate();

					_claimState = ClaimState.Success;

		            // The sound plays only if the modal is still visible when the response
		            // arrives.
		            if (gameObject.activeSelf)
		            {
			            _soundManager.PlaySoundEvent(_soundSetup.claimDailyRewardSoundEvent);
		            }
				}
                else
                {
                    _claimState = ClaimState.Fail;
                }

				// If the modal was closed while waiting, the result is reported as a five-second
				// notification instead.
				if (!gameObject.activeSelf)
                {
                    if (failure == null)
                    {
                        _menuSystems.NotificationView.ShowNotification("Claimed daily reward", 5f);
                    }
                    else
                    {
	                    _menuSystems.NotificationView.ShowNotification("Failed to claim daily reward", 5f);
                    }
                }                
            }, _settings.IsCheatMode());
        }
    }
}
