/*
 * Converts an audio file to MP3 by running the program named in the current conversion options,
 * then waits for it to exit; a non-zero exit code becomes an exception.
 */
using System;
using System.Diagnostics;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class Mp3Utility
	{
		public static void EncodeMp3(string source, string destination)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			// The options string is a format string in which {0} takes the quoted source path and
			// {1} the quoted destination, for example "-b 128 {0} {1}".
			startInfo.Arguments = string.Format(ConversionContext.Current.ConversionOptions.Mp3ConversionOptions, "\"" + source + "\"", "\"" + destination + "\"");
			startInfo.FileName = ConversionContext.Current.ConversionOptions.Mp3ConversionProgram;
			startInfo.CreateNoWindow = true;
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.UseShellExecute = false;
			using (Process process = Process.Start(startInfo))
			{
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new Exception(string.Format("Error encoding MP3: {0}", process.ExitCode.ToString()));
			}
		}
	}
}
