/*
 * Keeps the editor documents of a shader resource in step with its two source files, one vertex
 * and one fragment. Refresh reloads each file into its open in-memory document and then asks the
 * code editor to refresh it. Saving, renaming and adding to a project each act on both paths
 * through the same path getters. When a shader is added outside an import, default sources are
 * written as two new files in one source-control action.
 */
using System.Collections.Generic;
using SolbeTec.Core.Utils;
using SolbeTec.FileAPI;
using SolbeTec.Resources;
using SolbeTec.Resources.ExecutableCommandFramework;
using SolbeTec.Utils;

namespace SolbeTec.Resources
{
  public class GMShaderAdapter : IDEResourceAdapter
  {
    public GMShaderAdapter (ResourceBase _res) : base (_res)
    {
    }

    public override void Refresh ()
    {
      base.Refresh ();

      GMShader self = Resource as GMShader;

      // The path is collapsed to its project_dir macro form, and that single key is used for the
      // in-memory check, the update and the refresh command.
      string fragmentFile = MacroExpansion.Collapse ("project_dir", self.GetFullFragmentPath ());

      if (DocumentHelper.IsDocumentInMemory (fragmentFile))
      {
				// wait() blocks until the read completes, so the document is updated before the
				// refresh command runs. Read errors are ignored and the refresh still goes ahead.
				FileSystem.ReadText
        (
          fragmentFile,
          (_text, _userdata) =>
          {
            DocumentHelper.UpdateDocument (fragmentFile, (string)_text);
          },
          (_error, _message, _data) =>
          {
          }
        ).wait();
      }
      // The refresh command is sent even when the file has no in-memory document.
      Plugins.Command.execute ("ce_refresh_document", fragmentFile);

      string vertexFile = MacroExpansion.Collapse ("project_dir", self.GetFullVertexPath ());

      if (DocumentHelper.IsDocumentInMemory (vertexFile))
      {
				FileSystem.ReadText
        (
          vertexFile,
          (_text, _userdata) =>
          {
            DocumentHelper.UpdateDocument (vertexFile, (string)_text);
          },
          (_error, _message, _data) =>
          {
          }
				).wait();
      }
      Plugins.Command.execute ("ce_refresh_document", vertexFile);
    }
    public override IEnumerable<IExecutableCommand> GetSaveCommands ()
    {
      GMShader self = Resource as GMShader;
      // Yields one deferred command; nothing is saved until the caller executes it.
      yield return SolbeTec.Resources.ExecutableCommandFramework.ExecutableCommand.Of
      (
        "GMShaderAdapter -- save " + self.name,
        () =>
        {
          // Both files are saved inside WhileNotWatchingFilesDo, with the resource's modified flag
          // passed to each save.
          self.WhileNotWatchingFilesDo (() =>
          {
            SaveHelper.SaveCodeFile (self.GetFullFragmentPath (), false, self.isModified);
            SaveHelper.SaveCodeFile (self.GetFullVertexPath (), false, self.isModified);
          });
        }
      );
    }
    public override void Renamed (string _oldName)
    {
      GMShader res = Resource as GMShader;

      // The paths built from the old name identify the existing documents, which are then renamed
      // to the paths built from the current name, vertex first and then fragment.
      string oldFile = res.GetFullVertexPath (_oldName);
      string newFile = res.GetFullVertexPath ();
      DocumentHelper.RenameDocument (oldFile, newFile);

      oldFile = res.GetFullFragmentPath (_oldName);
      newFile = res.GetFullFragmentPath ();
      DocumentHelper.RenameDocument (oldFile, newFile);
    }
    public override void AddedToProject (GMProject _project)
    {
      // During a project import nothing is written, so existing shader files are kept.
      if (ProjectInfo.Importing)
      {
        return;
      }

      //load up a default set of files
      string VShader = "";
      string FShader = "";
			// Each read blocks until done. If a defaults file cannot be read, a one-line comment
			// takes its place as the shader source.
			FileSystem.ReadText
      (
        "defaults/vshader.txt",
        (_result, _userData) =>
        {
          VShader = _result as string;
        },
        (_result, _message, _userData) =>
        {
          VShader = "// Error: Can't find default vertex shader";
        }
			).wait();

			FileSystem.ReadText
      (
        "defaults/fshader.txt",
        (_result, _userData) =>
        {
          FShader = _result as string;
        },
        (_result, _message, _userData) =>
        {
          FShader = "// Error: Can't find default fragment shader";
        }
			).wait();

      GMShader res = Resource as GMShader;
      string vertexPath = res.GetFullVertexPath ();
      string fragmentPath = res.GetFullFragmentPath ();

      SourceControlAction action = new SourceControlAction("Shader Create");
      action.AddNewTextFile (vertexPath, VShader);
      action.AddNewTextFile (fragmentPath, FShader);

      // Both new files go through the same action and are completed together here.
      action.End(true);
    }
  };

}
