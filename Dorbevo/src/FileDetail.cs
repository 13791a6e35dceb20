/*
 * Holds one file's source and target paths and serves its text: from the source file until
 * SaveText runs, then from a temp file beside the target. Reading the source records its encoding,
 * which SaveText reuses, so Text should be read before SaveText.
 */
using System;
using System.IO;
using System.Text;

internal sealed class FileDetail
{
	private readonly string tempFilePath;
	private bool textSaved;

	public string SourcePath { get; }
	public string TargetPath { get; }
	public string SourceFileName { get; }
	public string TargetFileName { get; }
	public string OriginalSourcePath { get; }
	public Encoding FileEncoding { get; private set; }

	public FileDetail(string sourcePath, string targetPath)
	{
		SourcePath = sourcePath;
		OriginalSourcePath = sourcePath;
		TargetPath = targetPath;
		SourceFileName = Path.GetFileName(sourcePath);
		TargetFileName = Path.GetFileName(targetPath);
		int separatorIndex = StringUtilities.LastSeparatorIndex(targetPath, -1);
		string fileName = targetPath.Substring(separatorIndex + 1);
		int dotIndex = fileName.LastIndexOf('.');

		// When the separator sits just before Foo.java, the temp path becomes that folder plus
		// ConvTemp_Foo.tmp; a name without a dot leaves the temp path null.
		if (dotIndex > -1)
			tempFilePath = targetPath.Substring(0, separatorIndex + 1) + "ConvTemp_" + fileName.Substring(0, dotIndex) + ".tmp";
	}

	public string Text
	{
		get
		{
			if (!textSaved)
			{
				FileUtilities.ReadFile(SourcePath, out string fileText, out Encoding fileEncoding);
				FileEncoding = fileEncoding;
				return fileText;
			}

			// Once text has been saved, a missing temp file yields empty text rather than the
			// source text.
			if (!File.Exists(tempFilePath))
				return "";

			FileUtilities.ReadFile(tempFilePath, out string savedText);
			return savedText;
		}
	}

	public void SaveText(string text)
	{
		textSaved = true;
		FileUtilities.WriteFile(tempFilePath, text, FileEncoding);
	}

	public void DeleteTempFile()
	{
		if (File.Exists(tempFilePath))
			File.Delete(tempFilePath);
	}
}
