/*
 * Builds the battle result text for the server to check from a BattleScene. It writes the defeated
 * camp and the frame, then one uid,Hp,receiveHarm entry for each role, camp by camp.
 */
using System.Text;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 给服务器校验的战斗结果
    /// </summary>
    public class WebScene
    {
        private BattleScene scene;

        public WebScene(BattleScene scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// 失败方|帧|每个角色 uid,Hp,receiveHarm
        /// </summary>
        public string getResult()
        {
            StringBuilder sb = new StringBuilder();
            // With defeated camp 1 at frame 300, output might read 1|300|7,0,120|8,45,30.
            sb.Append(scene.GameOverDefeatCamp).Append("|").Append(scene.Frame);
            for (int camp = 0; camp < scene.RolesDic.Length; ++camp)
            {
                // Within a camp, roles come in the dictionary's enumeration order.
                foreach (BattleRole role in scene.RolesDic[camp].Values)
                {
                    sb.Append("|").Append(role.Data.Uid).Append(",").Append(role.Data[eRoleProp.Hp])
                        .Append(",").Append(role.Data.receiveHarm);
                }
            }
            return sb.ToString();
        }
    }
}
