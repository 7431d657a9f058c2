// 只被引用(using)而没有内容的命名空间

namespace ELROREL.Core.Extend
{
}

namespace ELROREL.Core.Utils
{
}

namespace Assets.Scripts.Debuger
{
}

namespace Assets.Game.Scripts.Common
{
}

namespace Assets.Game.Scripts.Weapon
{
}

namespace Assets.Game.Scripts.Demo
{
}

namespace Assets.Game.Scripts.GameEntitys
{
}

namespace Assets.Game.Scripts.PoolHelper
{
}

namespace Assets.Game.Scripts.Player.Npc
{
}

namespace Assets.Game.Scripts.LANGame
{
}
