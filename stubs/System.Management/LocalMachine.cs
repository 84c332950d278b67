// Stand-in for the WMI classes of System.Management: the Win32_BIOS, Win32_OperatingSystem,
// Win32_ComputerSystem and Win32_Processor instances of this machine, read from what it reports
// under /proc, /sys and the OS release file. A value the machine does not report is empty.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
  internal static class LocalMachine
  {
    /// <summary>
    /// The instances of a class, each a property table; null for a class not known here.
    /// </summary>
    public static List<Dictionary<string, object>> Instances(string className)
    {
      switch (className.ToLowerInvariant())
      {
        case "win32_bios":
          return One(("Manufacturer", Dmi("bios_vendor")), ("Name", Dmi("bios_version")));
        case "win32_operatingsystem":
          return One(("Name", OsRelease("PRETTY_NAME")),
            ("Version", Read("/proc/sys/kernel/osrelease")),
            ("ServicePackMajorVersion", (ushort)0),
            ("ServicePackMinorVersion", (ushort)0),
            ("SizeStoredInPagingFiles", MemInfoKb("SwapTotal")));
        case "win32_computersystem":
          return One(("Name", Read("/proc/sys/kernel/hostname") is string h && h != "" ? h : Environment.MachineName),
            ("Manufacturer", Dmi("sys_vendor")),
            ("Model", Dmi("product_name")),
            ("NumberOfProcessors", (uint)Sockets().Count()),
            ("CurrentTimeZone", (short)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes),
            ("TotalPhysicalMemory", MemInfoKb("MemTotal") * 1024));
        case "win32_processor":
          return Sockets().Select(Processor).ToList();
        default:
          return null;
      }
    }

    private static List<Dictionary<string, object>> One(params (string Name, object Value)[] properties)
    {
      return new List<Dictionary<string, object>> { properties.ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase) };
    }

    private static Dictionary<string, object> Processor(IGrouping<string, Dictionary<string, string>> socket)
    {
      var first = socket.First();
      string Field(string key) => first.TryGetValue(key, out var v) ? v : "";
      var maxKHz = Read($"/sys/devices/system/cpu/cpu{Field("processor")}/cpufreq/cpuinfo_max_freq");
      var maxMHz = maxKHz != "" ? uint.Parse(maxKHz, CultureInfo.InvariantCulture) / 1000
        : (uint)Math.Round(double.TryParse(Field("cpu MHz"), NumberStyles.Float, CultureInfo.InvariantCulture, out var mhz) ? mhz : 0);
      var cores = uint.TryParse(Field("cpu cores"), out var c) ? c : (uint)socket.Count();
      return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
      {
        ["Description"] = $"{Read("/proc/sys/kernel/arch")} Family {Field("cpu family")} Model {Field("model")} Stepping {Field("stepping")}",
        ["NumberOfCores"] = cores,
        ["NumberOfLogicalProcessors"] = (uint)socket.Count(),
        ["MaxClockSpeed"] = maxMHz,
        ["Name"] = Field("model name")
      };
    }

    /// <summary>
    /// The logical processors of /proc/cpuinfo grouped by physical package (socket).
    /// </summary>
    private static IEnumerable<IGrouping<string, Dictionary<string, string>>> Sockets()
    {
      var blocks = Read("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
        .Select(block => block.Split('\n').Where(l => l.Contains(':'))
          .Select(l => l.Split(new[] { ':' }, 2))
          .GroupBy(kv => kv[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim()))
        .Where(d => d.ContainsKey("processor"));
      return blocks.GroupBy(d => d.TryGetValue("physical id", out var id) ? id : "0").ToList();
    }

    private static ulong MemInfoKb(string key)
    {
      var line = Read("/proc/meminfo").Split('\n').FirstOrDefault(l => l.StartsWith(key + ":"));
      return line == null ? 0 : ulong.Parse(line.Substring(key.Length + 1).Trim().Split(' ')[0], CultureInfo.InvariantCulture);
    }

    private static string OsRelease(string key)
    {
      var file = File.Exists("/etc/os-release") ? "/etc/os-release" : "/usr/lib/os-release";
      var line = Read(file).Split('\n').FirstOrDefault(l => l.StartsWith(key + "="));
      return line?.Substring(key.Length + 1).Trim().Trim('"') ?? "";
    }

    private static string Dmi(string name) => Read("/sys/class/dmi/id/" + name);

    /// <summary>
    /// A missing or unreadable file gives an empty string, so the property built from it reads as
    /// "" here, where WMI gives null for a property that has no value.
    /// </summary>
    private static string Read(string path)
    {
      try
      {
        return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
      }
      catch (IOException)
      {
        return "";
      }
      catch (UnauthorizedAccessException)
      {
        return "";
      }
    }
  }
}
