// Stands in for the host IDE: resources, the open project, resource adapters and the commands that
// the IDE runs for them.
using System;
using System.Collections.Generic;
using System.IO;

namespace SolbeTec.Resources
{
  public class ResourceBase
  {
    public string name;
    public bool isModified;
  }

  /// <summary>
  /// A shader: a vertex and a fragment source file, FOLDER/shaders/NAME/NAME.vsh and .fsh.
  /// </summary>
  public class GMShader : ResourceBase
  {
    public GMShader (string _name)
    {
      name = _name;
    }

    public bool IsWatchingFiles { get; private set; } = true;

    public string GetFullVertexPath (string _name = null)
    {
      return GetFullPath (_name ?? name, ".vsh");
    }

    public string GetFullFragmentPath (string _name = null)
    {
      return GetFullPath (_name ?? name, ".fsh");
    }

    public void WhileNotWatchingFilesDo (Action _action)
    {
      IsWatchingFiles = false;
      try
      {
        _action ();
      }
      finally
      {
        IsWatchingFiles = true;
      }
    }

    private static string GetFullPath (string _name, string _extension)
    {
      return Path.Combine (ProjectInfo.Project.Folder, "shaders", _name, _name + _extension);
    }
  }

  public class GMProject
  {
    public GMProject (string _folder)
    {
      Folder = Path.TrimEndingDirectorySeparator (Path.GetFullPath (_folder));
    }

    public string Folder { get; }
  }

  /// <summary>
  /// The project that the IDE has open, and whether it is being imported.
  /// </summary>
  public static class ProjectInfo
  {
    public static GMProject Project { get; set; }
    public static bool Importing { get; set; }
  }

  /// <summary>
  /// What the IDE calls on a resource's adapter when the resource changes.
  /// </summary>
  public abstract class IDEResourceAdapter
  {
    protected IDEResourceAdapter (ResourceBase _resource)
    {
      Resource = _resource;
    }

    public ResourceBase Resource { get; }

    public virtual void Refresh ()
    {
    }

    public abstract IEnumerable<ExecutableCommandFramework.IExecutableCommand> GetSaveCommands ();
    public abstract void Renamed (string _oldName);
    public abstract void AddedToProject (GMProject _project);
  }

  /// <summary>
  /// Pairs resource types with the adapter types that the IDE makes for them.
  /// </summary>
  public interface IProvideResourceAdapters
  {
    IEnumerable<Tuple<Type, Type>> ProvidedResourceAdapters ();
  }
}

namespace SolbeTec.Resources.ExecutableCommandFramework
{
  public interface IExecutableCommand
  {
    string Name { get; }
    void Execute ();
  }

  public class ExecutableCommand : IExecutableCommand
  {
    private ExecutableCommand (string _name, Action _action)
    {
      Name = _name;
      m_action = _action;
    }

    public string Name { get; }

    public static ExecutableCommand Of (string _name, Action _action)
    {
      return new ExecutableCommand (_name, _action);
    }

    public void Execute ()
    {
      m_action ();
    }

    private Action m_action;
  }
}
