/*
 * gdistub: a stand-in for the Windows GDI, Uniscribe and kernel32 functions that
 * Rendalio.SwfSource's Fonts/FontUtility.cs calls by P/Invoke (gdi32.dll, usp10.dll,
 * kernel32.dll), built on FreeType and fontconfig for Mono on Linux. The library's
 * Rendalio.SwfSource.dll.config maps the three DLL names to libgdistub.so.
 *
 * Only the functions FontUtility calls are here, with their documented Win32 signatures and
 * structure layouts: GetGlyphOutlineW (GGO_NATIVE, optionally with GGO_GLYPH_INDEX),
 * SelectObject, DeleteObject, GetCharABCWidths, GetCharacterPlacement, GetDeviceCaps
 * (LOGPIXELSX), ScriptItemize, ScriptShape and GetLastError.
 *
 * Under Mono, Graphics.GetHdc() hands over the libgdiplus GpGraphics and Font.ToHfont() the
 * GpFont itself, so an "HDC" here is a GpGraphics and an "HFONT" a GpFont. SelectObject reads
 * the font's family, size, unit and style through libgdiplus, finds the face with fontconfig
 * and opens it with FreeType at the font's em height in device pixels (as Windows' ToHfont
 * gives it: points at the logical DPI). DeleteObject drops that face again; it never frees
 * the GpFont, which belongs to the managed Font.
 *
 * The logical DPI is 96, the value GDI reports for LOGPIXELSX at Windows' default setting: a
 * memory DC takes the system's DPI, not its bitmap's, and libgdiplus answers nothing about a
 * GpGraphics while its HDC is out (ObjectBusy).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <ft2build.h>
#include FT_FREETYPE_H
#include FT_OUTLINE_H
#include <fontconfig/fontconfig.h>

typedef uint32_t DWORD;
typedef uint16_t WORD;
typedef uint16_t WCHAR;
typedef int32_t LONG;
typedef int32_t HRESULT;
typedef void *HDC;
typedef void *HGDIOBJ;

#define GDI_ERROR 0xFFFFFFFFu
#define GGO_NATIVE 2
#define GGO_GLYPH_INDEX 0x80
#define TT_POLYGON_TYPE 24
#define TT_PRIM_LINE 1
#define TT_PRIM_QSPLINE 2
#define LOGPIXELSX 88
#define LOGICAL_DPI 96
#define GCP_USEKERNING 0x0008
#define S_OK 0
#define E_PENDING ((HRESULT)0x8000000A)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122

typedef struct { WORD fract; short value; } FIXED;
typedef struct { FIXED x, y; } POINTFX;
typedef struct { LONG x, y; } POINT;
typedef struct { FIXED eM11, eM12, eM21, eM22; } MAT2;
typedef struct { uint32_t gmBlackBoxX, gmBlackBoxY; POINT gmptGlyphOrigin; short gmCellIncX, gmCellIncY; } GLYPHMETRICS;
typedef struct { DWORD cb; DWORD dwType; POINTFX pfxStart; } TTPOLYGONHEADER;
typedef struct { WORD wType; WORD cpfx; } TTPOLYCURVEHEADER; /* followed by cpfx POINTFX */
typedef struct { int abcA; uint32_t abcB; int abcC; } ABC;
typedef struct { WORD bits; WORD s; } SCRIPT_ANALYSIS;
typedef struct { int iCharPos; SCRIPT_ANALYSIS a; } SCRIPT_ITEM;
typedef struct { WORD bits; } SCRIPT_VISATTR;
/* Mono marshals CharSet.Auto as ANSI (UTF-8) on Linux, so the strings are char *. */
typedef struct {
	DWORD lStructSize;
	char *lpOutString;
	uint32_t *lpOrder;
	int *lpDx;
	int *lpCaretPos;
	char *lpClass;
	WCHAR *lpGlyphs;
	uint32_t nGlyphs;
	int nMaxFit;
} GCP_RESULTS;

/* libgdiplus, which Mono has already loaded for System.Drawing. */
extern int GdipGetFamily(void *font, void **family);
extern int GdipGetFamilyName(const void *family, WCHAR name[32], WORD language);
extern int GdipDeleteFontFamily(void *family);
extern int GdipGetFontSize(void *font, float *size);
extern int GdipGetFontUnit(void *font, int *unit);
extern int GdipGetFontStyle(void *font, int *style);

