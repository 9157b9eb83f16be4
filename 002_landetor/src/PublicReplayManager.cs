/*
 * Keeps a local list of public replay headers from ReplayService and forwards lookups, deletes and
 * uploads to it. The constructor subscribes to list results before requesting the first list, so
 * the headers fill in asynchronously. Index-based calls read that cached list.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using landetor.Client.Services;
using System.Collections.Generic;
using UnityEngine;
using landetor.GameLogic.Replay;

namespace landetor
{
    public class PublicReplayManager
    {
        readonly GameServices gameServices;
        readonly ReplayService replayService;
        readonly List<ReplayService.ReplayHeaderResponseDto> replayHeaders = new List<ReplayService.ReplayHeaderResponseDto>();

        public PublicReplayManager(GameServices gameServices)
        {
            this.gameServices = gameServices;
            replayService = gameServices.replayService;
            replayService.onListReplaysCompleted += OnListReplays;
            replayService.ListReplays();
        }

        /// <summary>
        /// On error, the previous headers are kept rather than cleared.
        /// </summary>
        private void OnListReplays(List<ReplayService.ReplayHeaderResponseDto> listReplaysResponse, bool error)
        {
            if(!error)
            {
                replayHeaders.Clear();
                replayHeaders.AddRange(listReplaysResponse);
            }
        }

        /// <summary>
        /// index refers to the cached list, so it can be out of range before the first list
        /// arrives. The fetched replay comes back through the callback.
        /// </summary>
        public void GetReplay(int index, ReplayService.GetReplayCompleted getReplayCompletedCallback)
        {
            replayService.GetGameReplay(replayHeaders[index].replayId, getReplayCompletedCallback);
        }

        /// <summary>
        /// Returns the live list, which is replaced in place whenever a new listing arrives.
        /// </summary>
        public List<ReplayService.ReplayHeaderResponseDto> GetReplayHeaders()
        {
            return replayHeaders;
        }

        public void Refresh()
        {
            replayService.ListReplays();
        }

        /// <summary>
        /// The local list is not changed here. Refresh requests a new listing.
        /// </summary>
        public void DeleteReplay(int index)
        {
            replayService.DeleteReplay(replayHeaders[index].replayId);
        }

        public void AddReplay(ReplayData replay)
        {
            // Appends a random number from 0 to 999, e.g. "run-417", so replays with the same name
            // get different names.
            string name = replay.name + "-" + UnityEngine.Random.Range(0, 1000);
            // The header stores the name, the number of recorded entries and the starting level
            // id. It is serialized to JSON separately from the full replay, and both are uploaded
            // under the logged-in user's id.
            ReplayHeaderData replayHeaderData = new ReplayHeaderData(name, replay.record.Count, replay.startState.levelId);

            string header = JsonConvert.SerializeObject(replayHeaderData);
            string data = JsonConvert.SerializeObject(replay);

            replayService.AddReplay(header, gameServices.GetLoginUser().userId, data);
        }
    }
}
