/*
 * Defines the callbacks a host implements to hear from the transfer worker: file completion and
 * data, system and service-time updates, task-list changes, link status, initialisation errors,
 * log messages, and single task additions or removals.
 */
using System;
using MISAREN.DCOM.Entity.WanM;

namespace MISAREN.DCOM.FileTranTask
{
    public interface IWorkerEvt
    {
        void FileOK(int FileId);
        void OnFileData(int FileId);
        void OnSystemUpdate(String UpdateEXEUri, String MainEXEUri);
        void OnServiceTimeUpdate();
        void OnFileTaskChanged();  
        void OnLinkOK();
        void OnInitError(String ErrMessage);
        void NewMessage(Log.LogLevel lev, String message);
        void OnAddedOneFileTask(ClientFileTask ClientFileTaskAdded);
        void OnRemovedOneFileTask(ClientFileTask ClientFileTaskRomoved);
    }


}
