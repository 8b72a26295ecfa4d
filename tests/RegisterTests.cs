/*
 * Checks that the engine folder and database type are read from the engine's registry key, and
 * that a missing key yields a fixed message. The registry is redirected to a temporary folder.
 * Each test writes values with SetValue, asserts what Register returns, then deletes the key tree
 * to reach the fallback text.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace EPOWSMetastorm.Tests
{
    // Mono's file-backed registry stands in for the engine host's Windows registry; it is pointed
    // at a fresh temporary folder before the first registry access.
    public class RegisterTests
    {
        const string EngineKey = @"SOFTWARE\Metastorm\e-work\Engine";

        /// <summary>
        /// A static constructor runs once, before the class is first used, so the variable is set
        /// before Registry is touched. A random folder name keeps runs from sharing stored values.
        /// </summary>
        static RegisterTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        static void SetValue(string key, string name, string value)
        {
            // CreateSubKey opens the key if it already exists and otherwise creates it with any
            // missing parents, so tests need no setup order. The using block disposes the handle.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
            {
                k.SetValue(name, value);
            }
        }

        [Fact]
        public void LoadMetastormFolder_ReadsJScriptLibAndCutsFileName()
        {
            SetValue(EngineKey, "JScriptLib", @"C:\Engine\JScriptLib");
            Assert.Equal(@"C:\Engine\JScriptLib", Register.LoadMetastormFolder());

            // The stored value is cut at the semicolon, so a file name appended after the folder
            // is dropped.
            SetValue(EngineKey, "JScriptLib", @"C:\Engine\JScriptLib;IQ.js");
            Assert.Equal(@"C:\Engine\JScriptLib", Register.LoadMetastormFolder());

            Registry.LocalMachine.DeleteSubKeyTree(EngineKey);
            Assert.Equal("Not recognized engine path, please corrent manualy.", Register.LoadMetastormFolder());
        }

        [Fact]
        public void LoadMetastormDatabaseType_NamesOracleAndSqlServer()
        {
            string key = EngineKey + @"\Database Connectors";
            SetValue(key, "Current", "Oracle 10g");
            // Per these asserts, "Oracle 10g" maps to "Oracle", "SqlServer" maps to "MS SQL
            // Server", and any other value such as "DB2" comes back unchanged.
            Assert.Equal("Oracle", Register.LoadMetastormDatabaseType());

            SetValue(key, "Current", "SqlServer");
            Assert.Equal("MS SQL Server", Register.LoadMetastormDatabaseType());

            SetValue(key, "Current", "DB2");
            Assert.Equal("DB2", Register.LoadMetastormDatabaseType());

            Registry.LocalMachine.DeleteSubKeyTree(key);
            Assert.Equal("Not recognized database type.", Register.LoadMetastormDatabaseType());
        }
    }
}
