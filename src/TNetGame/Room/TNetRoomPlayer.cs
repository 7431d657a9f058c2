/*
 * Represents one player in the pre-game room and keeps its slot, team color, car choice and ready
 * flag in step across clients over TNet. The owning client fills its data from local selections
 * and broadcasts it. It then keeps asking the host's copy for a slot until one arrives; the host
 * replies only once its own copy has a nonzero slot. Newly joined players receive the owner's
 * current data directly, and each update is pushed to the room manager when one is linked. Static
 * fields remember the local player's choices after this object is gone.
 */
using TNet;
using UnityEngine;
using System.Collections;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.TNetGame.Room
{
    /// <summary>
    /// TNetRoomPlayer用于管理Room中的单个玩家逻辑
    /// </summary>
    [RequireComponent(typeof(TNObject))]
    [AddComponentMenu("Game/TNetGame/Room/TNetRoomPlayer")]
    public class TNetRoomPlayer : TNBehaviour
    {
        #region static

        /// <summary>
        /// 本地客户端的玩家
        /// </summary>
        public static TNetRoomPlayer Mine;
        /// <summary>
        /// Instance link to the room. It may be null, and every notification checks it first.
        /// </summary>
        public TNetRoomManager room;

        /// <summary>
        /// 本地客户端的编号
        /// </summary>
        public static byte MySlot;

        /// <summary>
        /// 本地客户端的队伍颜色
        /// </summary>
        public static TNetTeamColor MyTeamColor;

        /// <summary>
        /// 本地客户端所选择的车辆ID
        /// </summary>
        public static int MySelectCarID = -1;

        #endregion

        /// <summary>
        /// 该玩家在列表中的编号
        /// </summary>
        public byte slot;

        /// <summary>
        /// 该玩家选中的队伍颜色
        /// </summary>
        public TNetTeamColor teamColor;

        /// <summary>
        /// 该玩家所选择的车辆ID
        /// </summary>
        public int selectCarID = -1;

        /// <summary>
        /// 是否准备开始游戏
        /// </summary>
        public bool isReadyToStart;

        protected void Awake()
        {
            TNetRoomManager.AddRoomPlayer(this);

            TNManager.onPlayerJoin += OnPlayerJoin;
        }

        protected IEnumerator Start()
        {
            // Holds off until TNet has finished joining the channel before checking ownership or
            // sending anything.
            while (TNManager.isJoiningChannel)
            {
                yield return null;
            }
            if (tno.isMine)
            {
                Mine = this;

                //设置为本地客户端所选择的队伍颜色
                teamColor = MyTeamColor;
                //设置为本地客户端所选择车辆ID
                selectCarID = MySelectCarID = BaseGameMode.GetSelectCarID();
                //广播
                SetRoomPlayerData((byte)teamColor, selectCarID, isReadyToStart);
            }

            // Slot 0 means unassigned. The request is resent every 0.5 to 1 s until RFC_SyncSlot
            // sets a nonzero slot, which also covers requests the host drops while its own copy
            // has no slot yet.
            do
            {
                //向房主发起请求分配编号
                tno.Send("RFC_GetHostAllocSlot", Target.Host, TNManager.playerID);
                //1000毫秒 -500毫秒
                yield return new WaitForSeconds(Random.Range(0.5f, 1f));
            } while (slot == 0);
        }

        protected void OnDestroy()
        {
            TNetRoomManager.RemoveRoomPlayer(this);

            // The TNManager event is static, so without this it would keep calling this destroyed
            // component.
            TNManager.onPlayerJoin -= OnPlayerJoin;

            if (room != null)
            {
                room.RoomPlayerLeft(slot);
            }
        }

        /// <summary>
        /// A player who joins later has missed the earlier broadcasts, so the owner sends its
        /// current data to that one player only.
        /// </summary>
        protected void OnPlayerJoin(int channelID, TNet.Player player)
        {
            //自己才能广播
            if (tno.isMine)
            {
                //同步数据
                tno.Send("RFC_SyncRoomPlayerData", player, (byte)teamColor, selectCarID, isReadyToStart);
            }
        }

        #region RFC

        [RFC]
        public void RFC_GetHostAllocSlot(int playerID)
        {
            if (slot != 0)
            {
                tno.Send("RFC_SyncSlot", playerID, slot);
            }
        }

        [RFC]
        public void RFC_SyncSlot(byte slot)
        {
            this.slot = slot;

            if (tno.isMine)
                MySlot = slot;

            if (room != null)
                room.RoomPlayerDataUpdate(this);
        }

        [RFC]
        public void RFC_SyncRoomPlayerData(byte teamColor, int selectCarID, bool isReadyToStart)
        {
            this.teamColor = (TNetTeamColor)teamColor;
            this.selectCarID = selectCarID;
            this.isReadyToStart = isReadyToStart;

            // Mirrors the owner's values into the statics, which keep them after this object is
            // destroyed.
            if (tno.isMine)
            {
                MyTeamColor = this.teamColor;
                MySelectCarID = this.selectCarID;
            }

            if (room != null)
            {
                room.RoomPlayerDataUpdate(this);
            }
        }
        #endregion

        /// <summary>
        /// 设置并广播
        /// </summary>
        public void SetRoomPlayerData(byte teamColor, int selectCarID, bool isReadyToStart)
        {
            //设置
            RFC_SyncRoomPlayerData(teamColor, selectCarID, isReadyToStart);
            //广播
            tno.Send("RFC_SyncRoomPlayerData", Target.Others, teamColor, selectCarID, isReadyToStart);
        }
    }
}
