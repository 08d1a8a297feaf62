/*
 * Asks the user to confirm, then makes a password challenge. If no process named winlogon exists,
 * it prints a message, waits 100 seconds and ends. Otherwise it generates a random password and
 * writes it, Base64-encoded and then hex-encoded, to a hidden Desktop.ini in a "New Folder"
 * directory on the desktop. It then asks the user to type the password back: a match prints a
 * message and waits, and a mismatch exits.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;



namespace ConsoleApp6
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("This program creates files, it shouldn't delete files hopefully. Do you want to run this program Y/N?");
            string Answer = Console.ReadLine();
            // The check is exact and case-sensitive, so "y" or "Yes" also exits.
            if (Answer.ToString() == "Y")
            {
                Console.WriteLine("Running it now!");
                Battleeye();
            }
            else
            {
                Environment.Exit(0);
            }
        }
        public static void Battleeye()
        {
            if (IsWineRunning())
            {
                Console.WriteLine("Take your wine elsewhere you cheata");
                System.Threading.Thread.Sleep(100000);
            }
            else
            {
                PasswordChallenge();
            }
        }
        public static void PasswordChallenge()
        {
            
           
            
            // Congrats, you're not using wine
            Console.WriteLine("Congrats, you're not using wine");
            string Password;
            // 35 characters, at least 15 of them non-alphanumeric.
            Password = System.Web.Security.Membership.GeneratePassword(35,15);
           
            
            string PasswordPath = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\New Folder";
            // Example: "ab" becomes Base64 "YWI=", and then the ASCII hex "5957493D".
            string EncodedPassword = ConvertStringToHex(Base64Encode(Password),System.Text.Encoding.ASCII);
            

            // create a directory if it doesnt exist
            System.IO.Directory.CreateDirectory(PasswordPath);

            //Write encoded PW to Desktop.ini
            PasswordPath += "\\Desktop.ini";
            // The file is deleted first because File.Create fails on an existing hidden file,
            // which an earlier run leaves behind.
            if(System.IO.File.Exists(PasswordPath))
            {
                System.IO.File.Delete(PasswordPath); 
            }
            using (FileStream fs = System.IO.File.Create(PasswordPath))
            {
                // GetBytes does not emit the byte order mark, so the file holds only hex digits.
                byte[] bytes = new UTF8Encoding(true).GetBytes(EncodedPassword);
                fs.Write(bytes, 0, bytes.Length);
                System.IO.File.SetAttributes(PasswordPath, FileAttributes.Hidden);
            }
            
           
           

            //Get user input and check correctness
            string userPW;
            Console.WriteLine("Hipity Hopity Commies are Property. What is the password? : ");
            userPW = Console.ReadLine();
            // A new password is generated on every run, so only the file written by this run
            // matches.
            if (userPW.ToString() == Password)

            {
                Console.WriteLine("Congrats, here is the flag: DM Morgan the challenge number and how to solve it.");
                System.Threading.Thread.Sleep(100000);
            }
            else
            {
                Console.WriteLine("You've been detected. BattleEye is coming for you");
                System.Threading.Thread.Sleep(200);
                Environment.Exit(0);
            }
        }

        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string ConvertStringToHex(string input, Encoding encoding)
        {
            var stringBytes = encoding.GetBytes(input);
            // Each byte becomes two uppercase hex digits, so the output is twice the byte count,
            // and empty input gives an empty string.
            var sb = new StringBuilder(stringBytes.Length * 2);
            foreach (byte b in stringBytes)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }
        public static bool IsWineRunning()
        {
            // True means no process named winlogon was found.
            return System.Diagnostics.Process.GetProcessesByName("winlogon").Count() == 0;
        } //Detect wine
    }
}
