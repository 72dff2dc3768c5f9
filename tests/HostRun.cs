using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolbeTec;
using SolbeTec.GUI;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ShaderEditor;
using SolbeTec.Resources;
using SolbeTec.Utils;
using Xunit;

// The host's state is static, as in the IDE, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Does the IDE's part for a test: a new project folder and window manager, the module made from
/// the plug-in's function, and a shader's adapter made from the provider's pair.
/// </summary>
public abstract class HostRun : IDisposable
{
  protected HostRun ()
  {
    ProjectInfo.Project = new GMProject (Directory.CreateTempSubdirectory ("shader-editor").FullName);
  }

  protected WindowManager Windows { get; } = new WindowManager ();

  protected IProvideIDE Open (params object[] _params)
  {
    new EntryPoint ().Initialise (out List<PluginFunction> functions);
    IProvideIDE module = (IProvideIDE)Activator.CreateInstance (functions.Single ().ModuleType);
    module.Initialise (new ModulePackage (_params, Windows));
    Assert.Same (module, PluginManager.ResourceEditorManager.Deactivated.Last ());
    return module;
  }

  protected static IDEResourceAdapter AdapterOf (GMShader _shader)
  {
    Type adapterType = new ResourceAdapterProvider ().ProvidedResourceAdapters ().Single (_pair => _pair.Item1 == typeof (GMShader)).Item2;
    return (IDEResourceAdapter)Activator.CreateInstance (adapterType, _shader);
  }

  public void Dispose ()
  {
    IDE.IsCodeEditor2Enabled = false;
    ProjectInfo.Importing = false;
    Command.Executed.Clear ();
    PluginManager.ResourceEditorManager.Deactivated.Clear ();
    SourceControlAction.Committed.Clear ();
    Directory.Delete (ProjectInfo.Project.Folder, true);
  }
}
