/*
 * Runs a modal that lists shared replays held by a PublicReplayManager and lets the player play,
 * upload, delete or validate them. Populate turns each replay header into a grid button whose
 * click records its list index, and Play, Delete and Test then act on that index. Uploads and
 * refreshes go through a coroutine that waits, asks the manager to refresh, and rebuilds the list
 * after a fixed pause. Meanwhile the input field serves as a status line.
 */
using System.Collections;
using System.Collections.Generic;
using landetor.Client.Services;
using landetor.Common;
using landetor.Game.Events;
using landetor.GameLogic.Replay;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class PublicReplaysMenu : IModal{
      private readonly List<GameObject> entries = new List<GameObject>();
      public GameObject elementPrefab;
      public GameObject grid;
      public InputField inputField;

      public Text selectedStats;
      public Text unsavedStats;

      /// <summary>
      /// Index into the manager's header list, with -1 meaning none. Delete and Test do nothing
      /// while it is negative, and Show, Hide and Delete reset it.
      /// </summary>
      private int selectedReplayIndex = -1;

      /// <summary>
      /// Both OnItemClicked and Populate write it, so after a rebuild it holds the last listed
      /// header, not the selected one.
      /// </summary>
      private ReplayHeaderData selectedReplayHeader;

      private MenuSystems menuSystems;
      private PublicReplayManager publicReplayManager;

      private VoidFunction hideCallback;

      public void Init(MenuSystems menuSystems, PublicReplayManager publicReplayManager) {
         this.publicReplayManager = publicReplayManager;
         this.menuSystems = menuSystems; 
         gameObject.SetActive(false);
      }

      public void Show(VoidFunction hideCallback = null) {
         this.hideCallback = hideCallback;

         menuSystems.modalManager.Show(this, 0);

         selectedReplayIndex = -1;
         selectedStats.text = "-";
         inputField.text = string.Empty;
         Populate();
      }

      private void Hide() {
         selectedReplayIndex = -1;
         UIUtils.Hide(this);
         if(hideCallback != null) {
            hideCallback();
         }
      }

      public void SetReplayManager(ReplayManager replayManager) {
      }

      public void OnBackButton() {
         Hide();
      }

      public void OnPlayButton() {
         publicReplayManager.GetReplay(selectedReplayIndex, (response, error) => {
            // On error nothing is started, but the menu hides in either case.
            if(!error) {
               ReplayData replayData = (ReplayData)Newtonsoft.Json.JsonConvert.DeserializeObject(response.replayData, typeof(ReplayData));

               // Holding Control when the response arrives also saves the downloaded replay to a
               // fixed path.
               if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
                  TeltaRex.Core.SaveLoading.SaveLoad.SaveJson("Replays/downloaded.json", replayData);
               }

               GlobalEvents.StartReplay(replayData);
            }

            Hide();
         });
      }

      public void OnAddButton() {
         if(!string.IsNullOrEmpty(inputField.text)) {

            // Sends whatever replay is stored at the local instant path, renamed to the typed
            // text. The field then doubles as a status line.
            ReplayData replayData = ReplayManager.LoadReplay("Replays/instant.json");
            replayData.name = inputField.text;
            publicReplayManager.AddReplay(replayData);
            inputField.text = "SENDING...";
            Globals.Get().StartChildCoroutine(RefreshView(1.5f));
         }
      }

      public void OnRefreshButton() {
         Globals.Get().StartChildCoroutine(RefreshView(0));
      }

      /// <summary>
      /// Waits the given delay, requests a refresh, waits a fixed 1.5 s, then rebuilds from
      /// whatever headers the manager holds; the refresh itself is not awaited. An upload therefore
      /// rebuilds after 1.5 + 1.5 = 3 s.
      /// </summary>
      private IEnumerator RefreshView(float delay) {
         yield return new WaitForSeconds(delay);
         publicReplayManager.Refresh();
         inputField.text = "RECEIVING...";
         yield return new WaitForSeconds(1.5f);
         inputField.text = string.Empty;
         Populate();
      }

      public void OnDeleteButton() {
         if(selectedReplayIndex >= 0) {
            publicReplayManager.DeleteReplay(selectedReplayIndex);
            selectedReplayIndex = -1;
            selectedStats.text = "-";
            OnRefreshButton();
         }
      }

      public void OnTestButton() {
         if(selectedReplayIndex >= 0) {
            ReplayValidator2 validator = new ReplayValidator2();


            publicReplayManager.GetReplay(selectedReplayIndex, (response, error) => {
               if(!error) {
                  ReplayData replayData = (ReplayData)Newtonsoft.Json.JsonConvert.DeserializeObject(response.replayData, typeof(ReplayData));
                  validator.Validate(replayData);
               }
            });
         }
      }

      private void OnItemClicked(int index) {
         selectedReplayIndex = index;
         selectedReplayHeader = (ReplayHeaderData)Newtonsoft.Json.JsonConvert.DeserializeObject(publicReplayManager.GetReplayHeaders()[index].replayHeaderData, typeof(ReplayHeaderData));
         selectedStats.text = selectedReplayHeader.replayName +" : " + selectedReplayHeader.movesCount + " actions\nlvl:" + selectedReplayHeader.levelId;     
      }

      public void Populate() {

         ReplayData replayData = ReplayManager.LoadReplay("Replays/instant.json");
         unsavedStats.text = replayData.record.Count + " moves on " + replayData.startState.levelId;

         for(int i = 0; i < entries.Count; i++) {
            Destroy(entries[i]);
         }

         entries.Clear();

         for(int i = 0; i < publicReplayManager.GetReplayHeaders().Count; i++) {
            // Each iteration gets its own copy, so each listener captures its own index rather
            // than the final loop value.
            int replayIndex = i;

            Button button = RenderUtil.InstantiatePrefab<Button>(elementPrefab, grid.transform, -1);
            button.onClick.AddListener(() => OnItemClicked(replayIndex));

            entries.Add(button.gameObject);
            Text text = button.gameObject.GetComponentInChildren<Text>();

            selectedReplayHeader = (ReplayHeaderData)Newtonsoft.Json.JsonConvert.DeserializeObject(publicReplayManager.GetReplayHeaders()[i].replayHeaderData, typeof(ReplayHeaderData));
            string name = selectedReplayHeader.replayName;
            // Cuts the display name at its last hyphen, so "run-a-12" shows as "run-a"; a name
            // without a hyphen is kept whole.
            int lastIndexOfSpace = name.LastIndexOf("-");
            name = lastIndexOfSpace == -1 ? name : name.Substring(0, lastIndexOfSpace);
            text.text = name;
         }
      }

   }
}
