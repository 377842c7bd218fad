/*
 * Static conversions between the Direction enum, unit vectors, z-axis rotations and angles in
 * degrees, where UP is 0, LEFT 90, DOWN 180 and RIGHT 270, plus quarter-turn rotations.
 */
using UnityEngine;

namespace LANNEREL
{
    public class DirectionUtility
    {
        /// <summary>
        /// Relies on opposites sharing an even/odd pair of enum values: even values step up one and
        /// odd values step down, so 0 maps to 1 and 3 maps to 2.
        /// </summary>
        public static Direction Opposite(Direction direction)
        {
            if ((int)direction % 2 == 0)
            {
                return direction += 1;
            }
            else
            {
                return direction -= 1;
            }
        }

        public static Vector2 DirectionToVector(Direction direction)
        {
            switch (direction)
            {
                case Direction.UP: return Vector2.up;
                case Direction.DOWN: return Vector2.down;
                case Direction.LEFT: return Vector2.left;
                case Direction.RIGHT: return Vector2.right;
                // Any value outside the four named cases yields a zero vector.
                default:
                    return Vector2.zero;
            }
        }

        public static Quaternion DirectionToQuaternion(Direction direction)
        {
            switch (direction)
            {
                // Angles turn anticlockwise around z, matching the values used by DirectionToAngle
                // and AngleToDirection.
                case Direction.UP: return Quaternion.AngleAxis(0, Vector3.forward);
                case Direction.DOWN: return Quaternion.AngleAxis(180, Vector3.forward);
                case Direction.LEFT: return Quaternion.AngleAxis(90, Vector3.forward);
                case Direction.RIGHT: return Quaternion.AngleAxis(270, Vector3.forward);
                default:
                    return Quaternion.identity;
            }
        }

        /// <summary>
        /// Anything other than UP, RIGHT or DOWN, including LEFT, maps to UP.
        /// </summary>
        public static Direction Rotate90ClockWise(Direction direction)
        {
            switch (direction)
            {
                case Direction.UP:
                    return Direction.RIGHT;
                case Direction.RIGHT:
                    return Direction.DOWN;
                case Direction.DOWN:
                    return Direction.LEFT;
                default:
                    return Direction.UP;
            }
        }

        /// <summary>
        /// As in the clockwise version, LEFT and any unnamed value fall to the default, here DOWN.
        /// </summary>
        public static Direction Rotate90AntiClockWise(Direction direction)
        {
            switch (direction)
            {
                case Direction.UP:
                    return Direction.LEFT;
                case Direction.RIGHT:
                    return Direction.UP;
                case Direction.DOWN:
                    return Direction.RIGHT;
                default:
                    return Direction.DOWN;
            }
        }

        /// <summary>
        /// Sectors are 90 degrees wide, centred on each direction's angle, with an inclusive upper
        /// bound; anything outside 45 to 315, including negative angles or angles above 360, counts
        /// as UP, e.g. 100 gives LEFT and 400 gives UP.
        /// </summary>
        public static Direction AngleToDirection(float angle)
        {
            if (angle > 45f && angle <= 135f)
            {
                return Direction.LEFT;
            }
            else if (angle > 135f && angle <= 225f)
            {
                return Direction.DOWN;
            }
            else if (angle > 225f && angle <= 315f)
            {
                return Direction.RIGHT;
            }
            else
            {
                return Direction.UP;
            }
        }

        public static float DirectionToAngle(Direction direction)
        {
            switch (direction)
            {
                case Direction.UP:
                    return 0;
                case Direction.RIGHT:
                    return 270;
                case Direction.DOWN:
                    return 180;
                case Direction.LEFT:
                    return 90;
            }
            // Values outside the four cases return 180, the DOWN angle.
            return 180;
        }

        public static Direction VectorToDirection(Vector2 vector)
        {
            // The larger component decides the direction; ties, including the zero vector, go to
            // the vertical branch, so (1, 1) and (0, 0) both give UP.
            if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y))
            {
                if (vector.x < 0f)
                {
                    return Direction.LEFT;
                }
                else
                {
                    return Direction.RIGHT;
                }
            }
            else
            {
                if (vector.y < 0f)
                {
                    return Direction.DOWN;
                }
                else
                {
                    return Direction.UP;
                }
            }
        }
    }
}
