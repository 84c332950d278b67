/*
 * Finds the command registered to open a file extension, in two registry reads under
 * HKEY_CLASSES_ROOT. The default value of the extension key names a class, and the default value
 * of that class's shell\open\command key is returned raw in defaultApp. Every failure path returns
 * false with errorMsg set and a log entry written, and exceptions from registry access are caught
 * rather than thrown. defaultApp stays empty unless the method returns true.
 */
using Microsoft.Win32;
using System;

namespace velridex.VelteLin
{
    public static class GetRegisteredApplicationClass
    {
        public static bool GetRegisteredApplication(string fileExtension, out string defaultApp, out string errorMsg)
        {
            defaultApp = string.Empty;
            errorMsg = string.Empty;

            if (string.IsNullOrWhiteSpace(fileExtension))
            {
                errorMsg = "Invalid file extension";
                Logger.Log("GetRegisteredApplicationClass::GetRegisteredApplication: " + errorMsg);
                return false;
            }

            // Both "txt" and ".txt" end up as ".txt"; a whitespace-only or null extension was
            // already rejected above.
            if (!fileExtension[0].Equals('.'))
            {
                fileExtension = "." + fileExtension;
            }

            RegistryKey regRoot = Registry.ClassesRoot;

            RegistryKey extensionKey = null;
            string registeredApp;
            try
            {
                extensionKey = regRoot.OpenSubKey(fileExtension);

                if (extensionKey == null)
                {
                    errorMsg = "No registered program for extension: " + fileExtension;
                    Logger.Log("GetRegisteredApplicationClass::GetRegisteredApplication: " + errorMsg);
                    return false;
                }

                // A key with no default value makes GetValue return null, and ToString then
                // throws; the catch below closes the key and turns that into a false result.
                registeredApp = extensionKey.GetValue(null).ToString();

                // Each key is closed on both the success path and the exception path; the
                // null-conditional covers OpenSubKey throwing before a key exists.
                extensionKey.Close();
            }
            catch (Exception ex)
            {
                extensionKey?.Close();
                errorMsg = "Getting default program failed: " + Environment.NewLine + "Exception: " + ex.Message;
                Logger.Log(ex, "GetRegisteredApplicationClass::GetRegisteredApplication");
                return false;
            }

            RegistryKey commandKey = null;
            try
            {
                // For example, an extension whose default value is "txtfile" leads to the key
                // "txtfile\shell\open\command".
                commandKey = regRoot.OpenSubKey(registeredApp + "\\shell\\open\\command");
                if (commandKey == null)
                {
                    errorMsg = "No open cmd for extension: " + fileExtension;
                    Logger.Log("GetRegisteredApplicationClass::GetRegisteredApplication: " + errorMsg);
                    return false;
                }

                // As with the extension key, a missing default value throws here and is reported
                // by the catch below.
                defaultApp = commandKey.GetValue(null).ToString();

                commandKey.Close();
            }
            catch (Exception ex)
            {
                commandKey?.Close();
                errorMsg = "Getting default program failed: " + Environment.NewLine + "Exception: " + ex.Message;

                Logger.Log(ex, "GetRegisteredApplicationClass::GetRegisteredApplication");
                return false;
            }

            return true;
        }
    }
}
