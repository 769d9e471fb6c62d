// The stand-in phone platform (stubs/Host): starts the app on the text screen, then reads input lines and prints the
// screen after each (see Screen for the lines it takes).
using System;
using System.Text;

namespace AlsaNex.Host
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            var screen = Screen.Start(() => new App());
            Console.WriteLine(screen.Input(""));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine();
                Console.WriteLine(screen.Input(line));
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
            }
        }
    }
}
