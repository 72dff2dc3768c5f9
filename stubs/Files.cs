// Stands in for the host IDE: path macros, file reads, the documents in memory, saving and source
// control, on this machine's disk.
using System;
using System.Collections.Generic;
using System.IO;
using SolbeTec.Core.Utils;
using SolbeTec.Resources;

namespace SolbeTec.Core.Utils
{
  /// <summary>
  /// Collapses the project's folder to ${project_dir} in a path, and expands it again.
  /// </summary>
  public static class MacroExpansion
  {
    public static string Collapse (string _macro, string _path)
    {
      string folder = ProjectInfo.Project.Folder + Path.DirectorySeparatorChar;
      return _macro == "project_dir" && _path.StartsWith (folder) ? ProjectDir + _path.Substring (folder.Length - 1) : _path;
    }

    internal static string Expand (string _path)
    {
      return _path.Replace (ProjectDir, ProjectInfo.Project.Folder);
    }

    private const string ProjectDir = "${project_dir}";
  }
}

namespace SolbeTec.FileAPI
{
  public static class FileSystem
  {
    /// <summary>
    /// Reads a file, a relative path from the program's own folder, and gives its text to _onText,
    /// or calls _onError when it can't be read.
    /// </summary>
    public static FileRequest ReadText (string _path, Action<object, object> _onText, Action<object, string, object> _onError)
    {
      string text;
      try
      {
        text = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, MacroExpansion.Expand (_path)));
      }
      catch (IOException e)
      {
        _onError (e, e.Message, null);
        return new FileRequest ();
      }
      _onText (text, null);
      return new FileRequest ();
    }
  }

  /// <summary>
  /// A read that ReadText has already finished, so wait () returns at once.
  /// </summary>
  public class FileRequest
  {
    public void wait ()
    {
    }
  }
}

namespace SolbeTec.Utils
{
  /// <summary>
  /// A file's text, held in memory.
  /// </summary>
  public class Document
  {
    public string DocumentFile { get; internal set; }
    public string Text { get; internal set; }
  }

  /// <summary>
  /// The documents in memory, by full path; a path may also be given collapsed.
  /// </summary>
  public static class DocumentHelper
  {
    public static bool IsDocumentInMemory (string _file)
    {
      return TryGet (_file, out Document _);
    }

    public static void UpdateDocument (string _file, string _text)
    {
      m_documents[MacroExpansion.Expand (_file)].Text = _text;
    }

    public static void RenameDocument (string _oldFile, string _newFile)
    {
      if (m_documents.Remove (MacroExpansion.Expand (_oldFile), out Document document))
      {
        document.DocumentFile = MacroExpansion.Expand (_newFile);
        m_documents[document.DocumentFile] = document;
      }
    }

    /// <summary>
    /// The file's document, brought into memory with its text from disk, empty when there is none.
    /// </summary>
    internal static Document Open (string _file)
    {
      string file = MacroExpansion.Expand (_file);
      if (!m_documents.TryGetValue (file, out Document document))
      {
        document = new Document { DocumentFile = file, Text = File.Exists (file) ? File.ReadAllText (file) : "" };
        m_documents[file] = document;
      }
      return document;
    }

    internal static bool TryGet (string _file, out Document _document)
    {
      return m_documents.TryGetValue (MacroExpansion.Expand (_file), out _document);
    }

    private static Dictionary<string, Document> m_documents = new Dictionary<string, Document> ();
  }

  public static class SaveHelper
  {
    /// <summary>
    /// Writes the file's document to disk when it is in memory. The two flags are the IDE's own
    /// (whether to ask, and the resource's modified state); this stand-in writes either way.
    /// </summary>
    public static void SaveCodeFile (string _file, bool _ask, bool _modified)
    {
      if (DocumentHelper.TryGet (_file, out Document document))
      {
        WriteFile (document.DocumentFile, document.Text);
      }
    }

    internal static void WriteFile (string _file, string _text)
    {
      string file = MacroExpansion.Expand (_file);
      Directory.CreateDirectory (Path.GetDirectoryName (file));
      File.WriteAllText (file, _text);
    }
  }

  /// <summary>
  /// Gathers new text files under one name and writes them all on End (true); each action so
  /// committed is kept, in order.
  /// </summary>
  public class SourceControlAction
  {
    public SourceControlAction (string _name)
    {
      Name = _name;
    }

    public static List<SourceControlAction> Committed { get; } = new List<SourceControlAction> ();

    public string Name { get; }
    public Dictionary<string, string> Files { get; } = new Dictionary<string, string> ();

    public void AddNewTextFile (string _file, string _text)
    {
      Files[_file] = _text;
    }

    public void End (bool _commit)
    {
      if (_commit)
      {
        foreach (KeyValuePair<string, string> file in Files)
        {
          SaveHelper.WriteFile (file.Key, file.Value);
        }
        Committed.Add (this);
      }
    }
  }
}
