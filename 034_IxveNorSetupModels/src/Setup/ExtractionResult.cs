/*
 * Records what extracting setup files produced: a flag that cancels the installation, and one
 * entry per file with its path, hash and whether it was created, overwritten or already identical.
 */
using System.Collections.Generic;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup {
  public class ExtractionResult {
    public bool CancelInstallation { get; set; }
    public List<FileExtractionResultData> FileExtractionResult { get; set; } = new List<FileExtractionResultData>();
  }

  public class FileExtractionResultData {
    public IComparablePath Path { get; set; }
    public bool Created { get; set; }
    public bool Overwritten { get; set; }
    public bool ExactSameFileAlreadyExists { get; set; }
    public string FileHash { get; set; }
  }
}
