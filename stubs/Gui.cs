// Stands in for the host IDE: its gadgets, workspaces, document windows, tabs and window manager,
// held in memory with nothing drawn, and the search results and editor settings they take.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolbeTec.GUI.Gadgets;
using SolbeTec.GUI.Gadgets.Documents;
using SolbeTec.Resources;
using SolbeTec.TextEditor;
using SolbeTec.Utils;

namespace SolbeTec.GUI
{
  /// <summary>
  /// A rectangle on screen; with nothing drawn, it is only handed on.
  /// </summary>
  public class rect
  {
  }

  /// <summary>
  /// A gadget in the IDE's tree: a workspace is a root, a window sits in a workspace, a tab
  /// control in a window, a tab in a tab control and a panel in a tab.
  /// </summary>
  public class GUIBase
  {
    public GUIBase Parent { get; set; }
    public rect AbsoluteContentRect { get; set; }

    public GUIBase GetParentWindow ()
    {
      GUIBase gadget = Parent;
      while (gadget != null && !(gadget is DocumentWindow))
      {
        gadget = gadget.Parent;
      }
      return gadget;
    }
  }

  [Flags]
  public enum eWindowFlags
  {
    eWindowFlags_Editor = 1,
    eWindowFlags_WorkSpacesLink = 2,
    eWindowFlags_Resizable = 4,
  }

  /// <summary>
  /// Knows the windows, the current workspace, the focus and the chain links between gadgets.
  /// The newest window manager is the IDE's.
  /// </summary>
  public class WindowManager
  {
    public WindowManager ()
    {
      CurrentWorkspace = new TabItem ();
      Current = this;
    }

    internal static WindowManager Current { get; private set; }

    public TabItem CurrentWorkspace { get; set; }
    public GUIBase Focused { get; private set; }
    public List<DocumentWindow> Windows { get; } = new List<DocumentWindow> ();
    internal DocumentWindow LastFocusedWindow { get; private set; }

    public void SetFocus (GUIBase _gadget)
    {
      Focused = _gadget;
      LastFocusedWindow = (_gadget as DocumentWindow ?? _gadget.GetParentWindow () as DocumentWindow) ?? LastFocusedWindow;
    }

    /// <summary>
    /// Scrolls the view to a gadget; with nothing drawn there is nothing to scroll.
    /// </summary>
    public void PanToGadget (GUIBase _gadget)
    {
    }

    public IEnumerable<GUIBase> GetChainLinksFrom (GUIBase _from)
    {
      return m_chainLinks.Where (_link => _link.Item1 == _from).Select (_link => _link.Item2);
    }

    public void AddChainLink (GUIBase _from, GUIBase _to)
    {
      m_chainLinks.Add (Tuple.Create (_from, _to));
    }

    /// <summary>
    /// The workspace of a gadget is the root of its tree.
    /// </summary>
    public TabItem FindContainingWorkspace (GUIBase _gadget)
    {
      while (_gadget.Parent != null)
      {
        _gadget = _gadget.Parent;
      }
      return _gadget as TabItem;
    }

    private List<Tuple<GUIBase, GUIBase>> m_chainLinks = new List<Tuple<GUIBase, GUIBase>> ();
  }
}

namespace SolbeTec.GUI.Gadgets
{
  /// <summary>
  /// A workspace, or a tab of a tab control, with the panel that it shows.
  /// </summary>
  public class TabItem : GUIBase
  {
    public TabItem ()
    {
      TabPanel = new GUIBase { Parent = this, AbsoluteContentRect = new rect () };
    }

    public GUIBase TabPanel { get; }
    public string HelpTag { get; set; }

    public TabControl TabControlGadget
    {
      get
      {
        return Parent as TabControl;
      }
    }

    public void ActivateTab ()
    {
      TabControlGadget.ActivateTab (this);
    }
  }

  public class TabControl : GUIBase
  {
    public List<TabItem> Tabs { get; } = new List<TabItem> ();
    public TabItem ActiveTab { get; private set; }

    public void ActivateTab (TabItem _tab)
    {
      ActiveTab = _tab;
    }

    public int TabIndex (TabItem _tab)
    {
      return Tabs.IndexOf (_tab);
    }

    public void MoveTabIndex (int _from, int _to)
    {
      TabItem tab = Tabs[_from];
      Tabs.RemoveAt (_from);
      Tabs.Insert (_to, tab);
    }

    /// <summary>
    /// Adds a tab for a file, showing _document or else the file's document, which comes into
    /// memory; the first tab of the control, or one asked to, is activated.
    /// </summary>
    public TextDocumentTabItem AddTextDocumentTab (ResourceBase _resource, Document _document, string _file, object _settings, bool _activate)
    {
      TextDocumentTabItem tab = new TextDocumentTabItem (_resource, _document ?? DocumentHelper.Open (_file));
      tab.Parent = this;
      Tabs.Add (tab);
      if (_activate || ActiveTab == null)
      {
        ActivateTab (tab);
      }
      return tab;
    }
  }
}

