/*
 * Runs a whole-folder conversion: it checks the license and folders, gathers source files by the
 * configured extensions, reads them in two passes, preprocesses them, converts them on a
 * background task, then writes the results and records history. ConvertFolderAsync drives each
 * step and passes the ProjectConverter's output, plus any generated helper classes, to
 * ConvertFolder. ConvertFolder writes each converted file either split into package folders or at
 * its own target path, and pairs source paths with written paths. ConversionState, the comment,
 * cache and reader resets, and AppCore.IsCancelled are shared with the rest of the program;
 * cancellation is checked after pre-conversion and again after conversion. FolderTabHelpText picks
 * help text for the product variant.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Dorbevo;

internal static class FolderConverter
{
	/// <summary>
	/// Writes every converted file, one file per type when that option is on (in a package folder
	/// when that option is on too) and falling back to the file's own target path otherwise.
	/// Returns each source file with each file written from its code.
	/// </summary>
	public static List<ConvertedFilePair> ConvertFolder(ProjectConverter conversionLogic, string targetFolder)
	{
		// One list is shared by every WriteToPackageFolder call in the loop, so whatever it
		// collects carries over from file to file within this run.
		List<string> dirNames = new List<string>();
		List<ConvertedFilePair> convertedFiles = new List<ConvertedFilePair>();

		foreach (SourceFileInfo sourceFile in conversionLogic.ConvertedFiles)
		{
			bool written = false;
			// Filled either by WriteToPackageFolder with each file it wrote, or by the fallback
			// write with the single target path.
			List<string> targetPaths = new List<string>();

			string dir = Path.GetDirectoryName(sourceFile.TargetPath);

			// A false return means the text could not be placed in files of its types, so the
			// plain write below still happens.
			if (JavaPackages.WriteToPackageFolder(sourceFile.Text, dir, targetFolder, dirNames, sourceFile.FileEncoding, targetPaths))
				written = true;

			// Each file is written exactly once, either to files of its types or to its target path.
			if (!written)
			{
				FileUtilities.WriteFile(sourceFile.TargetPath, sourceFile.Text, sourceFile.FileEncoding);
				targetPaths.Add(sourceFile.TargetPath);
			}
			// Every source path is paired with every written path, so a file built from two
			// sources and split into three files yields six pairs.
			foreach (string sourcePath in sourceFile.SourcePaths)
				foreach (string targetPath in targetPaths)
					convertedFiles.Add(new ConvertedFilePair(sourcePath, targetPath));
		}
		return convertedFiles;
	}

	/// <summary>
	/// The first true flag wins, checked in the order Instant C#, Instant VB, Java, C++, Python; if
	/// none is set, the generic folder text is used.
	/// </summary>
	public static string FolderTabHelpText => ProductInfo.IsInstantCSharp ? "The Project & Folder Converter tab allows you to convert all VB code within a project, solution, or folder. Once the conversion is finished, you can then view Instant C# comments, compare converted code files to original code files, and view the new project or solution folder.\n\nThe folder conversion option allows you to convert all VB code within a folder hierarchy.\n\nThe Conversion History listview displays previously converted projects and allows you view remaining Instant C# comments and view the project folder.\n\nProject conversions will never copy the bin, obj, or vs folders.\n\nProject conversions will never copy assemblies from outside of the project folder. Any assembly dlls outside of the original project folder that you also want in the converted project folder need to be copied manually.\n\nProject conversions never produce auto-generated files, such as the Resources.Designer.cs or Settings.Designer.cs files. For .NET Core projects, these should be automatically re-generated (may require saving the resources or settings), but for .NET Framework projects, after conversion you will need to right-click on the 'Settings.settings' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Settings.Designer.cs code file. Similarly, you will need to right-click on the 'Resources.resx' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Resources.Designer.cs file." : (ProductInfo.IsInstantVB ? "The Project & Folder Converter tab allows you to convert all C# code within a project, solution, or folder. Once the conversion is finished, you can then view Instant VB comments, compare converted code files to original code files, and view the new project or solution folder.\n\nThe folder conversion option allows you to convert all C# code within a folder hierarchy.\n\nThe Conversion History listview displays previously converted projects and allows you to view remaining Instant VB comments and view the project folder.\n\nProject conversions will never copy the bin, obj, or vs folders.\n\nProject conversions will never copy assemblies from outside of the project folder. Any assembly dlls outside of the original project folder that you also want in the converted project folder need to be copied manually.\n\nProject conversions never produce auto-generated files, such as the Resources.Designer.vb or Settings.Designer.vb files. For .NET Core projects, these should be automatically re-generated (may require saving the resources or settings), but for .NET Framework projects, after conversion you will need to right-click on the 'Settings.settings' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Settings.Designer.vb code file. Similarly, you will need to right-click on the 'Resources.resx' file within Visual Studio and select 'Run Custom Tool' to force auto-generation of the Resources.Designer.vb file." : (ProductInfo.IsCSharpToJava ? "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to Java Converter comments, compare converted code files to original code files, and view the converted code folder.\n\nThe Conversion History listview displays previously converted sources and allows you to view remaining C# to Java Converter comments and view the converted code folder.\n\nNote that due to the lack of similarity between C# and Java project types and project files, C# to Java Converter does not generate Java project files. You need to assemble the resulting .java files generated by C# to Java Converter into a new Java project." : (ProductInfo.IsCSharpToCPlus ? "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to C++ Converter comments, compare converted code files to original code files, and view the converted code folder.\n\nThe Conversion History listview displays previously converted sources and allows you to view remaining C# to C++ Converter comments and view the converted code folder.\n\nNote that due to the lack of similarity between C# and C++ project types and project files, C# to C++ Converter does not generate C++ project files. You need to assemble the resulting header and .cpp files generated by C# to C++ Converter.\n\nThe default output of the conversion is the traditional .h and .cpp file separation, but you can select the option of outputting to just header files (with combined declaration and implementation details)." :
		(ProductInfo.IsCSharpToPython ? "The Project & Folder Converter tab allows you to convert all C# code within a project or folder. Once the files are converted, you can then view C# to Python Converter comments, compare converted code files to original code files, and view the converted code folder.\n\nThe Conversion History listview displays previously converted sources and allows you to view remaining C# to Python Converter comments and view the converted code folder." : "The Folder Converter tab allows you to convert all code within a folder. Once the files are converted, you can then view converter comments, compare converted code files to original code files, and view the converted code folder.\n\nThe Conversion History listview displays previously converted sources and allows you to view remaining converter comments and view the converted code folder."))));

	/// <summary>
	/// Returns true only when every step through recording history completes. It returns false on a
	/// failed check, a refused confirmation, a failed read or a cancellation. silent is passed to
	/// the confirmation step and suppresses the final saved message; runInBackground skips the wait
	/// dialog.
	/// </summary>
	public static async Task<bool> ConvertFolderAsync(string sourceFolder, string targetFolder, bool silent, bool runInBackground = false)
	{
		// These checks run before the try block, so a failure here leaves folder conversion
		// enabled and the shared state untouched.
		if (!License.LicenseAccepted)
		{
			await MainUI.ShowMessageAsync(Messages.LicenseNotAccepted);
			return false;
		}

		if (sourceFolder.Length == 0)
		{
			await MainUI.ShowMessageAsync("Select a folder for the " + ProductInfo.SourceLanguage + " source files.");
			MainUI.MainWindow.FocusOnFolderSource();
			return false;
		}

		if (!Directory.Exists(sourceFolder))
		{
			await MainUI.ShowMessageAsync("The " + ProductInfo.SourceLanguage + " source folder specified was not found.");
			MainUI.MainWindow.FocusOnFolderSource();
			return false;
		}

		// The target is validated together with the source folder, and the returned message is
		// shown as given.
		if (!FileUtilities.ValidateTargetFolder(targetFolder, sourceFolder, out var errorMessage))
		{
			await MainUI.ShowMessageAsync(errorMessage);
			MainUI.MainWindow.FocusOnTarget();
			return false;
		}

		try
		{
			// Disabled before any shared state is reset; the finally block re-enables it on every
			// exit from the try, including early returns.
			MainUI.MainWindow.FolderConversionEnabled = false;
			ConversionState.TargetFolder = targetFolder;
			ConversionState.SourceFolder = sourceFolder;
			// Clears comment, cache and reader data left by an earlier run before any file is
			// read.
			ConverterComments.Reset();
			ConversionCache.Reset();
			SourceReader.Reset();

			List<string> sourceFilesList = new List<string>();
			string[] extensions = Options.Source.FileExtensions;

			// Each extension becomes a wildcard pattern, so ".cs" searches for "*.cs", and every
			// match is appended to one shared list.
			for (int i = 0; i < extensions.Length; i++)
				FileUtilities.FindFiles(sourceFolder, "*" + extensions[i], sourceFilesList);

			// An empty list stops the run here, before any target folders are created.
			if (sourceFilesList.Count == 0)
			{
				await MainUI.ShowMessageAsync("No " + ProductInfo.SourceLanguage + " source files were found in the folder specified.");
				MainUI.MainWindow.FocusOnFolderSource();
				return false;
			}

			List<string> dirNames = new List<string>();
			// Runs before ConfirmAsync, so whatever it creates is not undone when confirmation is
			// refused.
			FileUtilities.CreateDirectories(sourceFolder, targetFolder, sourceFolder, targetFolder, dirNames);

			if (!await PreConversion.ConfirmAsync(sourceFolder, sourceFilesList, silent))
				return false;

			RecentFolders.LastSourceFolder = sourceFolder;

			// Computed once and passed to both reading passes below.
			List<string> otherLanguageFiles = PreConversion.GetOtherLanguageFiles(sourceFilesList);

			if (AppCore.IsCancelled)
				return false;

			Dictionary<string, Encoding> originalEncodingDict = new Dictionary<string, Encoding>();
			Dictionary<string, string> sourceCodes = new Dictionary<string, string>();

			// Two passes over the same files, first with the flag false and then true, share the
			// encoding and code dictionaries; a failure in either pass ends the run.
			if (!await SourceReader.ReadSourceFilesAsync(sourceFolder, sourceFilesList, false, originalEncodingDict, sourceCodes, otherLanguageFiles))
				return false;
			if (!await SourceReader.ReadSourceFilesAsync(sourceFolder, sourceFilesList, true, originalEncodingDict, sourceCodes, otherLanguageFiles))
				return false;

			// Starts as null, and Preprocess may set it through ref; the converter receives
			// whatever value results, null included.
			Dictionary<string, string> convertedSourceCodes = null;
			SourcePreprocessor.Preprocess(sourceCodes, ref convertedSourceCodes);

			ProjectConverter conversionLogic = new ProjectConverter(sourceFolder, targetFolder, sourceCodes, originalEncodingDict, convertedSourceCodes);

			// In the background the conversion is awaited directly; otherwise a modal wait dialog
			// stays open while the conversion runs on the thread pool.
			if (runInBackground)
				await Task.Run(conversionLogic.Convert);
			else
				await new winWait("Converting...", "", true, async () => await Task.Run(conversionLogic.Convert)).ShowDialog(MainUI.MainWindow);

			// Checked after conversion and before any file is written, so a cancelled run leaves
			// no converted output.
			if (AppCore.IsCancelled)
			{
				await MainUI.ShowMessageAsync(Messages.ConversionCancelled);
				return false;
			}

			string helperFolder = targetFolder + Path.DirectorySeparatorChar + JavaPackages.HelperPackageFolder;

			// Helper classes are added to the converted list so they pass through the same writing
			// step; each one is UTF-8, with a byte order mark only when the user setting asks for
			// it.
			foreach (HelperClasses.HelperClass fileData in HelperClasses.Generated)
				conversionLogic.ConvertedFiles.Add(new SourceFileInfo(fileData.Text, new System.Text.UTF8Encoding(UserSettings.WriteByteOrderMark), Path.Combine(helperFolder, fileData.FileName)));

			List<ConvertedFilePair> convertedFiles = ConvertFolder(conversionLogic, targetFolder);

			// Folder post-processing needs both package options, since it applies to the package
			// folder layout.
			if (Options.Packages.UsePackageFolders && Options.Packages.PostProcessFolders)
				FileUtilities.PostProcessFolders(targetFolder);

			// The list of code files is passed along so those files are not copied as support
			// files.
			if (Options.General.Copy_Non_Code_Files_In_Folder_Conversions)
				FileUtilities.CopySupportFiles(sourceFolder, targetFolder, sourceFilesList);

			if (AppCore.ShowPostConversionNotice)
				await MainUI.ShowMessageAsync(Messages.PostConversionNotice);

			if (!silent)
				await MainUI.ShowMessageAsync("The converted source code files have been saved.");

			// The counts start at zero and are filled through ref, then stored in history with the
			// source and target pairs.
			int noteCount = 0, warningCount = 0, taskCount = 0;
			ConverterComments.GetCounts(ref noteCount, ref warningCount, ref taskCount);
			UserSettings.AddConversionHistory(sourceFolder, targetFolder, noteCount, warningCount, taskCount, convertedFiles);

			// The pending flag is cleared before the dialog is shown, so the nag appears once per
			// pending request.
			if (License.IsFreeEdition && License.NagPending)
			{
				License.NagPending = false;
				await new winFreeEditionNag().ShowDialog(MainUI.MainWindow);
			}

			return true;
		}
		finally
		{
			// Restores the control whatever path the try block took, including cancellation and
			// thrown exceptions.
			MainUI.MainWindow.FolderConversionEnabled = true;
		}
	}
}
