// Stand-in for System.Management (WMI) queries: runs "SELECT a,b FROM Class" against the classes
// that LocalMachine reads from this machine. Only the members the suite calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
  public class ObjectQuery
  {
    public ObjectQuery(string queryString)
    {
      QueryString = queryString;
    }

    public string QueryString { get; }
  }

  public class ManagementObjectSearcher : IDisposable
  {
    /// <summary>
    /// Only a bare property list and one class name are accepted, so a query with a WHERE clause or
    /// other WQL gives "Invalid query" here, while WMI evaluates it.
    /// </summary>
    private static readonly Regex Select = new Regex(@"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+(?<cls>\w+)\s*$", RegexOptions.IgnoreCase);
    private readonly ManagementScope _scope;
    private readonly ObjectQuery _query;

    public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
    {
      _scope = scope;
      _query = query;
    }

    public ManagementObjectCollection Get()
    {
      if (!_scope.IsConnected)
      {
        _scope.Connect();
      }
      var match = Select.Match(_query.QueryString ?? "");
      if (!match.Success)
      {
        throw new ManagementException("Invalid query ");
      }
      var props = match.Groups["props"].Value.Split(',').Select(p => p.Trim()).ToList();
      var instances = LocalMachine.Instances(match.Groups["cls"].Value);
      if (instances == null)
      {
        throw new ManagementException("Invalid class ");
      }
      return new ManagementObjectCollection(instances.Select(i => new ManagementObject(
        props.Contains("*") ? i : i.Where(p => props.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
          .ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase))).ToList());
    }

    public void Dispose()
    {
    }
  }

  public class ManagementObjectCollection : IEnumerable, IDisposable
  {
    private readonly List<ManagementObject> _objects;

    internal ManagementObjectCollection(List<ManagementObject> objects)
    {
      _objects = objects;
    }

    public IEnumerator GetEnumerator() => _objects.GetEnumerator();

    public void Dispose()
    {
    }
  }

  public class ManagementObject : IDisposable
  {
    private readonly IDictionary<string, object> _properties;

    internal ManagementObject(IDictionary<string, object> properties)
    {
      _properties = properties;
    }

    /// <summary>
    /// A property the query did not select, or the class does not have, is "Not found" as in WMI.
    /// </summary>
    public object this[string propertyName]
    {
      get
      {
        if (!_properties.TryGetValue(propertyName, out var value))
        {
          throw new ManagementException("Not found ");
        }
        return value;
      }
    }

    public void Dispose()
    {
    }
  }
}
