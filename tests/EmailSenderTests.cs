using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WipeRegUtility.Services;
using WipeRegUtility.Utilities;
using Xunit;

namespace WipeRegUtility.Tests
{
    /// <summary>
    /// Sends through EmailSender to the stand-ins that stubs/run starts and reads what arrived from
    /// the SES stand-in's store. One class, since EmailSender's state is static and a class's tests
    /// run one at a time.
    /// </summary>
    public class EmailSenderTests
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly string Ses = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SESV2");

        public EmailSenderTests()
        {
            EmailSender.ConfigureServiceAccount(7, "example-pass", null);
            Http.PostAsync(Ses + "/clear-store", null).Result.EnsureSuccessStatusCode();
        }

        private static async Task<JArray> Mails()
        {
            return (JArray)JObject.Parse(await Http.GetStringAsync(Ses + "/store"))["emails"];
        }

        [Fact]
        public async Task HtmlMailGoesOnceToTheNonBlankRecipients()
        {
            await EmailSender.SendHtmlEmailAsync("Report", "<p>Report</p>",
                new List<string> { "a@example.test", " ", " b@example.test " }, "user@example.test");

            JToken mail = Assert.Single(await Mails());
            Assert.Equal(new[] { "a@example.test", "b@example.test" }, mail["destination"]["to"].ToObject<string[]>());
            Assert.Equal("<p>Report</p>", (string)mail["body"]["html"]);
            Assert.Equal("Licensing <licensing@vendor.example>", (string)mail["from"]);
            Assert.Equal(new[] { "user@example.test" }, mail["replyTo"].ToObject<string[]>());
        }

        [Fact]
        public async Task HtmlMailToBlanksOnlySendsNothing()
        {
            await EmailSender.SendHtmlEmailAsync("Report", "<p>Report</p>", new List<string> { "", "  " });
            Assert.Empty(await Mails());
        }

        [Fact]
        public async Task PlainTextGoesToTheCorpInboxWithTheUserAsReplyTo()
        {
            await EmailSender.SendPlainTextToCorpAsync("Question", "A question.", "user@example.test");

            JToken mail = Assert.Single(await Mails());
            Assert.Equal(new[] { "inbox@client.example" }, mail["destination"]["to"].ToObject<string[]>());
            Assert.Equal("A question.", (string)mail["body"]["text"]);
            Assert.Equal(new[] { "user@example.test" }, mail["replyTo"].ToObject<string[]>());
        }

        [Fact]
        public async Task CorpMailWithAnUnparseableReplyToThrowsAndSendsNothing()
        {
            await Assert.ThrowsAsync<ArgumentException>(() => EmailSender.SendPlainTextToCorpAsync("Question", "A question.", "not an address"));
            Assert.Empty(await Mails());
        }

        [Fact]
        public async Task HtmlGoesToTheCorpInbox()
        {
            await EmailSender.SendHtmlToCorpAsync("Note", "<p>Note</p>", "user@example.test");

            JToken mail = Assert.Single(await Mails());
            Assert.Equal(new[] { "inbox@client.example" }, mail["destination"]["to"].ToObject<string[]>());
            Assert.Equal("<p>Note</p>", (string)mail["body"]["html"]);
        }

        [Fact]
        public async Task WrongPasswordGetsNoCredentialsAndSendsNothing()
        {
            EmailSender.ConfigureServiceAccount(7, "wrong", null);

            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => EmailSender.SendHtmlToCorpAsync("Note", "<p>Note</p>", "user@example.test"));
            Assert.Equal("No email credentials returned.", ex.Message);
            Assert.Empty(await Mails());
        }

        [Fact]
        public void DecryptGivesEmptyForDamagedText()
        {
            Assert.Equal("", Utils.Decrypt(Convert.ToBase64String(new byte[32]), "<credential-decryption-key>"));
        }
    }
}
