using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert
{
  /// <summary>
  /// Gives basic information about the source of an alert.
  /// </summary>
  [ComVisible(true)]
  [Guid("3641EAB4-65CF-41ae-983A-67FA3B19D83E")]
  public interface IAlertSource
  {
    /// <summary>
    /// Gets the type of the source, that is eg. "Motion", "Node" etc.
    /// </summary>
    string TypeName { [DispId(1)] get; }

    /// <summary>
    /// Gets the unique identifier for the source.
    /// </summary>
    string ID { [DispId(2)] get; }

    /// <summary>
    /// Gets the name of the source eg. "Camera 1", "Node 2", "I/O 4" etc.
    /// </summary>
    string Name { [DispId(3)] get; }
  }

  /// <summary>
  /// Immutable holder for the source details of an alert.
  /// </summary>
  internal class AlertSource : IAlertSource
  {
    private string typeName;
    private string id;
    private string name;

    public AlertSource(string typeName, string id, string name)
    {
      this.typeName = typeName;
      this.id = id;
      this.name = name;
    }

    /// <summary>
    /// Copies the three values at construction, so later changes to the given source are not seen
    /// here.
    /// </summary>
    public AlertSource(IAlertSource alertSource)
    {
      this.typeName = alertSource.TypeName;
      this.id = alertSource.ID;
      this.name = alertSource.Name;
    }

    #region IAlertSource Members

    public string TypeName
    {
      get { return typeName; }
    }

    public string ID
    {
      get { return id; }
    }

    public string Name
    {
      get { return name; }
    }

    #endregion
  }
}
