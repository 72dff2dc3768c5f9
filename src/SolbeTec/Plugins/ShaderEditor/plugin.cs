/*
 * Registers a plugin command that creates ShaderEditorModule, which opens shader resources as
 * paired vertex and fragment text tabs in document windows. Initialise reads the module package
 * parameters: element 0 is the resource list, element 1 an optional chain-link source gadget or
 * search result, and element 2 an optional workspace. It then takes one of three paths: a
 * chain-linked editor window tied to the source gadget, a batch that adds tabs for several shaders
 * to one window, or a single shader whose tabs are reused or created and then moved to a search
 * hit. The resulting window and its active text tab get focus and are panned into view. The module
 * deactivates itself at the end of every Initialise call, so the stored package is its only
 * lasting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.CoreOS;
using Core.CoreOS.FileAPI;

using SolbeTec;
using SolbeTec.Core.Utils;
using SolbeTec.FileAPI;
using SolbeTec.GUI;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.KeyboardShortcuts;
using SolbeTec.Plugins;
using SolbeTec.ContentNavigation;
using SolbeTec.Resources;
using SolbeTec.Settings;
using SolbeTec.TextEditor;
using SolbeTec.Utils;

using YYCodeEditor;

using CorePlugins;
using CorePlugins.ContentNavigation;
using CorePlugins.Attributes;
using CorePlugins.Snippets;

namespace SolbeTec.Plugins.ShaderEditor
{
  /// <summary>
  /// Plugin entry point that exposes a single command and holds no state of its own.
  /// </summary>
  public sealed class EntryPoint : IPlugin
  {
    public String Name
    {
      get
      {
        return "ShaderEditor";
      }
    }

    public string FeatureFlag { get { return ""; } }

    public void Initialise(out List<PluginFunction> pluginCommands)
    {
      pluginCommands = new List<PluginFunction>();
      // Registers the only command this plugin provides, tied by type to ShaderEditorModule so
      // running it creates and initialises that module.
      pluginCommands.Add(new PluginFunction("open_yy_shader_editor", "open_shader_editor", "Open the script editor", "create", typeof(ShaderEditorModule)));
    }

    public void Unload()
    {
    }
  }

  //------------------------------------------------------------------------

  [Module("Shader editor", "Manages all shader editing")]
  public class ShaderEditorModule : IProvideIDE, IDisposable, IShortcutContext
  {
    /// <summary>
    /// Moves to a search hit when the module was opened from search results. Params[1] must be a
    /// SearchReplace.Result of fragment or vertex kind, and that kind picks which of the shader's
    /// two tabs to show. It reads m_ide, so it is only valid after Initialise has stored the
    /// package.
    /// </summary>
    public void OpenTabFromSearch (DocumentWindow _docWin, GMShader shader)
    {
      // With only the resource list in Params there is no search result to follow, so nothing
      // changes.
      if (1 < m_ide.Params.Length)
      {
        if (m_ide.Params[1] is SearchReplace.Result)
        {
          SearchReplace.Result result = (SearchReplace.Result)m_ide.Params[1];

          if (result.type == SearchReplace.ResultType.FS_Result || result.type == SearchReplace.ResultType.VS_Result)
          {
            // An FS_Result selects the fragment tab and a VS_Result the vertex tab; any other
            // result kind was rejected by the check above.
            eDocumentType docType = (result.type == SearchReplace.ResultType.FS_Result) ? eDocumentType.eDocumentType_FragmentShader : eDocumentType.eDocumentType_VertexShader;

            TextDocumentTabItem doc = _docWin.FindDocumentTab (shader, docType) as TextDocumentTabItem;
            if (doc != null)
            {
              DocumentView documentView = doc.GetDocument ();
              // The tab is activated even when it has no document view, so the shader is shown
              // without the jump to the match.
              doc.TabControlGadget.ActivateTab (doc);

              if (documentView != null)
              {
                documentView.GotoPositionInEditor (result.matched, result.lineNum, result.charNum);
              }
            }
          }
        }
      }
    }

    //------------------------------------------------------------------------
    public ModulePackage Package
    {
      get
      {
        return m_ide;
      }
    }

    //------------------------------------------------------------------------

    public void Initialise(ModulePackage _ide)
    {
      // With the newer code editor enabled, a resource list is forwarded unchanged to the script
      // editor command and this module does nothing else. m_ide is never set on this path.
      if (IDE.IsCodeEditor2Enabled)
      {
        if (_ide.Params[0] is IReadOnlyList<ResourceBase>)
        {
          Command.execute("open_script_editor", _ide.Params);
        }
        PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
        return;
      }

      // Stored before any helper runs, because OpenChainedEditor and OpenTabFromSearch read it.
      m_ide = _ide;

      System.Collections.Generic.IReadOnlyList<SolbeTec.Resources.ResourceBase> resources = null;
      GUIBase chainLinkFrom = null;
      TabItem workspace = null;

      if (m_ide.Params != null)
      {
        // Params[0] must be a resource list; an object of any other type makes this cast throw.
        resources = (System.Collections.Generic.IReadOnlyList<SolbeTec.Resources.ResourceBase>)m_ide.Params[0];
        // Params[1] counts as a chain source only when it is a GUIBase. A search result in that
        // slot leaves this null and is handled later by OpenTabFromSearch.
        chainLinkFrom = m_ide.Params.Length > 1 ? m_ide.Params[1] as GUIBase : null;
        workspace = m_ide.Params.Length > 2 ? m_ide.Params[2] as TabItem : null;
        if (workspace == null)
        {
          // Without an explicit workspace the current one is used, both for batch windows and for
          // single-shader windows.
          workspace = m_ide.WindowManager.CurrentWorkspace;
        }
      }

      DocumentWindow docWin = null;

      if (m_ide.Params != null)
      {
        // The list needs at least one entry. Only the first is used by the chained and
        // single-shader paths, and it is null here when that entry is not a shader.
        GMShader tempShader = resources[0] as GMShader;
        // The chained path takes precedence, even when several resources were passed.
        if (chainLinkFrom != null)
        {
          //there's the possibility that the editor for this shader was opened via the chaining mechanism
          docWin = OpenChainedEditor(tempShader, chainLinkFrom);
        }
        else if (resources.Count > 1)
        {
          bool isNew;
          docWin = DocumentWindow.FindOrCreateEditorWindow(out isNew, workspace);
          // A reused window may already show some of these shaders. A shader is dropped from the
          // list only when both its vertex and fragment paths already have tabs there, so
          // reopening does not add a second pair.
          if (!isNew)
          {
            List<DocumentTabItem> docs = docWin.GetTabList();
            List<GMShader> remainingShaders = new List<GMShader>();
            foreach (ResourceBase resource in resources)
            {
              GMShader shader = resource as GMShader;
              if (shader != null)
              {
                DocumentTabItem foundVert = docs.Find(dt => dt.Document.DocumentFile == shader.GetFullVertexPath());
                DocumentTabItem foundFrag = docs.Find(dt => dt.Document.DocumentFile == shader.GetFullFragmentPath());
                if (foundVert == null || foundFrag == null)
                {
                  remainingShaders.Add(shader);
                }
              }
            }
            // Non-shader resources are dropped here as well. In a new window they stay in the list
            // and are skipped by the cast below.
            resources = remainingShaders;
          }
          foreach (ResourceBase resource in resources)
          {
            GMShader shader = resource as GMShader;
            if (shader != null)
            {
              docWin.AddShaderTabs(shader);
            }
          }
        }
        else if (tempShader != null)
        {
          DocumentTabItem newTab;
          docWin = FindOrCreateShaderTabs(tempShader, workspace, out newTab);
          if (docWin != null)
          {
            // A null newTab means one of the shader's tabs is already active in its window, so
            // nothing needs activating.
            if (newTab != null)
            {
              newTab.ActivateTab();
            }
            // If the module came from a search, this can switch to the other tab of the pair and
            // jump to the match.
            OpenTabFromSearch(docWin, tempShader);
          }
        }

        // The window gets focus and is panned into view first, then the panel of its active tab
        // receives focus when that tab is a text tab.
        if (docWin != null)
        {
          m_ide.WindowManager.SetFocus(docWin);
          m_ide.WindowManager.PanToGadget(docWin);
          if (docWin.GetActiveTabControl() != null)
          {
            TextDocumentTabItem shaderTab = docWin.GetActiveTabControl().ActiveTab as TextDocumentTabItem;

            if (shaderTab != null)
            {
              m_ide.WindowManager.SetFocus(shaderTab.TabPanel);
            }
          }
        }
      }

      // Deactivation runs whether or not a window was opened, so each command call creates and
      // releases its own module.
      PluginManager.ResourceEditorManager.DeactivateModule(GetType(), this);
    }

    /// <summary>
    /// Finds or creates an editor window for a script, updates tab layout.
    /// In the cases when a tab for this shader already exists somewhere, 'out _focusTab' will contain a reference to it, if no new tab was created.
    /// </summary>
    /// <param name="_shader">Shader whose windows should be associated with this editor</param>
    /// <param name="_workspace">Workspace / tab container where to search for window</param>
    /// <param name="_focusTab">Shader's tab to be focused in this window, or null if view already has focus</param>
    private DocumentWindow FindOrCreateShaderTabs (GMShader _shader, TabItem _workspace,
                                                  out DocumentTabItem _focusTab)
    {
      // Collects every open tab for each half of the shader, across all document windows.
      IList<DocumentTabItem> vertTabList = DocumentTabItem.FindAllDocumentTabs (_shader, eDocumentType.eDocumentType_VertexShader)
                                                          .ToList ();
      IList<DocumentTabItem> fragTabList = DocumentTabItem.FindAllDocumentTabs (_shader, eDocumentType.eDocumentType_FragmentShader)
                                                          .ToList ();

      //Find if this shader was already opened in some windows
      foreach (DocumentTabItem vertTab in vertTabList)
      {
        // A window that already holds both a vertex tab and a fragment tab of this shader is
        // reused as it is.
        DocumentWindow docWindow = vertTab.GetParentWindow () as DocumentWindow;
        if (docWindow != null)
        {
          foreach (DocumentTabItem fragTab in fragTabList)
          {
            DocumentWindow parent = fragTab.GetParentWindow () as DocumentWindow;
            // _focusTab is null when either tab of the pair is already active in that window.
            // Otherwise the vertex tab is returned for activation.
            if (parent == docWindow)
            {
              //Focus on this tab unless it is active in its window
              _focusTab = (fragTab.TabControlGadget.ActiveTab == fragTab
                        || vertTab.TabControlGadget.ActiveTab == vertTab) ? null
                                                                          : vertTab as TextDocumentTabItem;

              return parent;
            }
          }
        }
      }

      // try and find a documenttablist that the doc already exists in
      TextDocumentTabItem doc = null;
      TextDocumentTabItem newDoc = null;
      TabControl docController = null;

      // With no complete pair open, the search for an existing tab goes to the last focused
      // document window first, then to any vertex tab, then to any fragment tab.
      DocumentWindow lastFocusedDocWindow = DocumentWindow.LastFocusedDocumentWindow();

      if (lastFocusedDocWindow != null)
      {
        doc = lastFocusedDocWindow.FindDocumentTab(_shader, eDocumentType.eDocumentType_Unknown) as TextDocumentTabItem;
      }

      // find a doc
      if (doc == null)
      {
        if (vertTabList.Count > 0)
        {
          doc = vertTabList[0] as TextDocumentTabItem;
        }
      }

      if (doc == null)
      {
        if (fragTabList.Count > 0)
        {
          doc = fragTabList[0] as TextDocumentTabItem;
        }
      }
        
      // add this script to the doc tabs
      if (doc != null)
      {
        docController = doc.TabControlGadget;
        eDocumentType dt = doc.DocumentType;

        // The added tab uses the same path kind as the found tab and goes into the found tab's
        // control. For any other document type newDoc stays null and a new window is opened below.
        if (dt == eDocumentType.eDocumentType_VertexShader)
        {
          newDoc = docController.AddTextDocumentTab(_shader, null, _shader.GetFullVertexPath (), TextEditorManager.DefaultEditorSettings, false);
        }
        else if (dt == eDocumentType.eDocumentType_FragmentShader)
        {
          newDoc = docController.AddTextDocumentTab(_shader, null, _shader.GetFullFragmentPath (), TextEditorManager.DefaultEditorSettings, false);
        }
      }

      if (newDoc != null) // a document of this type exists, so open one of the same type
      {
        newDoc.HelpTag = "shaders_editor";
        // move it into place
        int srcidx = docController.TabIndex(newDoc);
        // Places the new tab right after the found one. For example, with the found tab at index
        // 2, the new tab moves to index 3 from wherever it was added.
        int targidx = docController.TabIndex(doc);
        ++targidx;
        docController.MoveTabIndex(srcidx, targidx);
        _focusTab = newDoc;
        return docController.GetParentWindow() as DocumentWindow;
      }
      else // there are no scripts so open a new window
      {
        bool isNew;
        // The fallback adds both shader tabs to a found or new window and focuses the first tab
        // returned.
        DocumentWindow docWin = DocumentWindow.FindOrCreateEditorWindow(out isNew, _workspace);
        DocumentTabItem[] shaderDocs = docWin.AddShaderTabs(_shader);
        _focusTab = shaderDocs[0];
        return docWin;
      }
    }

    /// <summary>
    /// Returns the window chained from _chainLinkFrom that already shows both files of this shader,
    /// after activating one of its tabs. Otherwise it creates a new editor window, chain-links it
    /// and adds both tabs. A null shader yields null.
    /// </summary>
    private DocumentWindow OpenChainedEditor(GMShader _shader, GUIBase _chainLinkFrom)
    {
      if (_shader == null)
      {
        return null;
      }

      DocumentWindow docWin = null;

      // Find any chainlinked windows that are the veretx and fragment windows of this shader or already active windows for this shader
      foreach (GUIBase guib in m_ide.WindowManager.GetChainLinksFrom(_chainLinkFrom))
      {
        DocumentWindow cwin = guib as DocumentWindow;

        // If this is a vertex and fragment window of a script return it right away
        if (cwin != null)
        {
          if (docWin == null)
          {
            docWin = cwin;
          }

          // A window matches only if it has a tab for the vertex path and also one for the
          // fragment path. After the second lookup, foundVert holds the fragment tab, and that is
          // the tab activated.
          List<DocumentTabItem> docs = cwin.GetTabList();
          DocumentTabItem foundVert = docs.Find (dt => dt.Document.DocumentFile == _shader.GetFullVertexPath());
          if (foundVert != null)
          {
            foundVert = docs.Find (dt => dt.Document.DocumentFile == _shader.GetFullFragmentPath());
          }

          if (foundVert != null)
          {
            // Activate if already active and return
            foundVert.TabControlGadget.ActivateTab (foundVert);
            return cwin;
          }
        }
      }

      // The new window is placed over the content area of the workspace that contains the source
      // gadget, or gets a null rect when there is none.
      TabItem workspace = m_ide.WindowManager.FindContainingWorkspace (_chainLinkFrom);
      rect editorRect = workspace != null && workspace.TabPanel != null ? workspace.TabPanel.AbsoluteContentRect : null;

      // Otherwise create a new window for this shader
      docWin = new DocumentWindow (eWindowFlags.eWindowFlags_Editor
                                  | eWindowFlags.eWindowFlags_WorkSpacesLink
                                  | eWindowFlags.eWindowFlags_Resizable,
                                  editorRect);
      // Registering the chain link lets a later opening from the same source find this window in
      // the loop above instead of creating another.
      m_ide.WindowManager.AddChainLink (_chainLinkFrom, docWin);

      DocumentTabItem[] vertFragTabs = docWin.AddShaderTabs (_shader);
      // Only the first of the returned tabs is activated.
      vertFragTabs[0].TabControlGadget.ActivateTab (vertFragTabs[0]);

      return docWin;
    }

    //------------------------------------------------------------------------

    #region IDisposable implementation

    public void Dispose()
    {
      Dispose(true);
      // Suppress finalization.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only records the disposal. There are no resources to release, and a repeated call changes
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        disposed = true;
      }
    }

    #endregion IDisposable implementation

    //------------------------------------------------------------------------

    ~ShaderEditorModule()
    {
      // The finalizer path calls the same method with false and has the same effect.
      Dispose(false);
    }

    /// <summary>
    /// Set in Initialise, unless the newer code editor path returns before that.
    /// </summary>
    private ModulePackage m_ide = null;
    private bool disposed = false;
  };
}
