// Stands in for the host (IIS or WcfSvcHost): opens Service1 as App.config describes it.
using System;
using System.ServiceModel;
using wcfcrediario;

namespace Host
{
    class Program
    {
        static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(Service1)))
            {
                host.Open();
                foreach (var endpoint in host.Description.Endpoints)
                    Console.WriteLine("Listening on " + endpoint.Address);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
