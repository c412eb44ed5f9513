/*
 * Collects output file names per copy number: files added for a copy are appended to that copy's
 * list, and reading a copy returns a snapshot array.
 */
using System.Linq;
using System.Collections.Generic;

namespace LorleTec.Reports.Engine
{
    public class PrintJob
    {
        private IDictionary<int /*copia*/, IList<string>> outputFiles;

        public PrintOptions PrintOptions { get; internal set; }

        public PrintJob()
        {
            this.outputFiles = new Dictionary<int, IList<string>>();
        }

        public string[] GetOutputFiles(int copyNumber)
        {
            // Throws KeyNotFoundException when no files were ever added for this copy.
            return outputFiles[copyNumber].ToArray();
        }

        public void AddOutputFiles(int copyNumber, string[] files)
        {
            IList<string> copyFiles;
            // The first add for a copy creates its list; later adds append, keeping duplicates.
            if (!outputFiles.TryGetValue(copyNumber, out copyFiles))
            {
                copyFiles = new List<string>();
                outputFiles.Add(copyNumber, copyFiles);
            }

            foreach (var f in files)
            {
                copyFiles.Add(f);
            }
        }
    }
}
