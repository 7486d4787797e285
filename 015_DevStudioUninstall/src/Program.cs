/*
 * Removes an add-in from a Visual Studio installation that it finds through the registry. Main
 * does any work only when both the install directory and the add-in's product key are present. It
 * then deletes the add-in's registry keys and menu value, deletes its listed files from the
 * install directory, and finally runs devenv with /setup and waits for it, so Visual Studio
 * rebuilds its registration without the removed parts. Exceptions in the registry and file steps
 * are caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DevStudioUninstall
{
    class Program
    {
        static void Main(string[] args)
        {
            // GetValue returns the null default when the key or value is absent, and the as cast
            // also yields null for a non-string value, so either case skips all the work below.
            String DevStudioDir = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\VisualStudio\\8.0", "InstallDir", null) as String;
            String AuroraString = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\VisualStudio\\8.0\\InstalledProducts\\AuroraEditor", "", null) as String;
            if (DevStudioDir != null && AuroraString != null)
            {
                Console.WriteLine("Removing registry entries...");
                // All registry deletions share one try block, so the first one that throws, for
                // example because its key is already gone, also skips every deletion after it.
                try
                {
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\VisualStudio\\8.0\\InstalledProducts\\AuroraEditor");
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\VisualStudio\\8.0\\Packages\\{f908d080-de98-11d9-8cd5-0800200c9a66}");
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\VisualStudio\\8.0\\Editors\\{85ac1006-e342-47a7-87a3-10f573abe9d5}");
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\VisualStudio\\8.0\\Projects\\{206200b0-6944-4153-9d59-df009bd45ebc}\\AddItemTemplates\\TemplateDirs\\{f908d080-de98-11d9-8cd5-0800200c9a66}");
                    // CreateSubKey opens the Menus key writable, creating it if it is absent,
                    // which DeleteValue needs; DeleteValue throws if the value does not exist.
                    RegistryKey MenuKey = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\VisualStudio\\8.0\\Menus");
                    MenuKey.DeleteValue("{f908d080-de98-11d9-8cd5-0800200c9a66}");
                }
                catch (Exception e)
                {
                }
                Console.WriteLine("Removing files...");
                List<String> Products = new List<string>();
                Products.Add("1033\\AuroraVSIUI.dll");
                Products.Add("AuroraVSI.dll");
                Products.Add("WindowsFormsIntegration.dll");
                Products.Add("AuroraCommon.dll");
                Products.Add("AuroraDesigner.dll");
                Products.Add("AuroraResources.dll");
                Products.Add("AuroraTools.dll");
                Products.Add("AuroraSolutionExplorer.dll");
                Products.Add("AuroraEdit2DPlugIn.dll");
                Products.Add("PathEditorPlugin.dll");
                Products.Add("AuroraPieChart.dll");
                Products.Add("AuroraEdit3D.dll");
                Products.Add("Aurora3DPartyPlugin.dll");
                Products.Add("AuroraInterfaces.dll");
                Products.Add("FlowDocumentEditor.dll");
                Products.Add("InkCanvasEditor.dll");
                Products.Add("AuroraControlController.dll");
                Products.Add("AuroraConnectableObjects.dll");
                foreach (String AProduct in Products)
                {
                    // The path is built by plain concatenation, so it only resolves when
                    // InstallDir ends with a directory separator.
                    if (File.Exists(DevStudioDir + AProduct))
                    {
                        try
                        {
                            File.Delete(DevStudioDir + AProduct);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                Console.WriteLine("De-Integrating with Visual Studio");
                Console.WriteLine("Please wait, this may take a few moments....");
                // Running devenv /setup makes Visual Studio refresh its package and menu
                // registration; WaitForExit keeps the program from exiting until that finishes.
                Process Setup = new Process();
                Setup.StartInfo.FileName = DevStudioDir + "devenv";
                Setup.StartInfo.Arguments = "/setup";
                Setup.Start();
                Setup.WaitForExit();
            }
        }
    }
}
