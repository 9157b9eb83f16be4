/*
 * Replaces a skill's targets with a fixed list of cells, one slice of numOfSplits cells per
 * matching attack. The slice index is a counter in the board's customData, keyed by unit type plus
 * "_SPELL" or "_MAIN", so every unit of that type on the board shares it. Once the list runs out,
 * attacks keep their own targets.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.GameLogic.Board.Unit;

namespace landetor.GameLogic.UnitBehavior.Behaviors {
  [Serializable]
  public class OverrideSkillTargetsBehavior : UnitBehavior {
    private readonly OverrideSkillTargetsBehaviorDefinition definition;
    private readonly string spellKey;
    private readonly string mainKey;
    private List<Vector2i> targets = new List<Vector2i>();

    public OverrideSkillTargetsBehavior(OverrideSkillTargetsBehaviorDefinition definition, Unit unit) : base(definition, unit) {
      this.definition = definition;
      // The keys are built from the unit type's string form; each counter is created at 0 only if
      // no earlier unit of the type has created it.
      spellKey = parentUnit.type + "_SPELL";
      mainKey = parentUnit.type + "_MAIN";

      if (!unit.board.customData.ints.ContainsKey(spellKey))
        unit.board.customData.ints.Add(spellKey, 0);

      if (!unit.board.customData.ints.ContainsKey(mainKey))
        unit.board.customData.ints.Add(mainKey, 0);

      GenerateTargets();
    }

    private void GenerateTargets() {
       for (int i = 0; i < definition.targets.Count; i += 2) {
        targets.Add(new Vector2i(definition.targets[i], definition.targets[i + 1]));
      }
    }
    
    public override void PreAttack(SkillProperties properties, bool mainAttack) {
      // Acts only on the kind of attack chosen by definition.mainAttack.
      if (mainAttack && !definition.mainAttack || !mainAttack && definition.mainAttack) return;

      var key = definition.mainAttack ? parentUnit.board.customData.ints[mainKey] : parentUnit.board.customData.ints[spellKey];

      // Example with 6 targets and numOfSplits 2: counter 0 takes cells 0-1, counter 1 takes 2-3,
      // counter 2 takes 4-5. At counter 3, 3*2+2 = 8 > 6, so the method returns with no override
      // and the counter stays at 3.
      if (key * definition.numOfSplits + definition.numOfSplits > targets.Count) return;
      properties.overrideTargets = targets.GetRange(key * definition.numOfSplits, definition.numOfSplits);

      // Advances the shared counter for this attack kind, so the next matching attack takes the
      // next slice.
      if (mainAttack && definition.mainAttack) {
        parentUnit.board.customData.ints[mainKey]++;
      } else if (!mainAttack && !definition.mainAttack) {
        parentUnit.board.customData.ints[spellKey]++;
      }
    }

    public override void OnEvent(string eventName) {
    }
  }
}
