/*
 * Checks the shader editor module through HostRun.Open, which makes it from the plug-in's one
 * function, initialises it with a package of parameters and the test's window manager, and
 * requires that it then deactivate itself. The first parameter is the list of resources to open; a
 * second one is either a gadget to chain the window from or a search hit. The tests check which
 * window is found or made, which tabs are added and where, which tab is active and focused, and
 * that with the newer code editor the request is handed on instead.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeTec.ContentNavigation;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.Plugins;
using SolbeTec.Plugins.ShaderEditor;
using SolbeTec.Resources;
using SolbeTec;
using Xunit;

public class ShaderEditorModuleTests : HostRun
{
  [Fact]
  public void LoadGivesTheFunctionThatCreatesTheModule ()
  {
    IPlugin plugin = new EntryPoint ();
    plugin.Initialise (out List<PluginFunction> functions);
    Assert.Equal ("ShaderEditor", plugin.Name);
    Assert.Equal ("open_shader_editor", Assert.Single (functions).CommandName);
    Assert.Equal (typeof (ShaderEditorModule), functions[0].ModuleType);
  }

  [Fact]
  public void OpeningAShaderMakesAFocusedWindowAndThenReusesIt ()
  {
    GMShader shader = new GMShader ("water");
    Open (Shaders (shader));
    DocumentWindow window = Assert.Single (Windows.Windows);
    Assert.Same (Windows.CurrentWorkspace, window.Parent);
    Assert.Equal (Files (shader), Files (window));
    DocumentTabItem vertex = window.GetTabList ()[0];
    Assert.Same (vertex, window.GetActiveTabControl ().ActiveTab);
    // The focused gadget is the vertex tab's panel; SetFocus walks panel, tab, tab control, window
    // through GetParentWindow, which is how the window becomes the last focused one.
    Assert.Same (vertex.TabPanel, Windows.Focused);
    Assert.Same (window, DocumentWindow.LastFocusedDocumentWindow ());

    // The second open finds the editor window in the current workspace and adds nothing, since
    // both of the shader's tabs are already there.
    Open (Shaders (shader));
    Assert.Same (window, Assert.Single (Windows.Windows));
    Assert.Equal (Files (shader), Files (window));
  }

  [Fact]
  public void OpeningAShaderWithOneTabOpenAddsATabOfThatTypeRightAfterIt ()
  {
    GMShader shader = new GMShader ("water");
    GMShader other = new GMShader ("fire");
    // The editor window is made here first so that the module finds it instead of making one.
    TabControl tabs = DocumentWindow.FindOrCreateEditorWindow (out bool isNew, Windows.CurrentWorkspace).GetActiveTabControl ();
    tabs.AddTextDocumentTab (shader, null, shader.GetFullFragmentPath (), null, false);
    tabs.AddTextDocumentTab (other, null, other.GetFullVertexPath (), null, false);

    Open (Shaders (shader));
    // With only the fragment tab open, a second fragment tab goes in at index 1, before fire's
    // tab, and becomes active; no vertex tab is added.
    Assert.Equal (new[] { shader.GetFullFragmentPath (), shader.GetFullFragmentPath (), other.GetFullVertexPath () }, Files (Windows.Windows.Single ()));
    Assert.Same (tabs.Tabs[1], tabs.ActiveTab);
  }

  [Fact]
  public void OpeningSeveralShadersSkipsThoseWithBothTabsAndWhatIsNotAShader ()
  {
    GMShader water = new GMShader ("water");
    GMShader fire = new GMShader ("fire");
    GMShader ice = new GMShader ("ice");
    // The list is a List<ResourceBase>, and its plain ResourceBase gets no tabs.
    Open (new List<ResourceBase> { water, new ResourceBase (), fire });
    DocumentWindow window = Assert.Single (Windows.Windows);
    Assert.Equal (Files (water, fire), Files (window));

    Open (Shaders (water, ice, fire));
    Assert.Same (window, Assert.Single (Windows.Windows));
    // Water already has both tabs, so only ice's two tabs are added, after fire's rather than in
    // the order of the request.
    Assert.Equal (Files (water, fire, ice), Files (window));
  }

  [Fact]
  public void OpeningChainedMakesAChainedWindowAndReusesOneWithBothTabs ()
  {
    GMShader shader = new GMShader ("water");
    // A gadget in the current workspace as the second parameter makes the open a chained one.
    GUIBase gadget = new GUIBase { Parent = Windows.CurrentWorkspace };
    Open (Shaders (shader), gadget);
    DocumentWindow window = Assert.Single (Windows.Windows);
    Assert.Equal (eWindowFlags.eWindowFlags_Editor | eWindowFlags.eWindowFlags_WorkSpacesLink | eWindowFlags.eWindowFlags_Resizable, window.Flags);
    Assert.Same (Windows.CurrentWorkspace.TabPanel.AbsoluteContentRect, window.AbsoluteContentRect);
    Assert.Same (window, Assert.Single (Windows.GetChainLinksFrom (gadget)));
    List<DocumentTabItem> tabs = window.GetTabList ();
    Assert.Equal (Files (shader), Files (window));
    Assert.Same (tabs[0], window.GetActiveTabControl ().ActiveTab);

    Open (Shaders (shader), gadget);
    Assert.Single (Windows.Windows);
    // Reopening from the same gadget reuses the chained window that has both tabs, and this time
    // the fragment tab is the active one.
    Assert.Same (tabs[1], window.GetActiveTabControl ().ActiveTab);

    Open (Shaders (new GMShader ("fire")), gadget);
    // A shader whose tabs are not in the chained window gets a second window.
    Assert.Equal (2, Windows.Windows.Count);
  }

  [Fact]
  public void OpeningFromASearchHitGoesToTheHitOfItsKindOnly ()
  {
    GMShader shader = new GMShader ("water");
    Open (Shaders (shader), Hit (SearchReplace.ResultType.FS_Result, 3, 5));
    TabControl tabs = Windows.Windows.Single ().GetActiveTabControl ();
    TextDocumentTabItem vertex = (TextDocumentTabItem)tabs.Tabs[0];
    TextDocumentTabItem fragment = (TextDocumentTabItem)tabs.Tabs[1];
    Assert.Same (fragment, tabs.ActiveTab);
    Assert.Equal ((3, 5), (fragment.GetDocument ().Line, fragment.GetDocument ().Char));

    // A type with neither name, cast from 2, moves nothing: the fragment tab stays active and the
    // vertex cursor stays at 0, 0.
    Open (Shaders (shader), Hit ((SearchReplace.ResultType)2, 7, 1));
    Assert.Same (fragment, tabs.ActiveTab);
    Assert.Equal ((0, 0), (vertex.GetDocument ().Line, vertex.GetDocument ().Char));

    Open (Shaders (shader), Hit (SearchReplace.ResultType.VS_Result, 7, 1));
    Assert.Same (vertex, tabs.ActiveTab);
    Assert.Equal ((7, 1), (vertex.GetDocument ().Line, vertex.GetDocument ().Char));
  }

  [Fact]
  public void TheNewerCodeEditorIsHandedTheRequest ()
  {
    IDE.IsCodeEditor2Enabled = true;
    // The very same array must reach open_script_editor as its arguments, and the module keeps no
    // package and makes no window.
    object[] request = { Shaders (new GMShader ("water")) };
    IProvideIDE module = Open (request);
    Assert.Equal ("open_script_editor", Command.Executed.Single ().Item1);
    Assert.Same (request, Command.Executed.Single ().Item2);
    Assert.Null (module.Package);
    Assert.Empty (Windows.Windows);
  }

  private static List<GMShader> Shaders (params GMShader[] _shaders)
  {
    return _shaders.ToList ();
  }

  private static IEnumerable<string> Files (params GMShader[] _shaders)
  {
    return _shaders.SelectMany (_shader => new[] { _shader.GetFullVertexPath (), _shader.GetFullFragmentPath () });
  }

  private static IEnumerable<string> Files (DocumentWindow _window)
  {
    return _window.GetTabList ().Select (_tab => _tab.Document.DocumentFile);
  }

  private static SearchReplace.Result Hit (SearchReplace.ResultType _type, int _line, int _char)
  {
    return new SearchReplace.Result { type = _type, matched = "v_texcoord", lineNum = _line, charNum = _char };
  }
}
