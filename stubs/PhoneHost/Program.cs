// Stand-in for the phone itself: the program that starts the app (the README's start command).
//   dotnet run --project stubs/PhoneHost -- --server http://127.0.0.1:5080 [--offline] [--resume]
// It reads commands from standard input, one a line, and prints the screen after each. --resume
// brings back the app that the last run tombstoned (it ends on tombstone).
namespace PhoneHost
{
    using System;

    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            bool offline = false;
            bool resume = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length)
                {
                    server = args[++i];
                }
                else if (args[i] == "--offline")
                {
                    offline = true;
                }
                else if (args[i] == "--resume")
                {
                    resume = true;
                }
                else
                {
                    Console.Error.WriteLine("usage: PhoneHost --server URL [--offline] [--resume]");
                    return 2;
                }
            }

            Console.OutputEncoding = System.Text.Encoding.UTF8;
            using (var phone = new Phone(server, offline, resume))
            {
                Console.Write(phone.Screen());
                string line;
                while (phone.Ended == null && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }

                    if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    {
                        Console.WriteLine("> " + line.Trim());
                        Console.Write(phone.Run(line));
                    }
                }
            }

            return 0;
        }
    }
}
