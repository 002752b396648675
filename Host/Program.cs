// The start program: opens a build scene the way Unity's Play button does and reads typed commands from standard input.
using System;
using System.Globalization;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 after help or once input runs out or the session ends, and 1 when Start throws
        /// an ArgumentException, whose message goes to standard error.
        /// </summary>
        public static int Main(string[] args)
        {
            string scene = "Title";
            int verbose = 0;
            for (int i = 0; i < args.Length; i++)
            {
                // If --verbose is the last argument, this test fails and the flag falls through to
                // the else branch, where it becomes the scene name; int.Parse throws on a
                // following value that is not an integer.
                if (args[i] == "--verbose" && i + 1 < args.Length)
                {
                    verbose = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("usage: dotnet run --project Host -- [Scene] [--verbose N]");
                    Console.WriteLine(Session.Help);
                    return 0;
                }
                else
                {
                    // Each other argument replaces the scene, so with several the last wins: `Map
                    // Title` opens Title.
                    scene = args[i];
                }
            }

            var session = new Session();
            try
            {
                session.Start(scene, verbose);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            string line;
            // Ended is checked before each read, so a command that ends the session stops the loop
            // without waiting for another line.
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                string answer = session.Do(line);
                if (answer.Length > 0)
                {
                    Console.WriteLine(answer);
                }
            }

            return 0;
        }
    }
}
