/*
 * Appends action records to a container. Emit adds a simple record for codes below 0x80 and a
 * complex one, with the given parameters, for the rest. BeginIfBlock adds an If record and sends
 * the records that follow into it until EndIfBlock, so the If branches over them when the value on
 * the stack is true. BeginOffset and EndOffset mark two points in the current list; the marker,
 * given as the parameter of a Jump or If, is written as the byte size of the records between them,
 * negated when Reverse is set for a branch back to the first point.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Generates byte code into an action container.
	/// </summary>
	public class ByteCodeGenerator
	{
		private Stack _containers = new Stack();

		public ByteCodeGenerator(IActionContainer container)
		{
			_containers.Push(container);
		}

		private ActionRecordCollection Current
		{
			get { return ((IActionContainer)_containers.Peek()).Actions; }
		}

		public void Emit(ActionCode code, params object[] parameters)
		{
			if((int)code < 0x80)
			{
				if(parameters != null && parameters.Length > 0)
					throw new ArgumentException("Action " + (int)code + " takes no parameters");

				Emit(new SimpleActionRecord(code));
			}
			else
			{
				Emit(new ComplexActionRecord(code, parameters));
			}
		}

		public void Emit(ActionRecord record)
		{
			Current.Add(record);
		}

		public void BeginIfBlock()
		{
			IfActionRecord block = new IfActionRecord();
			Current.Add(block);
			_containers.Push(block);
		}

		public void EndIfBlock()
		{
			if(!(_containers.Peek() is IfActionRecord))
				throw new InvalidOperationException("EndIfBlock without BeginIfBlock");

			_containers.Pop();
		}

		public OffsetMarker BeginOffset()
		{
			return new OffsetMarker(Current);
		}

		public void EndOffset(OffsetMarker marker)
		{
			marker.End(Current);
		}
	}

	/// <summary>
	/// The byte distance between two points in one list of action records.
	/// </summary>
	public class OffsetMarker
	{
		private ActionRecordCollection _actions;
		private int _begin;
		private int _end = -1;
		private bool _reverse;

		internal OffsetMarker(ActionRecordCollection actions)
		{
			_actions = actions;
			_begin = actions.Count;
		}

		/// <summary>
		/// When set, the offset is negative, for a branch back to the first point.
		/// </summary>
		public bool Reverse
		{
			get { return _reverse; }
			set { _reverse = value; }
		}

		internal void End(ActionRecordCollection actions)
		{
			if(actions != _actions)
				throw new InvalidOperationException("An offset must end in the list of actions it began in");

			_end = actions.Count;
		}

		/// <summary>
		/// Sums the records between the two points, each with its header, when asked, so records
		/// that change size after EndOffset are counted as written.
		/// </summary>
		public short GetOffset()
		{
			if(_end < 0)
				throw new InvalidOperationException("EndOffset has not been called for this marker");

			int offset = 0;
			for(int n = _begin; n < _end; n++)
			{
				ActionRecord ar = _actions[n];
				offset += ActionRecord.GetHeaderLength(ar.Code);
				offset += ar.Length;
			}

			if(_reverse) offset = -offset;
			return (short)offset;
		}
	}
}
