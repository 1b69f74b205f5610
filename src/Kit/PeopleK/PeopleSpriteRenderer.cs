/*
 * A chain step that, when setSortLayer is on, moves every listed SpriteRenderer to the sorting
 * layer named sortingLayer, then continues; with it off, only the chain continues.
 */
using UnityEngine;
namespace People
{
    public class PeopleSpriteRenderer : PeopleBase
    {
        [ArrayEx]
        public SpriteRenderer[] sprites = new SpriteRenderer[1];
        public bool setSortLayer = false;
        [ConditionHideBool(nameof(setSortLayer), false)]
        public string sortingLayer;
        public override void Enter()
        {
            base.Enter();
            if (setSortLayer)
            {
                foreach (var sprite in sprites)
                {
                    sprite.sortingLayerID = SortingLayer.NameToID(sortingLayer);
                }
            }
            Exit();
        }
    }
}
