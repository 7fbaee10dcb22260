/*
 * Writes the movie tags that name slide sprites and bind them, and the presentation sprite, to
 * script classes. ExportSlideClass and RegisterSlideClass must use the same slide index, because
 * registerClass binds by the exported name "Slide_" + slideIndex. Each action list builds a
 * stack-based method call: the arguments are pushed last-first, then the argument count, then the
 * target object and the method name. CallMethod follows, and Pop then drops the returned value.
 */
using System;
using System.Drawing.Text;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Actions;
using BeldeTia.PowerConverter.PptXmlConverter;

//IMAGES 

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
		private void ExportSlideClass(BitStreamWriter writer, ushort slideSpriteID, int slideIndex)
		{
			//<exportassets>
			ExportAssets ea = new ExportAssets();
			Asset a = new Asset();
			// For slideIndex 3 this gives "Slide_3", which must match the string pushed in
			// RegisterSlideClass.
			a.Name = "Slide_" + slideIndex;
			a.CharacterID = slideSpriteID;
			ea.Assets.Add(a);
			//</exportassets>
			
			writer.Write(ea);
		}
		private void RegisterSlideClass(BitStreamWriter writer, ushort slideSpriteID, int slideIndex)
		{
			//bootup registering of slide movieclip to slideclass
			DoActionInit initSlideClass = new DoActionInit();
			// Ties these init actions to the slide sprite's character ID.
			initSlideClass.CharacterID = slideSpriteID;
			// The SlideClass value is pushed first because it is the second argument of
			// registerClass.
			initSlideClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "SlideClass"));
			initSlideClass.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
			
			initSlideClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "Slide_" + slideIndex));
			// Argument count for registerClass: the name and the class.
			initSlideClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 2));
			initSlideClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "Object"));
			initSlideClass.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
			initSlideClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "registerClass"));
			initSlideClass.Actions.Add(new SimpleActionRecord(ActionCode.CallMethod));
			// Discards the registerClass return value so the stack stays balanced.
			initSlideClass.Actions.Add(new SimpleActionRecord(ActionCode.Pop));
			
			writer.Write(initSlideClass);
		}
		private void RegisterPresentationClass(BitStreamWriter writer, DefineSprite presentationSprite)
		{
			//bootup registering of PresentationMC movieclip to PresentationClass
			DoActionInit initPresentationClass = new DoActionInit();
			// The actions are tied to the presentation sprite's character ID.
			initPresentationClass.CharacterID = presentationSprite.CharacterID;
			// The value of PresentationClass2 is registered under the name "Presentation".
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "PresentationClass2"));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
			
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "Presentation"));
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 2));
			
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "Object"));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "registerClass"));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.CallMethod));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.Pop));
			
			// Starts the call attachMovie("Presentation", "PresentationMC", 1000), with 1000 as
			// the depth pushed first.
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 1000));
			
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "PresentationMC"));
			
			//attach a Presentation instance to the player
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "Presentation"));
			// Argument count for attachMovie: linkage name, instance name and depth.
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 3));
			// The call targets this, so the instance attaches to the current timeline.
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
			initPresentationClass.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "attachMovie"));
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.CallMethod));
			// Drops the attachMovie result, leaving the stack empty before the tag is written.
			initPresentationClass.Actions.Add(new SimpleActionRecord(ActionCode.Pop));
			
			writer.Write(initPresentationClass);
		}
	}
}
