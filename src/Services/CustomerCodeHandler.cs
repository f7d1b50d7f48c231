/*
 * Stores an operator access code as a password hash in a JSON file beside the executable and
 * checks entered codes against it. Load reads and deserializes the file, IsValid verifies a code
 * against the loaded hash, and BuildCodeFileJsonForOperator produces the JSON that the file should
 * contain. A missing or unreadable file makes Load return null, and IsValid then rejects every
 * code.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using WipeRegUtility.Utilities;

namespace WipeRegUtility.Services
{
    public static class CustomerCodeHandler
    {
        public static readonly string FileName = "site.cfgdat";

        private static string GetPath()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The path is built from the application base directory rather than the working
            // directory, so it does not change with the launch location.
            return Path.Combine(baseDir, FileName);
        }

        public static CodeFile Load()
        {
            try
            {
                string path = GetPath();
                // A missing file, a read error or bad JSON all return null, so callers cannot tell
                // these cases apart.
                if (!File.Exists(path)) return null;
                string json = File.ReadAllText(path, System.Text.Encoding.UTF8);
                return JsonConvert.DeserializeObject<CodeFile>(json);
            }
            catch
            {
                return null;
            }
        }

        public static bool IsValid(string enteredCode, CodeFile cf)
        {
            try
            {
                if (cf == null || string.IsNullOrWhiteSpace(cf.PasswordHash)) return false;
                // A null entered code is verified as an empty string instead of throwing.
                return PasswordHasher.VerifyPassword(enteredCode ?? "", cf.PasswordHash);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Nothing is written to disk here; the caller gets JSON such as {"h":"&lt;hash&gt;"} to
        /// save under FileName.
        /// </summary>
        public static string BuildCodeFileJsonForOperator(string code)
        {
            string h = PasswordHasher.HashPassword(code ?? "");
            CodeFile cf = new CodeFile { PasswordHash = h };
            return JsonConvert.SerializeObject(cf);
        }
    }

    public sealed class CodeFile
    {
        [JsonProperty("h")]
        public string PasswordHash { get; set; } = "";
    }
}
