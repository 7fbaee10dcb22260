/*
 * Command-line entry point that converts a working folder's ppt.xml. It creates
 * PCXmlConverterStatus.txt in that folder, copies every ConversionOptions attribute onto a
 * PptXmlConverter, routes the converter's status and package events into the status file, and
 * calls ConvertPresentation. A second argument of "getversion" writes the converter's version
 * instead. Exceptions from loading or conversion are written to the status file rather than
 * rethrown, and the file is closed at the end in both cases.
 */
using System;
using System.IO;
using System.Xml;
using BeldeTia.PowerConverter.Integration;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// This class wraps the PPT converter to allow
	/// configuration settings (which would otherwise
	/// not be compatible with automation).
	/// </summary>
	public class PCXmlConverter
	{
		/// <summary>
		/// Working folder taken from the first argument; every input and output path below is built
		/// from it with a backslash separator.
		/// </summary>
		static string _SourceFolder;
		/// <summary>
		/// Shared by Main and both event handlers, which all write to it; Main closes it before
		/// returning.
		/// </summary>
		static StreamWriter _status;

		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length > 0) 
			{
				_SourceFolder = args[0].ToString();
				// Created outside the try block, so a failure here, such as a missing folder, is
				// not logged and ends the program.
				_status = File.CreateText(_SourceFolder + @"\PCXmlConverterStatus.txt");
				// Each line reaches the file as soon as it is written.
				_status.AutoFlush = true;
				PptXmlConverter converter = new PptXmlConverter();
				// Case-insensitive check; any other second argument is ignored and a normal
				// conversion runs.
				if (args.Length > 1 && args[1].ToLower() == "getversion")
				{
					_status.WriteLine(converter.GetVersion());
				}
				else
				{
					try
					{
						if (File.Exists(_SourceFolder + @"\ppt.xml"))
						{
							converter.StatusMessage += new StatusEventHandler(converter_StatusMessage);
							converter.AddToPackage += new AddToPackageHandler(converter_AddToPackage);
							_status.WriteLine("Converting: " + _SourceFolder + @"\ppt.xml");
							XmlDocument doc = new XmlDocument();
							// A null resolver stops the loader from fetching external resources
							// such as a DTD.
							doc.XmlResolver = null;

							// Default output path; the OutputFilename attribute read at the end of
							// the option block replaces it before conversion.
							converter.OutputFilename = _SourceFolder + @"\pres.swf";

							doc.Load(_SourceFolder + @"\ppt.xml");

							// Every attribute below is required: a missing node or attribute
							// throws, the catch below logs it, and no conversion runs.
							XmlNode conversionOptionsNode = doc.SelectSingleNode("PresPro/ConversionOptions");
							converter.ConversionOptions.LoadingDelay = Convert.ToInt32(conversionOptionsNode.Attributes["LoadingDelay"].Value);
							converter.ConversionOptions.VideoLoadPercent = Convert.ToInt32(conversionOptionsNode.Attributes["VideoLoadPercent"].Value);
							// Flags are true only for the exact string "True"; "true" or "1" read
							// as false.
							converter.ConversionOptions.AllowKeyboardNavigation = Convert.ToBoolean(conversionOptionsNode.Attributes["AllowKeyboardNavigation"].Value == "True");
							// FromArgb(int) treats the whole 32-bit value as ARGB, so alpha comes
							// from its top byte.
							converter.ConversionOptions.BackgroundColor = System.Drawing.Color.FromArgb(Convert.ToInt32(conversionOptionsNode.Attributes["backgroundColor"].Value));
							converter.ConversionOptions.AllowBackwardNavigation = Convert.ToBoolean(conversionOptionsNode.Attributes["AllowBackwardNavigation"].Value == "True");
							converter.ConversionOptions.EmbedNavigation = Convert.ToBoolean(conversionOptionsNode.Attributes["EmbedNavigation"].Value == "True");
							converter.ConversionOptions.FrameRate = Convert.ToInt32(conversionOptionsNode.Attributes["FrameRate"].Value);
							converter.ConversionOptions.IncludeHiddenSlides = Convert.ToBoolean(conversionOptionsNode.Attributes["IncludeHiddenSlides"].Value == "True");
							converter.ConversionOptions.JpegQuality = Convert.ToInt32(conversionOptionsNode.Attributes["JPEGQuality"].Value);
							converter.ConversionOptions.EmbedAudio = Convert.ToBoolean(conversionOptionsNode.Attributes["EmbedAudio"].Value == "True");
							converter.ConversionOptions.IncludeThumbnails = Convert.ToBoolean(conversionOptionsNode.Attributes["IncludeThumbnails"].Value == "True");
							converter.ConversionOptions.UseLosslessImages = Convert.ToBoolean(conversionOptionsNode.Attributes["UseLosslessImages"].Value == "True");
							converter.ConversionOptions.ImageSizeFactor = Convert.ToInt32(conversionOptionsNode.Attributes["ImageSizeFactor"].Value);
							converter.ConversionOptions.Mp3ConversionOptions = conversionOptionsNode.Attributes["Mp3ConversionOptions"].Value;
							converter.ConversionOptions.Mp3ConversionProgram = conversionOptionsNode.Attributes["Mp3ConversionProgram"].Value;
							converter.ConversionOptions.ExternalSlides = Convert.ToBoolean(conversionOptionsNode.Attributes["ExternalSlides"].Value == "True");
							converter.ConversionOptions.TrackingUrl = conversionOptionsNode.Attributes["TrackingUrl"].Value;
							converter.ConversionOptions.CompressOutput = Convert.ToBoolean(conversionOptionsNode.Attributes["CompressOutput"].Value == "True");
							converter.ConversionOptions.ProjectorNoMenu = Convert.ToBoolean(conversionOptionsNode.Attributes["ProjectorNoMenu"].Value == "True");
							converter.ConversionOptions.ProjectorFullScreen = Convert.ToBoolean(conversionOptionsNode.Attributes["ProjectorFullScreen"].Value == "True");
							converter.ConversionOptions.FlvConversionOptions = conversionOptionsNode.Attributes["FlvConversionOptions"].Value;
							converter.ConversionOptions.FlvConversionProgram = conversionOptionsNode.Attributes["FlvConversionProgram"].Value;
							converter.ConversionOptions.FlvViewer = conversionOptionsNode.Attributes["FlvViewer"].Value;
							converter.ConversionOptions.FlvBuffer = Convert.ToInt32(conversionOptionsNode.Attributes["FlvBuffer"].Value);
							converter.ConversionOptions.FlvShowControls = Convert.ToBoolean(conversionOptionsNode.Attributes["FlvShowControls"].Value == "True");
							converter.ConversionOptions.LoadingPercBorderColor = System.Drawing.Color.FromArgb(Convert.ToInt32(conversionOptionsNode.Attributes["LoadingPercBorderColor"].Value));
							converter.ConversionOptions.LoadingPercFillColor = System.Drawing.Color.FromArgb(Convert.ToInt32(conversionOptionsNode.Attributes["LoadingPercFillColor"].Value));
							converter.ConversionOptions.LoadingTextColor = System.Drawing.Color.FromArgb(Convert.ToInt32(conversionOptionsNode.Attributes["LoadingTextColor"].Value));
							converter.ConversionOptions.HyperlinkTarget = conversionOptionsNode.Attributes["HyperlinkTarget"].Value;
							converter.OutputFilename = conversionOptionsNode.Attributes["OutputFilename"].Value;

							converter.ConvertPresentation(doc);
						}
						else
						{
							// Reports the missing input in the status file; nothing else is
							// written.
							_status.WriteLine(string.Format("{0}\\ppt.xml does not exist", args[0]));
						}
					}
					catch (Exception ex)
					{
						// Any exception from loading, option parsing or conversion ends up here;
						// its message and stack trace go to the status file and Main still returns
						// normally.
						_status.WriteLine("Exception in PCXmlConverter:");
						_status.WriteLine(ex.Message);
						_status.WriteLine(ex.StackTrace);
					}
				}
				_status.Close();
			}
			else
			{
				// With no arguments, nothing is written to disk; only this usage line goes to the
				// console.
				Console.WriteLine("Usage: PCXmlConverter WorkingFolder");
			}
		}

		static void converter_StatusMessage(object sender, StatusMessageEventArgs e)
		{
			// An error is recognised by a MsgClass name beginning with "Error" or by any stack
			// trace. The check below is separate, so an error with a positive MsgValue has its
			// message written twice.
			if ((e.MsgClass.ToString().StartsWith("Error")) || (e.StackTrace != null))
			{
				_status.WriteLine("ERROR: " + e.Message);
				_status.WriteLine(e.StackTrace);
			}
			// Other messages are written only when MsgValue is positive.
			if (e.MsgValue > 0)
				_status.WriteLine(e.Message);
		}


		/// <summary>
		/// Logs each element the converter adds to its package, with its name and value.
		/// </summary>
		static void converter_AddToPackage(string elementName, string elementValue, ElementType type)
		{
			_status.WriteLine(string.Format("Add File: {0} - {1}", elementName, elementValue));
		}
	}
}
