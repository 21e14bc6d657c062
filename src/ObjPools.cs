/*
 * Holds a stack of reusable instances created with a preset capacity; Dispose empties it.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 可复用对象池
    /// </summary>
    public class ObjPools<T>
    {
        private Stack<T> pool;

        public ObjPools(int capacity)
        {
            this.pool = new Stack<T>(capacity);
        }

        public void Dispose()
        {
            this.pool.Clear();
        }
    }
}
