using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Aurora.Tests
{
	// DevStudioInstall and DevStudioUninstall run as built, under mono, each test with its own
	// registry folder (MONO_REGISTRY_PATH) and Visual Studio folder holding the stubs/devenv stand-in.
	public class InstallerTests : IDisposable
	{
		static readonly string[] Files = ("1033/AuroraVSIUI.dll AuroraVSI.dll WindowsFormsIntegration.dll AuroraCommon.dll " +
			"AuroraDesigner.dll AuroraResources.dll AuroraTools.dll AuroraSolutionExplorer.dll AuroraEdit2DPlugIn.dll " +
			"PathEditorPlugin.dll AuroraPieChart.dll AuroraEdit3D.dll Aurora3DPartyPlugin.dll AuroraInterfaces.dll " +
			"FlowDocumentEditor.dll InkCanvasEditor.dll AuroraControlController.dll AuroraConnectableObjects.dll").Split(' ');
		const string VsKey = "software/microsoft/visualstudio/8.0/";
		readonly string root = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
		string Reg => Path.Combine(root, "registry");
		string Vs => Path.Combine(root, "vs") + "/";
		string Setup => Path.Combine(root, "setup") + "/";

		public InstallerTests()
		{
			Directory.CreateDirectory(Vs + "1033");
			Directory.CreateDirectory(Setup + "1033");
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(bin, "../../stubs/devenv"), Vs + "devenv");
			// Mono's registry on disk: a lower-case folder per key, its values in values.xml.
			Key(VsKey, "<value name=\"InstallDir\" type=\"string\">" + Vs + "</value>");
		}

		public void Dispose() => Directory.Delete(root, true);

		void Key(string key, string values)
		{
			string dir = Path.Combine(Reg, "LocalMachine", key);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
		}

		static int Sh(string file, string args)
		{
			var info = new ProcessStartInfo(file, args) { UseShellExecute = false };
			using (var p = Process.Start(info))
			{
				Assert.True(p.WaitForExit(60000), file + " " + args);
				return p.ExitCode;
			}
		}

		// Runs a built program under mono, pressing Return (Yes / OK) on each message box titled in turn.
		// Only a visible box is searched for: Mono names a window before it maps it, and the X server
		// refuses to focus a window that is not yet viewable. xdotool ends with an X error when a
		// window it walks closes under it (the box before), so a failed try is made again; Return
		// is its last step, so a retry never presses twice.
		void Run(string exe, string args, params string[] boxes)
		{
			var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + " " + args) { UseShellExecute = false };
			info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Reg;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var p = Process.Start(info))
			{
				foreach (string box in boxes)
				{
					var watch = Stopwatch.StartNew();
					while (Sh("timeout", "30 xdotool search --sync --onlyvisible --name \"^" + box + "$\" windowfocus --sync key Return") != 0)
						Assert.True(watch.Elapsed.TotalSeconds < 30, box);
				}
				Assert.True(p.WaitForExit(60000));
			}
		}

		string Devenv => File.Exists(Vs + "devenv.log") ? File.ReadAllText(Vs + "devenv.log").Trim() : null;

		const string Pkg = "{f908d080-de98-11d9-8cd5-0800200c9a66}";
		static readonly string[] Keys = { "installedproducts/auroraeditor", "packages/" + Pkg, "editors/{85ac1006-e342-47a7-87a3-10f573abe9d5}",
			"projects/{206200b0-6944-4153-9d59-df009bd45ebc}/additemtemplates/templatedirs/" + Pkg };
		const string Menu = "<value name=\"" + Pkg + "\" type=\"string\">, 1000, 1</value>";
		string Menus => File.ReadAllText(Path.Combine(Reg, "LocalMachine", VsKey, "menus/values.xml"));

		[Fact]
		public void UninstallRemovesKeysAndFilesAndRunsDevenvSetup()
		{
			string[] sub = { "", "/satellitedll", "/extensions", "/1" };
			for (int i = 0; i < Keys.Length; i++)
				Key(VsKey + Keys[i] + sub[i], "<value name=\"\" type=\"string\">aurora</value>");
			Key(VsKey + "menus", Menu);
			foreach (string f in Files)
				File.WriteAllText(Vs + f, f);

			Run("DevStudioUninstall.exe", "");

			Assert.All(Keys, k => Assert.False(Directory.Exists(Path.Combine(Reg, "LocalMachine", VsKey, k))));
			Assert.DoesNotContain(Pkg, Menus);
			Assert.All(Files, f => Assert.False(File.Exists(Vs + f), f));
			Assert.Equal("/setup", Devenv);
		}

		[Fact]
		public void InstallAnsweredYesWritesKeysCopiesFilesAndRunsDevenvSetup()
		{
			foreach (string f in Files)
				File.WriteAllText(Setup + f, f);

			Run("DevStudioInstall.exe", Setup, "Visual Studio detected");

			Assert.All(Keys, k => Assert.True(Directory.Exists(Path.Combine(Reg, "LocalMachine", VsKey, k)), k));
			Assert.Contains(Pkg, Menus);
			Assert.Contains(">, 1000, 1<", Menus);
			Assert.All(Files, f => Assert.Equal(f, File.ReadAllText(Vs + f)));
			Assert.Equal("/setup", Devenv);
		}

		[Fact]
		public void InstallStopsAtMissingFile()
		{
			foreach (string f in Files)
				if (f != "AuroraTools.dll")
					File.WriteAllText(Setup + f, f);

			Run("DevStudioInstall.exe", Setup, "Visual Studio detected", "Error!");

			Assert.True(File.Exists(Vs + "AuroraResources.dll"));
			Assert.False(File.Exists(Vs + "AuroraSolutionExplorer.dll"));
			Assert.Null(Devenv);
		}
	}
}
