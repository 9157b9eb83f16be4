using System.Collections.Generic;
using landetor.Common;
using landetor.Game.Board;
using landetor.Game.Skills;
using landetor.Game.Skills.Buffs;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.TileEffects;
using landetor.GameLogic;
using UnityEngine;

namespace landetor.Game.Attacks.Views
{
    /// <summary>
    /// Shows the skills, buffs and tile effects of one pair of boards. It listens to the skill
    /// helper of the game logic it was made with, builds a view for each new skill instance, buff
    /// and tile effect through the SkillViewFactory, and updates the views each frame until they
    /// report done. Destroy must be called so the handlers are removed.
    /// </summary>
    public class AttackViews
    {
        private readonly SkillViewFactory skillViewFactory;
        private readonly SkillHelper skillHelper;
        private readonly BoardView playerBoardView;
        private readonly BoardView enemyBoardView;
        private readonly List<IAttackView> views = new List<IAttackView>();
        private readonly GameObject gameObject;

        public AttackViews(CoordinateConverter coordinateConverter, GameLogic.GameLogic gameLogic, BoardView playerBoardView, BoardView enemyBoardView)
        {
            this.playerBoardView = playerBoardView;
            this.enemyBoardView = enemyBoardView;
            skillViewFactory = new SkillViewFactory(coordinateConverter);

            gameObject = new GameObject();
            gameObject.name = "AttackViews";

            skillHelper = gameLogic.skillHelper;
            skillHelper.onSkillCreated += OnSkillCreated;
            skillHelper.onBuffCreated += OnBuffCreated;
            skillHelper.onTileEffectCreated += OnTileEffectCreated;
        }

        /// <summary>
        /// Every instance of the skill gets its own copy of the effect prefab of the skill's rank,
        /// tinted when the rank overrides the colour, and shared by the views of its targeter and
        /// behaviours.
        /// </summary>
        private void OnSkillCreated(Skill skill)
        {
            SkillMetadata metadata = skill.data.definition.skillRanks[skill.data.rank].metadata;

            foreach (SkillInstance instance in skill.instances)
            {
                GameObject effectRoot = null;
                if (metadata != null)
                {
                    effectRoot = RenderUtil.InstantiatePrefab(metadata.effectPackage, gameObject.transform);
                    if (effectRoot && metadata.overrideColor)
                    {
                        RenderUtil.ColorEffect(effectRoot, metadata.color);
                    }
                }

                Add(skillViewFactory.CreateSkillTargeterView(instance.targeter, instance.properties, effectRoot));

                foreach (SkillBehavior behavior in instance.behaviors)
                {
                    Add(skillViewFactory.CreateSkillBehaviorView(behavior, instance.properties, effectRoot));
                }
            }
        }

        private void OnBuffCreated(BuffDefinition definition, IBuff buff)
        {
            Add(skillViewFactory.CreateBuffView(definition, buff));
        }

        private void OnTileEffectCreated(TileEffectDefinition definition, ITileEffect tileEffect, Side boardSide)
        {
            BoardView boardView = boardSide == Side.Player ? playerBoardView : enemyBoardView;
            Add(skillViewFactory.CreateTileEffectView(definition, tileEffect, boardView));
        }

        /// <summary>
        /// The factory returns null for types it has no view for; those are skipped.
        /// </summary>
        private void Add(IAttackView view)
        {
            if (view != null)
            {
                views.Add(view);
            }
        }

        /// <summary>
        /// A view that returns false is done and has cleaned up after itself, so it is only
        /// dropped from the list.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < views.Count; i++)
            {
                if (!views[i].Update())
                {
                    views.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Destroy()
        {
            skillHelper.onSkillCreated -= OnSkillCreated;
            skillHelper.onBuffCreated -= OnBuffCreated;
            skillHelper.onTileEffectCreated -= OnTileEffectCreated;

            foreach (IAttackView view in views)
            {
                view.Destroy();
            }
            views.Clear();

            Object.Destroy(gameObject);
        }
    }
}
