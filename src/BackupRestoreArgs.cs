/*
 * Event data carrying a numeric kind of backup or restore operation and whether it succeeded.
 */
using System;

namespace GradFlash
{
    public class BackupRestoreArgs : EventArgs
    {
        public readonly int Type;
        public readonly bool Success;

        public BackupRestoreArgs(int type, bool success)
        {
            Type = type;
            Success = success;
        }
    }
}