/* A font selected into a device context, and the face opened for it. */
typedef struct { HDC hdc; HGDIOBJ hfont; FT_Face face; } DC;

#define MAX_DC 64
static DC dcs[MAX_DC];
static FT_Library library;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static __thread DWORD last_error;

/* The slot of a device context, or a free slot when hdc is NULL. */
static DC *find_dc(HDC hdc)
{
	for (int i = 0; i < MAX_DC; i++)
		if (dcs[i].hdc == hdc)
			return &dcs[i];
	return NULL;
}

static void drop_dc(DC *dc)
{
	FT_Done_Face(dc->face);
	memset(dc, 0, sizeof *dc);
}

static FT_Face face_for(HDC hdc)
{
	DC *dc = hdc ? find_dc(hdc) : NULL;
	if (!dc)
		last_error = ERROR_INVALID_HANDLE;
	return dc ? dc->face : NULL;
}

/* Opens the face fontconfig matches to the GpFont's family and style, sized in device pixels. */
static FT_Face open_face(HGDIOBJ hfont)
{
	void *family = NULL;
	WCHAR wname[32] = { 0 };
	char name[96];
	float size = 0, dpi = LOGICAL_DPI;
	int unit = 3, style = 0, n = 0;

	if (GdipGetFamily(hfont, &family) || GdipGetFamilyName(family, wname, 0) ||
	    GdipGetFontSize(hfont, &size) || GdipGetFontUnit(hfont, &unit) || GdipGetFontStyle(hfont, &style)) {
		if (family)
			GdipDeleteFontFamily(family);
		return NULL;
	}
	GdipDeleteFontFamily(family);
	for (int i = 0; i < 32 && wname[i] && n < (int)sizeof name - 4; i++) {
		WCHAR c = wname[i];
		if (c < 0x80)
			name[n++] = (char)c;
		else if (c < 0x800) {
			name[n++] = (char)(0xC0 | c >> 6);
			name[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			name[n++] = (char)(0xE0 | c >> 12);
			name[n++] = (char)(0x80 | (c >> 6 & 0x3F));
			name[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	name[n] = 0;

	/* GDI+ units: 2 pixel, 3 point, 4 inch, 5 document (1/300 in), 6 millimetre. */
	switch (unit) {
	case 3: size = size * dpi / 72; break;
	case 4: size = size * dpi; break;
	case 5: size = size * dpi / 300; break;
	case 6: size = size * dpi / 25.4f; break;
	}

	FcPattern *pat = FcPatternCreate();
	FcPatternAddString(pat, FC_FAMILY, (const FcChar8 *)name);
	FcPatternAddInteger(pat, FC_WEIGHT, (style & 1) ? FC_WEIGHT_BOLD : FC_WEIGHT_REGULAR);
	FcPatternAddInteger(pat, FC_SLANT, (style & 2) ? FC_SLANT_ITALIC : FC_SLANT_ROMAN);
	FcConfigSubstitute(NULL, pat, FcMatchPattern);
	FcDefaultSubstitute(pat);
	FcResult result;
	FcPattern *match = FcFontMatch(NULL, pat, &result);
	FcPatternDestroy(pat);

	FcChar8 *file;
	int index = 0;
	FT_Face face = NULL;
	if (match && FcPatternGetString(match, FC_FILE, 0, &file) == FcResultMatch) {
		FcPatternGetInteger(match, FC_INDEX, 0, &index);
		if (FT_New_Face(library, (const char *)file, index, &face) == 0 &&
		    FT_Set_Pixel_Sizes(face, 0, (FT_UInt)(size + 0.5f)) != 0) {
			FT_Done_Face(face);
			face = NULL;
		}
	}
	if (match)
		FcPatternDestroy(match);
	return face;
}

/* Loads a glyph unhinted, as an outline, at the selected size. */
static FT_GlyphSlot load(FT_Face face, FT_UInt glyph)
{
	if (FT_Load_Glyph(face, glyph, FT_LOAD_NO_BITMAP | FT_LOAD_NO_HINTING))
		return NULL;
	return face->glyph;
}

HGDIOBJ SelectObject(HDC hdc, HGDIOBJ h)
{
	HGDIOBJ previous = NULL;

	pthread_mutex_lock(&lock);
	if (!library && (FT_Init_FreeType(&library) || !FcInit()))
		library = NULL;
	DC *dc = hdc ? find_dc(hdc) : NULL;
	if (dc) {
		previous = dc->hfont;
		drop_dc(dc);
	}
	if (h && hdc && library) {
		dc = find_dc(NULL);
		FT_Face face = dc ? open_face(h) : NULL;
		if (face) {
			dc->hdc = hdc;
			dc->hfont = h;
			dc->face = face;
		} else {
			last_error = ERROR_INVALID_HANDLE;
			previous = NULL;
		}
	}
	pthread_mutex_unlock(&lock);
	return previous;
}

int DeleteObject(HGDIOBJ h)
{
	pthread_mutex_lock(&lock);
	for (int i = 0; i < MAX_DC; i++)
		if (dcs[i].hdc && dcs[i].hfont == h)
			drop_dc(&dcs[i]);
	pthread_mutex_unlock(&lock);
	return 1;
}

int GetDeviceCaps(HDC hdc, int index)
{
	return hdc && index == LOGPIXELSX ? LOGICAL_DPI : 0;
}

/* The outline buffer in GGO_NATIVE layout, written by FT_Outline_Decompose's callbacks. */
typedef struct {
	unsigned char *p;
	size_t len, cap;
	size_t polygon, curve; /* offsets of the open headers; curve is 0 when none is open */
	FT_Vector pen;
	int failed;
} OUT;

static void *grow(OUT *o, size_t n)
{
	if (o->len + n > o->cap) {
		size_t cap = o->cap ? o->cap * 2 : 256;
		while (cap < o->len + n)
			cap *= 2;
		unsigned char *p = realloc(o->p, cap);
		if (!p) {
			o->failed = 1;
			return NULL;
		}
		o->p = p;
		o->cap = cap;
	}
	void *at = o->p + o->len;
	o->len += n;
	memset(at, 0, n);
	return at;
}

/* 26.6 to 16.16. */
static POINTFX fx(const FT_Vector *v)
{
	POINTFX p;
	int32_t x = (int32_t)(v->x * 1024), y = (int32_t)(v->y * 1024);
	memcpy(&p.x, &x, 4);
	memcpy(&p.y, &y, 4);
	return p;
}

static void close_polygon(OUT *o)
{
	if (o->len > o->polygon)
		((TTPOLYGONHEADER *)(o->p + o->polygon))->cb = (DWORD)(o->len - o->polygon);
}

static void add_points(OUT *o, WORD type, const FT_Vector *a, const FT_Vector *b)
{
	TTPOLYCURVEHEADER *h = o->curve ? (TTPOLYCURVEHEADER *)(o->p + o->curve) : NULL;
	if (!h || h->wType != TT_PRIM_LINE || type != TT_PRIM_LINE) {
		size_t at = o->len;
		if (!grow(o, sizeof *h))
			return;
		o->curve = at;
		((TTPOLYCURVEHEADER *)(o->p + at))->wType = type;
	}
	POINTFX *pt = grow(o, (b ? 2 : 1) * sizeof(POINTFX));
	if (!pt)
		return;
	pt[0] = fx(a);
	if (b)
		pt[1] = fx(b);
	((TTPOLYCURVEHEADER *)(o->p + o->curve))->cpfx += b ? 2 : 1;
	o->pen = b ? *b : *a;
}

static int move_to(const FT_Vector *to, void *user)
{
	OUT *o = user;
	if (o->len)
		close_polygon(o);
	size_t at = o->len;
	TTPOLYGONHEADER *h = grow(o, sizeof *h);
	if (!h)
		return 1;
	o->polygon = at;
	o->curve = 0;
	h->dwType = TT_POLYGON_TYPE;
	h->pfxStart = fx(to);
	o->pen = *to;
	return 0;
}

static int line_to(const FT_Vector *to, void *user)
{
	OUT *o = user;
	if (to->x != o->pen.x || to->y != o->pen.y)
		add_points(o, TT_PRIM_LINE, to, NULL);
	return o->failed;
}

/* Each conic segment is its own quadratic spline record: control point, then end point. */
static int conic_to(const FT_Vector *control, const FT_Vector *to, void *user)
{
	OUT *o = user;
	add_points(o, TT_PRIM_QSPLINE, control, to);
	return o->failed;
}

/* Cubic segments (CFF fonts) are approximated by one quadratic, which is all the callers read. */
static int cubic_to(const FT_Vector *c1, const FT_Vector *c2, const FT_Vector *to, void *user)
{
	OUT *o = user;
	FT_Vector c = { (3 * (c1->x + c2->x) - o->pen.x - to->x) / 4, (3 * (c1->y + c2->y) - o->pen.y - to->y) / 4 };
	return conic_to(&c, to, user);
}

DWORD GetGlyphOutlineW(HDC hdc, uint32_t uChar, uint32_t fuFormat, GLYPHMETRICS *lpgm, DWORD cjBuffer, void *pvBuffer, const MAT2 *lpmat2)
{
	static const FT_Outline_Funcs funcs = { move_to, line_to, conic_to, cubic_to, 0, 0 };
	OUT o = { 0 };
	DWORD ret = GDI_ERROR;

	pthread_mutex_lock(&lock);
	FT_Face face = face_for(hdc);
	if (!face || !lpgm || !lpmat2 || (fuFormat & ~GGO_GLYPH_INDEX) != GGO_NATIVE) {
		last_error = face ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE;
		goto done;
	}
	FT_UInt glyph = (fuFormat & GGO_GLYPH_INDEX) ? uChar : FT_Get_Char_Index(face, uChar);
	FT_GlyphSlot slot = load(face, glyph);
	if (!slot || slot->format != FT_GLYPH_FORMAT_OUTLINE) {
		last_error = ERROR_INVALID_PARAMETER;
		goto done;
	}

	/* MAT2 maps x' = eM11 x + eM21 y, y' = eM12 x + eM22 y, each entry a 16.16 value. */
	int32_t m[4];
	memcpy(m, lpmat2, sizeof m);
	FT_Matrix matrix = { m[0], m[2], m[1], m[3] };
	FT_Vector advance = slot->advance;
	FT_Outline_Transform(&slot->outline, &matrix);
	FT_Vector_Transform(&advance, &matrix);

	FT_BBox box;
	FT_Outline_Get_CBox(&slot->outline, &box);
	long x0 = box.xMin >> 6, y1 = (box.yMax + 63) >> 6;
	lpgm->gmBlackBoxX = (uint32_t)(((box.xMax + 63) >> 6) - x0);
	lpgm->gmBlackBoxY = (uint32_t)(y1 - (box.yMin >> 6));
	lpgm->gmptGlyphOrigin.x = (LONG)x0;
	lpgm->gmptGlyphOrigin.y = (LONG)y1;
	lpgm->gmCellIncX = (short)((advance.x + 32) >> 6);
	lpgm->gmCellIncY = (short)((advance.y + 32) >> 6);

	if (FT_Outline_Decompose(&slot->outline, &funcs, &o) || o.failed) {
		last_error = ERROR_NOT_ENOUGH_MEMORY;
		goto done;
	}
	if (o.len)
		close_polygon(&o);
	if (cjBuffer == 0 || !pvBuffer)
		ret = (DWORD)o.len;
	else if (cjBuffer < o.len)
		last_error = ERROR_INSUFFICIENT_BUFFER;
	else {
		memcpy(pvBuffer, o.p, o.len);
		ret = (DWORD)o.len;
	}
done:
	pthread_mutex_unlock(&lock);
	free(o.p);
	return ret;
}

int GetCharABCWidths(HDC hdc, uint32_t first, uint32_t last, ABC *abc)
{
	int ok = 1;

	pthread_mutex_lock(&lock);
	FT_Face face = face_for(hdc);
	if (!face || !abc || last < first)
		ok = 0;
	for (uint32_t c = first; ok && c <= last; c++) {
		FT_GlyphSlot slot = load(face, FT_Get_Char_Index(face, c));
		if (!slot) {
			ok = 0;
			break;
		}
		FT_BBox box;
		FT_Outline_Get_CBox(&slot->outline, &box);
		int advance = (int)((slot->advance.x + 32) >> 6);
		int a = 0, b = 0;
		if (slot->outline.n_points) {
			a = (int)(box.xMin >> 6);
			b = (int)(((box.xMax + 63) >> 6) - a);
		}
		abc[c - first].abcA = a;
		abc[c - first].abcB = (uint32_t)b;
		abc[c - first].abcC = advance - a - b;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

/* Next code point of a UTF-8 string, or 0 at its end. */
static uint32_t next_utf8(const unsigned char **s)
{
	const unsigned char *p = *s;
	uint32_t c = *p;
	int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
	if (!c)
		return 0;
	c &= more ? 0x3F >> more : 0x7F;
	for (p++; more-- && (*p & 0xC0) == 0x80; p++)
		c = c << 6 | (*p & 0x3F);
	*s = p;
	return c;
}

/* Fills the order, advances (kerned with GCP_USEKERNING), caret positions and glyph indexes. */
DWORD GetCharacterPlacement(HDC hdc, const char *text, int count, int maxExtent, GCP_RESULTS *results, DWORD flags)
{
	DWORD ret = 0;

	(void)maxExtent;
	pthread_mutex_lock(&lock);
	FT_Face face = face_for(hdc);
	if (!face || !text || !results || count < 0) {
		last_error = face ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE;
		goto done;
	}
	const unsigned char *s = (const unsigned char *)text;
	int n = count < (int)results->nGlyphs ? count : (int)results->nGlyphs;
	FT_UInt glyph = 0, next = 0;
	uint32_t c = next_utf8(&s);
	long pen = 0;
	if (c)
		glyph = FT_Get_Char_Index(face, c);
	int i;
	for (i = 0; i < n && c; i++) {
		FT_GlyphSlot slot = load(face, glyph);
		FT_Pos advance = slot ? slot->advance.x : 0;
		c = i + 1 < n ? next_utf8(&s) : 0;
		if (c) {
			next = FT_Get_Char_Index(face, c);
			FT_Vector kern;
			if ((flags & GCP_USEKERNING) && FT_HAS_KERNING(face) &&
			    FT_Get_Kerning(face, glyph, next, FT_KERNING_UNFITTED, &kern) == 0)
				advance += kern.x;
		}
		int dx = (int)((advance + 32) >> 6);
		if (results->lpOrder)
			results->lpOrder[i] = (uint32_t)i;
		if (results->lpDx)
			results->lpDx[i] = dx;
		if (results->lpCaretPos)
			results->lpCaretPos[i] = (int)pen;
		if (results->lpGlyphs)
			results->lpGlyphs[i] = (WCHAR)glyph;
		pen += dx;
		glyph = next;
	}
	results->nGlyphs = (uint32_t)i;
	results->nMaxFit = i;
	/* The string's width in the low word and the font's height in the high word. */
	long height = (face->size->metrics.ascender - face->size->metrics.descender + 63) >> 6;
	ret = (DWORD)((pen & 0xFFFF) | (height & 0xFFFF) << 16);
done:
	pthread_mutex_unlock(&lock);
	return ret;
}

/* One item for the whole run, followed by the closing item that marks its end. */
HRESULT ScriptItemize(const WCHAR *chars, int count, int maxItems, const void *control, const void *state, SCRIPT_ITEM *items, int *pcItems)
{
	(void)control;
	(void)state;
	if (!chars || count <= 0 || maxItems < 2 || !items || !pcItems)
		return E_INVALIDARG;
	memset(items, 0, 2 * sizeof *items);
	items[1].iCharPos = count;
	*pcItems = 1;
	return S_OK;
}

/* Maps each character to its glyph in the selected font; every character is its own cluster. */
HRESULT ScriptShape(HDC hdc, void **psc, const WCHAR *chars, int count, int maxGlyphs, SCRIPT_ANALYSIS *psa,
		    WORD *glyphs, WORD *clusters, SCRIPT_VISATTR *attrs, int *pcGlyphs)
{
	HRESULT hr = S_OK;

	(void)psc;
	(void)psa;
	if (!chars || count <= 0 || !glyphs || !clusters || !attrs || !pcGlyphs)
		return E_INVALIDARG;
	if (count > maxGlyphs)
		return E_OUTOFMEMORY;
	pthread_mutex_lock(&lock);
	FT_Face face = face_for(hdc);
	if (!face)
		hr = E_PENDING;
	for (int i = 0; face && i < count; i++) {
		glyphs[i] = (WORD)FT_Get_Char_Index(face, chars[i]);
		clusters[i] = (WORD)i;
		attrs[i].bits = 0x10; /* fClusterStart */
	}
	if (face)
		*pcGlyphs = count;
	pthread_mutex_unlock(&lock);
	return hr;
}

DWORD GetLastError(void)
{
	return last_error;
}
