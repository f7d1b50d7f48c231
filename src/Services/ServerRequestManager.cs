using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WipeRegUtility.Models;

namespace WipeRegUtility.Services
{
    /// <summary>
    /// Calls the vendor server, whose base address is the setting WIPEREG_SERVER_URL so that a
    /// site or a test can point it elsewhere.
    /// </summary>
    public class ServerRequestManager
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Gives null for an answer that is not a success, such as 401 for an unknown account, so
        /// the caller can tell that no credentials came.
        /// </summary>
        public async Task<EmailCredentialResponse> GetEmailCredentialsAsync(int customerId, string password)
        {
            string baseUrl = Environment.GetEnvironmentVariable("WIPEREG_SERVER_URL") ?? "https://vendor.example/";
            string body = JsonConvert.SerializeObject(new EmailCredentialRequest { customerID = customerId, pwd = password });
            using (HttpResponseMessage response = await Http.PostAsync(baseUrl.TrimEnd('/') + "/api/email-credentials",
                new StringContent(body, Encoding.UTF8, "application/json")))
            {
                if (!response.IsSuccessStatusCode) return null;
                return JsonConvert.DeserializeObject<EmailCredentialResponse>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
