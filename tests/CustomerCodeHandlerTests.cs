using System;
using System.IO;
using Newtonsoft.Json.Linq;
using WipeRegUtility.Services;
using WipeRegUtility.Utilities;
using Xunit;

namespace WipeRegUtility.Tests
{
    /// <summary>
    /// One class, since each test here uses the one site.cfgdat beside the test binaries and a
    /// class's tests run one at a time.
    /// </summary>
    public class CustomerCodeHandlerTests
    {
        private static readonly string CodePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CustomerCodeHandler.FileName);

        [Fact]
        public void OperatorCodeFileAcceptsThatCodeOnly()
        {
            string json = CustomerCodeHandler.BuildCodeFileJsonForOperator("code-4821");
            Assert.DoesNotContain("code-4821", json);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(json)["h"]));

            File.WriteAllText(CodePath, json);
            CodeFile cf = CustomerCodeHandler.Load();
            Assert.True(CustomerCodeHandler.IsValid("code-4821", cf));
            Assert.False(CustomerCodeHandler.IsValid("code-4822", cf));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{\"h\": ")]
        public void MissingOrBrokenFileLoadsNullAndRejects(string content)
        {
            if (content == null) File.Delete(CodePath);
            else File.WriteAllText(CodePath, content);

            CodeFile cf = CustomerCodeHandler.Load();
            Assert.Null(cf);
            Assert.False(CustomerCodeHandler.IsValid("", cf));
        }

        [Fact]
        public void SameCodeHashesDifferentlyAndBothVerify()
        {
            string first = PasswordHasher.HashPassword("code-4821");
            string second = PasswordHasher.HashPassword("code-4821");
            Assert.NotEqual(first, second);
            Assert.True(PasswordHasher.VerifyPassword("code-4821", first));
            Assert.True(PasswordHasher.VerifyPassword("code-4821", second));
        }
    }
}
