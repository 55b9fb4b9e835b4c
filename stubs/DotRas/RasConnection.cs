// Stand-in for DotRas (Windows dial-up connections): lists this machine's PPP interfaces, of which it has none.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DotRas
{
    public enum RasConnectionState
    {
        Connected,
        Disconnected
    }

    public class RasConnectionStatus
    {
        public RasConnectionState ConnectionState { get; internal set; }
    }

    public class RasConnection
    {
        private const string NetPath = "/sys/class/net";

        public string EntryName { get; private set; }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            var list = new List<RasConnection>();
            if (Directory.Exists(NetPath))
            {
                foreach (string dir in Directory.GetDirectories(NetPath))
                {
                    if (Read(dir, "type") == "512")
                        list.Add(new RasConnection { EntryName = Path.GetFileName(dir) });
                }
            }
            return list.AsReadOnly();
        }

        public RasConnectionStatus GetConnectionStatus()
        {
            string state = Read(Path.Combine(NetPath, EntryName), "operstate");
            // Any state other than down, including a missing file, counts as Connected, while
            // DotRas reports the connection's actual state from Windows RAS.
            return new RasConnectionStatus { ConnectionState = state == "down" ? RasConnectionState.Disconnected : RasConnectionState.Connected };
        }

        internal static string Read(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }
}
