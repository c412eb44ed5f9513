/*
 * Routes output files into the shared print job under the current copy number; PrintJob must be
 * set before adding files.
 */
namespace LorleTec.Reports.Engine
{
    public class PrintJobContext
    {
        public PrintJob PrintJob { get; internal set; }

        public int CurrentCopy { get; internal set; }

        public PrintJobContext()
        {
        }

        public void AddOutputFiles(string[] files)
        {
            this.PrintJob.AddOutputFiles(CurrentCopy, files);
        }
    }
}
