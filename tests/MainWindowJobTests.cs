/*
 * These tests drive the gateway's windows and account store the way an operator would. They find
 * buttons by caption text and click them, fill text boxes in control order, then check what the
 * lists show. Each account test starts from a data file in a folder from LibraryTests.NewDir; a
 * second Account over that file shows what was kept for the next start. The audit-log search runs
 * in an AppDomain of its own through the MarshalByRefObject wrapper. Its test writes the day file
 * it searches and deletes it after unloading that domain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.LockScreen;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// The main window with its audit-log window, inside an AppDomain of its own: the window's controller hooks the
    /// WanM proxy and other singletons that the other tests use.
    /// </summary>
    public class MainWindow : MarshalByRefObject
    {
        /// <summary>
        /// Searches from day to the last day the picker takes for keyword, closes the window once expected lines are
        /// shown, and returns them; searchEnded tells whether the search thread had ended when the close returned.
        /// </summary>
        public string[] SearchLogAndClose(DateTime day, string keyword, int expected, out bool searchEnded)
        {
            using (frmDCOM main = new frmDCOM(ctlDCOM.GetInstance()))
            using (frmReviewLog form = new frmReviewLog())
            {
                form.MainForm = main;
                form.Show();
                // The pickers are taken in control order: the first is the start day and the
                // second the end day, set to its MaxDate.
                DateTimePicker[] dates = form.Controls.OfType<DateTimePicker>().ToArray();
                dates[0].Value = day;
                dates[1].Value = dates[1].MaxDate;
                form.Controls.OfType<TextBox>().Single().Text = keyword;
                ListBox results = form.Controls.OfType<ListBox>().Single();
                MainWindowJobTests.Button(form, "检索").PerformClick();
                // The thread is taken right after the click, so after the close the test can check
                // both that this thread ended and that the window dropped its reference.
                Thread search = main.SearchLogThread;
                Stopwatch watch = Stopwatch.StartNew();
                // This pumps the message loop so results reach the list box. After 30 seconds it
                // gives up and returns whatever was found, leaving the caller's assertion to
                // report the shortfall.
                while (results.Items.Count < expected && watch.ElapsedMilliseconds < 30000)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                string[] found = results.Items.Cast<string>().ToArray();
                form.Close();
                // Both must hold: the captured thread is no longer alive, and the window's field
                // has been set back to null by the close.
                searchEnded = !search.IsAlive && main.SearchLogThread == null;
                return found;
            }
        }
    }

    public class MainWindowJobTests
    {
        internal static Button Button(Form form, string text)
        {
            // Single throws when no button, or more than one, carries the text, so a renamed or
            // duplicated caption fails the test at once.
            return form.Controls.OfType<Button>().Single(button => button.Text == text);
        }

        [Fact]
        public void TheFirstStartHasTheDefaultAdministratorAndAWrongPasswordIsRefused()
        {
            Account account = new Account(Path.Combine(LibraryTests.NewDir(), "LocalUser.dat"));
            Assert.Equal(new[] { "admin" }, account.UserNames);
            // An unknown user and a wrong password for a known user are both refused, and neither
            // refusal leaves a current user set.
            Assert.False(account.Login("op1", "secret"));
            Assert.False(account.Login("admin", "wrong"));
            Assert.Null(account.Current);
            Assert.True(account.Login("admin", "12345678"));
            Assert.Equal("admin", account.Current.name);
        }

        [Fact]
        public void LocalOperatorsAddedChangedAndDeletedAreKeptForTheNextStart()
        {
            string file = Path.Combine(LibraryTests.NewDir(), "LocalUser.dat");
            Account account = new Account(file);
            Assert.True(account.Login("admin", "12345678"));
            using (frmManageLocalUser form = new frmManageLocalUser(account))
            {
                form.Show();
                // By control order, boxes[0] is the name box and boxes[1] the password box.
                TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
                ListBox users = form.Controls.OfType<ListBox>().Single();
                foreach (string name in new[] { "op2", "op3" })
                {
                    boxes[0].Text = name;
                    boxes[1].Text = "pw-" + name;
                    Button(form, "保存").PerformClick();
                }
                // choosing a user fills in the name; saving sets a new password
                users.SelectedItem = "op2";
                boxes[1].Text = "new-op2";
                Button(form, "保存").PerformClick();
                users.SelectedItem = "op3";
                Button(form, "删除").PerformClick();
                // After the delete, op3 is gone from the list, and op2's password change did not
                // add a second entry.
                Assert.Equal(new[] { "admin", "op2" }, users.Items.Cast<string>());
            }

            // A new Account over the same file stands for the next start. op2's first password no
            // longer works, op3 cannot log in, and op2's changed password does.
            Account restarted = new Account(file);
            Assert.Equal(new[] { "admin", "op2" }, restarted.UserNames);
            Assert.False(restarted.Login("op2", "pw-op2"));
            Assert.False(restarted.Login("op3", "pw-op3"));
            Assert.True(restarted.Login("op2", "new-op2"));
        }

        [Fact]
        public void LockScreenRefusesAWrongPasswordAndReleasesWithTheRightOne()
        {
            using (Form lockForm = ManageLockingScreen.CreateLockForm("op1", "secret"))
            {
                lockForm.Show();
                TextBox password = lockForm.Controls.OfType<TextBox>().Single();
                password.Text = "wrong";
                lockForm.Controls.OfType<Button>().Single().PerformClick();
                // Closing after a wrong password must leave the form shown, with the label
                // carrying the error text.
                lockForm.Close();
                Assert.True(lockForm.Visible);
                Assert.Contains("密码错误", lockForm.Controls.OfType<Label>().Single().Text);

                password.Text = "secret";
                lockForm.Controls.OfType<Button>().Single().PerformClick();
                Assert.False(lockForm.Visible);
            }
        }

        [Fact]
        public void AuditLogSearchShowsTheLinesFoundAndStopsWhenItsWindowCloses()
        {
            DateTime day = new DateTime(2000, 1, 3);
            // The file is written under the startup Log folder with a yyyy-MM-dd name. Only the
            // first and third lines contain the keyword, so two results are expected, in file
            // order.
            string file = Path.Combine(Application.StartupPath, "Log", day.ToString("yyyy-MM-dd") + ".log");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[] { "a 本地用户op1登录", "b 其他", "c 本地用户op2登录" });
            // ApplicationBase is the test folder, so the new domain can load this assembly and the
            // program's assemblies.
            AppDomain domain = AppDomain.CreateDomain("main window", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                MainWindow window = (MainWindow)domain.CreateInstanceAndUnwrap(typeof(MainWindow).Assembly.FullName, typeof(MainWindow).FullName);
                bool searchEnded;
                // the search runs on through every later day (to 9998) unless the closing window stops it
                Assert.Equal(new[] { "a 本地用户op1登录", "c 本地用户op2登录" }, window.SearchLogAndClose(day, "本地用户", 2, out searchEnded));
                Assert.True(searchEnded);
            }
            finally
            {
                // The domain is unloaded first, dropping the singletons the window's controller
                // hooked, and only then is the log file removed.
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }
    }
}
