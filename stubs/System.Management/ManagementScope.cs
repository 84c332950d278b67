// Stand-in for System.Management (WMI), which does not work under Mono and whose servers are
// Windows hosts. A scope on this machine (".", "localhost" or its own name) connects; any other
// host fails to connect as WMI does for an unreachable one. Only the members the suite calls.
using System.Net;
using System.Runtime.InteropServices;

namespace System.Management
{
  public class ManagementScope
  {
    public ManagementScope(string path)
    {
      Path = path;
    }

    public string Path { get; }

    public bool IsConnected { get; private set; }

    /// <summary>
    /// Takes a path like \\server\root\cimv2; only root\cimv2 on this machine can be reached.
    /// </summary>
    public void Connect()
    {
      var trimmed = (Path ?? "").TrimStart('\\', '/');
      var slash = trimmed.IndexOfAny(new[] { '\\', '/' });
      var host = slash < 0 ? "." : trimmed.Substring(0, slash);
      var nameSpace = slash < 0 ? trimmed : trimmed.Substring(slash + 1);
      if (!IsThisMachine(host))
      {
        throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
      }
      if (!nameSpace.Replace('/', '\\').Equals(@"root\cimv2", StringComparison.OrdinalIgnoreCase))
      {
        throw new ManagementException("Invalid namespace ");
      }
      IsConnected = true;
    }

    private static bool IsThisMachine(string host)
    {
      return host == "." || host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
        || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
        || host.Equals(Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
    }
  }

  public class ManagementException : SystemException
  {
    public ManagementException(string message) : base(message)
    {
    }
  }
}
