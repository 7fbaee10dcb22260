/*
 * Reads one media element's attributes into a MediaInfo record. When the capture method is None,
 * only GlobalMediaIndex is read and every other field keeps its default, with MediaLocation left
 * at None. Otherwise every attribute is required except MediaOrigHeight, MediaOrigWidth and
 * MediaHasFill, and a missing one makes .Value throw. IsExternal then combines the parsed format
 * and location.
 */
using System;
using System.Xml;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class MediaInfo
	{
		public MediaCaptureType MediaCaptureType;
		public MediaFormat MediaSourceFormat;
		public string MediaSourceFilename;
		public string MediaDestinationFilename;
		public int MediaFrameRate;
		public int MediaHeight;
		public int MediaWidth;
		public int MediaOrgHeight;
		public int MediaOrgWidth;
		public int MediaTop;
		public int MediaLeft;
		public bool MediaHasBGMask;
		public bool MediaHasFill;
		public int MediaBGColor;
		public bool MediaAutoPlay;
		public XmlNode SourceNode;
		public int GlobalMediaIndex;
		/// <summary>
		/// Starts as None, so a record parsed with capture type None reports no location.
		/// </summary>
		public MediaLocation MediaLocation = MediaLocation.None;

		public static MediaInfo GetMediaInfo(XmlNode mediaNode)
		{
			MediaInfo info = new MediaInfo();
			info.SourceNode = mediaNode;
			info.MediaCaptureType = (MediaCaptureType)Convert.ToInt32(mediaNode.Attributes["MediaCaptureMethod"].Value);
			if (info.MediaCaptureType != MediaCaptureType.None)
			{
				info.MediaSourceFormat = (MediaFormat)Convert.ToInt32(mediaNode.Attributes["MediaSourceFormat"].Value);
				info.MediaSourceFilename = mediaNode.Attributes["MediaSourceFileName"].Value;
				info.MediaDestinationFilename = mediaNode.Attributes["MediaDestinationFileName"].Value;
				info.MediaLocation = (MediaLocation)Convert.ToInt32(mediaNode.Attributes["MediaLocation"].Value);
				info.MediaFrameRate = Convert.ToInt32(mediaNode.Attributes["MediaFrameRate"].Value);
				info.MediaHeight = Convert.ToInt32(mediaNode.Attributes["MediaHeight"].Value);
				info.MediaWidth = Convert.ToInt32(mediaNode.Attributes["MediaWidth"].Value);
				// Optional; when the attribute is absent, the original height and width stay 0.
				if (mediaNode.Attributes["MediaOrigHeight"] != null)
					info.MediaOrgHeight = Convert.ToInt32(mediaNode.Attributes["MediaOrigHeight"].Value);
				if (mediaNode.Attributes["MediaOrigWidth"] != null)
					info.MediaOrgWidth = Convert.ToInt32(mediaNode.Attributes["MediaOrigWidth"].Value);
				info.MediaTop = Convert.ToInt32(mediaNode.Attributes["MediaTop"].Value);
				info.MediaLeft = Convert.ToInt32(mediaNode.Attributes["MediaLeft"].Value);
				info.MediaHasBGMask = PptXmlUtility.ConvertToBoolean(mediaNode.Attributes["MediaHasBGMask"].Value);
				// Optional; when absent, the value stays false.
				if (mediaNode.Attributes["MediaHasFill"] != null)
					info.MediaHasFill = PptXmlUtility.ConvertToBoolean(mediaNode.Attributes["MediaHasFill"].Value);
				info.MediaBGColor = Convert.ToInt32(mediaNode.Attributes["MediaBGColor"].Value);
				info.MediaAutoPlay = PptXmlUtility.ConvertToBoolean(mediaNode.Attributes["MediaAutoPlay"].Value);
			}
			// Read in both branches, so every media element must carry GlobalMediaIndex.
			info.GlobalMediaIndex = Convert.ToInt32(mediaNode.Attributes["GlobalMediaIndex"].Value);
			return info;
		}

		public bool IsExternal
		{
			get
			{
				bool external = false;
				// Only Wav, Mp3, Avi, Mpg and WinMedia can be external; any other format returns
				// false whatever MediaLocation says.
				switch (MediaSourceFormat)
				{
					case MediaFormat.Wav:
					case MediaFormat.Mp3:
					case MediaFormat.Avi:
					case MediaFormat.Mpg:
					case MediaFormat.WinMedia:
						external = this.MediaLocation == MediaLocation.External;
						break;
				}
				return external;
			}
		}
	}
}
