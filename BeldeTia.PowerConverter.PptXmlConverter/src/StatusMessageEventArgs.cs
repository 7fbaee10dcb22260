/*
 * Carries a status message together with two integers, a message class and an optional stack trace
 * for status events, exposed to COM through an automatically generated dual interface.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Runtime.InteropServices;

	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("EAD03EC8-4550-4365-AD2F-AE1FC361D46B")]
	public class StatusMessageEventArgs: IStatusMessageEventArgs
	{

		#region Declarations
		private string _message;
		private int _msgValue;
		private int _msgScale;
		private StatusMessageClass _msgClass;
		private string _stackTrace;
		#endregion

		#region Constructors
		/// <summary>
		/// The parameterless constructor leaves every field null or zero, so COM clients can create
		/// the object and fill it through the setters.
		/// </summary>
		public StatusMessageEventArgs()
		{
		}

		/// <summary>
		/// Leaves StackTrace null; the next overload sets it as well.
		/// </summary>
		public StatusMessageEventArgs(string message, int msgValue, int msgScale, StatusMessageClass msgClass)
		{
			this.Message =  message;
			this.MsgValue = msgValue;
			this.MsgScale = msgScale;
			this.MsgClass = msgClass;
		}
		
		public StatusMessageEventArgs(string message, int msgValue, int msgScale, StatusMessageClass msgClass, string stackTrace)
		{
			this.Message =  message;
			this.MsgValue = msgValue;
			this.MsgScale = msgScale;
			this.MsgClass = msgClass;
			this.StackTrace = stackTrace;
		}
		#endregion

		#region Properties
		public string Message
		{
			get {return _message; }
			set { _message = value; }
		}
		
		public int MsgValue
		{
			get { return _msgValue; }
			set { _msgValue = value; }
		}

		public int MsgScale
		{
			get { return _msgScale; }
			set { _msgScale = value; }
		}

		public StatusMessageClass MsgClass
		{
			get { return _msgClass; }
			set { _msgClass = value; }
		}

		public string StackTrace
		{
			get { return _stackTrace; }
			set { _stackTrace = value; }
		}
		#endregion

	}
}
