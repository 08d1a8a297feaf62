using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace ConsoleApp6.Tests
{
    // One class, so xunit runs these one at a time and stubs/winlogon never runs beside the
    // Wine refusal.
    public class ProgramTests
    {
        const string Question = "This program creates files, it shouldn't delete files hopefully. Do you want to run this program Y/N?";
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        readonly string Home = Directory.CreateTempSubdirectory().FullName;

        // Starts the built exe under mono as a user would, with a fresh HOME, and types the answers.
        Process Start(params string[] Answers)
        {
            var Info = new ProcessStartInfo("mono", Path.Combine(Root, "src/bin/Debug/net48/ConsoleApp6.exe"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Info.Environment["HOME"] = Home;
            Info.Environment["MONO_IOMAP"] = "all";
            var App = Process.Start(Info);
            foreach (string Answer in Answers)
                App.StandardInput.WriteLine(Answer);
            return App;
        }

        // The program must print these lines next.
        static void Expect(Process App, params string[] Lines)
        {
            foreach (string Line in Lines)
                Assert.Equal(Line, App.StandardOutput.ReadLine());
        }

        // Beside stubs/winlogon, answers "Y" and reads up to the password question; the stand-in
        // is killed afterwards, also when the test fails.
        void Challenge(Action<Process> Test)
        {
            var Winlogon = Process.Start(Path.Combine(Root, "stubs/winlogon"));
            try
            {
                // Mono takes the name from the executable, which is the shell until the script execs.
                for (int Tries = 0; Tries < 100 && !new FileInfo("/proc/" + Winlogon.Id + "/exe").LinkTarget.EndsWith("/winlogon"); Tries++)
                    Thread.Sleep(50);
                var App = Start("Y");
                Expect(App, Question, "Running it now!", "Congrats, you're not using wine", "Hipity Hopity Commies are Property. What is the password? : ");
                Test(App);
            }
            finally
            {
                Winlogon.Kill();
            }
        }

        [Fact]
        public void OnlyExactYContinues()
        {
            var App = Start("y");
            Assert.Equal(Question + "\n", App.StandardOutput.ReadToEnd());
            App.WaitForExit();
            Assert.Equal(0, App.ExitCode);
            Assert.False(Directory.Exists(Path.Combine(Home, "Desktop")));
        }

        [Fact]
        public void NoWinlogonIsTakenForWine()
        {
            var App = Start("Y");
            Expect(App, Question, "Running it now!", "Take your wine elsewhere you cheata");
            App.Kill();
            Assert.False(Directory.Exists(Path.Combine(Home, "Desktop")));
        }

        [Fact]
        public void WrongPasswordIsTurnedAway()
        {
            string Ini = Directory.CreateDirectory(Path.Combine(Home, "Desktop/New Folder")).FullName + "/Desktop.ini";
            File.WriteAllText(Ini, "old");
            Challenge(App =>
            {
                App.StandardInput.WriteLine("wrong");
                Expect(App, "You've been detected. BattleEye is coming for you");
                App.WaitForExit();
                Assert.Equal(0, App.ExitCode);
            });
            Assert.Matches("^[0-9A-F]{96}$", File.ReadAllText(Ini));
        }

        [Fact]
        public void RightPasswordGetsTheFlag()
        {
            Challenge(App =>
            {
                // Desktop.ini holds the password as hex of its Base64.
                string Hex = File.ReadAllText(Path.Combine(Home, "Desktop/New Folder/Desktop.ini"));
                App.StandardInput.WriteLine(Encoding.ASCII.GetString(Convert.FromBase64String(Encoding.ASCII.GetString(Convert.FromHexString(Hex)))));
                Assert.StartsWith("Congrats, here is the flag:", App.StandardOutput.ReadLine());
                App.Kill();
            });
        }
    }
}
