/*
 * Reads a password from the console, then opens a session and a realm node with the realm name,
 * username and optional SASL mechanism list from the command line. All work runs from the
 * constructor: it stores the attributes and mechanism preferences, then start() reads the
 * password, builds both connections and waits for Enter before closing them.
 */
using com.lanritro.nirvana.client;
using System;
using System.Net;
using System.Security;

namespace com.lanritro.nirvana.nAdminAPI.apps
{
    public class PasswordAuthentication
    {
        private nSessionAttributes nsa;
        private string username;
        private NetworkCredential credentials;
        private bool showPassword;
        private nSession session;
        private nRealmNode realmNode;

        /// <summary>
        /// Mechanism preferences go onto nsa before start(), so the session and realm node built
        /// from nsa use them.
        /// </summary>
        public PasswordAuthentication(string rname, string username, string mechPrefs)
        {
            nsa = new nSessionAttributes(rname);
            this.username = username;
            nsa.setSASLMechPrefs(parseMechPrefs(mechPrefs));
            start();
        }

        private void start()
        {
            using (SecureString password = readPassword())
            {
                credentials = new NetworkCredential(username, password);
            }

            // The session and realm node share nsa and credentials; after Enter the realm node is
            // closed first, then the session.
            session = nSessionFactory.create(nsa, credentials);
            session.init();

            realmNode = new nRealmNode(nsa, credentials);
            realmNode.waitForEntireNameSpace();

            Console.WriteLine("Session and realm node initialised. Press <Enter> to close");
            Console.ReadLine();

            realmNode.close();
            session.close();

            Console.WriteLine("Exiting the application");
        }

        private SecureString readPassword()
        {
            SecureString result = new SecureString();
            Console.WriteLine("Enter UM realm password, press <Enter> when finished");
            // showPassword is false unless set, so ReadKey(true) keeps typed keys off the screen.
            ConsoleKeyInfo key = Console.ReadKey(!showPassword);
            while (key.Key != ConsoleKey.Enter)
            {
                // Backspace removes the last key entered; every other key is appended as typed.
                if (key.Key != ConsoleKey.Backspace)
                {
                    result.AppendChar(key.KeyChar);
                }
                else if (result.Length > 0)
                {
                    // Backspace on an empty password is ignored.
                    result.RemoveAt(result.Length - 1);
                }
                key = Console.ReadKey(!showPassword);
            }
            return result;
        }

        private nSASLMechanism[] parseMechPrefs(string mechPrefs)
        {
            // With no mechanism list, null goes unchanged to setSASLMechPrefs.
            if (mechPrefs == null)
            {
                return null;
            }
            // Example: " PLAIN, Digest-MD5" gives [PLAIN, DIGEST_MD5] in that order, while a
            // trailing comma leaves an empty entry that throws.
            string[] mechs = mechPrefs.Split(',');
            nSASLMechanism[] prefs = new nSASLMechanism[mechs.Length];
            for (int i = 0; i < mechs.Length; i++)
            {
                // Matching ignores case and the spaces around each entry.
                switch (mechs[i].Trim().ToLower())
                {
                    case "plain":
                        prefs[i] = nSASLMechanism.PLAIN;
                        break;
                    case "cram-md5":
                        prefs[i] = nSASLMechanism.CRAM_MD5;
                        break;
                    case "digest-md5":
                        prefs[i] = nSASLMechanism.DIGEST_MD5;
                        break;
                    default:
                        throw new Exception("Unknown mechanism: " + mechs[i]);
                }
            }
            return prefs;
        }

        static void Main(string[] args)
        {
            // Needs the realm name and username; a third argument is the optional mechanism list.
            new PasswordAuthentication(args[0], args[1], args.Length > 2 ? args[2] : null);
        }
    }
}
