/*
 * Places a highlight prefab spanning the grid between two boundary transforms and animates it with
 * the turn flow of one side. GridHighlightComponent holds the prefab's parts and the offsets tuned
 * on it; GridHighlight positions those parts once in its constructor and then maps turn-start,
 * move, attack and end-turn events to animator parameters. Destroy removes the four event
 * subscriptions.
 */
using landetor.Common;
using landetor.Game.Events;
using landetor.GameLogic;

namespace landetor.Game.Board
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public class GridHighlightComponent : MonoBehaviour
    {
        public Animator animator;
        public GameObject frontLine;
        public List<GameObject> texts = new List<GameObject>();

        public GameObject leftGroup;
        public GameObject rightGroup;

        [Header("Tweak")]
        public float zOffset;
        public float sidePadding;
        
        public float midLineScaleDiff;
        public float midLineZOffset;
        public float textsZOffset;
    }
    
    
    public class GridHighlight
    {
        private readonly Side side;
        private readonly GameEvents gameEvents;
        private GridHighlightComponent comp;

        public GridHighlight(Transform parentTransform, GameViewSetup gameViewSetup, Side side, Transform leftLine, Transform rightLine, GameEvents gameEvents)
        {
            this.side = side;
            this.gameEvents = gameEvents;
            // Enemy and player use separate prefabs, and the animator's Enemy flag tells the
            // shared controller which side it is drawing.
            comp = RenderUtil.InstantiatePrefab<GridHighlightComponent>(side == Side.Enemy ? gameViewSetup.gridHighlightEnemy : gameViewSetup.gridHighlightPlayer, parentTransform);

            comp.animator.SetBool("Enemy", side == Side.Enemy);

            comp.leftGroup.transform.position = leftLine.position + new Vector3(-comp.sidePadding, 0, comp.zOffset);
            comp.rightGroup.transform.position = rightLine.position + new Vector3(comp.sidePadding, 0, comp.zOffset);

            var distance = rightLine.position.x - leftLine.position.x;

            // Width covers the gap plus padding on both sides, times 100 and halved: a distance of
            // 6 and padding 0.5 give 7 × 50 = 350, plus midLineScaleDiff.
            comp.frontLine.transform.localScale = new Vector3((distance + (2 * comp.sidePadding)) *100f/2f  + comp.midLineScaleDiff, 4f, 2f);
            // The front line and texts take their depth from the right group, so zOffset,
            // midLineZOffset and textsZOffset stack in that order.
            comp.frontLine.transform.position = new Vector3(comp.frontLine.transform.position.x, comp.frontLine.transform.position.y, comp.rightGroup.transform.position.z + comp.midLineZOffset);
            
            foreach (var text in comp.texts)
            {
                text.transform.position = new Vector3(text.transform.position.x, text.transform.position.y, comp.rightGroup.transform.position.z + comp.midLineZOffset + comp.textsZOffset);

            }
            
            gameEvents.onStartTurn += StartTurn;
            gameEvents.onMove += StartMove;
            gameEvents.onEndTurn += EndTurn;
            gameEvents.onStartAttacks += StartAttack;
        }

        public void Destroy()
        {
            gameEvents.onStartTurn -= StartTurn;
            gameEvents.onMove -= StartMove;
            gameEvents.onEndTurn -= EndTurn;
            gameEvents.onStartAttacks -= StartAttack;
        }

        /// <summary>
        /// Triggers left over from the previous turn are reset before StartTurn is set, so they
        /// cannot fire on the new turn.
        /// </summary>
        public void StartTurn(Side side, int turn, int movesLeft)
        {
            if (side == this.side)
            {
                comp.animator.SetInteger("MovesLeft", movesLeft);
                comp.animator.ResetTrigger("StartMove");
                comp.animator.ResetTrigger("StartAttack");
                comp.animator.ResetTrigger("EndTurn");
                comp.animator.SetTrigger("StartTurn");
            }
        }

        public void StartMove(Side side, int move)
        {
            // Only move values below 3 update the highlight; higher ones are ignored.
            if (side == this.side && move < 3)
            {
                comp.animator.SetInteger("MovesLeft", move);
                comp.animator.SetTrigger("StartMove");
            }
        }

        public void StartAttack(Side side, int turn)
        {
            // The attack animation plays only for the player side, and a pending StartMove is
            // cleared first.
            if (side == this.side && side == Side.Player)
            {
                comp.animator.ResetTrigger("StartMove");
                comp.animator.SetTrigger("StartAttack");
            }
        }

        public void EndTurn(Side side, int turn)
        {
            if (side == this.side)
            {
                comp.animator.SetTrigger("EndTurn");
            }
        }
    }
}
