/*
 * Holds the state shared across one conversion: the options, the current presentation, slide and
 * shape, the output writer, and the caches and lookup tables filled while shapes are converted. A
 * single static instance in Current is read directly by other code, such as FlvUtility, which
 * takes its conversion options from it.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Collections.Specialized;
	using System.Collections;
	using Rendalio.SwfSource;

	public class ConversionContext
	{
		private int _nextID = 0;
		public ConversionOptions ConversionOptions;
		public static ConversionContext Current = new ConversionContext();
		public PresentationInfo Presentation;
		public int SlideNumber = 0;
		public int ShapeNumber=0;
		public string ShapeName="";
		public ushort MaxDepth;
		public SlideInfo CurrentSlide;
		public string ProcessingStage = "";
		public int ActualSlides;
		public ArrayList ConvertedSlides;
		public Rendalio.SwfSource.BitStreamWriter OutputBitStreamWriter;
		public ColorScheme ColorScheme = new ColorScheme();
		public StringCollection AudioFiles = new StringCollection();
		public ArrayList EmbeddedAudios = new ArrayList();
		public int SkippedSlides=0;
		public ArrayList AudioStops = new ArrayList();
		public ArrayList ExternalFiles = new ArrayList();
		public Hashtable PrerotatedShapes = new Hashtable();
		public Hashtable Hyperlinks = new Hashtable();
		public Hashtable MediaCache = new Hashtable();
		public System.Collections.Hashtable ExternalContent = new Hashtable();
		public System.Collections.Hashtable FontCache = new Hashtable();
		public System.Collections.Hashtable Masks = new Hashtable();
		public System.Collections.Hashtable Bounds = new Hashtable();
		public System.Collections.Hashtable Depths = new Hashtable();
		public System.Collections.Hashtable ShapeIDs = new Hashtable();
		public System.Collections.ArrayList AudioIDs = new ArrayList();
		public System.Collections.Hashtable TextGroupMappings = new Hashtable();
		public System.Collections.Hashtable InstanceNames = new Hashtable();
		public System.Collections.Hashtable HyperlinkBounds = new Hashtable();
		public PptXmlConverter Converter;

		public ConversionContext()
		{
		}

		public void BeginExternalContent()
		{
		}

		public void EndExternalContent()
		{
		}

		/// <summary>
		/// Duplicates are kept, so the same file name can be registered twice.
		/// </summary>
		public void RegisterExternalFile(string fname)
		{
			ExternalFiles.Add(fname);
		}

		/// <summary>
		/// Pre-increments, so IDs run from 1 to 32000. The 32001st call throws, and because the
		/// counter stays advanced, every later call throws too until ResetIDCounter sets it back to
		/// 0.
		/// </summary>
		public int GetNextID()
		{
			_nextID++;
			if (_nextID > 32000)
				throw new System.Exception ("Maximum character limit exceeded");
			return _nextID;
		}

		public void ResetIDCounter()
		{
			_nextID = 0;
		}
	}
}
