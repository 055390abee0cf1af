/*
 * Drives the gateway's configuration window and its small entry dialogs through Windows Forms
 * calls, then checks what each save wrote to the configuration XML file. Modals.Answering runs a
 * click while a 50 ms timer finds each modal window it opens and answers it with a scripted
 * action, collecting the captions. ConfigDialogs lives in a separate AppDomain that
 * ConfigDialogFixture creates; Start copies the shipped configuration over the working file, and
 * Dispose restores the original bytes of the config and backup files. Each ConfigDialogs method
 * opens a fresh frmManageConfig on one tab, edits controls, presses 确定 and answers the save
 * prompt. The tests share one fixture, so saved state carries from test to test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.ISTUserManagement;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>
    /// Answers the modal windows a click opens, as an operator would, so no test waits for a person.
    /// </summary>
    public static class Modals
    {
        /// <summary>
        /// Presses whichever button the window names as its AcceptButton, the same button Enter
        /// would press.
        /// </summary>
        public static readonly Action<Form> Accept = form => form.AcceptButton.PerformClick();

        /// <summary>
        /// Runs act; each modal window it opens goes to the next answer, which must close it (a window beyond the
        /// answers is cancelled and noted as unexpected). Returns the captions of those windows in order.
        /// </summary>
        public static List<string> Answering(Action act, params Action<Form>[] answers)
        {
            // Captions in the order the windows were met; a window with no answer left is stored
            // with an "unexpected: " prefix.
            List<string> seen = new List<string>();
            // A window stays open while its answer runs, so later ticks would meet it again; this
            // list makes sure each window is answered once.
            List<Form> handled = new List<Form>();
            // This is the Windows Forms timer, whose ticks arrive through the message loop. A
            // modal window runs its own loop inside act, so the ticks keep coming while act is
            // blocked, and that is how an answer reaches the window.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The collection is copied first because an answer can close a form and change
                // Application.OpenForms while it is being walked.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Modal and Visible single out a dialog opened with ShowDialog; the main and
                    // configuration windows are opened with Show and are skipped.
                    if (form.Modal && form.Visible && !handled.Contains(form))
                    {
                        handled.Add(form);
                        // The answer index is the count before the add. For example, for the first
                        // window the count goes from 0 to 1 and answers[0] runs.
                        if (seen.Count < answers.Length)
                        {
                            seen.Add(form.Text);
                            answers[seen.Count - 1](form);
                        }
                        else
                        {
                            seen.Add("unexpected: " + form.Text);
                            // Closes a window nobody planned for, so act can return and the test
                            // sees the extra caption.
                            form.CancelButton.PerformClick();
                        }
                        // Handles at most one window per tick; any window opened later is picked
                        // up by a following tick.
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                // act runs on this thread, so any modal loop it starts pumps the timer above.
                act();
            }
            finally
            {
                // Disposing stops the timer, so it cannot answer windows that belong to a later
                // call.
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>Types the texts into the window's text boxes, in their order, then accepts it.</summary>
        public static Action<Form> Fill(params string[] texts)
        {
            return form =>
            {
                // Only direct child TextBoxes are used, in the order of the Controls collection;
                // boxes inside panels are not reached.
                TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
                for (int i = 0; i < texts.Length; i++)
                {
                    // A null text leaves that box as it is; for example, Fill(null, "new1",
                    // "new1") keeps the first box's contents.
                    if (null != texts[i])
                        boxes[i].Text = texts[i];
                }
                Accept(form);
            };
        }
    }

    /// <summary>
    /// The 参数配置 window of a gateway set up as Program.Main does (ctlDCOM with the shipped DCOMConfig.Cfg, the main
    /// window), inside an AppDomain of its own so ctlDCOM's hooks on the shared singletons stay out of other tests.
    /// </summary>
    public class ConfigDialogs : MarshalByRefObject
    {
        /// <summary>
        /// Owner passed to every configuration window; Quitting reads its ForceQuitSystem flag.
        /// </summary>
        private frmDCOM main;
        /// <summary>
        /// The configuration window most recently opened by open; find, click and Quitting all act
        /// on it.
        /// </summary>
        private frmManageConfig form;

        /// <summary>
        /// Must run first, inside the new domain. It sets up the shipped configuration, the
        /// controller singleton and the main window that every other method uses.
        /// </summary>
        public void Start()
        {
            // Overwrites the working configuration, so each fixture starts from the shipped
            // settings regardless of earlier saves.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DCOMConfig.Cfg"), ConfigInfoXML.ISCPConfigFilePath, true);
            // Removes any backup left from an earlier run, so only the freshly copied file is
            // beside the program.
            File.Delete(ConfigInfoXML.ISCPConfigBackupFilePath);
            ctlDCOM ctl = ctlDCOM.GetInstance();
            ctl.LoadConfig();
            // The installed program folder holds the auto-upload folder, which the 其他配置 page checks.
            Directory.CreateDirectory(ConfigInfoXML.GetInstance().AutoUploadFileDir);
            main = new frmDCOM(ctl);
        }

        /// <summary>True once the last window saved, closed and asked the main window to quit.</summary>
        public bool Quitting
        {
            // Both conditions are needed: the window must have closed itself and also asked the
            // main window to quit.
            get { return form.IsDisposed && main.ForceQuitSystem; }
        }

        private T find<T>(string name) where T : Control
        {
            // Searches every nested control by Name. No match throws on [0], and a control of
            // another type throws on the cast; either one fails the test.
            return (T)form.Controls.Find(name, true)[0];
        }

        private void click(string button, List<string> seen, params Action<Form>[] answers)
        {
            // Every window the button opens is answered in turn and appended to seen.
            seen.AddRange(Modals.Answering(() => find<Button>(button).PerformClick(), answers));
        }

        private List<string> open(string page)
        {
            // A new window is made for each scenario, so a method never sees edits left by an
            // earlier one.
            form = new frmManageConfig(null, ctlDCOM.GetInstance().CtlInterface, main);
            // Show rather than ShowDialog keeps this thread free to set controls and press
            // buttons.
            form.Show();
            // The tab is selected as an operator would select it. Some scenarios name a page such
            // as "c1fgOther" exactly as the window's control is named.
            find<TabControl>("tabConfig").SelectedTab = find<TabPage>(page);
            return new List<string>();
        }

        /// <summary>确定, answering yes to saving and quitting.</summary>
        private string[] save(List<string> seen)
        {
            // The single Accept answers the save-and-quit prompt; the result also holds every
            // window met earlier on this configuration window.
            click("btnOk", seen, Modals.Accept);
            return seen.ToArray();
        }

        public string[] AddGroup(string name, string dir)
        {
            List<string> seen = open("pageInst");
            // The three texts go to the new-group dialog's boxes in order: name, folder and
            // description.
            click("btNewGroup", seen, Modals.Fill(name, dir, "test group"));
            return save(seen);
        }

        /// <summary>删除 on the first row ("00"), then on the named group's row.</summary>
        public string[] DeleteGroups(string name)
        {
            List<string> seen = open("pageInst");
            // The first press, with the cursor still on the grid's first row, opens one window
            // answered with Accept. The test expects that window to be captioned 提示 and group 00
            // to remain.
            click("btDeleteGroup", seen, Modals.Accept);
            C1.Win.C1FlexGrid.C1FlexGrid grid = find<C1.Win.C1FlexGrid.C1FlexGrid>("c1fgInstGroup");
            // Index of the row whose first cell equals name; First throws when no such row exists.
            int row = Enumerable.Range(0, grid.Rows.Count).First(r => name == (string)grid[r, 0]);
            // the cursor on that row, where a click puts it (no key or mouse input reaches the grid without a window manager)
            typeof(C1.Win.C1FlexGrid.C1FlexGrid).GetMethod("MoveCursor", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { row, 0 });
            click("btDeleteGroup", seen, Modals.Accept);
            return save(seen);
        }

        public string[] SetFileDirs(string bizDir, string announceDir)
        {
            List<string> seen = open("pageBizFile");
            // Cell at row 1, column 0 of the business-file grid holds the folder.
            find<C1.Win.C1FlexGrid.C1FlexGrid>("c1fgBizFile")[1, 0] = bizDir;
            // Find searches the whole window and takes its first match, so both presses reach the
            // same control whichever tab is selected.
            find<RadioButton>("rbDateTimeYYYYMMDD2").PerformClick();
            find<TabControl>("tabConfig").SelectedTab = find<TabPage>("pageAnnounce");
            find<C1.Win.C1FlexGrid.C1FlexGrid>("c1fgAnnounce")[1, 0] = announceDir;
            find<RadioButton>("rbDateTimeYYYYMMDD2").PerformClick();
            return save(seen);
        }

        /// <summary>增加IP, then 删除IP on the first address and once more on the one left.</summary>
        public string[] ReplaceServerAddress(string address)
        {
            List<string> seen = open("pageConfigNet");
            // The new address is typed into the add dialog and accepted.
            click("btAddIP", seen, Modals.Fill(address));
            // Selects the first entry of the address list.
            find<ListBox>("lbIPAddress").SelectedIndex = 0;
            // No answers are given because removing an entry while another remains should open no
            // window; any window would be cancelled and listed as unexpected.
            click("btRemoveIP", seen);
            // The second press, on the last remaining address, opens one window answered with
            // Accept; the test expects the address to be kept.
            click("btRemoveIP", seen, Modals.Accept);
            return save(seen);
        }

        public string[] SetRates(string send, string recv)
        {
            List<string> seen = open("pageConfigNet");
            TextBox sendBox = find<TextBox>("txtSendSpeed"), recvBox = find<TextBox>("txtRecvSpeed");
            // Focus starts in the send box so that moving it elsewhere triggers the send box's
            // check.
            sendBox.Focus();
            sendBox.Text = send;
            // The focus move is wrapped in Answering because the check may show a window; the test
            // expects one captioned 提示.
            seen.AddRange(Modals.Answering(() => recvBox.Focus(), Modals.Accept));
            // Records what the send box holds after the check; for input "12a" the test expects
            // "0".
            seen.Add(sendBox.Text);
            recvBox.Text = recv;
            return save(seen);
        }

        /// <summary>新建 two users, 重置密码 of the first, 删除 the second.</summary>
        public string[] EditXMLUsers()
        {
            List<string> seen = open("pageXMLUI");
            // Four boxes in order: user name, password, password again and description.
            click("btCreateXMLUser", seen, Modals.Fill("app1", "pw1", "pw1", "first"));
            click("btCreateXMLUser", seen, Modals.Fill("app2", "pw2", "pw2", "second"));
            ListView users = find<ListView>("lvXMLUser");
            users.Items[0].Selected = true;
            // The null keeps the first box untouched; only the two password boxes get "new1".
            click("btChangePassword", seen, Modals.Fill(null, "new1", "new1"));
            // The row is selected again right before 删除 instead of relying on the earlier
            // selection lasting through the password reset.
            users.Items[0].Selected = true;
            click("btDelXMLUser", seen, Modals.Accept);
            return save(seen);
        }

        public string[] SetBackupRole(string mainAddress)
        {
            List<string> seen = open("pageMainPC");
            // Setting Checked raises CheckedChanged but not Click, unlike PerformClick elsewhere.
            find<RadioButton>("rbDCOMBackupPC").Checked = true;
            // Found as a plain Control, and only its Text is set.
            find<Control>("ipaddDCOMMainPC").Text = mainAddress;
            return save(seen);
        }

        public string[] SetOtherSettings(string uploadDir)
        {
            List<string> seen = open("c1fgOther");
            find<TextBox>("txtAutoUploadFileDir").Text = uploadDir;
            // Unchecks the store-time box and sets 30 days; the test expects "30" in
            // StoreFileDateCount.
            find<CheckBox>("cbStoreTime").Checked = false;
            find<NumericUpDown>("nudStoreDate").Value = 30;
            foreach (string box in new[] { "cbIsLogXMLData", "cbAutoDnldManualMDTypeFile", "cbAutoBackup" })
                find<CheckBox>(box).Checked = !find<CheckBox>(box).Checked;
            return save(seen);
        }

        public string[] UseFileCertificate(string caCertPath)
        {
            List<string> seen = open("pageLogin");
            find<RadioButton>("radioButton_UseCert").Checked = true;
            find<TextBox>("textBox_CaCertPath").Text = caCertPath;
            return save(seen);
        }

        /// <summary>
        /// 取消 on a window left untouched, then on one whose login mode changed and whose 新建 was cancelled, answering
        /// OK to leaving unsaved. Returns the windows seen and whether the terminals' EKey right (-100) kept its value.
        /// </summary>
        public string[] CancelUntouchedAndChangedLoginMode(out bool eKeyRightKept)
        {
            List<string> seen = open("pageInst");
            // No answers are given: cancelling an untouched window is expected to ask nothing, and
            // any prompt would appear as "unexpected:".
            click("btnCancel", seen);
            // Separator between the windows met by the first cancel and those met by the second.
            seen.Add("--");
            bool useEKey = ConfigInfoXML.GetInstance().UseEKey;
            System.Data.DataTable rights = ((System.Data.DataSet)ISTUserCfg.GetUserDataSet()).Tables["AuthList"];
            rights.Rows.Add("-100", "EKey", "0", useEKey);
            open("pageLogin");
            // Picks the login mode opposite to the current one, so this window counts as changed.
            find<RadioButton>(useEKey ? "radioButton_UseWithOutCert" : "radioButton_UseCert").Checked = true;
            find<TabControl>("tabConfig").SelectedTab = find<TabPage>("pageInst");
            // The dialog is closed through its own CancelButton, so no group is added; only its
            // caption is recorded.
            click("btNewGroup", seen, dialog => dialog.CancelButton.PerformClick());
            // Accept answers the prompt about leaving with unsaved changes.
            click("btnCancel", seen, Modals.Accept);
            // True only if NeedKey of the -100 row still holds the boolean it was added with,
            // meaning the cancelled mode change did not rewrite it.
            eKeyRightKept = useEKey.Equals(rights.Select("AuthCode = '-100'")[0]["NeedKey"]);
            return seen.ToArray();
        }

        /// <summary>A new send rate, then 自动下载 switched on and off again.</summary>
        public string[] SetSendRateAndSwitchAutoDownloadTwice(string send)
        {
            List<string> seen = open("pageConfigNet");
            find<TextBox>("txtSendSpeed").Text = send;
            CheckBox box = find<CheckBox>("cbAutoDnldManualMDTypeFile");
            box.Checked = !box.Checked;
            // The second flip returns the box to its loaded state; the send rate change must still
            // be saved.
            box.Checked = !box.Checked;
            return save(seen);
        }

        /// <summary>Opens the window with the given number of days to keep files; returns the number it shows.</summary>
        public decimal OpenWithStoredDays(int days)
        {
            int stored = ConfigInfoXML.GetInstance().StoreFileDateCount;
            // Set before open because the window reads the value when it is created.
            ConfigInfoXML.GetInstance().StoreFileDateCount = days;
            try
            {
                open("c1fgOther");
                return find<NumericUpDown>("nudStoreDate").Value;
            }
            finally
            {
                // Restored in finally so later scenarios see the original count even if opening
                // the window throws.
                ConfigInfoXML.GetInstance().StoreFileDateCount = stored;
            }
        }
    }

    public class ConfigDialogFixture : IDisposable
    {
        public readonly ConfigDialogs Dialogs;
        private readonly AppDomain domain;
        /// <summary>
        /// Original bytes of the config and backup files; null means the file did not exist and is
        /// deleted again on Dispose.
        /// </summary>
        private readonly Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();

        public ConfigDialogFixture()
        {
            // The configuration folder must exist before the paths inside it are read or written.
            Directory.CreateDirectory(DCOMSystemBizFlag.ConfigFileDir);
            foreach (string file in new[] { ConfigInfoXML.ISCPConfigFilePath, ConfigInfoXML.ISCPConfigBackupFilePath })
                kept[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
            // Uses the same base directory, so the new domain resolves the same assemblies and the
            // Config folder that Start copies from.
            domain = AppDomain.CreateDomain("config dialogs", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            // ConfigDialogs derives from MarshalByRefObject, so this is a proxy. Every later call
            // runs inside the new domain, and only results such as string arrays, bools and
            // decimals cross back.
            Dialogs = (ConfigDialogs)domain.CreateInstanceAndUnwrap(typeof(ConfigDialogs).Assembly.FullName, typeof(ConfigDialogs).FullName);
            Dialogs.Start();
        }

        public void Dispose()
        {
            // The domain is unloaded first, so nothing running in it can write the files after
            // they are restored.
            AppDomain.Unload(domain);
            foreach (KeyValuePair<string, byte[]> file in kept)
            {
                if (null == file.Value)
                    File.Delete(file.Key);
                else
                    File.WriteAllBytes(file.Key, file.Value);
            }
        }
    }

    public class ConfigDialogTests : IClassFixture<ConfigDialogFixture>
    {
        /// <summary>
        /// Caption of the save-and-quit prompt that every save is expected to raise.
        /// </summary>
        private const string SAVE = "退出程序确认！";
        private readonly ConfigDialogs dialogs;

        public ConfigDialogTests(ConfigDialogFixture fixture)
        {
            dialogs = fixture.Dialogs;
        }

        private static XmlElement saved()
        {
            // Reloaded on every call, so each assertion sees what is on disk at that moment.
            XmlDocument config = new XmlDocument();
            config.Load(ConfigInfoXML.ISCPConfigFilePath);
            return config.DocumentElement;
        }

        private static string saved(string name)
        {
            // Value attribute of the first child element of the root with that name; a missing
            // element throws.
            return saved()[name].GetAttribute("value");
        }

        /// <summary>The values of the elements at path, e.g. "InstGroupInfo/*/GroupName".</summary>
        private static string[] savedList(string path)
        {
            // Appends "/@value" to the path and returns each matching attribute's text in document
            // order.
            return saved().SelectNodes(path + "/@value").Cast<XmlNode>().Select(value => value.Value).ToArray();
        }

        [Fact]
        public void AGroupAddedThroughNewIsSavedWithItsFolderAndTheProgramQuits()
        {
            string dir = LibraryTests.NewDir();
            string format = saved("DateTimeFormatShortdate");
            Assert.Equal(new[] { "新建分组接口", SAVE }, dialogs.AddGroup("02", dir + "/"));
            Assert.True(dialogs.Quitting);
            // The three lists are indexed by the same position, which assumes every group has
            // exactly one of each element.
            int group = Array.IndexOf(savedList("InstGroupInfo/*/GroupName"), "02");
            Assert.Equal(dir, savedList("InstGroupInfo/*/GroupPath")[group]);
            Assert.Equal("test group", savedList("InstGroupInfo/*/Description")[group]);
            // Adding a group must not change the date-folder format.
            Assert.Equal(format, saved("DateTimeFormatShortdate"));
        }

        [Fact]
        public void DeleteKeepsGroup00AndRemovesAnother()
        {
            // Group 03 is added first; the fixture's shared file keeps it for the delete.
            dialogs.AddGroup("03", LibraryTests.NewDir());
            Assert.Equal(new[] { "提示", "删除指令分组！", SAVE }, dialogs.DeleteGroups("03"));
            Assert.Equal("00", savedList("InstGroupInfo/*/GroupName")[0]);
            Assert.DoesNotContain("03", savedList("InstGroupInfo/*/GroupName"));
        }

        [Fact]
        public void FileDirectoriesAndTheirDateFolderFormatAreSaved()
        {
            string biz = LibraryTests.NewDir(), announce = LibraryTests.NewDir();
            // Only the business folder gets a trailing "/"; both are expected back without one.
            Assert.Equal(new[] { SAVE }, dialogs.SetFileDirs(biz + "/", announce));
            Assert.Equal(biz, saved("BizFileBaseDir"));
            Assert.Equal(announce, saved("AnnounceFileBaseDir"));
            Assert.Equal("yyyyMMdd", saved("DateTimeFormatShortdate"));
        }

        [Fact]
        public void ServerAddressesKeepAtLeastOne()
        {
            Assert.Equal(new[] { "增加IP", "禁止删除IP地址", SAVE }, dialogs.ReplaceServerAddress("127.0.0.2"));
            Assert.Equal(new[] { "127.0.0.2" }, savedList("ServerIPAddress/IPAddress"));
            // The current address follows the only address left.
            Assert.Equal("127.0.0.2", saved("CurrentIPAddress"));
        }

        [Fact]
        public void RatesTakeDigitsOnly()
        {
            // For "12a" the send box is expected to show a 提示 window, fall back to "0" and save
            // "0".
            Assert.Equal(new[] { "提示", "0", SAVE }, dialogs.SetRates("12a", "2048"));
            Assert.Equal("0", saved("SendRate"));
            Assert.Equal("2048", saved("RecvRate"));
        }

        [Fact]
        public void XMLUsersAddedResetAndDeletedAreSaved()
        {
            Assert.Equal(new[] { "XML流接口用户", "XML流接口用户", "重置密码", "删除用户！", SAVE }, dialogs.EditXMLUsers());
            Assert.Equal(new[] { "app1" }, savedList("XMLSTRMUIUser/*/UserName"));
            Assert.Equal(new[] { "new1" }, savedList("XMLSTRMUIUser/*/Password"));
        }

        [Fact]
        public void BackupRoleIsSavedWithTheMainMachineAddress()
        {
            Assert.Equal(new[] { SAVE }, dialogs.SetBackupRole("127.0.0.1"));
            Assert.Equal("False", saved("IsDCOMMainPC"));
            Assert.Equal("127.0.0.1", saved("DCOMMainPCAddress"));
        }

        [Fact]
        public void OtherSettingsAreSaved()
        {
            string upload = LibraryTests.NewDir();
            string[] before = { saved("IsLogXMLData"), saved("AutoDnldMDTypeFile"), saved("AutoBackup") };
            Assert.Equal(new[] { SAVE }, dialogs.SetOtherSettings(upload + "/"));
            Assert.Equal(upload, saved("AutoUploadFileDir"));
            Assert.Equal("30", saved("StoreFileDateCount"));
            // Each saved "True" or "False" is parsed and inverted; bool.ToString gives the same
            // capitalised form the file holds.
            Assert.Equal(before.Select(value => (!bool.Parse(value)).ToString()), new[] { saved("IsLogXMLData"), saved("AutoDnldMDTypeFile"), saved("AutoBackup") });
        }

        [Fact]
        public void FileCertificateModeIsSavedWithItsPaths()
        {
            string ca = Path.Combine(LibraryTests.NewDir(), "ca.pem");
            Assert.Equal(new[] { SAVE }, dialogs.UseFileCertificate(ca));
            // The file-certificate radio button is expected to save UserEKey as "True" together
            // with CertMode "1".
            Assert.Equal("True", saved("UserEKey"));
            Assert.Equal("1", saved("CertMode"));
            Assert.Equal(ca, saved("CaCertPath"));
        }

        [Fact]
        public void CancelAsksOnlyAfterAChangeAndWritesNothing()
        {
            bool eKeyRightKept;
            // Nothing appears before "--" for the untouched cancel; the changed window shows the
            // new-group dialog and then the unsaved-changes prompt.
            Assert.Equal(new[] { "--", "新建分组接口", "请确认" }, dialogs.CancelUntouchedAndChangedLoginMode(out eKeyRightKept));
            Assert.True(eKeyRightKept);
        }

        [Fact]
        public void ACheckboxSwitchedBackKeepsTheOtherChangesToSave()
        {
            Assert.Equal(new[] { SAVE }, dialogs.SetSendRateAndSwitchAutoDownloadTwice("96"));
            Assert.Equal("96", saved("SendRate"));
        }

        [Fact]
        public void StoredDaysAboveTheBoxsDefaultMaximumAreShown()
        {
            // 200 days must show unchanged in the box instead of being clipped.
            Assert.Equal(200, dialogs.OpenWithStoredDays(200));
        }

        [Fact]
        public void NewGroupDialogTakesATwoLetterNameAnUnusedExistingFolderAndAFreePrefix()
        {
            string used = LibraryTests.NewDir(), free = LibraryTests.NewDir();
            frmAddInstGroup dlg = new frmAddInstGroup();
            // One existing group, "00", already uses the used folder.
            dlg.InstGroupInfo = new Dictionary<string, EtyInstGroupInfo> { { used, new EtyInstGroupInfo { GroupName = "00", GroupPath = used } } };
            // With TYPE_XML already taken, "X" must be missing from the prefix list and "0-9" must
            // be offered.
            dlg.SelectedLSNum = new List<LS_VALUE_TYPE> { LS_VALUE_TYPE.TYPE_XML };
            dlg.Show();
            // Single throws unless the dialog has exactly one direct child ComboBox.
            ComboBox prefixes = dlg.Controls.OfType<ComboBox>().Single();
            Assert.DoesNotContain("X", prefixes.Items.Cast<string>());
            Assert.Contains("0-9", prefixes.Items.Cast<string>());
            // The refused cases are a one-character name, a name containing '#', the taken name
            // 00, the folder group 00 uses, and a subfolder not created here. Each must raise one
            // 新建分组接口 window and leave SelectedResult false.
            foreach (string[] refused in new[] { new[] { "0", free }, new[] { "0#", free }, new[] { "00", free }, new[] { "01", used }, new[] { "01", Path.Combine(free, "none") } })
            {
                Assert.Equal(new[] { "新建分组接口" }, Modals.Answering(() => Modals.Fill(refused).Invoke(dlg), Modals.Accept));
                Assert.False(dlg.SelectedResult);
            }
            prefixes.SelectedItem = "0-9";
            // No answers are given, so the empty result shows that a valid entry opened no window.
            Assert.Empty(Modals.Answering(() => Modals.Fill("01", free).Invoke(dlg)));
            Assert.True(dlg.SelectedResult);
            Assert.Equal(free, dlg.InstGroupValue.GroupPath);
            // The "0-9" choice is expected to map to the enum value right after TYPE_ERGODIC_END.
            Assert.Equal(LS_VALUE_TYPE.TYPE_ERGODIC_END + 1, dlg.InstGroupValue.LSPrefix);
            dlg.Dispose();
        }

        [Fact]
        public void AddIPDialogTakesOnlyADottedAddress()
        {
            frmAddIPAddress dlg = new frmAddIPAddress();
            dlg.Show();
            // A three-part address is refused with one 增加IP window.
            Assert.Equal(new[] { "增加IP" }, Modals.Answering(() => Modals.Fill("127.0.0").Invoke(dlg), Modals.Accept));
            Assert.False(dlg.Action);
            // Called without Answering because a valid address is expected to close the dialog
            // with no window.
            Modals.Fill("127.0.0.2").Invoke(dlg);
            Assert.True(dlg.Action);
            Assert.Equal("127.0.0.2", dlg.IPAddress);
            dlg.Dispose();
        }

        [Fact]
        public void XMLUserDialogRefusesATakenNameAndUnequalPasswords()
        {
            frmAddXMLUser dlg = new frmAddXMLUser();
            dlg.XMLSTRMUIUsers = new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = "app1", Password = "pw" } };
            dlg.Show();
            // The refused cases are a taken name, unequal passwords and empty passwords; each must
            // raise exactly one window. With three texts, the description box is left alone.
            foreach (string[] refused in new[] { new[] { "app1", "pw", "pw" }, new[] { "app2", "pw", "pw2" }, new[] { "app2", "", "" } })
            {
                Assert.Single(Modals.Answering(() => Modals.Fill(refused).Invoke(dlg), Modals.Accept));
                Assert.False(dlg.SelectedResult);
            }
            // The fourth text fills the description, which the result must carry.
            Modals.Fill("app2", "pw", "pw", "second").Invoke(dlg);
            Assert.Equal("second", dlg.XmlStrmUIUser.Description);
            dlg.Dispose();
        }
    }
}
