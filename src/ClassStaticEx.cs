namespace BattleSystem
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class ClassStaticEx
    {
        public static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// 不是数字时返回0
        /// </summary>
        public static int ToInt(string str)
        {
            int value;
            return int.TryParse(str, out value) ? value : 0;
        }
    }
}
