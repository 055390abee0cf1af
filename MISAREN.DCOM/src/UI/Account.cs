/*
 * Keeps local operator accounts in memory as a name-to-hash dictionary that is mirrored to a
 * tab-separated file. The constructor loads the file. SetUser and RemoveUser change the dictionary
 * and then rewrite the whole file at once. Login compares the SHA-256 of the typed password with
 * the stored hash and records the current operator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 本地操作员帐号，保存在程序目录的 LocalUser.dat：每行"用户名\t密码的SHA-256(十六进制)"。
    /// 文件中尚无帐号时，如IST用户配置一样设置一个带默认口令的管理员 admin/12345678 并创建文件。
    /// </summary>
    public class Account
    {
        public class LocalUser
        {
            public string name;
        }

        private string fileName;
        private Dictionary<string, string> users = new Dictionary<string, string>();
        private LocalUser current;

        public Account() : this(Path.Combine(Application.StartupPath, "LocalUser.dat"))
        {
        }

        public Account(string _fileName)
        {
            fileName = _fileName;
            if (File.Exists(fileName))
            {
                foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
                {
                    string[] pair = line.Split('\t');
                    // Lines without exactly one tab are skipped, such as blank lines or a name or
                    // hash that contains a tab. When a name appears twice, the hash on the last
                    // line wins.
                    if (pair.Length == 2)
                    {
                        users[pair[0]] = pair[1];
                    }
                }
            }
            // A missing file, an empty file or a file with no valid lines gets the default
            // account, and SetUser writes the file straight away.
            if (users.Count == 0)
            {
                SetUser("admin", "12345678");
            }
        }

        /// <summary>
        /// 当前登录的本地操作员，尚未登录时为 null
        /// </summary>
        public LocalUser Current
        {
            get { return current; }
        }

        public List<string> UserNames
        {
            // Returns a copy, so changing the list does not change the stored accounts. The order
            // follows the dictionary's enumeration.
            get { return new List<string>(users.Keys); }
        }

        /// <summary>
        /// 用户名和密码相符时登录成功并成为当前操作员；密码错误或用户不存在时返回 false
        /// </summary>
        public bool Login(string _name, string _password)
        {
            string hash;
            // An unknown name and a wrong password both return false, with nothing to tell them
            // apart. On failure the current operator is left as it was.
            if (!users.TryGetValue(_name, out hash) || hash != hashOf(_password))
            {
                return false;
            }
            current = new LocalUser { name = _name };
            return true;
        }

        /// <summary>
        /// 新建帐号或重设其密码
        /// </summary>
        public void SetUser(string _name, string _password)
        {
            users[_name] = hashOf(_password);
            save();
        }

        public void RemoveUser(string _name)
        {
            // Removing an unknown name leaves the dictionary unchanged but still rewrites the
            // file. Removing every user leaves the file empty, and the next construction restores
            // the default account.
            users.Remove(_name);
            save();
        }

        private void save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> user in users)
            {
                lines.Add(user.Key + "\t" + user.Value);
            }
            File.WriteAllLines(fileName, lines.ToArray(), Encoding.UTF8);
        }

        private static string hashOf(string _password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Produces the 32-byte digest as 64 uppercase hex characters, after BitConverter's
                // dashes are removed. Login compares strings case-sensitively, so stored hashes
                // must be uppercase too.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(_password))).Replace("-", "");
            }
        }
    }
}
