using System;
using System.Reflection;
using Xunit;

namespace BusinessMobile.Tests
{
    /// <summary>
    /// The program is found by assembly and type name, so renaming either one breaks these tests at
    /// run time rather than at build time.
    /// </summary>
    public class CabInstTests
    {
        static object NewProgram(out Type type)
        {
            // With throwOnError set to true, a missing type throws here instead of returning null.
            type = Assembly.Load("CabInst").GetType("Cabby.Program", true);
            return Activator.CreateInstance(type, true);
        }

        static bool Parse(object p, Type type, params string[] args)
        {
            return (bool)type.GetMethod("ParseCmdLine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p, new object[] { args });
        }

        static object Field(object p, Type type, string name)
        {
            return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
        }

        [Fact]
        public void CabFilesReachTheInstallList()
        {
            Type type;
            object p = NewProgram(out type);
            // Every argument after -callbackargs, including ones that start with a dash, is
            // expected in callbackargs, joined by one space.
            Assert.True(Parse(p, type, "-cabfiles", "a.cab,b.cab", "-callbackexe", "BusMobile.exe", "-callbackargs", "-nosplash", "-profile"));
            Assert.Equal(new[] { "a.cab", "b.cab" }, (string[])Field(p, type, "cabFiles"));
            Assert.Equal("BusMobile.exe", Field(p, type, "callbackexename"));
            Assert.Equal("-nosplash -profile", Field(p, type, "callbackargs"));
        }

        [Fact]
        public void WithoutCabFilesTheFormDoesNotRun()
        {
            Type type;
            object p = NewProgram(out type);
            // ParseCmdLine returns false when -cabfiles is absent, even if the other arguments are
            // valid.
            Assert.False(Parse(p, type, "-callbackexe", "BusMobile.exe"));
        }
    }
}
