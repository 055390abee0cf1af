/*
 * Collects a new instruction group and checks it against the existing groups before returning it.
 * The caller sets SelectedLSNum, which fills the prefix list, and InstGroupInfo, which the OK
 * handler reads. On success, InstGroupValue holds the new group, SelectedResult is true and the
 * dialog closes with OK. On failure, one message is shown and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 新建指令分组：2位字母或数字的唯一组名，已存在且未被使用的目录，未被使用的流水号首位标识符
    /// </summary>
    public class frmAddInstGroup : Form
    {
        private TextBox txtGroupName = new TextBox();
        private TextBox txtGroupPath = new TextBox();
        private ComboBox cbLSPrefix = new ComboBox();
        private CheckBox cbCheckInst = new CheckBox();
        private TextBox txtDescription = new TextBox();

        /// <summary>
        /// These are the existing groups, and every value is compared on OK. If this is still null
        /// at that point, the loop throws.
        /// </summary>
        public Dictionary<string, EtyInstGroupInfo> InstGroupInfo;
        public bool SelectedResult;
        public EtyInstGroupInfo InstGroupValue;

        public frmAddInstGroup()
        {
            DialogLayout.Init(this, "新建分组接口", 420);
            txtGroupName.MaxLength = 2;
            cbLSPrefix.DropDownStyle = ComboBoxStyle.DropDownList;
            DialogLayout.AddRow(this, "分组名:", txtGroupName);
            DialogLayout.AddRow(this, "分组目录:", txtGroupPath);
            DialogLayout.AddRow(this, "流水号首位标识符:", cbLSPrefix);
            DialogLayout.AddRow(this, "校验流水号首位:", cbCheckInst);
            DialogLayout.AddRow(this, "描述:", txtDescription);
            Button[] buttons = DialogLayout.AddButtons(this, "确定", "选择目录", "取消");
            buttons[0].Click += new EventHandler(btOk_Click);
            buttons[1].Click += delegate
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtGroupPath.Text = dlg.SelectedPath;
                }
            };
        }

        /// <summary>
        /// 已被各分组使用的流水号首位标识符，下拉框只列出其余的
        /// </summary>
        public List<LS_VALUE_TYPE> SelectedLSNum
        {
            set
            {
                // The prefixes not in the given list become the choices, and the first is
                // preselected when there are any. Each assignment appends to the existing items
                // instead of replacing them.
                cbLSPrefix.Items.AddRange(EtyLSNumPrefix.GetNonSelectedLSValue(value).ToArray());
                if (cbLSPrefix.Items.Count > 0)
                {
                    cbLSPrefix.SelectedIndex = 0;
                }
            }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string groupName = txtGroupName.Text.Trim();
            string groupPath = txtGroupPath.Text.Trim();
            string error = null;
            // The value is trimmed before the length test, so "A1" passes the length test while
            // "A" or " A " fail it with the same message.
            if (groupName.Length != 2 || !HelpTool.AllLetterDigitString(groupName))
            {
                error = "分组名必须为2个字符(字符可以是数字或英文)";
            }
            else if (!Directory.Exists(groupPath))
            {
                error = "分组目录不存在，请重新选择分组目录";
            }
            else if (cbLSPrefix.SelectedItem == null)
            {
                error = "没有可用的流水号首位标识符";
            }
            // Only the first problem is recorded. Field errors come before clashes, and among the
            // groups the first one whose name matches, or else whose directory matches, decides
            // the message. Both comparisons are exact, case-sensitive string matches.
            foreach (EtyInstGroupInfo group in InstGroupInfo.Values)
            {
                if (error == null && group.GroupName == groupName)
                {
                    error = groupName + "分组名重复，请输入一个不同的分组名。";
                }
                else if (error == null && group.GroupPath == groupPath)
                {
                    error = groupPath + "分组目录重复，请重新选择一个不同的分组目录。";
                }
            }
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            InstGroupValue = new EtyInstGroupInfo();
            InstGroupValue.GroupName = groupName;
            InstGroupValue.GroupPath = groupPath;
            // SelectedItem is not null at this point, because an empty prefix list fails the
            // validation above. The displayed text is converted back into LS_VALUE_TYPE.
            InstGroupValue.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(cbLSPrefix.SelectedItem as string);
            InstGroupValue.IsCheckInst = cbCheckInst.Checked;
            InstGroupValue.Description = txtDescription.Text.Trim();
            // Every new group gets this fixed pair of DBF file names, separated by a semicolon.
            InstGroupValue.DBF = "ZJSXK.dbf;ZJXXK.dbf";
            // SelectedResult is set together with the OK result, so callers can read either one.
            SelectedResult = true;
            DialogResult = DialogResult.OK;
        }
    }
}
