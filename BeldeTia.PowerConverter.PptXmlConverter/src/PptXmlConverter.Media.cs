/*
 * Generates script bytecode that calls a __CallDrabeVik method on the movie's root with a command
 * and up to three arguments. It also sends an embedded media shape to the handler for its file
 * type. ProcessMedia first moves the destination and source file names into the asset folder when
 * one is set. It then routes by extension: .mp3 to the audio handler, .flv to the clip handler
 * with the configured viewer after encoding the video if needed, .swf to the clip handler without
 * a viewer, and anything else to the generic handler.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Movie;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public partial class PptXmlConverter : IPptXmlConverter
    {
        /// <summary>
        /// Shorthand for a one-argument call; the full overload skips the empty strings passed for
        /// the other arguments.
        /// </summary>
        private static void CallDrabeVik(ByteCodeGenerator gen, string cmd, string param1)
        {
            CallDrabeVik(gen, cmd, param1, "", "");
        }
        private static void CallDrabeVik(ByteCodeGenerator gen, string cmd, string param1, string param2)
        {
            CallDrabeVik(gen, cmd, param1, param2, "");
        }
        /// <summary>
        /// Arguments are pushed last-first, so param1 sits nearest the command. Empty ones are left
        /// out, so an empty param2 with a set param3 moves param3 into second place. With an empty
        /// cmd nothing is emitted.
        /// </summary>
        private static void CallDrabeVik(ByteCodeGenerator gen, string cmd, string param1, string param2, string param3)
        {
            int paramNum = 0;
            if (cmd.Length > 0) {
                if (param3.Length > 0) {
                    paramNum++;
                    gen.Emit(ActionCode.Push, PushType.Int, param3);
                }
                if (param2.Length > 0) {
                    paramNum++;
                    gen.Emit(ActionCode.Push, PushType.Int, param2);
                }
                if (param1.Length > 0) {
                    paramNum++;
                    gen.Emit(ActionCode.Push, PushType.Int, param1);
                }
                // The count includes the command and the zero byte pushed after it. For cmd "go"
                // and param1 "3" this pushes "3", "go", 0 and then the count 3.
                paramNum++;
                gen.Emit(ActionCode.Push, PushType.Str, cmd);
                paramNum++;
                gen.Emit(ActionCode.Push, PushType.Boolean, ((byte)0));
                // CallMethod pops the method name, the target object, the count and then that many
                // arguments, so this order must hold.
                gen.Emit(ActionCode.Push, PushType.Int, paramNum);
                gen.Emit(ActionCode.Push, PushType.Str, "_root");
                gen.Emit(ActionCode.GetVariable);
                gen.Emit(ActionCode.Push, PushType.Str, "__CallDrabeVik");
                gen.Emit(ActionCode.CallMethod);
                // Drops the call's return value so the stack is left as it was before the call.
                gen.Emit(ActionCode.PopStack);
            }
        }

        //Zusatz für MediaInformationen
        private ushort ProcessMedia(BitStreamWriter writer, 
            DefineSprite sprite,
            ShapeInfo shape, 
            ushort currentDepth, 
            ArrayList rects, 
            ArrayList ids, 
            ArrayList depths, 
            ICharacter[] defShapes)
        {
            //MediaDestination(=Flv) & MediaSourceFile (=Mp3) & MediaSourceTmpFile(=FlvSource)
            string flvOrSwfDestinationFilename = shape.MediaInfo.MediaDestinationFilename;
            string flvOrSwfSourceFilename = shape.MediaInfo.MediaSourceFilename;

            // Only the file name is kept and the directory is replaced. For example,
            // "C:\media\clip.flv" with asset folder "assets" becomes "assets\clip.flv".
            if (ConversionContext.Current.ConversionOptions.AssetFolder != "" && 
                ConversionContext.Current.ConversionOptions.AssetFolder != null)
            {
                flvOrSwfDestinationFilename =
                    Path.Combine(ConversionContext.Current.ConversionOptions.AssetFolder,
                    Path.GetFileName(flvOrSwfDestinationFilename));

                flvOrSwfSourceFilename =
                    Path.Combine(ConversionContext.Current.ConversionOptions.AssetFolder,
                    Path.GetFileName(flvOrSwfSourceFilename));
            }
            
            //Mp3?
            if (flvOrSwfDestinationFilename.EndsWith(".mp3"))
            {
                currentDepth = ProcessMediaMp3(writer, shape, currentDepth, rects, ids, depths, flvOrSwfDestinationFilename, flvOrSwfSourceFilename);            
            }
            //Flv?
            else if (flvOrSwfDestinationFilename.EndsWith(".flv"))
            {
                //if there is a command and the destination file does not exist --> convert it with flvcommand!
                if (ConversionContext.Current.ConversionOptions.FlvConversionProgram != null && !new FileInfo(flvOrSwfDestinationFilename).Exists)
                {
                    // Encoding runs only when a converter is configured and the destination is
                    // missing, so an existing file is reused. It reads the original source path,
                    // not the asset-folder copy.
                    FlvUtility.EncodeFlv(shape.MediaInfo.MediaSourceFilename, flvOrSwfDestinationFilename, shape.MediaInfo.MediaWidth, shape.MediaInfo.MediaHeight);
                    ConversionContext.Current.RegisterExternalFile(flvOrSwfDestinationFilename);
                }

                // The viewer is placed as the clip, and the video path is passed to it as the
                // second argument.
                ProcessMediaSwf(writer, sprite, shape, currentDepth, rects, ids, depths, defShapes, 
                    ConversionContext.Current.ConversionOptions.FlvViewer, flvOrSwfDestinationFilename);                
            }
                 
            //SWF
            else if (shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
            {
                // The .swf test checks the original source name, while the destination path is
                // what gets placed.
                ProcessMediaSwf(writer, sprite, shape, currentDepth, rects, ids, depths, defShapes, flvOrSwfDestinationFilename, null);
            }

            else //Image or Sound
            {
                ProcessMediaOther(writer, shape, currentDepth,
                    rects, ids, depths, defShapes, flvOrSwfDestinationFilename);
            }

 	        // Only the mp3 branch updates the depth; the other branches return the depth that was
 	        // passed in.
 	        return currentDepth;
        }
    }
}
