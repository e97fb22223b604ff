// Stand-in for the realm server: checks sign-ins from the client stand-in (stubs/Client.cs) and serves an empty namespace.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class Realm
{
    static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Listening on " + listener.LocalEndpoint);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => serve(client, args[1], args[2])).Start();
        }
    }

    static void serve(TcpClient client, string user, string password)
    {
        using (client)
        {
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            string[] signIn = reader.ReadLine().Split(' ', 3);
            bool accepted = signIn[1] == user && signIn[2] == password;
            Console.WriteLine(signIn[1] + (accepted ? " signed in with " + signIn[0] : " refused"));
            writer.WriteLine(accepted ? "accept" : "refuse");
            // No channels or queues are held, so the namespace is complete at once.
            while (accepted && reader.ReadLine() == "namespace")
            {
                writer.WriteLine("complete");
            }
        }
    }
}
