// Stand-in for the messaging client library: signs in to the realm stand-in (stubs/Realm) over TCP.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace com.lanritro.nirvana.client
{
    public enum nSASLMechanism { PLAIN, CRAM_MD5, DIGEST_MD5 }

    public class nSessionAttributes
    {
        internal Uri rname;
        internal nSASLMechanism[] mechPrefs;

        public nSessionAttributes(string rname)
        {
            this.rname = new Uri(rname);
        }

        public void setSASLMechPrefs(nSASLMechanism[] mechPrefs)
        {
            this.mechPrefs = mechPrefs;
        }
    }

    public static class nSessionFactory
    {
        public static nSession create(nSessionAttributes nsa, NetworkCredential credentials)
        {
            return new nSession(nsa, credentials);
        }
    }

    public class nSession
    {
        private nSessionAttributes nsa;
        private NetworkCredential credentials;
        private TcpClient client;
        protected StreamReader reader;
        protected StreamWriter writer;

        internal nSession(nSessionAttributes nsa, NetworkCredential credentials)
        {
            this.nsa = nsa;
            this.credentials = credentials;
        }

        public void init()
        {
            client = new TcpClient(nsa.rname.Host, nsa.rname.Port);
            reader = new StreamReader(client.GetStream());
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            // This stub sends the password itself, labelled with only the first preferred
            // mechanism, whatever that mechanism is; in a real CRAM-MD5 or DIGEST-MD5 exchange the
            // password itself is never sent.
            nSASLMechanism mech = nsa.mechPrefs == null ? nSASLMechanism.PLAIN : nsa.mechPrefs[0];
            writer.WriteLine(mech + " " + credentials.UserName + " " + credentials.Password);
            if (reader.ReadLine() != "accept")
            {
                throw new Exception("The realm refused " + credentials.UserName);
            }
        }

        public void close()
        {
            client.Close();
        }
    }
}

namespace com.lanritro.nirvana.nAdminAPI
{
    public class nRealmNode : client.nSession
    {
        public nRealmNode(client.nSessionAttributes nsa, NetworkCredential credentials) : base(nsa, credentials)
        {
            init();
        }

        public void waitForEntireNameSpace()
        {
            writer.WriteLine("namespace");
            while ((reader.ReadLine() ?? throw new IOException("The realm closed the connection")) != "complete")
            {
            }
        }
    }
}
