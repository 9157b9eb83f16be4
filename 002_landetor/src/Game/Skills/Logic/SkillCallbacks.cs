/*
 * Callback signatures raised when a skill, buff or tile effect is created; the tile-effect
 * callback also passes the board Side.
 */
using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.TileEffects;

namespace landetor.Game.Skills.Logic
{
    public delegate void OnBuffCreated(BuffDefinition definition, IBuff buff);
    public delegate void OnTileEffectCreated(TileEffectDefinition definition, ITileEffect tileEffect, landetor.GameLogic.Side boardSide);
    public delegate void OnSkillCreated(Skill skill);
}
