/*
 * Paths computed on each access from the current working directory; ProjectDirPath goes two levels
 * up, so /a/b/c gives /a.
 */
using System;
using System.IO;

namespace ValdeTra.Enums
{
    public static class EnvironmentConsts
    {
        public static string ExecutableDirPath => Environment.CurrentDirectory;
        public static string ProjectDirPath => Directory.GetParent(ExecutableDirPath).Parent.FullName;
    }
}
