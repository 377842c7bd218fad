/*
 * Shows one of four sprites for the direction a held pole points, and a neutral sprite when nobody
 * holds it.
 */
using UnityEngine;

namespace LANNEREL
{
    public class PoleSpriteSwap : MonoBehaviour
    {
        public SpriteRenderer renderer;
        public Sprite notHolding;
        public Sprite up;
        public Sprite right;
        public Sprite down;
        public Sprite left;

        private void Start()
        {
            // Starts with the not-held sprite, replacing whatever sprite the renderer had before.
            renderer.sprite = notHolding;
        }

        public void LetGo()
        {
            renderer.sprite = notHolding;
        }

        public void SetDirection(Direction d)
        {
            // Directions other than the four compass ones, such as the swing senses, leave the
            // current sprite unchanged.
            switch (d)
            {
                case Direction.UP:
                {
                        renderer.sprite = up;
                        break;
                }
                case Direction.RIGHT:
                {
                        renderer.sprite = right;
                        break;
                }
                case Direction.DOWN:
                {
                        renderer.sprite = down;
                        break;
                }
                case Direction.LEFT:
                {
                        renderer.sprite = left;
                        break;
                }
            }
        }
    }
}
