/*
 * Keeps a per-group allow list of client IP address strings in a hashtable keyed by group name,
 * where each value is an ArrayList of distinct addresses. Adding creates a group's list on first
 * use, and removing drops the group once its list is empty. Lookups give null or false for unknown
 * groups, so callers can test membership without first checking that the group exists.
 */
namespace MISAREN.DCOM.Configuration {
using System;
using System.Collections;
[Serializable]
public class ClientAllowed {
    // 内部结构:{key,ArrayList[ip..]}
    private Hashtable _ClientConfig =new Hashtable();

    public ClientAllowed() {} 
    // 添加一个客户机,允许其进行通讯
    // 参数：组名,客户机IP.
	public void AddClient(string GroupName, string IPAddress) {
        ArrayList IPList;
        if (_ClientConfig .ContainsKey(GroupName)) {
            IPList =(System.Collections.ArrayList)_ClientConfig [GroupName];
        } else {
            IPList =new ArrayList (); 
            _ClientConfig .Add (GroupName, IPList);
        }
        // Duplicates are skipped, so an address appears at most once per group and a single
        // RemoveClient call removes it fully.
        if (!IPList .Contains(IPAddress)) {
            IPList.Add(IPAddress);
        }
    }

    // 删除一个指定的客户机,此客户机不许在访问此应用程序
    // 参数：组名,客户机IP.
    public void RemoveClient(string GroupName, string IPAddress) {
        if (!_ClientConfig .ContainsKey(GroupName)) return ;
        ArrayList IPList =(System.Collections.ArrayList)_ClientConfig [GroupName];
        if (IPList ==null) return;
        if (IPList.Contains(IPAddress)) IPList.Remove(IPAddress);
        // An emptied group is dropped, so adding and then removing one IP leaves no key, and
        // GetClient returns null.
        if (IPList.Count == 0) {
            _ClientConfig[GroupName] =null;
            _ClientConfig.Remove(GroupName);
        } 
    } 

    // 取得一个组的允许的客户机IP列表
    // 参数：组名.
	public System.Collections.ArrayList GetClient(string GroupName) {
        if (!_ClientConfig .ContainsKey(GroupName)) return null;
        ArrayList IPList =(System.Collections.ArrayList)_ClientConfig [GroupName];
        if (IPList ==null) return null;
        if (IPList.Count ==0) return null;
        // The stored list itself is returned, so a caller's changes to it alter the allow list.
        return IPList;
    }

    // 判断是否是一个合理的客户机
    // 参数：组名,客户机IP.
	public bool IsValidClient(string GroupName, string IPAddress) {
        if (!_ClientConfig .ContainsKey(GroupName)) return false;
        ArrayList IPList =(System.Collections.ArrayList)_ClientConfig [GroupName];
        if (IPList ==null) return false;
        return IPList.Contains(IPAddress);
    } 
}
}
