/*
 * Loads a presentation as XML from a string, a file path or a stream into an XmlDocument, and
 * passes it to the XmlDocument overload of ConvertPresentation, which does the conversion. All
 * three entry points catch every exception and report it to the host as a status message instead
 * of throwing. The WriteShape overloads fill in default flags and hand off, one after another, to
 * the overload that takes every argument. Converter state such as the options, the output
 * filename, the cancel flag and the shape ID table is held on the instance.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Actions;
using DEBUG = System.Diagnostics.Debug;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    [IDispatchImpl(IDispatchImplType.CompatibleImpl)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7912BDFD-EEE5-4767-B7A9-D608AF1DF6BB")]
    [ComSourceInterfaces(typeof(IPptXmlConverterEvents))]
    public partial class PptXmlConverter : IPptXmlConverter
    {
        /// <summary>
        /// Private delegate fields that hold the subscribers of the add-to-package and status
        /// events; either is null when nobody has subscribed.
        /// </summary>
        private AddToPackageHandler AddToPackageInternal;
        private StatusEventHandler StatusMessageInternal;

        public PptXmlConverter()
        {
        }
        
        /// <summary>
        /// Starts with a default options object, so the options are set even if the host never
        /// assigns them; the setter stores whatever it is given, including null.
        /// </summary>
        private ConversionOptions _conversionOptions = new ConversionOptions();
        public ConversionOptions ConversionOptions 
        {
            get
            {
                return this._conversionOptions;
            }
            set
            {
                this._conversionOptions = value;
            }
        }
        
        private string _outputFilename;
        public string OutputFilename
        {
            get
            {
                return this._outputFilename;
            }
            set
            {
                this._outputFilename = value;
            }
        }
        
        /// <summary>
        /// The string is parsed as XML markup, not as a path; use the filename overload to read
        /// from disk.
        /// </summary>
        public void ConvertPresentationXml(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                this.ConvertPresentation(doc);
            }
            catch (Exception e)
            {
                // Failures reach the host only through this event, with both numeric fields set to
                // 0; if nothing has subscribed, the error is dropped and the caller cannot see
                // that the call failed.
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs("Error in ConvertPresentation(string xml): " + e.Message, 0, 0, StatusMessageClass.ErrorPresentation, e.StackTrace));
            }
        }

        /// <summary>
        /// The converter's version, that of its assembly.
        /// </summary>
        public string GetVersion()
        {
            return typeof(PptXmlConverter).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Starts false; CancelConversion sets it to true, and no code here sets it back.
        /// </summary>
        private bool _cancel = false;
        /// <summary>
        /// This only sets the flag and returns; it does not stop any work by itself.
        /// </summary>
        public void CancelConversion()
        {
            this._cancel = true;
        }
        
        public void ConvertPresentation(string filename)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                this.ConvertPresentation(doc);
            }
            catch (Exception e)
            {
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs("Error in ConvertPresentation(string filename): " + e.Message, 0, 0, StatusMessageClass.ErrorPresentation, e.StackTrace));
            }
        }
        
        public void ConvertPresentation(Stream s)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(s);
                this.ConvertPresentation(doc);
            }
            catch (Exception e)
            {
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs("Error in ConvertPresentation(Stream s): " + e.Message, 0, 0, StatusMessageClass.ErrorPresentation, e.StackTrace));
            }
        }

        /// <summary>
        /// Reports a processing stage to the host as a debug message.
        /// </summary>
        private void PostStatusMessage(string message)
        {
            if (StatusMessageInternal != null)
                StatusMessageInternal(this, new StatusMessageEventArgs(message, 0, 0, StatusMessageClass.GeneralDebug));
        }

        /// <summary>
        /// Ordinary and closing slides are written; hidden ones only with IncludeHiddenSlides. The
        /// other special slides (viewer, navigation, loading) only lend their shapes.
        /// </summary>
        private bool ShouldProcessSlide(SlideInfo slide)
        {
            if (slide.SpecialSlideType != SpecialSlideType.None && slide.SpecialSlideType != SpecialSlideType.Closing)
                return false;
            return !slide.Hidden || this._conversionOptions.IncludeHiddenSlides;
        }

        /// <summary>
        /// Declares the main timeline's globals ahead of the slides: HiddenSlides, the list that
        /// each converted hidden slide's number is pushed on; __SlideCount, the number of
        /// converted slides; and __SlideList, an entry { Hidden } a converted slide.
        /// </summary>
        private void WriteGlobals(BitStreamWriter writer)
        {
            DoAction globals = new DoAction();
            ByteCodeGenerator generator = globals.GetActionBuilder().GetByteCodeGenerator();
            generator.Emit(ActionCode.Push, PushType.String, "__SlideCount");
            generator.Emit(ActionCode.Push, PushType.Int, ConversionContext.Current.ActualSlides);
            generator.Emit(ActionCode.SetVariable);
            // InitArray takes the first element from the top of the stack, so the entries are
            // pushed from the last converted slide to the first.
            generator.Emit(ActionCode.Push, PushType.String, "__SlideList");
            for (int i = ConversionContext.Current.ActualSlides - 1; i >= 0; i--)
            {
                generator.Emit(ActionCode.Push, PushType.String, "Hidden");
                generator.Emit(ActionCode.Push, PushType.Boolean, (byte)(((SlideInfo)ConversionContext.Current.ConvertedSlides[i]).Hidden ? 1 : 0));
                generator.Emit(ActionCode.Push, PushType.Int, 1);
                generator.Emit(ActionCode.InitObject);
            }
            generator.Emit(ActionCode.Push, PushType.Int, ConversionContext.Current.ActualSlides);
            generator.Emit(ActionCode.InitArray);
            generator.Emit(ActionCode.SetVariable);
            generator.Emit(ActionCode.Push, PushType.String, "HiddenSlides");
            generator.Emit(ActionCode.Push, PushType.Int, 0);
            generator.Emit(ActionCode.Push, PushType.String, "Array");
            generator.Emit(ActionCode.NewObject);
            generator.Emit(ActionCode.SetVariable);
            writer.Write(globals);
        }

        /// <summary>
        /// Instance-wide table that shapes can share; it is created once per converter and is never
        /// cleared here.
        /// </summary>
        private Hashtable _shapeIDLookup = new Hashtable();

        /// <summary>
        /// Shortest form: special shapes are skipped, and the shape is not placed at the top left,
        /// not initially visible and not grouped.
        /// </summary>
        private ushort WriteShape(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, XmlDocument data, ushort currentDepth, out ushort[] idsOut, out ushort[] depthsOut)
        {
            return WriteShape(writer, sprite, shape, data, currentDepth, out idsOut, out depthsOut, true, false, false, false);
        }

        /// <summary>
        /// Adds the caller's skip and position choices; the shape is still not initially visible
        /// and not grouped.
        /// </summary>
        private ushort WriteShape(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, XmlDocument data, ushort currentDepth, out ushort[] idsOut, out ushort[] depthsOut, bool skipSpecialShapes, bool posTopLeft)
        {
            return WriteShape(writer, sprite, shape, data, currentDepth, out idsOut, out depthsOut, skipSpecialShapes, posTopLeft, false, false);
        }

        private ushort WriteShape(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, XmlDocument data, ushort currentDepth, out ushort[] idsOut, out ushort[] depthsOut, bool skipSpecialShapes, bool posTopLeft, bool initiallyVisible)
        {
            return WriteShape(writer, sprite, shape, data, currentDepth, out idsOut, out depthsOut, skipSpecialShapes, posTopLeft, initiallyVisible, false);
        }

        /// <summary>
        /// Passes a null sprite as the final argument, so the overload that takes every argument
        /// receives no extra sprite unless a caller supplies one.
        /// </summary>
        private ushort WriteShape(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, XmlDocument data, ushort currentDepth, out ushort[] idsOut, out ushort[] depthsOut, bool skipSpecialShapes, bool posTopLeft, bool initiallyVisible, bool grouping)
        {
            return WriteShape(writer, sprite, shape, data, currentDepth, out idsOut, out depthsOut, skipSpecialShapes, posTopLeft, initiallyVisible, grouping, (DefineSprite)null);
        }
    }
}
