namespace oudServices.Common.Salary.Models
{
    /// <summary>
    /// Declares no named members, so only its default value of zero exists.
    /// </summary>
    public enum MultiFactorLoginResultType
    {
    }
}

namespace t_Bezeichnung
{
    public class FailedAttempts
    {
        /// <summary>
        /// Holds zero until something assigns a cast value.
        /// </summary>
        protected global::oudServices.Common.Salary.Models.MultiFactorLoginResultType BadRequestage;
    }
}
