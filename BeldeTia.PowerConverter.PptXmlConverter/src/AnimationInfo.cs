/*
 * Collects slide transition settings read from an XML node into an AnimationInfo, whose other
 * fields keep their defaults.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Xml;

	public class AnimationInfo
	{
		public bool Animate;
		public int EffectID;
		public bool Hidden;
		public AnimationType AnimationType;
		public PpEntryEffect EntryEffect = PpEntryEffect.None;
		public PpAfterEffect AfterEffect = PpAfterEffect.None;
		public bool AnimateBackground;
		public bool AnimateTextInReverse;
		public short AdvanceTime;
		public PpAdvanceMode AdvanceMode;
		public bool LoopSoundUntilNext;
		public short Speed;
		public PpTextLevelEffect TextLevelEffect = PpTextLevelEffect.ByAllLevels;
		public PpTextUnitEffect TextUnitEffect = PpTextUnitEffect.ByParagraph;
		public PpChartUnitEffect ChartUnitEffect = PpChartUnitEffect.ChartMixed;
		public string SoundEffectName;
		public PpSoundEffectType SoundEffectType;
		public XmlNode SourceNode;

		/// <summary>
		/// Hidden, AdvanceTime, AdvanceOnTime, LoopSoundUntilNext and Speed are required: a missing
		/// attribute makes .Value throw a NullReferenceException, and a non-numeric or out-of-range
		/// AdvanceTime or Speed makes Convert.ToInt16 throw.
		/// </summary>
		public static AnimationInfo GetTransitionAnimationInfo(XmlNode animationNode)
		{
			AnimationInfo info = new AnimationInfo();

			info.SourceNode = animationNode;
			info.Animate = true;
			info.Hidden = PptXmlUtility.ConvertToBoolean(animationNode.Attributes["Hidden"].Value);
			info.AdvanceTime = Convert.ToInt16(animationNode.Attributes["AdvanceTime"].Value);
			
			string atOnTimeStr = animationNode.Attributes["AdvanceOnTime"].Value;
			bool atOnTime = PptXmlUtility.ConvertToBoolean(atOnTimeStr);
			if (atOnTime)
				info.AdvanceMode = PpAdvanceMode.OnTime;
			else
			{
				// AdvanceOnClick is read only when AdvanceOnTime is false and is then required
				// too; if both are false, AdvanceMode keeps the enum's default value.
				string atOnClickStr = animationNode.Attributes["AdvanceOnClick"].Value;
				bool atOnClick = PptXmlUtility.ConvertToBoolean(atOnClickStr);
				if (atOnClick)
					info.AdvanceMode = PpAdvanceMode.OnClick;
			}

			info.LoopSoundUntilNext = PptXmlUtility.ConvertToBoolean(animationNode.Attributes["LoopSoundUntilNext"].Value);

			info.Speed = Convert.ToInt16(animationNode.Attributes["Speed"].Value);
			info.AnimationType = AnimationType.Animation;

			// EntryEffect is optional and stays None when absent; its integer is cast without
			// checking that it is a defined PpEntryEffect member.
			XmlNode entryEffectAttr = animationNode.Attributes["EntryEffect"];
			if (entryEffectAttr != null)
				info.EntryEffect = (PpEntryEffect) Convert.ToInt32(entryEffectAttr.Value);
			
			// SoundFormat is an optional child, but when it is present its Name and Type
			// attributes must both exist.
			XmlNode soundFormatNode = animationNode.SelectSingleNode("SoundFormat");
			if (soundFormatNode != null)
			{
				info.SoundEffectName = soundFormatNode.Attributes["Name"].Value;
				info.SoundEffectType = (PpSoundEffectType) Convert.ToInt32(soundFormatNode.Attributes["Type"].Value);
			}
			return info;
		}
	}
}
