// The start: does the IDE's part for the shader editor plug-in. It opens a project folder, makes a
// shader of each name (adding it to the project through its adapter when its files are not there
// yet), loads the plug-in, opens the shaders in the current workspace and prints the windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ShaderEditor;
using SolbeTec.Resources;

if (args.Length < 2)
{
  Console.Error.WriteLine ("usage: Example PROJECT_FOLDER SHADER [SHADER ...]");
  return 1;
}

ProjectInfo.Project = new GMProject (args[0]);
WindowManager windowManager = new WindowManager ();

Type adapterType = new ResourceAdapterProvider ().ProvidedResourceAdapters ().First (_pair => _pair.Item1 == typeof (GMShader)).Item2;
List<GMShader> shaders = new List<GMShader> ();
foreach (string name in args.Skip (1))
{
  GMShader shader = new GMShader (name);
  if (!File.Exists (shader.GetFullVertexPath ()) || !File.Exists (shader.GetFullFragmentPath ()))
  {
    IDEResourceAdapter adapter = (IDEResourceAdapter)Activator.CreateInstance (adapterType, shader);
    adapter.AddedToProject (ProjectInfo.Project);
  }
  shaders.Add (shader);
}

IPlugin plugin = new EntryPoint ();
plugin.Initialise (out List<PluginFunction> functions);
PluginFunction open = functions.Find (_function => _function.CommandName == "open_shader_editor");
IProvideIDE module = (IProvideIDE)Activator.CreateInstance (open.ModuleType);
module.Initialise (new ModulePackage (new object[] { shaders }, windowManager));

foreach (DocumentWindow window in windowManager.Windows)
{
  Console.WriteLine ("window " + (windowManager.Windows.IndexOf (window) + 1));
  foreach (DocumentTabItem tab in window.GetTabList ())
  {
    string active = window.GetActiveTabControl ().ActiveTab == tab ? "  (active)" : "";
    Console.WriteLine ("  " + tab.Document.DocumentFile + "  " + tab.DocumentType + active);
  }
}
return 0;
