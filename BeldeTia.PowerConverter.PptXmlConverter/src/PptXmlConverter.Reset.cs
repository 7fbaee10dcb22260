/*
 * Prepares conversion state for a new job, emits debug bytecode that traces a message, and exposes
 * two events with serialized subscription; call Reset before each job so cancellation and ID
 * numbering start fresh.
 */
using System;
using System.Runtime.CompilerServices;

using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Actions;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
		#region SWF Span debugging methods

		static void SwfTraceString(ByteCodeGenerator gen, string message)
		{
			// StringAdd joins this message to a value the caller must already have pushed, and the
			// combined string is then traced.
			gen.Emit(ActionCode.Push, PushType.String, message);
			gen.Emit(ActionCode.StringAdd);
			gen.Emit(ActionCode.ActionTrace);
		}

		#endregion

		public void Reset()
		{
			_cancel = false;

			ConversionContext.Current = new ConversionContext();
			ConversionContext.Current.ResetIDCounter();
		}
		

		#region member variables
		public event AddToPackageHandler AddToPackage
		{
			// Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls
			// cannot interleave.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { AddToPackageInternal += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { AddToPackageInternal -= value; }
		}

		public event StatusEventHandler StatusMessage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { StatusMessageInternal += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { StatusMessageInternal -= value; }
		}
		#endregion
    }
}
