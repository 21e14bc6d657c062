/*
 * Schedules actions to run once on or after a future scene frame. Update must be called every
 * frame for them to run.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 延迟若干帧执行
    /// </summary>
    public class DelayFrameRun
    {
        private BattleScene scene;
        private List<KeyValuePair<int, Action>> actions = new List<KeyValuePair<int, Action>>();

        public DelayFrameRun(BattleScene scene)
        {
            this.scene = scene;
        }

        public void Add(int frames, Action action)
        {
            // Due at Frame + frames. A value of 0 or less runs on the next Update.
            this.actions.Add(new KeyValuePair<int, Action>(this.scene.Frame + frames, action));
        }

        /// <summary>
        /// 每帧调用，执行到期的
        /// </summary>
        public void Update()
        {
            // Due actions are copied out and removed before any of them runs, and they run in the
            // order they were added. An action scheduled by one of them waits for a later Update.
            List<KeyValuePair<int, Action>> due = this.actions.FindAll(a => a.Key <= this.scene.Frame);
            this.actions.RemoveAll(a => a.Key <= this.scene.Frame);
            foreach (KeyValuePair<int, Action> action in due)
            {
                action.Value();
            }
        }
    }
}
