/*
 * The converter's COM faces, its event delegates and the kinds of file it hands to the host's
 * package.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace BeldeTia.PowerConverter.Integration
{
	/// <summary>
	/// What a file handed to the host through AddToPackage is.
	/// </summary>
	public enum ElementType
	{
		PkgPresSWF,
		PkgLinkedSWF
	}
}

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using BeldeTia.PowerConverter.Integration;

	public delegate void StatusEventHandler(object sender, StatusMessageEventArgs e);
	public delegate void AddToPackageHandler(string elementName, string elementValue, ElementType type);
	public delegate void AnimateEventHandler(object sender, AnimateEventArgs e);

	public enum StatusMessageClass
	{
		General,
		GeneralDebug,
		ErrorPresentation,
		ErrorSlide
	}

	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPptXmlConverter
	{
		ConversionOptions ConversionOptions { get; set; }
		string OutputFilename { get; set; }
		void ConvertPresentationXml(string xml);
		void ConvertPresentation(string filename);
		void ConvertPresentation(Stream s);
		void ConvertPresentation(XmlDocument pptXml);
		void CancelConversion();
		void Reset();
		string GetVersion();
	}

	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPptXmlConverterEvents
	{
		void StatusMessage(object sender, StatusMessageEventArgs e);
		void AddToPackage(string elementName, string elementValue, ElementType type);
	}

	public interface IStatusMessageEventArgs
	{
		string Message { get; set; }
		int MsgValue { get; set; }
		int MsgScale { get; set; }
		StatusMessageClass MsgClass { get; set; }
		string StackTrace { get; set; }
	}

	/// <summary>
	/// The COM face of ConversionOptions; its class interface carries the members.
	/// </summary>
	public interface IConversionOptions
	{
	}
}
