using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using ValriTia;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace TimeRankGetter.Tests
{
    /// <summary>
    /// Puts the program's documents folder in a temp folder before any of its paths are read,
    /// and reaches FrmMain's private members the way its events do.
    /// </summary>
    public static class TestEnv
    {
        [ModuleInitializer]
        internal static void Init()
        {
            CommonDefine.MyDocumentPath = Path.Combine(Path.GetTempPath(), "trg-tests-" + Guid.NewGuid().ToString("N"));
            CommonDefine.DairitenIdListFilePath = CommonDefine.MyDocumentPath + @"\dairitenIdList.txt";
            MakeFolders();
        }

        // Kept apart from Init: Mono runs Define's initializer when it compiles a method that reads it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MakeFolders()
        {
            foreach (string dir in Define.DirList)
            {
                Directory.CreateDirectory(dir);
            }
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
