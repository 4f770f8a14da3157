/* Shared by the stand-ins for urlmon.dll and shell32.dll: the MIME type of a file name's
 * extension, as /etc/mime.types lists it (Windows reads it from HKEY_CLASSES_ROOT\.ext). */
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Copies into mime the type that /etc/mime.types gives the extension ext (without the dot,
 * any case); 0 when none does. */
static int mime_of_extension(const char *ext, char *mime, size_t size)
{
	char line[1024], *type, *word, *save;
	int found = 0;
	FILE *f;
	if (!*ext || !(f = fopen("/etc/mime.types", "r")))
		return 0;
	while (!found && fgets(line, sizeof line, f)) {
		if (line[0] == '#' || !(type = strtok_r(line, " \t\r\n", &save)))
			continue;
		while (!found && (word = strtok_r(NULL, " \t\r\n", &save)))
			found = strcasecmp(word, ext) == 0;
		if (found)
			snprintf(mime, size, "%s", type);
	}
	fclose(f);
	return found;
}