namespace SolbeTec.GUI.Gadgets.Documents
{
  public enum eDocumentType
  {
    eDocumentType_Unknown,
    eDocumentType_VertexShader,
    eDocumentType_FragmentShader,
  }

  /// <summary>
  /// A tab that shows a resource's document; its type comes from the document's file.
  /// </summary>
  public class DocumentTabItem : TabItem
  {
    public DocumentTabItem (ResourceBase _resource, Document _document)
    {
      Resource = _resource;
      Document = _document;
    }

    public ResourceBase Resource { get; }
    public Document Document { get; }

    public eDocumentType DocumentType
    {
      get
      {
        switch (Path.GetExtension (Document.DocumentFile))
        {
          case ".vsh": return eDocumentType.eDocumentType_VertexShader;
          case ".fsh": return eDocumentType.eDocumentType_FragmentShader;
          default: return eDocumentType.eDocumentType_Unknown;
        }
      }
    }

    /// <summary>
    /// The tabs of every window that show _resource, of _type or, for Unknown, of any type.
    /// </summary>
    public static IEnumerable<DocumentTabItem> FindAllDocumentTabs (ResourceBase _resource, eDocumentType _type)
    {
      return WindowManager.Current.Windows.SelectMany (_window => _window.GetTabList ()).Where (_tab => _tab.Shows (_resource, _type));
    }

    internal bool Shows (ResourceBase _resource, eDocumentType _type)
    {
      return Resource == _resource && (_type == eDocumentType.eDocumentType_Unknown || DocumentType == _type);
    }
  }

  public class TextDocumentTabItem : DocumentTabItem
  {
    public TextDocumentTabItem (ResourceBase _resource, Document _document) : base (_resource, _document)
    {
    }

    public DocumentView GetDocument ()
    {
      return m_view;
    }

    private DocumentView m_view = new DocumentView ();
  }

  /// <summary>
  /// The editor view of a text tab: where its cursor stands.
  /// </summary>
  public class DocumentView
  {
    public int Line { get; private set; }
    public int Char { get; private set; }

    public void GotoPositionInEditor (string _match, int _line, int _char)
    {
      Line = _line;
      Char = _char;
    }
  }

  /// <summary>
  /// A window with one tab control; a new one opens in the current workspace.
  /// </summary>
  public class DocumentWindow : GUIBase
  {
    public DocumentWindow (eWindowFlags _flags, rect _rect)
    {
      Flags = _flags;
      AbsoluteContentRect = _rect;
      Parent = WindowManager.Current.CurrentWorkspace;
      m_tabControl.Parent = this;
      WindowManager.Current.Windows.Add (this);
    }

    public eWindowFlags Flags { get; }

    public static DocumentWindow FindOrCreateEditorWindow (out bool _isNew, TabItem _workspace)
    {
      DocumentWindow window = WindowManager.Current.Windows.Find (_window => _window.Parent == _workspace && _window.Flags.HasFlag (eWindowFlags.eWindowFlags_Editor));
      _isNew = window == null;
      if (_isNew)
      {
        window = new DocumentWindow (eWindowFlags.eWindowFlags_Editor, null);
        window.Parent = _workspace;
      }
      return window;
    }

    public static DocumentWindow LastFocusedDocumentWindow ()
    {
      return WindowManager.Current.LastFocusedWindow;
    }

    public TabControl GetActiveTabControl ()
    {
      return m_tabControl;
    }

    public List<DocumentTabItem> GetTabList ()
    {
      return m_tabControl.Tabs.OfType<DocumentTabItem> ().ToList ();
    }

    public DocumentTabItem FindDocumentTab (ResourceBase _resource, eDocumentType _type)
    {
      return GetTabList ().Find (_tab => _tab.Shows (_resource, _type));
    }

    /// <summary>
    /// Adds the shader's vertex tab and then its fragment tab, and gives them in that order.
    /// </summary>
    public DocumentTabItem[] AddShaderTabs (GMShader _shader)
    {
      return new DocumentTabItem[]
      {
        m_tabControl.AddTextDocumentTab (_shader, null, _shader.GetFullVertexPath (), TextEditorManager.DefaultEditorSettings, false),
        m_tabControl.AddTextDocumentTab (_shader, null, _shader.GetFullFragmentPath (), TextEditorManager.DefaultEditorSettings, false),
      };
    }

    private TabControl m_tabControl = new TabControl ();
  }
}

namespace SolbeTec.ContentNavigation
{
  public static class SearchReplace
  {
    public enum ResultType
    {
      FS_Result,
      VS_Result,
    }

    /// <summary>
    /// A search hit: its kind, the matched text and where it stands.
    /// </summary>
    public class Result
    {
      public ResultType type;
      public string matched;
      public int lineNum;
      public int charNum;
    }
  }
}

namespace SolbeTec.TextEditor
{
  public static class TextEditorManager
  {
    public static object DefaultEditorSettings { get; } = new object ();
  }
}
