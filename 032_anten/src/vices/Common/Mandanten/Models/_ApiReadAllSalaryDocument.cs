/*
 * Subclasses FailedAttempts and adds one method that hands back BadRequestage as a
 * MultiFactorLoginResultType, synchronously.
 */
namespace vices.Common.Mandanten.Models
{
    public class _ApiReadAllSalaryDocument : global::t_Bezeichnung.FailedAttempts
    {
        public global::oudServices.Common.Salary.Models.MultiFactorLoginResultType ccessKeyAsync() { return BadRequestage; }
    }
}
