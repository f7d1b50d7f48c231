/*
 * Sends email through Amazon SES v2 using access keys fetched and decrypted on first use.
 * ConfigureServiceAccount sets the account and clears any client, so the next send calls
 * InitializeAsync. InitializeAsync asks ServerRequestManager for an encrypted key pair, decrypts
 * both halves, and builds the shared SesClient and FromIdentity. All three send methods reuse that
 * state. The two corporate sends always target CorpInbox and require a parseable reply-to address.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.SimpleEmailV2;
using Amazon.SimpleEmailV2.Model;
using WipeRegUtility.Utilities;
using Destination = Amazon.SimpleEmailV2.Model.Destination;
using Message = Amazon.SimpleEmailV2.Model.Message;

namespace WipeRegUtility.Services
{
    public static class EmailSender
    {
        /// <summary>
        /// These are defaults until ConfigureServiceAccount replaces them; FromIdentity stays empty
        /// until InitializeAsync copies ServiceFromIdentity into it.
        /// </summary>
        private static int ServiceCustomerId = 2;
        private static string ServiceCustomerPassword = "<service-customer-password>";
        private static string ServiceFromIdentity = "Licensing <licensing@vendor.example>";
        private static readonly RegionEndpoint SesRegion = RegionEndpoint.USEast1;
        private static readonly string CredentialDecryptionKey = "<credential-decryption-key>";
        private const string CorpInbox = "inbox@client.example";
        private static string FromIdentity = "";

        private static bool Initialized = false;
        private static AmazonSimpleEmailServiceV2Client SesClient;

        public static void ConfigureServiceAccount(int customerId, string customerPassword, string fromIdentity)
        {
            ServiceCustomerId = customerId;
            ServiceCustomerPassword = customerPassword ?? "";
            // A blank fromIdentity keeps the previous sender identity instead of clearing it.
            ServiceFromIdentity = string.IsNullOrWhiteSpace(fromIdentity) ? ServiceFromIdentity : fromIdentity;
            // Resetting these forces the next send to fetch credentials again under the new
            // account, instead of reusing a client built for the old one.
            Initialized = false;
            SesClient = null;
            FromIdentity = "";
        }

        public static async Task InitializeAsync()
        {
            // After one success, later calls return at once; any throw below leaves Initialized
            // false, so the next send retries the whole fetch.
            if (Initialized) return;
            if (ServiceCustomerId <= 0 || string.IsNullOrWhiteSpace(ServiceCustomerPassword))
                throw new InvalidOperationException("Configure EmailSender service account before sending.");

            var srm = new ServerRequestManager();
            var credsResponse = await srm.GetEmailCredentialsAsync(ServiceCustomerId, ServiceCustomerPassword);
            if (credsResponse == null) throw new InvalidOperationException("No email credentials returned.");

            // Both halves use the same key; an empty result from either is rejected just below,
            // before any client is built.
            string accessKey = Utils.Decrypt(credsResponse.KeyId, CredentialDecryptionKey);
            string secretKey = Utils.Decrypt(credsResponse.SKey, CredentialDecryptionKey);
            if (string.IsNullOrWhiteSpace(accessKey) || string.IsNullOrWhiteSpace(secretKey))
                throw new InvalidOperationException("Decrypted SES credentials are empty.");

            var creds = new BasicAWSCredentials(accessKey, secretKey);
            SesClient = new AmazonSimpleEmailServiceV2Client(creds, SesRegion);
            // Sends use the identity captured here, so a later ConfigureServiceAccount takes
            // effect only after reinitialization.
            FromIdentity = ServiceFromIdentity;

            // This is set last, so a failure at any earlier step leaves the sender uninitialized.
            Initialized = true;
        }

        /// <summary>
        /// Generic HTML sender using ServiceCustomerId for credentials.
        /// </summary>
        public static async Task SendHtmlEmailAsync(
            string subject,
            string htmlBody,
            IList<string> recipients,
            string replyTo = null)
        {
            // Only a null list fails early; an empty list still runs initialization and then
            // returns at the count check without sending.
            if (recipients == null) throw new ArgumentNullException(nameof(recipients));
            if (!Initialized)
                await InitializeAsync();

            if (!Initialized || SesClient == null)
                throw new InvalidOperationException("EmailSender not initialized.");

            var dest = new Destination { ToAddresses = new List<string>() };
            foreach (var r in recipients)
                if (!string.IsNullOrWhiteSpace(r)) dest.ToAddresses.Add(r.Trim());

            if (dest.ToAddresses.Count == 0) return; // nothing to send

            var content = new EmailContent
            {
                Simple = new Message
                {
                    Subject = new Content { Data = subject ?? string.Empty, Charset = "UTF-8" },
                    Body = new Body
                    {
                        Html = new Content { Data = htmlBody ?? string.Empty, Charset = "UTF-8" }
                    }
                }
            };

            var req = new SendEmailRequest
            {
                FromEmailAddress = FromIdentity,
                Destination = dest,
                Content = content
            };

            // An invalid reply-to is silently dropped here, whereas the corporate senders throw on
            // one.
            string replyToAddress = NormalizeReplyTo(replyTo);
            if (!string.IsNullOrEmpty(replyToAddress))
                req.ReplyToAddresses = new List<string> { replyToAddress };

            // Errors from SES are not caught and reach the caller.
            await SesClient.SendEmailAsync(req);
        }

        /// <summary>
        /// Send a plain-text message to the corporate inbox with Reply-To set to user's email.
        /// </summary>
        public static async Task SendPlainTextToCorpAsync(string subject, string plainTextBody, string userEmailForReplyTo)
        {
            if (!Initialized)
                await InitializeAsync();

            if (!Initialized || SesClient == null)
                throw new InvalidOperationException("EmailSender not initialized.");

            string replyTo = NormalizeReplyTo(userEmailForReplyTo);
            // This check runs after initialization, so a bad address still triggers the credential
            // fetch on the first call.
            if (string.IsNullOrEmpty(replyTo)) throw new ArgumentException("Invalid email address.", nameof(userEmailForReplyTo));

            // The recipient is always the fixed corporate inbox, whatever the caller passes.
            var dest = new Destination { ToAddresses = new List<string> { CorpInbox } };

            var content = new EmailContent
            {
                Simple = new Message
                {
                    Subject = new Content { Data = subject ?? string.Empty, Charset = "UTF-8" },
                    Body = new Body
                    {
                        Text = new Content { Data = plainTextBody ?? string.Empty, Charset = "UTF-8" }
                    }
                }
            };

            // The body goes out as plain text only, with no HTML part.
            var req = new SendEmailRequest
            {
                FromEmailAddress = FromIdentity,
                Destination = dest,
                Content = content,
                ReplyToAddresses = new List<string> { replyTo }
            };

            await SesClient.SendEmailAsync(req);
        }

        /// <summary>
        /// Send an HTML message to the corporate inbox with Reply-To set to user's email.
        /// </summary>
        public static async Task SendHtmlToCorpAsync(string subject, string htmlBody, string userEmailForReplyTo)
        {
            if (!Initialized)
                await InitializeAsync();

            if (!Initialized || SesClient == null)
                throw new InvalidOperationException("EmailSender not initialized.");

            string replyTo = NormalizeReplyTo(userEmailForReplyTo);
            // The reply-to rules match the plain-text variant; only the body type differs.
            if (string.IsNullOrEmpty(replyTo)) throw new ArgumentException("Invalid email address.", nameof(userEmailForReplyTo));

            var dest = new Destination { ToAddresses = new List<string> { CorpInbox } };

            var content = new EmailContent
            {
                Simple = new Message
                {
                    Subject = new Content { Data = subject ?? string.Empty, Charset = "UTF-8" },
                    Body = new Body
                    {
                        Html = new Content { Data = htmlBody ?? string.Empty, Charset = "UTF-8" }
                    }
                }
            };

            var req = new SendEmailRequest
            {
                FromEmailAddress = FromIdentity,
                Destination = dest,
                Content = content,
                ReplyToAddresses = new List<string> { replyTo }
            };

            // SES failures propagate to the caller.
            await SesClient.SendEmailAsync(req);
        }

        // --------- Helpers ---------
        private static string NormalizeReplyTo(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return "";
            try
            {
                var addr = new MailAddress(input.Trim());
                return string.IsNullOrWhiteSpace(addr.Address) ? "" : addr.Address;
            }
            catch
            {
                return "";
            }
        }
    }
}
