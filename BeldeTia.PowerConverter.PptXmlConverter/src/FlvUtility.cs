/*
 * Re-encodes a video file by running the external tool named in the current conversion options and
 * waiting for it to finish.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Diagnostics;

	public class FlvUtility
	{
		public FlvUtility()
		{
		}

		public static void EncodeFlv(string source, string destination, int Width, int Height)
		{
			//Flash only allows divisible by 2 for video
			if (Width%2>0)
				Width++;
			// Odd sizes are rounded up, so 721 by 541 becomes 722 by 542.
			if (Height%2>0)
				Height++;

			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			
			// Height is passed as {2} before Width as {3}; the paths are wrapped in quotes so that
			// spaces in them survive.
			processStartInfo.Arguments = String.Format(ConversionContext.Current.ConversionOptions.FlvConversionOptions,
				"\""+source+"\"", "\""+destination+"\"", Height.ToString(), Width.ToString());
			processStartInfo.FileName = ConversionContext.Current.ConversionOptions.FlvConversionProgram;
			processStartInfo.CreateNoWindow = true;
			processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			processStartInfo.UseShellExecute = false;	
			
			using (Process process = Process.Start(processStartInfo))
			{
			// Blocks without a timeout; a nonzero exit code throws with the command line in the
			// message, separated by <br> tags.
			process.WaitForExit();
			if (process.ExitCode != 0)
				throw new Exception("Error encoding Flv: "+ process.ExitCode.ToString() 
					+"<br>Process FileName: "+processStartInfo.FileName
					+"<br>Process Arguments: "+processStartInfo.Arguments);
			}
		}
	}
}
