/*
 * Checks the shader's resource adapter, which HostRun.AdapterOf makes from the provider's pair,
 * against a fresh temporary project folder for each test. Adding a shader writes the default
 * vertex and fragment texts from the program's defaults folder in one committed source-control
 * action, an import writes nothing, and a missing default gives an error comment instead. Save,
 * rename and refresh act on the documents that a module opened through HostRun.Open. Dispose
 * resets the static host state between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolbeTec.Plugins;
using SolbeTec.Resources;
using SolbeTec.Resources.ExecutableCommandFramework;
using SolbeTec.Utils;
using Xunit;

public class GMShaderAdapterTests : HostRun
{
  [Fact]
  public void ShadersGetTheShaderAdapter ()
  {
    GMShader shader = new GMShader ("water");
    IDEResourceAdapter adapter = AdapterOf (shader);
    Assert.IsType<GMShaderAdapter> (adapter);
    // AdapterOf passes the shader to the adapter's constructor, so Resource must be that same
    // instance.
    Assert.Same (shader, adapter.Resource);
  }

  [Fact]
  public void AddedToProjectWritesTheDefaultTextsInOneAction ()
  {
    GMShader shader = new GMShader ("water");
    AdapterOf (shader).AddedToProject (ProjectInfo.Project);
    Assert.Equal (Default ("vshader.txt"), File.ReadAllText (shader.GetFullVertexPath ()));
    Assert.Equal (Default ("fshader.txt"), File.ReadAllText (shader.GetFullFragmentPath ()));
    // Committed keeps actions in order, so Last is the one that AddedToProject ended with true;
    // the keys are compared in order, vertex file then fragment file.
    SourceControlAction action = SourceControlAction.Committed.Last ();
    Assert.Equal ("Shader Create", action.Name);
    Assert.Equal (new[] { shader.GetFullVertexPath (), shader.GetFullFragmentPath () }, action.Files.Keys);
  }

  [Fact]
  public void AddedWhileImportingWritesNothing ()
  {
    ProjectInfo.Importing = true;
    AdapterOf (new GMShader ("water")).AddedToProject (ProjectInfo.Project);
    // The project folder is new for each test, so any file written, or even the shaders subfolder,
    // would make it non-empty.
    Assert.Empty (Directory.EnumerateFileSystemEntries (ProjectInfo.Project.Folder));
  }

  [Fact]
  public void AMissingDefaultGivesTheErrorComment ()
  {
    GMShader shader = new GMShader ("water");
    string fragmentDefault = Path.Combine (AppContext.BaseDirectory, "defaults", "fshader.txt");
    // Moving the default aside makes File.ReadAllText in FileSystem.ReadText throw
    // FileNotFoundException, an IOException, so _onError runs; the finally puts the file back even
    // if AddedToProject throws, because later tests read it.
    File.Move (fragmentDefault, fragmentDefault + ".away");
    try
    {
      AdapterOf (shader).AddedToProject (ProjectInfo.Project);
    }
    finally
    {
      File.Move (fragmentDefault + ".away", fragmentDefault);
    }
    Assert.Equal ("// Error: Can't find default fragment shader", File.ReadAllText (shader.GetFullFragmentPath ()));
    // Only the fragment text falls back; the vertex default still reads, so each read fails on its
    // own.
    Assert.Equal (Default ("vshader.txt"), File.ReadAllText (shader.GetFullVertexPath ()));
  }

  [Fact]
  public void SaveWritesBothOpenDocuments ()
  {
    GMShader shader = new GMShader ("water");
    // Opening brings both files into DocumentHelper through AddTextDocumentTab, so UpdateDocument
    // finds their entries and SaveCodeFile, which writes only documents in memory, has something
    // to write.
    Open (new List<GMShader> { shader });
    DocumentHelper.UpdateDocument (shader.GetFullVertexPath (), "vertex text");
    DocumentHelper.UpdateDocument (shader.GetFullFragmentPath (), "fragment text");
    IExecutableCommand save = Assert.Single (AdapterOf (shader).GetSaveCommands ());
    Assert.Equal ("GMShaderAdapter -- save water", save.Name);
    save.Execute ();
    Assert.Equal ("vertex text", File.ReadAllText (shader.GetFullVertexPath ()));
    Assert.Equal ("fragment text", File.ReadAllText (shader.GetFullFragmentPath ()));
  }

  [Fact]
  public void RenameMovesTheOpenDocumentsAndTheirTabs ()
  {
    GMShader shader = new GMShader ("water");
    Open (new List<GMShader> { shader });
    // The name changes before Renamed is called, so the old paths come only from the passed name:
    // GetFullVertexPath ("water") gives FOLDER/shaders/water/water.vsh.
    shader.name = "lava";
    AdapterOf (shader).Renamed ("water");
    // The tabs hold the same Document objects that RenameDocument moves to new keys, so their
    // DocumentFile follows the new name.
    Assert.Equal (new[] { shader.GetFullVertexPath (), shader.GetFullFragmentPath () }, Windows.Windows.Single ().GetTabList ().Select (_tab => _tab.Document.DocumentFile));
    Assert.True (DocumentHelper.IsDocumentInMemory (shader.GetFullFragmentPath ()));
    Assert.False (DocumentHelper.IsDocumentInMemory (shader.GetFullVertexPath ("water")));
  }

  [Fact]
  public void RefreshRereadsTheLoadedDocumentsAndRefreshesBothFilesOfEachShader ()
  {
    GMShader loaded = new GMShader ("water");
    GMShader notLoaded = new GMShader ("fire");
    // Only water gets files on disk and open tabs; fire has neither.
    AdapterOf (loaded).AddedToProject (ProjectInfo.Project);
    Open (new List<GMShader> { loaded });
    File.WriteAllText (loaded.GetFullVertexPath (), "vertex from disk");
    File.WriteAllText (loaded.GetFullFragmentPath (), "fragment from disk");
    // Cleared so that only the commands from the two Refresh calls are checked.
    Command.Executed.Clear ();

    AdapterOf (loaded).Refresh ();
    AdapterOf (notLoaded).Refresh ();
    Assert.Equal (new[] { "vertex from disk", "fragment from disk" }, Windows.Windows.Single ().GetTabList ().Select (_tab => _tab.Document.Text));
    Assert.False (DocumentHelper.IsDocumentInMemory (notLoaded.GetFullVertexPath ()));
    Assert.All (Command.Executed, _command => Assert.Equal ("ce_refresh_document", _command.Item1));
    string[] expected = { "water/water.vsh", "water/water.fsh", "fire/fire.vsh", "fire/fire.fsh" };
    // Paths are given collapsed: for FOLDER/shaders/water/water.vsh, Collapse cuts FOLDER plus its
    // separator and keeps the separator, giving ${project_dir}/shaders/water/water.vsh; the order
    // of the four commands is not checked.
    Assert.Equal (expected.Select (_file => "${project_dir}/shaders/" + _file).Order (), Command.Executed.Select (_command => (string)_command.Item2.Single ()).Order ());
  }

  private static string Default (string _file)
  {
    return File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "defaults", _file));
  }
}
