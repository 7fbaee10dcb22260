/*
 * Character encodings of the font tags and the language codes of DefineFont2 and DefineFontInfo2.
 */
namespace Rendalio.SwfSource.Tags.Fonts
{
	public enum FontEncoding
	{
		Ansi,
		ShiftJIS,
		Unicode
	}

	public enum LanguageCode : byte
	{
		None = 0,
		Latin = 1,
		Japanese = 2,
		Korean = 3,
		SimplifiedChinese = 4,
		TraditionalChinese = 5
	}

	public enum TextAlign : byte
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justify = 3
	}
}
