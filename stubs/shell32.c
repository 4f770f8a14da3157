/* Stands in for shell32.dll under Mono (dllmap in App.config). SHGetFileInfo with SHGFI_ICON: the
 * icon of a file's type (32 px, or 16 px with SHGFI_SMALLICON), the one that the freedesktop icon
 * themes in /usr/share/icons give the MIME type of the name's extension (mime.h), else the theme's
 * generic icon of that kind; the handle is a libgdiplus image, which is what Mono's Icon.FromHandle
 * takes. Mono passes the name as UTF-8. SHChangeNotify: the program keeps its file associations in
 * Mono's registry, which no shell here reads, so there is no one to tell and it does nothing. */
#include <stdint.h>
#include <unistd.h>
#include "mime.h"

#define SHGFI_SMALLICON 0x1
#define SHGFI_ICON 0x100

typedef struct { void *hIcon; intptr_t iIcon; uint32_t dwAttributes; char szDisplayName[260]; char szTypeName[80]; } SHFILEINFO;
typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int SuppressBackgroundThread, SuppressExternalCodecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromFile(const uint16_t *file, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
int GdipDisposeImage(void *image);

/* The icon the shared MIME database (/usr/share/mime/generic-icons) names for a type's kind. */
static int generic_icon(const char *mime, char *name, size_t size)
{
	char line[512];
	size_t n = strlen(mime);
	int found = 0;
	FILE *f = fopen("/usr/share/mime/generic-icons", "r");
	while (f && !found && fgets(line, sizeof line, f))
		if ((found = strncmp(line, mime, n) == 0 && line[n] == ':'))
			snprintf(name, size, "%.*s", (int)strcspn(line + n + 1, "\r\n"), line + n + 1);
	if (f)
		fclose(f);
	return found;
}

uintptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
	static const char *themes[] = { "Adwaita", "hicolor" };
	static uintptr_t token;
	GdiplusStartupInput input = { 1, NULL, 0, 0 };
	char mime[256] = "application/octet-stream", names[4][256], file[1100];
	uint16_t wide[1100];
	const char *dot = strrchr(path, '.');
	void *bitmap;
	int px = flags & SHGFI_SMALLICON ? 16 : 32, i, t, found = 0;
	if (!(flags & SHGFI_ICON) || size < sizeof *info || (!token && GdiplusStartup(&token, &input, NULL) != 0))
		return 0;
	if (dot && !strpbrk(dot, "/\\"))
		mime_of_extension(dot + 1, mime, sizeof mime);
	snprintf(names[0], sizeof names[0], "%s", mime);
	*strchr(names[0], '/') = '-';
	if (!generic_icon(mime, names[1], sizeof names[1]))
		strcpy(names[1], names[0]);
	snprintf(names[2], sizeof names[2], "%.*s-x-generic", (int)strcspn(mime, "/"), mime);
	strcpy(names[3], "application-x-generic");
	for (i = 0; i < 4 && !found; i++)
		for (t = 0; t < 2 && !found; t++) {
			snprintf(file, sizeof file, "/usr/share/icons/%s/%dx%d/mimetypes/%s.png", themes[t], px, px, names[i]);
			found = access(file, R_OK) == 0;
		}
	for (i = 0; found && (wide[i] = (unsigned char)file[i]); i++)
		;
	if (!found || GdipCreateBitmapFromFile(wide, &bitmap) != 0)
		return 0;
	found = GdipCreateHICONFromBitmap(bitmap, &info->hIcon) == 0;
	GdipDisposeImage(bitmap);
	return found;
}

void SHChangeNotify(int32_t event, uint32_t flags, const void *item1, const void *item2)
{
}
