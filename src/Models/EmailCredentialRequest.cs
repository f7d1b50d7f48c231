/*
 * Carries an email-credential request (customer ID, email, password) and the reply with a key ID
 * and secret key.
 */
namespace WipeRegUtility.Models
{
    public class EmailCredentialRequest
    {
        public int customerID { get; set; }
        public string email { get; set; } = string.Empty;
        public string pwd { get; set; }
    }

    public class EmailCredentialResponse
    {
        public string KeyId { get; set; } = string.Empty;
        public string SKey { get; set; } = string.Empty;
    }
}
