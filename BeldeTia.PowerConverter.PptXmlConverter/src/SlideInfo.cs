/*
 * Builds one slide model from a Slide element of the exported presentation XML, reading
 * attributes, background, design, media, the PRESPRO tag, narration timings, colour scheme,
 * shapes, transition and timeline in that order into a fresh SlideInfo. It shares state with
 * ConversionContext.Current: it resets and counts ShapeNumber while shapes are parsed, and it
 * replaces the current ColorScheme when the slide has one, so slides must be read one at a time.
 * The background, each shape and the timeline get a back reference to the slide.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class SlideInfo
	{
		/// <summary>
		/// Scans Shapes on every call and returns the text of the first shape marked SlideTitle, or
		/// an empty string if there is none.
		/// </summary>
		public string SlideTitle
		{
			get
			{
				foreach (ShapeInfo shape in this.Shapes)
					if (shape.SpecialShapeType == SpecialShapeType.SlideTitle)
						return shape.TextInfo.ToString();
				return "";
			}
		}

		public string SpeakerNotes
		{
			get
			{
				foreach (ShapeInfo shape in this.Shapes)
					if (shape.SpecialShapeType == SpecialShapeType.SpeakerNote)
						return shape.TextInfo.ToString();
				return "";
			}
		}

		public ShapeInfo BackgroundShape;
		public string Name;
		public int ID;
		public int Index;
		public int Number;
		public int DesignIndex;
		public bool DisplayMasterShapes;
		public bool FollowMasterBackground;
		public MasterType MasterType = MasterType.NoMaster;
		public PpSlideLayout Layout;
		public SpecialSlideType SpecialSlideType = SpecialSlideType.None;
		public ColorScheme ColorScheme = new ColorScheme();
		public float[] NarrationTimings;
		public bool Hidden;

		public string XPath
		{ get { return "//PresPro/ActivePresentation/Slides/Slide[@SlideID=" + this.ID + "]"; } }

		public PpEntryEffect EntryEffect = PpEntryEffect.None;
		public MediaInfo MediaInfo;
		public TimelineInfo Timeline;

		[XmlArray("Shapes"), XmlArrayItem("Shape", typeof(ShapeInfo))]
		public ArrayList Shapes = new ArrayList();
		public XmlNode SourceNode;

		public SlideShowTransition Transition;
		
		/// <summary>
		/// Treats the node as a normal slide, so SlideID, SlideIndex, SlideNumber,
		/// DisplayMasterShapes, FollowMasterBackground and Layout must all be present.
		/// </summary>
		public static SlideInfo GetSlideInfo(XmlNode slideNode)
		{
			return GetSlideInfo(slideNode, false);
		}

		/// <summary>
		/// With master set, the slide-only attributes are skipped, ID, Index and Number stay 0, and
		/// every shape name gets the "__master__" prefix.
		/// </summary>
		public static SlideInfo GetSlideInfo(XmlNode slideNode, bool master) //affects shape output addresses
		{
			SlideInfo slideInfo = new SlideInfo();

			slideInfo.SourceNode = slideNode;
			//Slide Attributes
			slideInfo.Name = slideNode.Attributes["Name"].Value;
			// A Layout value of "1" gives SlideMaster and any other value gives TitleMaster. For
			// normal slides the checks below may replace this.
			if (slideNode.Attributes["Layout"] != null)
				slideInfo.MasterType = slideNode.Attributes["Layout"].Value == "1" ? MasterType.SlideMaster : MasterType.TitleMaster;

			if (!master)
			{
				slideInfo.ID = Convert.ToInt32(slideNode.Attributes["SlideID"].Value);
				slideInfo.Index = Convert.ToInt32(slideNode.Attributes["SlideIndex"].Value);
				slideInfo.Number = Convert.ToInt32(slideNode.Attributes["SlideNumber"].Value);
			}
			//Background
			slideInfo.BackgroundShape = ShapeInfo.GetShapeInfo(slideNode.SelectSingleNode("Background/Shape"));
			slideInfo.BackgroundShape.Slide = slideInfo;
			//Design
			if (slideNode["Design"] != null)
				slideInfo.DesignIndex = Convert.ToInt32(slideNode["Design"].Attributes["Index"].Value);
			//Slide Properties
			if (!master)
			{
				slideInfo.DisplayMasterShapes = PptXmlUtility.ConvertToBoolean(slideNode.Attributes["DisplayMasterShapes"].Value);
				slideInfo.FollowMasterBackground = PptXmlUtility.ConvertToBoolean(slideNode.Attributes["FollowMasterBackground"].Value);
				slideInfo.Layout = (PpSlideLayout)Convert.ToInt32(slideNode.Attributes["Layout"].Value);
				// The order matters: either master flag sets SlideMaster, then a Title layout
				// overrides it to TitleMaster. With neither flag and no Title layout, the value
				// from the Layout attribute stands.
				if (slideInfo.DisplayMasterShapes || slideInfo.FollowMasterBackground)
					slideInfo.MasterType = MasterType.SlideMaster;
				if (slideInfo.Layout == PpSlideLayout.Title)
					slideInfo.MasterType = MasterType.TitleMaster;
			}
			//Media Format
			XmlNode mediaNode = slideNode.SelectSingleNode("MediaFormat");
			if (mediaNode != null)
				slideInfo.MediaInfo = MediaInfo.GetMediaInfo(mediaNode);

			//PRESPRO Tag
			XmlNode proTag = slideNode.SelectSingleNode("Tags/Tag[@Name='PRESPRO']");
			if (proTag != null)
			{
				string specialSlide;
				// If the tag has no SpecialSlide field, or has a value other than these four,
				// SpecialSlideType stays None.
				if ((specialSlide = PptXmlUtility.ExtractTagField(proTag.Attributes["Value"].Value, "SpecialSlide")) != null)
					switch (specialSlide)
					{
						case "Viewer":
							slideInfo.SpecialSlideType = SpecialSlideType.Viewer;
							break;
                        case "Nav":
							slideInfo.SpecialSlideType = SpecialSlideType.Navigation;
							break;
						case "Closing":
							slideInfo.SpecialSlideType = SpecialSlideType.Closing;
							break;
						case "Load":
							slideInfo.SpecialSlideType = SpecialSlideType.Loading;
							break;
					}
			}

			//Narration Timings
			XmlNode timingNode = slideNode.Attributes["NarrationTiming"];
			// The value is split on '|', so "1.5|3|4.25" yields three timings {1.5, 3, 4.25}.
			// Convert.ToSingle uses the current culture. A missing or empty attribute leaves
			// NarrationTimings null.
			if (timingNode != null && timingNode.Value.Length > 0)
			{
				string[] strTmps = timingNode.Value.Split('|');
				slideInfo.NarrationTimings = new float[strTmps.Length];
				for (int i = 0; i < strTmps.Length; i++)
					slideInfo.NarrationTimings[i] = Convert.ToSingle(strTmps[i]);
			}
			//Color Scheme
			XmlNode colorNode = slideNode.SelectSingleNode("ColorScheme");
			if (colorNode != null)
			{
				// All eight scheme elements must be present, each with an integer RGB attribute.
				slideInfo.ColorScheme[PpColorSchemeIndex.Background] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppBackground"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Foreground] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppForeground"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Shadow] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppShadow"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Title] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppTitle"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Fill] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppFill"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Accent1] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppAccent1"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Accent2] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppAccent2"]).Attributes["RGB"].Value));
				slideInfo.ColorScheme[PpColorSchemeIndex.Accent3] = PptXmlUtility.ColorFromRgb(Convert.ToInt32(((XmlNode)colorNode["ppAccent3"]).Attributes["RGB"].Value));

				// Later conversion reads the colours from the context. A slide without a
				// ColorScheme element leaves the previous slide's scheme in place.
				ConversionContext.Current.ColorScheme = slideInfo.ColorScheme;
			}

			//Shapes
			XmlNodeList shapeNodes = slideNode.SelectNodes("Shapes/Shape");
			// The counter is reset per slide and advanced even when GetShapeInfo returns null, so
			// each shape's number matches the position of its element in the XML.
			ConversionContext.Current.ShapeNumber = 0;
			foreach (XmlNode sn in shapeNodes)
			{
				ShapeInfo shapeInfo = ShapeInfo.GetShapeInfo(sn);
				
				if (shapeInfo != null)
				{
					// The navigation prefix is applied before the master prefix, so a navigation
					// master shape "X" becomes "__master____nav__X".
					if (slideInfo.SpecialSlideType == SpecialSlideType.Navigation)
						shapeInfo.Name = "__nav__" + shapeInfo.Name;
					if (master)
						shapeInfo.Name = "__master__" + shapeInfo.Name;
						
					shapeInfo.Slide = slideInfo;

					if (shapeInfo != null)
						slideInfo.Shapes.Add(shapeInfo);
				}
				ConversionContext.Current.ShapeNumber++;
			}

			// Grouping walks the shapes in order, and groups do not nest. The first WasGrouped
			// shape opens a group named after itself but gets no GroupName. Each following shape
			// gets that name until one with EndOfGroup closes the group. Example: A(WasGrouped),
			// B, C(EndOfGroup), D gives B and C the name "A" and leaves D with none.
			bool groupInProgress = false;
			string groupName = null;
			foreach (ShapeInfo shape in slideInfo.Shapes)
			{
				if (!groupInProgress && shape.WasGrouped)
				{
					groupInProgress = true;
					groupName = shape.Name;
				}
				else if (groupInProgress)
					shape.GroupName = groupName;

				if (groupInProgress && shape.EndOfGroup)
				{
					groupInProgress = false;
					groupName = null;
				}
			}

			//Slide Show Transition
			if (slideNode["SlideShowTransition"] != null)
			{
				slideInfo.Transition = new SlideShowTransition();
				slideInfo.Transition.AdvanceTime = Convert.ToDouble(slideNode["SlideShowTransition"].Attributes["AdvanceTime"].Value);
				// Only "-1" counts as true, and any other value is false. AdvanceTime,
				// AdvanceOnTime, AdvanceOnClick and Hidden are required, while Speed and
				// EntryEffect are optional.
				slideInfo.Transition.AdvanceOnTime = slideNode["SlideShowTransition"].Attributes["AdvanceOnTime"].Value == "-1" ? true : false;
				slideInfo.Transition.AdvanceOnClick = slideNode["SlideShowTransition"].Attributes["AdvanceOnClick"].Value == "-1" ? true : false;
				
				if (slideNode["SlideShowTransition"].Attributes["Speed"] != null)
					slideInfo.Transition.Speed = Convert.ToInt32(slideNode["SlideShowTransition"].Attributes["Speed"].Value);

				if (slideNode["SlideShowTransition"].Attributes["EntryEffect"] != null)
					slideInfo.Transition.EntryEffect = (PpEntryEffect)Convert.ToInt32(slideNode["SlideShowTransition"].Attributes["EntryEffect"].Value);
				else
					slideInfo.Transition.EntryEffect = PpEntryEffect.None;

				// Hidden is read only when a transition element exists. Otherwise it keeps its
				// default of false.
				slideInfo.Hidden = slideNode["SlideShowTransition"].Attributes["Hidden"].Value == "-1" ? true : false;
			}

			//TimeLine
			if (slideNode.SelectSingleNode("TimeLine") != null)
			{
				// The slide is passed in and also set as the timeline's back reference after
				// construction.
				slideInfo.Timeline = TimelineInfo.GetTimelineInfo(slideInfo, slideNode.SelectSingleNode("TimeLine"));
				slideInfo.Timeline.Slide = slideInfo;
			}
			else
			{
				// No TimeLine element: an empty timeline, as for an empty MainSequence
				slideInfo.Timeline = new TimelineInfo();
				slideInfo.Timeline.MainSequence = new TimelineEffect[] { };
				slideInfo.Timeline.Slide = slideInfo;
			}
			return slideInfo;
		}
		
		public SlideInfo() { }
	}
}
