/*
 * Checks every file in a folder that matches the filter with CheckHashFileCommand, one by one, and
 * stops at the first check that fails. Each file that passes is renamed to "segment_" followed by
 * the part of its name before the underscore.
 */
using System.IO;

namespace LorleTec.Sync.Common.Commands {
  public class CheckHashFilesCommand : SyncCommandBase {
    protected string sourcePath;
    protected string filter;

    public CheckHashFilesCommand(string sourcePath, string filter) {
      this.sourcePath = sourcePath;
      this.filter = filter;
    }

    protected override bool ExecuteCommand() {
      try {
        bool result = true;

        foreach (string file in Directory.GetFiles(sourcePath, filter)) {
          // For example, "abc_123.dat" gives the guid "123" and becomes "segment_abc.dat". A name
          // with no underscore, or with more than one, gets an empty guid.
          string[] fileNameDecomposed = Path.GetFileNameWithoutExtension(file).Split('_');
          string guid = "";

          if (fileNameDecomposed.Length == 2) {
            guid = fileNameDecomposed[1];
          }

          result = new CheckHashFileCommand(file, guid).Execute();
          // The failing file keeps its name, and the files after it are neither checked nor
          // renamed.
          if (!result) {
            break;
          }

          string newFilePath = Path.Combine(sourcePath, "segment_" + fileNameDecomposed[0] + Path.GetExtension(file));
          File.Move(file, newFilePath);
        }

        return result;
      }
      catch (System.Exception ex) {
        throw new SyncCommandException(ex.Message, ex);
      }
    }
  }
}
