using System;
using System.IO;
using System.Threading.Tasks;
using WipeRegUtility.Services;

namespace WipeRegUtility.Example
{
    /// <summary>
    /// The library's example: sets an operator's access code, checks an entered code against it,
    /// and only when it is accepted sends the three kinds of mail.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.WriteLine("usage: <operator code> <entered code> <customer id> <password> <recipients, comma-separated> <reply-to>");
                return 2;
            }

            string codeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CustomerCodeHandler.FileName);
            File.WriteAllText(codeFile, CustomerCodeHandler.BuildCodeFileJsonForOperator(args[0]));
            if (!CustomerCodeHandler.IsValid(args[1], CustomerCodeHandler.Load()))
            {
                Console.WriteLine("Access code rejected; nothing sent.");
                return 1;
            }
            Console.WriteLine("Access code accepted.");

            try
            {
                EmailSender.ConfigureServiceAccount(int.Parse(args[2]), args[3], null);
                await EmailSender.SendHtmlEmailAsync("Site report", "<p>Site report from the example.</p>", args[4].Split(','), args[5]);
                await EmailSender.SendPlainTextToCorpAsync("Site question", "A question from the example.", args[5]);
                await EmailSender.SendHtmlToCorpAsync("Site note", "<p>A note from the example.</p>", args[5]);
                Console.WriteLine("Mail sent: to " + args[4] + ", and twice to the corporate inbox, reply-to " + args[5] + ".");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
