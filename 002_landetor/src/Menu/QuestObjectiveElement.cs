/*
 * Shows one objective's progress as text, coloured as completed when the quest's progress is
 * marked completed.
 */
using landetor.Content;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class QuestObjectiveElement : MonoBehaviour {
      public Text text;
      public Color completedColor;
      public Outline outline;
      public Color completedOutlineColor;

      public void Init(QuestObjective objective, UserProgression userProgression, UserProgressionData.QuestProgressionData.QuestProgress questProgress) {
         // Completion comes from the whole quest's progress, not from this objective alone.
         bool completed = questProgress != null && questProgress.completed;

         text.text = string.Empty;

         if(completed) {
            text.color = completedColor;
         }

         if(outline) {
            outline.effectColor = completedOutlineColor;
         }

         // Types with no case here, such as complete-all-dailies, unit upgrade and Undefined,
         // leave the text empty.
         switch(objective.questObjectiveType) {
            case QuestObjective.QuestObjectiveType.PlayLocations: {
               int numberCompletedLocations = 0;
               if(questProgress != null) {
                  numberCompletedLocations = questProgress.numCompletedLocations;
               }
               // Location counts are not capped, so 8 of 5 shows 8/5.
               text.text = numberCompletedLocations + "/" + objective.completeNumLocations;
               break;
            }
            case QuestObjective.QuestObjectiveType.KillEnemyUnitTypes: {
               int killCount = 0;
               if(questProgress != null) {
                  questProgress.killedUnits.TryGetValue(objective.killEnemy.data.id, out killCount);
               }
               // Kills are capped at the target, so 7 kills of 5 show 5/5.
               text.text = Mathf.Min(objective.killCount, killCount) + "/" + objective.killCount;
               break;
            }
            case QuestObjective.QuestObjectiveType.ReachPlayerLevel: {
               text.text = "Reach level " + objective.reachPlayerLevel;
               break;
            }
            case QuestObjective.QuestObjectiveType.RaidLocation: {
               int numRaids = 0;
               if(questProgress != null) {
                  numRaids = questProgress.numRaids;
               }
               // Mathf.Min with a single value returns it unchanged, so 5 raids of 3 show 5/3.
               text.text = Mathf.Min(numRaids) + "/" + objective.raidCount;
               break;
            }
         }
      }
   }
}
