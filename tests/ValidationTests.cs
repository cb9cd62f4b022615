/*
 * Runs the whole program through its entry point under xUnit. Console output is redirected to
 * capture the printed verdict, and a WinForms timer answers modal dialogs. Each test moves the
 * machine-wide DaldaRix folder aside in the constructor and restores it in Dispose. Because that
 * state is shared, parallel runs are disabled. Every end-to-end run expects *Invalid*, because the
 * server refuses. So the real checks are side effects: journal text, whether corpBusinfo.dat was
 * copied, and CheckBusinfo's direct results.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Validation.Helper_Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Validation.Tests
{
    // Runs the program as Program.Main does, with corpBusinfo.dat files made here in the folder
    // that Form1.CheckFile uses; that folder is put back as it was after each test.
    public class ValidationTests : IDisposable
    {
        /// <summary>
        /// This value is written into the workstation's RemoteBaseUrl, and the journal and
        /// refusal-message assertions look for the same text.
        /// </summary>
        private const string Url = "http://localhost:9009/validation";

        private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DaldaRix");
        private static readonly string Stored = Path.Combine(Folder, "corpBusinfo.dat");
        private static readonly string Journal = Path.Combine(Folder, "ValidateJournal.txt");

        /// <summary>
        /// The backup sits beside the real folder on the same volume, so Directory.Move can rename
        /// it.
        /// </summary>
        private readonly string backup = Folder + ".test-backup";
        /// <summary>
        /// This is a random temp folder for files that must lie outside DaldaRix, such as the file
        /// chosen in the dialog.
        /// </summary>
        private readonly string workDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ValidationTests()
        {
            // Moving the existing folder away makes each test start with no corpBusinfo.dat and no
            // journal, which the File.Exists assertions rely on.
            if (Directory.Exists(Folder)) Directory.Move(Folder, backup);
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            Directory.Delete(workDir, true);
            // The test's own folder must be deleted before the backup moves back, because
            // Directory.Move fails when the destination exists.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            if (Directory.Exists(backup)) Directory.Move(backup, Folder);
        }

        private static string Businfo(string workstations)
        {
            // Businfo("") gives a root with no Workstation elements, which CheckBusinfo has to
            // reject.
            return "<?xml version=\"1.0\"?><CorpBusinfo>" + workstations + "</CorpBusinfo>";
        }

        /// <summary>
        /// This is one complete workstation, and its six values are read back field by field in the
        /// CheckBusinfo test.
        /// </summary>
        private static readonly string Workstation =
            "<Workstation><CorporateId>12</CorporateId><CorporateName>Corner Shop</CorporateName><ActivateCode>ACT-1</ActivateCode>" +
            "<WorkstationId>3</WorkstationId><WorkstationName>Till 3</WorkstationName><RemoteBaseUrl>" + Url + "</RemoteBaseUrl></Workstation>";

        private static void Store(string content)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Stored, content);
        }

        // Starts the program; every modal box or dialog that opens is answered with the button that 'answer' picks.
        private static string Run(Func<Form, IButtonControl> answer, params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // A WinForms timer ticks through the message loop, so it still fires while a modal box
            // or file dialog runs its own loop.
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Form1 and forms without an AcceptButton are skipped. After one click the
                    // loop returns, because closing a form changes OpenForms while it is being
                    // enumerated.
                    if (!(form is Form1) && form.AcceptButton != null)
                    {
                        answer(form).PerformClick();
                        return;
                    }
                }
            };
            // Output is redirected before Main starts so that everything it prints is captured.
            // The finally block restores the console even if Main throws.
            Console.SetOut(output);
            timer.Start();
            try
            {
                // Main's string[] goes inside an object[]. Exceptions from Main arrive wrapped in
                // TargetInvocationException.
                typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                timer.Dispose();
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static string Run(params string[] args)
        {
            // By default every dialog is accepted, which means OK on message boxes and the open
            // button on the file dialog.
            return Run(form => form.AcceptButton, args);
        }

        [Fact]
        public void StoredFileThatDoesNotReadPrintsInvalidAndNothingElse()
        {
            Store("not business info");

            // The whole output must be exactly one line, so any extra console text fails the test.
            Assert.Equal("*Invalid*" + Environment.NewLine, Run());
        }

        [Theory]
        [InlineData("debugConnection:true")]
        [InlineData("debugConnection:false")]
        public void StoredFileSendsTheWorkstationToItsValidationServerWhichRefuses(string debugArg)
        {
            Store(Businfo(Workstation));

            // Both debug settings give the same console verdict, and only the journal differs.
            Assert.Equal("*Invalid*" + Environment.NewLine, Run(debugArg));

            if (debugArg == "debugConnection:true")
            {
                string journal = File.ReadAllText(Journal);
                Assert.Contains("Begin Validation", journal);
                Assert.Contains("Validation Server Url: " + Url, journal);
                Assert.Contains("Exception found during Validation. Message: The validation server at " + Url + " refused", journal);
            }
            else
            {
                // With debug off, WriteValidateToJournal returns before writing, so no journal
                // file appears even though Store created the folder.
                Assert.False(File.Exists(Journal));
            }
        }

        [Fact]
        public void MissingFileIsImportedFromTheDialogAndValidated()
        {
            // The file is made outside Folder, so finding it in Stored afterwards shows that the
            // program copied it in.
            string chosen = Path.Combine(workDir, "corpBusinfo.dat");
            File.WriteAllText(chosen, Businfo(Workstation));

            // The file dialog's name box holds "corpBusinfo.dat"; the chosen file's full path is typed in, as a user would.
            Assert.Equal("*Invalid*" + Environment.NewLine, Run(form =>
            {
                foreach (Control control in form.Controls)
                {
                    // Only the text box showing the default name is changed. Other controls keep
                    // their text.
                    if (control.Text == "corpBusinfo.dat") control.Text = chosen;
                }
                return form.AcceptButton;
            }, "debugConnection:true"));

            // The imported copy must match the chosen file's text exactly.
            Assert.Equal(File.ReadAllText(chosen), File.ReadAllText(Stored));
            Assert.Contains("The validation server at " + Url + " refused", File.ReadAllText(Journal));
        }

        [Fact]
        public void CancelledImportPrintsInvalidAndCopiesNothing()
        {
            // Cancel is chosen where a form has one. Boxes with only OK fall back to AcceptButton.
            Assert.Equal("*Invalid*" + Environment.NewLine, Run(form => form.CancelButton ?? form.AcceptButton));

            // Cancelling the dialog must leave Folder without corpBusinfo.dat.
            Assert.False(File.Exists(Stored));
        }

        [Fact]
        public void CheckBusinfoReadsTheWorkstationOrReturnsNull()
        {
            string path = Path.Combine(workDir, "corpBusinfo.dat");
            File.WriteAllText(path, Businfo(Workstation));
            Model.CorpBusinfoWorkstation read = cCorpBusinfo.CheckBusinfo(path).Workstation[0];
            Assert.Equal(new[] { "12", "Corner Shop", "ACT-1", "3", "Till 3", Url },
                new[] { read.CorporateId, read.CorporateName, read.ActivateCode, read.WorkstationId, read.WorkstationName, read.RemoteBaseUrl });

            // A different root element makes XmlSerializer throw, and CheckBusinfo catches that
            // and returns null.
            File.WriteAllText(path, "<Other><Workstation/></Other>");
            Assert.Null(cCorpBusinfo.CheckBusinfo(path));

            // A valid root with no workstations is also null, through the length check rather than
            // an exception.
            File.WriteAllText(path, Businfo(""));
            Assert.Null(cCorpBusinfo.CheckBusinfo(path));
        }
    }
}
