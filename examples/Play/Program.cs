// The start program: boots the game and runs the typed commands of standard input, one a line.
using System;

namespace Play
{
    public static class Program
    {
        /// <summary>play [SCENE]: boots (then loads SCENE instead of the logo's path), runs the commands of standard input
        /// with frames in between, and stops at quit, when the game quits, or at the end of the input.</summary>
        public static int Main(string[] args)
        {
            Host.Boot(args.Length > 0 ? args[0] : null);
            Host.Run(Console.In, Console.Out);
            Console.Out.Flush();
            return 0;
        }
    }
}
