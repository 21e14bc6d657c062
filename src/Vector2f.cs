/*
 * A 2D float vector value type with component-wise add and subtract, scaling, length and a text
 * form. Each operator returns a new value and leaves its operands unchanged.
 */
using System;

namespace BattleSystem
{
    /// <summary>
    /// 二维向量
    /// </summary>
    public struct Vector2f
    {
        public float x;
        public float y;

        public Vector2f(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// 长度
        /// </summary>
        public float Magnitude
        {
            // Euclidean length, so (3, 4) gives 5.
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public static Vector2f operator +(Vector2f a, Vector2f b)
        {
            return new Vector2f(a.x + b.x, a.y + b.y);
        }

        public static Vector2f operator -(Vector2f a, Vector2f b)
        {
            return new Vector2f(a.x - b.x, a.y - b.y);
        }

        /// <summary>
        /// Only vector times scalar is defined, so scalar times vector won't compile.
        /// </summary>
        public static Vector2f operator *(Vector2f a, float d)
        {
            return new Vector2f(a.x * d, a.y * d);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
