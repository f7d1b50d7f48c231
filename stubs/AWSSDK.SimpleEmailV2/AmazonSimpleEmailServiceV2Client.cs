// Stand-in for the SES v2 client of the NuGet package AWSSDK.SimpleEmailV2, which this machine's
// NuGet does not serve: only the members that WipeRegUtility's EmailSender calls. SendEmailAsync
// makes the real SES v2 SendEmail call, to the endpoint in the setting AWS_ENDPOINT_URL_SESV2 or,
// unset, to the region's public SES endpoint. The Authorization header names the access key id
// and its scope; no SigV4 signature is computed.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SimpleEmailV2.Model;
using Newtonsoft.Json;

namespace Amazon.SimpleEmailV2
{
    public class AmazonSimpleEmailServiceV2Client
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly AWSCredentials credentials;
        private readonly RegionEndpoint region;

        public AmazonSimpleEmailServiceV2Client(AWSCredentials credentials, RegionEndpoint region)
        {
            this.credentials = credentials;
            this.region = region;
        }

        /// <summary>
        /// Throws with SES's answer when it is not a success, as the SDK does.
        /// </summary>
        public async Task SendEmailAsync(SendEmailRequest request)
        {
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SESV2")
                ?? "https://email." + region.SystemName + ".amazonaws.com";
            string json = JsonConvert.SerializeObject(request, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            using (var message = new HttpRequestMessage(HttpMethod.Post, endpoint.TrimEnd('/') + "/v2/email/outbound-emails"))
            {
                message.Content = new StringContent(json, Encoding.UTF8, "application/json");
                message.Headers.TryAddWithoutValidation("Authorization", "AWS4-HMAC-SHA256 Credential="
                    + credentials.GetCredentials().AccessKey + "/" + DateTime.UtcNow.ToString("yyyyMMdd") + "/" + region.SystemName + "/ses/aws4_request");
                using (HttpResponseMessage response = await Http.SendAsync(message))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new AmazonServiceException(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

namespace Amazon.SimpleEmailV2.Model
{
    /// <summary>
    /// The property names are SES v2's wire names.
    /// </summary>
    public class SendEmailRequest
    {
        public string FromEmailAddress { get; set; }
        public Destination Destination { get; set; }
        public List<string> ReplyToAddresses { get; set; }
        public EmailContent Content { get; set; }
    }

    public class Destination
    {
        public List<string> ToAddresses { get; set; }
    }

    public class EmailContent
    {
        public Message Simple { get; set; }
    }

    public class Message
    {
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Body
    {
        public Content Html { get; set; }
        public Content Text { get; set; }
    }

    public class Content
    {
        public string Data { get; set; }
        public string Charset { get; set; }
    }
}
