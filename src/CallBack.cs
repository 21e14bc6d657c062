namespace BattleSystem
{
    /// <summary>
    /// 回调，事件处理都是 CallBack&lt;object[]&gt;
    /// </summary>
    public delegate void CallBack<T>(T arg);
}
