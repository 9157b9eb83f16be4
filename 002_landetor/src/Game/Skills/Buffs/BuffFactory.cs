/*
 * Builds runtime buffs from buff definition assets. It looks up the definition's exact runtime
 * type in a dictionary of builder functions, which is filled when the single shared instance is
 * first created. Get creates that instance lazily. CreateBuff then dispatches to the matching
 * private builder, which casts the definition and constructs the buff for the target unit with the
 * skill's properties.
 */
namespace landetor.Game.Skills.Buffs {
    using System;
    using System.Collections.Generic;

    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;
    
    using Buffs;

    public class BuffFactory {
        private static BuffFactory factory;

        /// <summary>
        /// Keys are exact types, so a subclass of a registered definition type is not matched.
        /// </summary>
        private readonly Dictionary<Type, Func<BuffDefinition, Unit, SkillProperties, IBuff>> map = 
            new Dictionary<Type, Func<BuffDefinition, Unit, SkillProperties, IBuff>>();

        private BuffFactory() {
            map.Add(typeof(DotBuffDefinition), CreateDotBuff);
            map.Add(typeof(StatBuffDefinition), CreateStatBuff);
            map.Add(typeof(CritDebuffDefinition), CreateCritBuff);
        }

        public static BuffFactory Get()
        {
            if(factory == null)
            {
                factory = new BuffFactory();
            }

            return factory;
        }

        public IBuff CreateBuff(BuffDefinition definition, Unit target, SkillProperties skillProperties) {
            IBuff buff = null;
            if (map.ContainsKey(definition.GetType())) {                
                buff = map[definition.GetType()](definition, target, skillProperties);
            }

            // Returns null for any unregistered definition type, so callers must check the result.
            return buff;
        }

        private IBuff CreateDotBuff(BuffDefinition definition, Unit target, SkillProperties skillProperties) {
            IBuff buff = new DotBuff((DotBuffDefinition) definition, target, skillProperties);
            return buff;
        }
        private IBuff CreateStatBuff(BuffDefinition definition, Unit target, SkillProperties skillProperties) {
            IBuff buff = new StatBuff((StatBuffDefinition)definition, target, skillProperties);
            return buff;
        }
        private IBuff CreateCritBuff(BuffDefinition definition, Unit target, SkillProperties skillProperties) {
            IBuff buff = new CritDebuff((CritDebuffDefinition)definition, target, skillProperties);
            return buff;
        }
    }
}
