/*
 * Tracks projectiles that skills fire at a target role. Each Update moves every bullet toward the
 * target's current position by its skill's BulletSpeed, so bullets follow a moving target. Once a
 * bullet is within that distance, the skill's Hit is applied. Bullets start at the firing role's
 * position.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 飞行中的子弹
    /// </summary>
    public class BulletManager
    {
        /// <summary>
        /// 子弹
        /// </summary>
        private class Bullet
        {
            public SkillConfigBehavior Skill;
            public BattleRole Target;
            public Vector2f Pos;
        }

        private List<Bullet> bullets = new List<Bullet>();

        public void Add(SkillConfigBehavior skill, BattleRole target)
        {
            bullets.Add(new Bullet() { Skill = skill, Target = target, Pos = skill.Role.Pos });
        }

        /// <summary>
        /// 每帧向目标移动，到达时命中
        /// </summary>
        public void Update()
        {
            // i only advances for bullets still in flight, because RemoveAt shifts the next bullet
            // into slot i.
            for (int i = 0; i < bullets.Count;)
            {
                Bullet bullet = bullets[i];
                Vector2f offset = bullet.Target.Pos - bullet.Pos;
                float distance = offset.Magnitude;
                float speed = bullet.Skill.Config.BulletSpeed;
                // With BulletSpeed 0.5 and a target 1.2 away, the bullet closes to 0.7, then 0.2,
                // and hits on the third Update.
                if (distance > speed)
                {
                    bullet.Pos = bullet.Pos + offset * (speed / distance);
                    ++i;
                    continue;
                }
                // The bullet is removed before Hit. A bullet that Hit adds is appended and still
                // moves in this Update, since the loop re-reads Count.
                bullets.RemoveAt(i);
                bullet.Skill.Hit(bullet.Target);
            }
        }

        public void Clear()
        {
            bullets.Clear();
        }
    }
}
