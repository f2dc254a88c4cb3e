namespace IxveNor.Setup.Models.Enums.Setup
{
    /// <summary>
    /// Outcome of extracting one stored file from a setup database.
    /// </summary>
    public enum FileExtractionResult
    {
        ExtractionSuccessful,
        NotFound,
        TargetPathNotFound
    }
}
