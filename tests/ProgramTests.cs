/*
 * Runs the built SendXMLMessageTool.exe under mono with switches such as /d, /m, /a, /v and /q,
 * and drives its windows by exact title with xdotool keystrokes. The SS_ApiEx in stubs prints
 * every DoAction as "destination:app action xml", so tests assert on the captured output lines and
 * the exit code. Every started process goes into one static list, and Dispose kills any survivors
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// The program's windows share one display and keyboard.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intermec.Application.SmartSystems.SendXMLMessageTool.Tests
{
    /// <summary>
    /// Runs the built program as its users do, under Mono, against the stand-in's devices, and
    /// answers its windows with xdotool.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Goes four folders up from the output folder to stubs/devices. SS_DEVICES must name an
        /// existing folder, or Connect reports no connection.
        /// </summary>
        static readonly string Devices = Path.GetFullPath(Path.Combine(BinDir, "../../../../stubs/devices"));

        static readonly List<Process> Started = new List<Process>();

        /// <summary>A test that failed leaves no program running for the next one.</summary>
        public void Dispose()
        {
            foreach (Process process in Started)
                if (!process.HasExited)
                    process.Kill();
            Started.Clear();
        }

        class Run
        {
            public Process Process;
            public List<string> Lines = new List<string>();

            public Run(string args, bool connected = true, string exe = null)
            {
                // The exe path is quoted so a folder with spaces stays one argument.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + (exe ?? Path.Combine(BinDir, "SendXMLMessageTool.exe")) + "\" " + args);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                // Lets Mono match file paths regardless of case and separator style.
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                // Removing the inherited value makes connected=false really unset it;
                // Directory.Exists(null) is false, so Connect fails.
                psi.EnvironmentVariables.Remove("SS_DEVICES");
                if (connected)
                    psi.EnvironmentVariables["SS_DEVICES"] = Devices;
                Process = new Process { StartInfo = psi };
                // The handler runs on another thread, hence the lock. A null Data marks the end of
                // the stream.
                Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
                Process.Start();
                Started.Add(Process);
                Process.BeginOutputReadLine();
            }

            /// <summary>Waits for a line of standard output that starts with the text.</summary>
            public string Line(string start)
            {
                // 300 tries of 100 ms give about 30 seconds. A null result then fails the caller's
                // Assert.Equal.
                for (int i = 0; i < 300; i++)
                {
                    lock (Lines)
                        foreach (string line in Lines)
                            if (line.StartsWith(start))
                                return line;
                    Thread.Sleep(100);
                }
                return null;
            }

            /// <summary>Waits for the window with this title, then types the keys into it.</summary>
            public void Keys(string title, string keys)
            {
                // The ^ and $ anchors make the title an exact match, and --sync blocks until such
                // a window exists.
                Xdotool("search --sync --name \"^" + title + "$\"");
                // Gives the new window time to take keyboard focus before keys are sent.
                Thread.Sleep(500);
                Xdotool("key " + keys);
            }

            public int Ended()
            {
                Assert.True(Process.WaitForExit(30000), "the program did not end");
                // The untimed wait also lets the asynchronous output handlers finish, so Lines is
                // complete.
                Process.WaitForExit();
                return Process.ExitCode;
            }
        }

        static void Xdotool(string args)
        {
            // The timeout command stops a hung xdotool after 30 seconds.
            Process x = Process.Start(new ProcessStartInfo("timeout", "30 xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true });
            // Draining the output before waiting keeps a full pipe from blocking xdotool.
            x.StandardOutput.ReadToEnd();
            x.WaitForExit();
            Assert.True(x.ExitCode == 0, "xdotool " + args + " failed");
        }

        [Fact]
        public void PromptedSendSubstitutesTheChosenValues()
        {
            // Without /a the output shows SS_Client as the application, so /aTestApp must replace
            // it in each printed line.
            Run run = new Run("/dDEV1 /mSetDisplay /aTestApp");
            // Down changes the first drop-down's selection, and Return presses the dialog's accept
            // button.
            run.Keys("Select options", "Down Return");
            Assert.Equal("DEV1:TestApp Get <Subsystem Name=\"Display\"><Field Name=\"Language\" /></Subsystem>", run.Line("DEV1:TestApp Get"));
            Assert.Equal("DEV1:TestApp Set <Subsystem Name=\"Display\"><Field Name=\"Language\">English</Field><Field Name=\"Backlight\">Off</Field></Subsystem>", run.Line("DEV1:TestApp Set"));
            // Return closes the tool's closing window so the process can end.
            run.Keys("Send XML Message Tool", "Return");
            Assert.Equal(0, run.Ended());
        }

        [Fact]
        public void FailedGetGivesATextBox()
        {
            Run run = new Run("/dDEV2 /mSetDisplay");
            // The Get for DEV2 fails, so the field is a text box; Tab reaches it and x x types
            // "xx".
            run.Keys("Select options", "Tab x x Return");
            Assert.Equal("DEV2:SS_Client Set <Subsystem Name=\"Display\"><Field Name=\"Language\">xx</Field><Field Name=\"Backlight\">On</Field></Subsystem>", run.Line("DEV2:SS_Client Set"));
            run.Keys("Send XML Message Tool", "Return");
            Assert.Equal(0, run.Ended());
        }

        [Fact]
        public void PromptHiddenByDependsKeepsTheGivenValue()
        {
            // Values given with /v are sent in the Set without any options dialog appearing.
            Run run = new Run("/dDEV1 /mSetMode /vMode=Basic /vLevel=3");
            Assert.Equal("DEV1:SS_Client Set <Field Name=\"Mode\">Basic</Field><Field Name=\"Level\">3</Field>", run.Line("DEV1:SS_Client Set"));
            run.Keys("Send XML Message Tool", "Return");
            Assert.Equal(0, run.Ended());
        }

        [Fact]
        public void QuietModeSendsAndEndsByItself()
        {
            // /q shows no windows, and the exact line list proves only the Reboot action was sent.
            Run run = new Run("/dDEV1 /mReboot /q /vDelay=5");
            Assert.Equal(0, run.Ended());
            Assert.Equal(new[] { "DEV1:SS_Client Reboot <Reboot Delay=\"5\" />" }, run.Lines);
        }

        [Fact]
        public void CancelEndsWithoutSending()
        {
            Run run = new Run("/dDEV1 /mSetDisplay");
            // Escape presses the dialog's cancel button.
            run.Keys("Select options", "Escape");
            Assert.Equal(0, run.Ended());
            Assert.DoesNotContain(run.Lines, line => line.StartsWith("DEV1:SS_Client Set"));
        }

        [Fact]
        public void UsageWithoutDestination()
        {
            // With no arguments only a Usage window appears, and nothing is sent.
            Run run = new Run("");
            run.Keys("Usage", "Return");
            Assert.Equal(0, run.Ended());
            Assert.Empty(run.Lines);
        }

        [Fact]
        public void MissingMessagesFileIsReported()
        {
            // The temporary copy holds only .exe and .dll files, so the messages file is absent
            // beside it. The window title starts with a space.
            string dir = Path.Combine(Path.GetTempPath(), "SendXMLMessageTool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(BinDir))
                if (file.EndsWith(".exe") || file.EndsWith(".dll"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            try
            {
                Run run = new Run("/dDEV1 /mReboot", true, Path.Combine(dir, "SendXMLMessageTool.exe"));
                run.Keys(" Missing or invalid!!!", "Return");
                Assert.Equal(0, run.Ended());
                Assert.Empty(run.Lines);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UnknownMessageIsReported()
        {
            Run run = new Run("/dDEV1 /mNoSuchMessage");
            run.Keys("Error", "Return");
            Assert.Equal(0, run.Ended());
        }

        [Fact]
        public void NoConnectionIsReportedAndEnds()
        {
            // Without SS_DEVICES, Connect fails and the tool reports it in this window before
            // sending anything.
            Run run = new Run("/dDEV1 /mReboot", false);
            run.Keys("SmartSystems ActiveSync Monitor", "Return");
            Assert.Equal(0, run.Ended());
            Assert.Empty(run.Lines);
        }
    }
}
