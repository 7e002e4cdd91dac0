// Stands in for the organisation's JSON web service: serves it on this machine until stopped.
// Usage: dotnet run --project stubs/Service [prefix]
using System;
using System.Threading;

namespace MELBETOR.Service
{
    static class Program
    {
        static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/DB_MELBETOR_Json.svc/";
            using (var service = new WebService(prefix, Console.Out))
            {
                service.Start();
                Console.WriteLine("Serving " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
