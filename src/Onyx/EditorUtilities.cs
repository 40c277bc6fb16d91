using System;
using UnityEngine;

namespace Onyx
{
    public static class EditorUtilities
    {
        /// <summary>
        /// This cannot be used anymore, because making this call blocks, then causes a context switch.
        /// One will have to find an alternative, if they want to continue to use this.
        /// </summary>
        public static void RunCommand(string command, bool waitFor = false)
        {
            RunExecutable("cmd.exe", "/C " + command, waitFor);
        }

        public static void RunExecutable(string path, string command, bool waitFor = false)
        {
            throw new NotSupportedException();
        }

        public static string RunCommandWithStdOut(string command)
        {
            throw new NotSupportedException();
        }
    }
}
