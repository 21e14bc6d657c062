/*
 * Creates objects by class name through reflection over every loaded assembly.
 */
using System;
using System.Reflection;

namespace BattleSystem
{
    /// <summary>
    /// 按类名创建对象
    /// </summary>
    public static class Runtime
    {
        /// <summary>
        /// name 为 BattleSystem 中的类名或完整类名；没有该类或不是 T 时返回 null
        /// </summary>
        public static T Instance<T>(string name) where T : class
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // For BattleAI it tries BattleSystem.BattleAI and then BattleAI in each assembly.
                // The first type assignable to T wins.
                Type type = assembly.GetType("BattleSystem." + name) ?? assembly.GetType(name);
                if (type != null && typeof(T).IsAssignableFrom(type))
                {
                    // Activator.CreateInstance needs a public parameterless constructor and throws
                    // without one.
                    return (T)Activator.CreateInstance(type);
                }
            }
            return null;
        }
    }
}
