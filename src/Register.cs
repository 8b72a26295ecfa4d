using System;
using Microsoft.Win32;

namespace EPOWSMetastorm
{
    /// <summary>
    /// DLL, which comunicate with Windows registry of Metastorm installation disk
    /// it's read some valeus keys value
    /// </summary>
    public class Register
    {
        /// <summary>
        /// Returns the engine's JScriptLib folder from HKLM. On any failure it returns a fixed
        /// message instead of throwing, so callers have to compare the text.
        /// </summary>
        public static string LoadMetastormFolder()
        {
            try
            {
                RegistryKey r;
                string path = "";
                // Opened read-only, so no write access to HKLM is needed.
                r = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Metastorm\e-work\Engine");                
                path = r.GetValue(@"JScriptLib").ToString();
                r.Close();
                //cut IQ file name 
                if (path.IndexOf(";") >-1)
                {
                    path = path.Substring(0, path.IndexOf(";"));
                }
                return path;
            }
            catch (Exception exp)
            {
                return "Not recognized engine path, please corrent manualy.";
            }           
        }
        ///<summary>Return name of database type for metastorm  registry Oracle or SQL Server</summary>
        public static string LoadMetastormDatabaseType()
        {
            try
            {
                RegistryKey r;
                string DBtype = "";
                r = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Metastorm\e-work\Engine\Database Connectors");                
                DBtype = r.GetValue(@"Current").ToString();
                r.Close();
                //return correct name
                if (DBtype.ToUpper().IndexOf("ORACLE")>-1)
                {
                    return "Oracle";
                }
                if (DBtype.ToUpper().IndexOf("SQL") >-1)
                {
                    return "MS SQL Server";
                }
                return DBtype;

            }
            catch (Exception exp)
            {
                return "Not recognized database type.";
            }
        }
    }
}
