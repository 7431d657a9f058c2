/*
 * Plain data pairing an integer id with an integer weight.
 */
namespace Assets.Game.Scripts.UI
{
    public class CarWeight
    {
        public int id;
        public int weight;
    }
}
