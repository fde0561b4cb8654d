// Stand-in for the material server and the material client program: starts both, then takes
// "login <userId>" and "logout" from the console as the client program's login and logout.
using System;
using System.IO;

namespace Minedex
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            new ApiServer(port, dataFile).Start();
            var router = new AppRouter(Path.Combine(Path.GetTempPath(), "minedex-downloads"));
            router.Start();
            Console.WriteLine($"minedex: API on http://127.0.0.1:{port}/, router on 58585; type login <userId> or logout");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "login")
                {
                    router.SendLogin(words[1]);
                }
                else if (words.Length == 1 && words[0] == "logout")
                {
                    router.SendLogin(null);
                }
            }
            // Without a console to read, it serves until it is stopped.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
