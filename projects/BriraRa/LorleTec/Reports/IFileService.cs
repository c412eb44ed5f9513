/*
 * Abstracts opening named files as streams for reading or writing.
 */
using System.IO;

namespace LorleTec.Reports {
    public interface IFileService {
        Stream OpenRead(string fileName);
        Stream OpenWrite(string fileName);
    }
}
