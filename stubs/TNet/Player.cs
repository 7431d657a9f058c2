// Stand-in for the TNet networking library: Player, one connected client (id and name).
namespace TNet
{
    public class Player
    {
        public int id;
        public string name = "Guest";

        public Player() { }

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public override string ToString()
        {
            return name + " (" + id + ")";
        }
    }
}
