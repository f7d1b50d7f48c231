/*
 * Carries one email address for a validation request, empty rather than null by default.
 */
namespace WipeRegUtility.Models
{
    public class ValidateEmailRequest
    {
        public string email { get; set; } = string.Empty;
    }
}
