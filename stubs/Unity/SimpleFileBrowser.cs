// Stand-in for the SimpleFileBrowser plug-in's FileBrowser: not the plug-in, only the members that
// src/ calls. The open file dialog is answered by the start's "pick" command (see README.md).
using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files, Folders, FilesAndFolders }

        static bool open, multiple;

        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        /// <summary>
        /// Waits until the user picks existing files or cancels.
        /// </summary>
        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            open = true;
            multiple = allowMultiSelection;
            Success = false;
            Result = null;
            Console.WriteLine(title + ": answer with pick FILE..., or pick alone to cancel");
            while (open) yield return null;
        }

        /// <summary>
        /// The host's answer: no files cancels; null closes the dialog unanswered.
        /// </summary>
        public static void Answer(string[] files)
        {
            if (files != null && !open)
            {
                Console.WriteLine("No file dialog is open");
                return;
            }
            string missing = files?.FirstOrDefault(f => !File.Exists(f));
            if (missing != null || files?.Length > 1 && !multiple)
            {
                Console.WriteLine(missing != null ? "No such file: " + missing : "Pick one file");
                return;
            }
            Result = files?.Select(Path.GetFullPath).ToArray();
            Success = files?.Length > 0;
            open = false;
        }
    }
}
