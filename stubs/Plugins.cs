// Stands in for the host IDE: the plug-in and module interfaces, the IDE's switches, the command
// door to other plug-ins and the resource editor manager, as far as the shader editor calls them.
using System;
using System.Collections.Generic;
using SolbeTec.GUI;

// Namespaces that the plug-in's `using` lines name and that hold nothing it calls.
namespace Core { }
namespace Core.CoreOS { }
namespace Core.CoreOS.FileAPI { }
namespace SolbeTec.Settings { }
namespace YYCodeEditor { }
namespace CorePlugins { }
namespace CorePlugins.ContentNavigation { }
namespace CorePlugins.Snippets { }

namespace CorePlugins.Attributes
{
  /// <summary>
  /// Names a module of a plug-in and says what it does.
  /// </summary>
  [AttributeUsage (AttributeTargets.Class)]
  public sealed class ModuleAttribute : Attribute
  {
    public ModuleAttribute (string _name, string _description)
    {
    }
  }
}

namespace SolbeTec
{
  public static class IDE
  {
    public static bool IsCodeEditor2Enabled { get; set; }
  }
}

namespace SolbeTec.KeyboardShortcuts
{
  /// <summary>
  /// Marks a module that keyboard shortcuts can be aimed at.
  /// </summary>
  public interface IShortcutContext
  {
  }
}

namespace SolbeTec.Plugins
{
  public interface IPlugin
  {
    string Name { get; }
    void Initialise (out List<PluginFunction> _pluginCommands);
  }

  /// <summary>
  /// A function that a plug-in offers: the command that runs it and the module type it creates.
  /// </summary>
  public class PluginFunction
  {
    public PluginFunction (string _name, string _command, string _description, string _action, Type _moduleType)
    {
      CommandName = _command;
      ModuleType = _moduleType;
    }

    public string CommandName { get; }
    public Type ModuleType { get; }
  }

  /// <summary>
  /// A module that the IDE creates for a request and initialises with the request's package.
  /// </summary>
  public interface IProvideIDE
  {
    ModulePackage Package { get; }
    void Initialise (ModulePackage _ide);
  }

  /// <summary>
  /// What the IDE hands a module: the request's parameters and the window manager.
  /// </summary>
  public class ModulePackage
  {
    public ModulePackage (object[] _params, WindowManager _windowManager)
    {
      Params = _params;
      WindowManager = _windowManager;
    }

    public object[] Params { get; }
    public WindowManager WindowManager { get; }
  }

  /// <summary>
  /// The door to other plug-ins, which are not here: each command is recorded with its arguments,
  /// in order, for the host run to read.
  /// </summary>
  public static class Command
  {
    public static List<Tuple<string, object[]>> Executed { get; } = new List<Tuple<string, object[]>> ();

    public static void execute (string _command, params object[] _args)
    {
      Executed.Add (Tuple.Create (_command, _args));
    }
  }

  public static class PluginManager
  {
    public static ResourceEditorManager ResourceEditorManager { get; } = new ResourceEditorManager ();
  }

  /// <summary>
  /// Keeps the modules that have deactivated themselves, in order.
  /// </summary>
  public class ResourceEditorManager
  {
    public List<object> Deactivated { get; } = new List<object> ();

    public void DeactivateModule (Type _type, object _module)
    {
      Deactivated.Add (_module);
    }
  }
}
